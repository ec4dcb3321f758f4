/*
 * Shows the current device's general properties in a grid filled from an XML template resource,
 * with one XmlElement per row, and reads and writes them over the serial port. Selecting a name
 * cell sends a read frame for that row. The reply comes back through 报文处理, which stores the
 * decoded value in mClass_属性 and writes it into the selected row's Value attribute. The confirm
 * button sends a write frame built from the selected row. A 100 ms dispatcher timer can repeat the
 * read at the interval picked in the refresh combo box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using GlobalDebug;
namespace TalleLia
{
    /// <summary>
    /// Page_属性.xaml 的交互逻辑
    /// </summary>
    public partial class Page_属性 : Page
    {
        /// <summary>
        /// Property built from the row most recently selected or confirmed; 报文处理 accepts a reply
        /// only when it matches this object's start address.
        /// </summary>
        Class_属性 mClass_属性;

        //添加定时刷新
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Tick period in seconds; timer_Tick counts ticks against it, so 10 ticks make one second.
        /// </summary>
        double TimerInterval = 0.1;  //100ms间隔
        /// <summary>
        /// Ticks counted since the last automatic refresh; reset to 0 each time a refresh fires.
        /// </summary>
        int Time_Count = 0;

        public Page_属性()
        {
            InitializeComponent();

            System.Xml.XmlDocument mXmlDocument = new System.Xml.XmlDocument();
            // The template is a relative resource URI taken from Global.Path_属性模板; the using block
            // disposes the stream once the document has loaded.
            using (System.IO.Stream mStream = Application.GetResourceStream(new Uri(Global.Path_属性模板, UriKind.Relative)).Stream)
            {
                mXmlDocument.Load(mStream);
            }
            // Only element children of the root become rows, so comments and text nodes in the
            // template are skipped; each row binds straight to its XmlElement.
            dataGrid_通用属性.ItemsSource = mXmlDocument.DocumentElement.ChildNodes.OfType<System.Xml.XmlElement>().ToList();

            ////添加定时刷新
            timer.Tick += timer_Tick;
            timer.Interval = TimeSpan.FromSeconds(TimerInterval);
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Index 0 turns auto-refresh off; index n refreshes every n seconds, e.g. index 3
            // fires after 3 * 10 = 30 ticks of 100 ms.
            if (ComboBox刷新时间.SelectedIndex > 0)
            {
                if ((++Time_Count) >= ComboBox刷新时间.SelectedIndex * 10)
                {
                    Time_Count = 0;

                    // Replays the selection handler, which ignores its arguments, so the current
                    // name cell is read again. When a value cell is selected, it instead re-enters
                    // edit mode.
                    dataGrid_通用属性_SelectedCellsChanged(null, null);
                }
            }
        }

        public void 绑定数据源(Class_设备节点 mClass_设备节点)
        {
        }

        /// <summary>
        /// 报文处理，平台控制器返回的报文传入，进行解析处理
        /// </summary>

        public void 报文处理(Class_IX报文 mClass_IX报文)
        {
            // A reply is used only if it is a read, comes from the current device, and its first
            // data byte equals the start address of the property last selected; all others are
            // dropped.
            if (mClass_IX报文.命令 == Class_IX报文.命令_读)
                if (mClass_IX报文.器件地址 == Global.mClass_当前设备.地址)
                {
                    if (mClass_属性 != null)
                    {
                        if (mClass_IX报文.数据[0] == mClass_属性.值起始地址)
                        {
                            // Drops the first five characters of the reply's text form and
                            // converts the rest into bytes as the property value.
                            mClass_属性.值内容 = Class_常用.得到_串行数据(mClass_IX报文.str数据.Substring(5));

                            // Writes into whichever row is selected when the reply arrives, not
                            // necessarily the row that sent the read.
                            System.Xml.XmlElement s = (System.Xml.XmlElement)(dataGrid_通用属性.SelectedCells[0].Item);
                            s.SetAttribute("Value", mClass_属性.str值);
                        }
                    }
                }
        }

        /// <summary>
        /// 通用属性确认
        /// </summary>
        private void Button通用属性确认_Click(object sender, RoutedEventArgs e)
        {
            // The first call commits the pending cell edit and the second commits the row, so the
            // typed Value is in the XmlElement before it is read below.
            dataGrid_通用属性.CommitEdit(); //在表格编辑评论前确保先提交
            dataGrid_通用属性.CommitEdit();

            // With nothing selected, no frame is sent.
            if (dataGrid_通用属性.SelectedCells.Count == 0) return;
            System.Xml.XmlElement mXmlElement = (System.Xml.XmlElement)(dataGrid_通用属性.SelectedCells[0].Item);

            mClass_属性 = new Class_属性(mXmlElement);

            mClass_属性.修正值(); //重需读取界面值

            // The write frame carries the value converted by 修正值 at the property's start address;
            // its description gets the property name appended for the monitor.
            GlobalDebug.Class_IX报文 mClass_报文 = Class_IX485协议.写命令(Global.mClass_当前设备, mClass_属性.值起始地址, mClass_属性.值内容);
            mClass_报文.str描述 = mClass_报文.str描述 + "写" + mClass_属性.值名字;
            Global.mWindow_Main.发送报文到串口(mClass_报文);
        }

        //属性被选择的时候
        private void dataGrid_通用属性_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // An empty selection makes SelectedCells[0] throw; the empty catch swallows this and
            // any other failure, so selection changes never raise out of the handler.
            try
            {
                //选择即发送读取命令
                System.Xml.XmlElement mXmlElement = (System.Xml.XmlElement)(dataGrid_通用属性.SelectedCells[0].Item);
                if (mXmlElement != null)
                {
                    mClass_属性 = new Class_属性(mXmlElement); //重需读取界面值

                    // Column 0 holds the property name, and selecting it sends a read of 值长度 bytes
                    // from 值起始地址.
                    if (dataGrid_通用属性.SelectedCells[0].Column == dataGrid_通用属性.Columns[0]) // 参数名字被选择时
                    {
                        GlobalDebug.Class_IX报文 mClass_报文 = Class_IX485协议.读命令(Global.mClass_当前设备, mClass_属性.值起始地址, mClass_属性.值长度);
                        mClass_报文.str描述 = mClass_报文.str描述 + "读" + mClass_属性.值名字;
                        Global.mWindow_Main.发送报文到串口(mClass_报文);
                    }
                    //单击设定值，进入编辑模式
                    if (dataGrid_通用属性.SelectedCells[0].Column == dataGrid_通用属性.Columns[1]) // 设定值被选择时
                    {
                        if (mClass_属性.只读 == false)
                        {
                            // IsReadOnly is set on the whole column, so the value column's
                            // editability follows the row selected last.
                            dataGrid_通用属性.SelectedCells[0].Column.IsReadOnly = false;
                            dataGrid_通用属性.BeginEdit();
                        }
                        else
                        {
                            dataGrid_通用属性.SelectedCells[0].Column.IsReadOnly = true;
                        }

                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void ComboBox刷新时间_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}

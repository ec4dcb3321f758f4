/*
 * Runs a serial-port tool that talks to addressed devices, logs every frame, and keeps a device
 * tree stored as an XML document. Received bytes go from 串口_数据接收处理 to 数据分拆处理, which cuts them into
 * frames; 数据处理 then logs each frame and routes it by command to the device tree, the property page
 * or the page currently shown. Tree selection sets the shared Global current node and device, and
 * picks which page fills the two frames. Dragging a module onto another group first sends a
 * write-address frame. A one-shot 10 ms timer then moves the XML node. Project files are the
 * tree's XML document, saved and loaded as .dy files.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Xml;
using GlobalDebug;
using TalleLia.EditableTextBlock;
using Microsoft.Win32;
using System.Windows.Threading;

namespace TalleLia
{
    /// <summary>
    /// 自由随意配置函数
    /// </summary>
    public partial class Window_Free : System.Windows.Window
    {
        #region 变量
        /// <summary>
        /// Source of the monitor grid (bound in the constructor); 监视报文 appends both sent and
        /// received frames, and the save and copy handlers write each one through To_String.
        /// </summary>
        ObservableCollection<Class_IX报文> List_报文 = new ObservableCollection<Class_IX报文>();
        Page_数字输入 mPage_数字输入 = new Page_数字输入();
        /// <summary>
        /// One-shot timer: Drop starts it after sending a write-address frame, and Timer_Tick
        /// disables it before moving the XML node.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        #endregion
        #region 拖动变量
        /// <summary>
        /// Y of the left press that armed a drag; 0 means no drag is armed, and MouseMove returns
        /// at once in that case.
        /// </summary>
        double old_Y = 0.0;
        /// <summary>
        /// Set only when the left press lands on a Module item; cleared on release or on a press
        /// anywhere else.
        /// </summary>
        bool drag = false;              //拖动标志
        /// <summary>
        /// Element taken from the drag data in Drop and moved later by Timer_Tick, so it must stay
        /// valid between the two calls.
        /// </summary>
        private XmlElement 拖动节点;
        /// <summary>
        /// Header node of the TreeViewItem under the drop point, read again by Timer_Tick.
        /// </summary>
        private XmlNode 目标节点;
        DragEventArgs 拖放参数;
        /// <summary>
        /// Item last hit by a left or right press, or null on a miss; 重命名_Click looks for the
        /// editable text inside it.
        /// </summary>
        TreeViewItem 当前TreeViewItem = null;
        #endregion
        /// <summary>
        /// Registers the window in Global, fills the port list and binds the monitor grid. It then
        /// places the shared pages in the three frames and builds the device tree before binding
        /// the TreeView to it.
        /// </summary>
        public Window_Free()
        {
            InitializeComponent();
            Global.mWindow_Main = this;
            Global.mClass_串口.刷新串口列表(this.comboBox_串口列表);
            dataGrid_报文监视.ItemsSource = List_报文;
            this.Frame_公用.Content = Global.mPage_电机;
            this.Frame_属性.Content = Global.mPage_属性;
            this.Frame_工程.Content = Global.mPage_工程;

            Global.mClass_设备树 = new Class_设备树();
            this.TreeView_模块树.DataContext = Global.mClass_设备树.mXmlDataProvider;
            // A Binding with no path binds ItemsSource to the DataContext itself, so the tree
            // shows the XmlDataProvider's data.
            this.TreeView_模块树.SetBinding(TreeView.ItemsSourceProperty, new Binding());
            timer.Interval = TimeSpan.FromMilliseconds(10);
            timer.Tick += new EventHandler(Timer_Tick);

            // Both frames stay disabled until 串口_打开 succeeds; 串口_关闭 disables them again.
            this.Frame_属性.IsEnabled = false;
            this.Frame_公用.IsEnabled = false;
        }
        /// <summary>
        /// Finishes a cross-group drop after Drop has sent the write-address frame. Dropped on a
        /// group, the module is appended to it. Dropped on a module, it is inserted after that
        /// module, and only if the module sits in a different group. In both cases the old group's
        /// Count becomes its child count minus one, because the dragged node is still counted. A
        /// group left with zero modules is removed from the tree.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Disabled first so each Start gives exactly one tick.
            timer.IsEnabled = false;
            int c = -1;
            if (目标节点.Attributes.GetNamedItem("Type").Value.Equals("Group"))//设备拖动到组上
            {
                // Example: the old group holds 3 modules, so c = 2 and Count becomes "2". With 1
                // module c = 0, and the group is removed.
                c = 拖动节点.ParentNode.ChildNodes.Count - 1;
                拖动节点.ParentNode.Attributes.GetNamedItem("Count").Value = c.ToString();
                if (c == 0) 拖动节点.ParentNode.ParentNode.RemoveChild(拖动节点.ParentNode);

                目标节点.AppendChild(拖动节点);
                目标节点.Attributes.GetNamedItem("IsExpanded").Value = "True";
                // Recounts the target group, then makes the moved module the current device.
                Global.mClass_设备树.更新设备数(目标节点);
                Global.mClass_当前设备 = Class_设备节点.得到设备(拖动节点);
            }
            else if (目标节点.Attributes.GetNamedItem("Type").Value.Equals("Module"))//设备拖动到子节点
            {
                // Same-group drops are reordered directly in Drop without a timer, so only a
                // change of group ID is handled here.
                if (目标节点.ParentNode.Attributes.GetNamedItem("ID").Value != 拖动节点.ParentNode.Attributes.GetNamedItem("ID").Value)
                {
                    c = 拖动节点.ParentNode.ChildNodes.Count - 1;
                    拖动节点.ParentNode.Attributes.GetNamedItem("Count").Value = c.ToString();
                    if (c == 0) 拖动节点.ParentNode.ParentNode.RemoveChild(拖动节点.ParentNode);

                    // Places the module right after the target module, inside the target's group.
                    目标节点.ParentNode.InsertAfter(拖动节点, 目标节点);
                    目标节点.ParentNode.Attributes.GetNamedItem("IsExpanded").Value = "True";
                    Global.mClass_设备树.更新设备数(目标节点.ParentNode);
                    Global.mClass_当前设备 = Class_设备节点.得到设备(拖动节点);
                }

            }
            // 拖放参数 is the event args saved by the Drop handler.
            拖放参数.Effects = DragDropEffects.Move;
        }
        #region 串口报文处理
        #region 接收处理
        /// <summary>
        /// Copies len bytes starting at start into a new buffer. For example, start 5 and len 3
        /// copies bs[5], bs[6] and bs[7]. The buffer is wrapped as a frame, logged, and then routed
        /// by command.
        /// </summary>
        public void 数据处理(byte[] bs, int start, int len)
        {
            byte[] pBuffer = new byte[len];
            int li = 0;
            while (len-- > 0)
            {
                pBuffer[li] = bs[li + start];
                li++;
            }
            Class_IX报文 mClass_IX报文 = new Class_IX报文(pBuffer);
            监视报文(mClass_IX报文);
            if (mClass_IX报文 != null)
            {
                // When the 密码 box holds the fixed string, the firmware-upgrade page also gets
                // every frame, on top of the routing below.
                if (this.Text_密码.Text.Equals("q2w3e4"))
                {
                    Global.mPage_固件升级.报文处理(mClass_IX报文);
                }
                if (mClass_IX报文.命令 == Class_IX报文.命令_读)
                {
                    // 240 is the same value that 刷新设备_Click passes to 读命令, so read replies
                    // matching it with 数据[1] of at least 8 add a device built from the raw buffer;
                    // the 模拟主机应答 box state is passed along.
                    if (mClass_IX报文.数据[0] == 240 && mClass_IX报文.数据[1] >= 8)
                    {
                        Global.mClass_设备树.添加设备(new Class_设备(pBuffer), this.模拟主机应答.IsChecked == true);
                    }
                    else
                    {
                        Global.mPage_属性.报文处理(mClass_IX报文);
                        // Other read replies go to the property page, then to the shown page
                        // through its Tag property.
                        if (Global.mPage_当前页 != null) Global.mPage_当前页.SetCurrentValue(FrameworkElement.TagProperty, mClass_IX报文);
                    }

                }
                if (mClass_IX报文.命令 == Class_IX报文.命令_请求)//写可访问区域
                {
                    // Answers a request frame with a broadcast address write, using the group and
                    // sub addresses typed in the two address boxes.
                    Class_IX报文 mClass_IX报文2 = Class_IX485协议.写地址_广播(Class_常用.得到_Byte(this.TextBox组地址.Text), Class_常用.得到_Byte(this.TextBox子地址.Text));
                    this.发送报文到串口(mClass_IX报文2);
                }

                if (mClass_IX报文.命令 == Class_IX报文.命令_写)//读请求应答
                {
                    // Write frames reach the shown page unless the data is exactly two bytes
                    // starting with 0x09.
                    if (!(mClass_IX报文.数据.Length == 2 && mClass_IX报文.数据[0] == 0x09))
                    {
                        if (Global.mPage_当前页 != null)
                            Global.mPage_当前页.SetCurrentValue(FrameworkElement.TagProperty, mClass_IX报文);
                    }
                }

                // Runs for every frame whatever its command, so the shown page's Tag can be set
                // more than once for one frame.
                if (Global.mPage_当前页 != null) Global.mPage_当前页.SetCurrentValue(FrameworkElement.TagProperty, mClass_IX报文);
            }
        }
      
        /// <summary>
        /// Cuts a received chunk into frames. A frame starts at a lead-code byte at i and ends
        /// before a later lead code at j where 得到_Crc16 over bs[i..j-1] returns 0. A lead-code byte
        /// whose CRC check fails is skipped, so the search goes on to the next lead code. Bytes
        /// between the previous end and i go to 数据处理 as their own chunk. Setting i = j - 1 makes
        /// the loop's i++ resume at j, the lead code that opens the next frame.
        /// </summary>
        public void 数据分拆处理(byte[] bs)
        {
            int li = 0;
            for (int i = 0; i < bs.Length; i++)
            {
                if (bs[i] == Class_IX报文.引导码)
                {
                    for (int j = i + 1; j < bs.Length; j++)
                    {
                        if (bs[j] == Class_IX报文.引导码)
                        {
                            if (Class_常用.得到_Crc16(bs, i, j - i) == 0)
                            {
                                {
                                    if (i - li > 0) 数据处理(bs, li, i - li);
                                    数据处理(bs, i, j - i);
                                    li = j;
                                    i = j - 1;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // Everything after the last frame found is passed on without a CRC check. Example: 20
            // bytes with lead codes at 0 and 12 and a good CRC over 0..11 give 数据处理(bs,0,12) and
            // then 数据处理(bs,12,8). When li equals bs.Length, this call gets a zero-length slice.
            数据处理(bs, li, bs.Length - li);
        }
        /// <summary>
        /// 串口接收到数据进行的相应处理
        /// </summary>
        public void 串口_数据接收处理(byte[] bs)
        {
            // 串口_打开 subscribes this method to the port's receive event, so each received chunk
            // comes through here.
            数据分拆处理(bs);
        }
        #endregion
        #region 界面处理
        /// <summary>
        /// Empties the tree and then sends a read to address 0/0 for 10 at 240. Replies rebuild the
        /// tree through the 240 branch of 数据处理.
        /// </summary>
        private void 刷新设备_Click(object sender, RoutedEventArgs e)
        {
            Global.mClass_设备树.清除所有设备();
            Class_IX报文 mClass_IX报文 = Class_IX485协议.读命令(new Class_设备(0, 0), 240, 10);
            this.发送报文到串口(mClass_IX报文);
        }
        /// <summary>
        /// Writes one text line per logged frame, in grid order, to the chosen file, replacing any
        /// existing content.
        /// </summary>
        private void 保存监视数据_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog Dialog = new SaveFileDialog();
            Dialog.Filter = "监视数据|*.txt";
            Dialog.FileName = "监视数据.txt";

            if (Dialog.ShowDialog() == true)
            {
                System.IO.StreamWriter mStreamWriter = new System.IO.StreamWriter(Dialog.FileName);
                foreach (Class_IX报文 mClass_IX报文 in List_报文)
                {
                    mStreamWriter.WriteLine(mClass_IX报文.To_String());
                }
                mStreamWriter.Close();
            }
        }
        /// <summary>
        /// Fills the motor page's calibration boxes from the current device for Module nodes only.
        /// 初始化行程校正 must run first, because it loads the values from Global.mXmlElement_当前节点. When a
        /// value is skipped, its box keeps whatever it showed before, possibly from the previous
        /// device.
        /// </summary>
        public void 加载行程校正()
        {
            if (Global.mXmlElement_当前节点.Attributes.GetNamedItem("Type").Value.Equals("Module"))
            {
                Global.mClass_当前设备.初始化行程校正(Global.mXmlElement_当前节点);
                // K, D and L are copied together, and only when none of the three is "0".
                if (Global.mClass_当前设备.strK != "0" && Global.mClass_当前设备.strD != "0" && Global.mClass_当前设备.strL != "0")
                {
                    Global.mPage_电机.TextBox_K.Text = Global.mClass_当前设备.strK;
                    Global.mPage_电机.TextBox_D.Text = Global.mClass_当前设备.strD;
                    Global.mPage_电机.TextBox_L.Text = Global.mClass_当前设备.strL;
                }
                if (Global.mClass_当前设备.str修正上行程 != "0.001")
                {
                    Global.mPage_电机.TextBox_上.Text = Global.mClass_当前设备.str修正上行程;
                }
                if (Global.mClass_当前设备.str修正中行程 != "0.001")
                {
                    Global.mPage_电机.TextBox_中.Text = Global.mClass_当前设备.str修正中行程;
                }
                if (Global.mClass_当前设备.str修正下行程 != "0.001")
                {
                    Global.mPage_电机.TextBox_下.Text = Global.mClass_当前设备.str修正下行程;
                }

                // When all three hall counts are the same string, the actual-travel and hall boxes
                // are left untouched. For example, "120","120","120" skips them all, while
                // "120","240","360" fills each one unless its travel is "0.001".
                bool 霍尔数全相同 = Global.mClass_当前设备.str上行程霍尔数.Equals(Global.mClass_当前设备.str中行程霍尔数) && Global.mClass_当前设备.str上行程霍尔数.Equals(Global.mClass_当前设备.str下行程霍尔数) && Global.mClass_当前设备.str中行程霍尔数.Equals(Global.mClass_当前设备.str下行程霍尔数);
                if (!霍尔数全相同)
                {
                    if (Global.mClass_当前设备.str上行程 != "0.001")
                    {
                        Global.mPage_电机.TextBox实际1.Text = Global.mClass_当前设备.str上行程;
                        Global.mPage_电机.TextBox霍尔数1.Text = Global.mClass_当前设备.str上行程霍尔数;
                    }
                    if (Global.mClass_当前设备.str中行程 != "0.001")
                    {
                        Global.mPage_电机.TextBox实际2.Text = Global.mClass_当前设备.str中行程;
                        Global.mPage_电机.TextBox霍尔数2.Text = Global.mClass_当前设备.str中行程霍尔数;
                    }
                    if (Global.mClass_当前设备.str下行程 != "0.001")
                    {
                        Global.mPage_电机.TextBox实际3.Text = Global.mClass_当前设备.str下行程;
                        Global.mPage_电机.TextBox霍尔数3.Text = Global.mClass_当前设备.str下行程霍尔数;
                    }
                }
            }
        }
        /// <summary>
        /// Stores the selected element as the current node. If it resolves to a device, that device
        /// becomes current, the previous one is kept, and the address boxes are filled. A sub
        /// address of 0 shows the group-control page. Other devices show the property page, plus
        /// the firmware page when 密码 matches or the motor page otherwise. An element that resolves
        /// to no device clears the property frame and shows the motor page.
        /// </summary>
        private void TreeView_模块树_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            XmlElement mXmlElement = (XmlElement)TreeView_模块树.SelectedItem;
            if (mXmlElement != null)
            {
                Global.mXmlElement_当前节点 = mXmlElement;
                GlobalDebug.Class_设备 mClass = Class_设备节点.得到设备(mXmlElement);
                if (mClass != null)
                {
                    Global.mClass_之前设备 = Global.mClass_当前设备;
                    Global.mClass_当前设备 = mClass;
                    TextBox组地址.Text = mClass.str地址H;
                    TextBox子地址.Text = mClass.str地址L;
                    CheckBox组控.IsChecked = mClass.地址L == 0;
                    // The group-control selection list and reference device are cleared when the
                    // group address changes. Example: previous group 01 and now group 02 clears
                    // them, while previous module 01/03 and now group 01 keeps them. Moving from
                    // 0/0 to a nonzero group, or from a nonzero group to 0/0, also clears them.
                    if (mClass.地址L == 0)//群控
                    {
                        Frame_属性.Content = null;
                        Global.mPage_当前页 = Global.mPage_群控;
                        Frame_公用.Content = Global.mPage_当前页;                        
                        if (Global.mClass_之前设备 != null && Global.mClass_之前设备.地址H == 0 && Global.mClass_之前设备.地址L == 0)//开机的时候，地址等于0 通讯
                        {
                            if (!Global.mClass_之前设备.地址H.Equals(Global.mClass_当前设备.地址H))
                            {
                                Global.mPage_群控.所选设备列表.Clear();
                                Global.mPage_群控.mClass_基准设备 = null;
                            }
                        }
                        else
                        {
                            if (mClass.地址H != 0 || mClass.地址L != 0)
                            {
                                if (Global.mPage_群控 == null || (Global.mClass_之前设备 != null && !Global.mClass_之前设备.地址H.Equals(Global.mClass_当前设备.地址H)))
                                {
                                    Global.mPage_群控.所选设备列表.Clear();
                                    Global.mPage_群控.mClass_基准设备 = null;
                                }
                            }
                            else
                            {
                                if (Global.mClass_之前设备 != null && Global.mClass_之前设备.地址H != 0 && Global.mClass_之前设备.地址L == 0)
                                {
                                    Global.mPage_群控.所选设备列表.Clear();
                                    Global.mPage_群控.mClass_基准设备 = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        Frame_属性.Content = Global.mPage_属性;
                        if (this.Text_密码.Text.Equals("q2w3e4"))
                        {
                            Global.mPage_当前页 = Global.mPage_固件升级;
                            Frame_公用.Content = Global.mPage_当前页;
                        }
                        else
                        {
                            // Must follow the assignments above, because 加载行程校正 reads
                            // Global.mXmlElement_当前节点 and Global.mClass_当前设备.
                            加载行程校正();
                            Global.mPage_当前页 = Global.mPage_电机;
                            Frame_公用.Content = Global.mPage_当前页;
                        }
                    }
                }
                else
                {
                    Frame_属性.Content = null;
                    Frame_公用.Content = Global.mPage_电机;

                }
            }
        }
        /// <summary>
        /// Copies the selected monitor rows to the clipboard, one To_String line per frame.
        /// </summary>
        private void MenuItem_Copy_Click(object sender, RoutedEventArgs e)
        {
            System.Text.StringBuilder mStringBuilder = new System.Text.StringBuilder();
            foreach (Class_IX报文 mClass_IX报文 in dataGrid_报文监视.SelectedItems)
            {
                mStringBuilder.AppendLine(mClass_IX报文.To_String());
            }
            Clipboard.SetText(mStringBuilder.ToString());
        }
        /// <summary>
        /// Appends a frame and scrolls the grid to the last row, so the newest frame stays in view.
        /// </summary>
        public void 监视报文(Class_IX报文 mClass_报文)
        {
            List_报文.Add(mClass_报文);
            dataGrid_报文监视.ScrollIntoView(dataGrid_报文监视.Items[List_报文.Count - 1]);
        }

        #endregion
        #region 发送处理
        /// <summary>
        /// Only logs and sends while the port is open; otherwise it shows an error, and the frame
        /// is neither logged nor sent.
        /// </summary>
        internal void 发送报文到串口(Class_IX报文 mClass_报文)
        {
            if (Global.mClass_串口.is打开)
            {
                监视报文(mClass_报文);
                Global.mClass_串口.发送数据至串口(mClass_报文.报文数据);
            }
            else
            {
                System.Windows.MessageBox.Show("串口没有打开", "错误", System.Windows.MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
        #endregion
        #region 串口_打开关闭
        /// <summary>
        /// Opens the port named in the combo box at 9600 baud. On success it switches the button
        /// caption and status, subscribes the receive handler and enables both frames. On failure
        /// nothing changes.
        /// </summary>
        public void 串口_打开()
        {
            if (Global.mClass_串口.打开串口(this.comboBox_串口列表.Text, 9600))
            {
                this.Button_打开串口.Content = "关闭串口";
                this.comboBox_串口列表.IsEnabled = false;
                this.TB_串口状态.Text = "串口已打开";
                this.Image_串口状态.Source = new BitmapImage(new Uri("/Free_ConfigTool;component/Images/green.png", UriKind.Relative));
                Global.mClass_串口.事件_串口数据接收 += this.串口_数据接收处理;
                this.Frame_属性.IsEnabled = true;
                this.Frame_公用.IsEnabled = true;
            }
        }
        /// <summary>
        /// Also stops the group-control page's message timer if it is running, so it stops
        /// producing frames.
        /// </summary>
        public void 串口_关闭()
        {
            Global.mClass_串口.关闭串口();
            this.Button_打开串口.Content = "打开串口";
            this.comboBox_串口列表.IsEnabled = true;
            this.TB_串口状态.Text = "串口已关闭";
            this.Image_串口状态.Source = new BitmapImage(new Uri("/Free_ConfigTool;component/Images/red.png", UriKind.Relative));
            this.Frame_属性.IsEnabled = false;
            this.Frame_公用.IsEnabled = false; if (Global.mPage_群控.timer_报文 != null) { if (Global.mPage_群控.timer_报文.IsEnabled) Global.mPage_群控.timer_报文.IsEnabled = false; }
        }
        /// <summary>
        /// The button caption is the open/closed state: 串口_打开 and 串口_关闭 set it, and this handler
        /// compares against it.
        /// </summary>
        private void Button_打开串口_Click(object sender, RoutedEventArgs e)
        {
            if (this.Button_打开串口.Content.Equals("关闭串口"))
            {
                this.串口_关闭();
            }
            else
            {
                串口_打开();
            }
        }
        #endregion
        #region 窗口界面处理
        /// <summary>
        /// Closes the port and stops the group-control timer when the window closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Global.mClass_串口.关闭串口();
            if (Global.mPage_群控.timer_报文 != null) { if (Global.mPage_群控.timer_报文.IsEnabled) Global.mPage_群控.timer_报文.IsEnabled = false; }
        }
        private void 清除监视数据_Click(object sender, RoutedEventArgs e)
        {
            List_报文.Clear();
        }
        /// <summary>
        /// Parses the box text into a byte and rewrites the box in the hex form of that byte. The
        /// byte goes into the current device's group or sub address, chosen by the box name.
        /// MacDatas is then replaced with eight 255 bytes.
        /// </summary>
        private void TextBox地址_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox mTextBox_地址 = (TextBox)sender;
            Byte mByte = Class_常用.得到_Byte(mTextBox_地址.Text);
            mTextBox_地址.Text = Class_常用.得到_十六进制字符串(mByte);
            if (mTextBox_地址.Name.Equals("TextBox组地址"))
            {
                Global.mClass_当前设备.地址H = mByte;
            }
            else if (mTextBox_地址.Name.Equals("TextBox子地址"))
            {
                Global.mClass_当前设备.地址L = mByte;
            }
            Global.mClass_当前设备.MacDatas = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255 };
        }
        /// <summary>
        /// Tries group addresses 01, 02, … as upper-case hex and returns the first one that is not
        /// already a group. For example, with 01 and 02 taken it returns "03". It returns null on
        /// reaching FF or on any exception, so 00 and FF are never returned.
        /// </summary>
        public string 自动生成组地址()
        {
            try
            {
                byte NodeID = 0;
                string strNodeID = string.Empty;
                while (true)
                {
                    NodeID += 0x01;
                    strNodeID = Class_常用.得到_十六进制字符串(NodeID).ToUpper();
                    if (strNodeID == "FF")
                    {
                        return null;
                    }
                    if (!Global.mClass_设备树.搜索组节点是否存在(strNodeID))
                    {
                        break;
                    }
                }

                return strNodeID;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Creates a group at the next free address and scrolls the tree to show it. When no
        /// address is free, it shows the resource message instead.
        /// </summary>
        private void 新建分组_Click(object sender, RoutedEventArgs e)
        {
            string strNode = 自动生成组地址();
            if (strNode != null)
            {

                if (Global.mClass_设备树.新建组(strNode))
                {
                    Class_常用.ScrollToBottom(TreeView_模块树);
                }
            }
            else
            {
                MessageBox.Show(Application.Current.FindResource("输入除00外的组地址").ToString(), Application.Current.FindResource("注意").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
            }



        }
        /// <summary>
        /// Puts the EditableTextBlock of the last pressed item into edit mode, if it is editable.
        /// It also sets Global.isEdit, which MouseMove checks so no drag starts during editing.
        /// </summary>
        private void 重命名_Click(object sender, RoutedEventArgs e)
        {
            if (TreeView_模块树.SelectedItem != null)
            {
                if (当前TreeViewItem != null)
                {
                    EditableTextBlock.EditableTextBlock ucrlText = DragDropExtension.GetFirstVisualChild<EditableTextBlock.EditableTextBlock>(当前TreeViewItem);
                    if (ucrlText != null)
                    {
                        if (ucrlText.IsEditable)
                        {
                            ucrlText.IsInEditMode = true;
                            Global.isEdit = true;
                        }
                    }
                }
            }
        }
        private void 删除设备_Click(object sender, RoutedEventArgs e)
        {
            Global.mClass_设备树.清除所有设备();
        }
        /// <summary>
        /// The file name is the project name plus ".dy". The dialog appears when no path is stored
        /// yet or the stored path ends with a different name, such as after a rename. Cancelling
        /// returns without saving, and a path ending in the same name is saved silently.
        /// </summary>
        private void 保存工程_Click(object sender, RoutedEventArgs e)
        {
            string 文件名 = Global.mClass_设备树.得到工程名字() + ".dy";
            if (Global.工程文件路径 == null || !Global.工程文件路径.EndsWith(文件名))
            {

                SaveFileDialog Dialog = new SaveFileDialog();
                Dialog.Filter = "配置文件|*.dy";
                Dialog.FileName = 文件名;

                if (Dialog.ShowDialog() == true)
                {
                    Global.工程文件路径 = Dialog.FileName;
                }
                else
                {
                    return;
                }
                Global.mClass_设备树.mXmlDocument.Save(Global.工程文件路径);
            }
            else if (Global.工程文件路径 != null && Global.工程文件路径.EndsWith(文件名))
            {
                Global.mClass_设备树.mXmlDocument.Save(Global.工程文件路径);
            }
        }
        /// <summary>
        /// Stores the chosen path before loading; on success it rebinds the tree to the provider of
        /// the newly loaded document.
        /// </summary>
        private void 打开工程_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            Dialog.Filter = "配置文件|*.dy";

            if (Dialog.ShowDialog() == true)
            {
                Global.工程文件路径 = Dialog.FileName;
                if (Global.mClass_设备树.加载XML(Global.工程文件路径))
                {
                    this.TreeView_模块树.DataContext = Global.mClass_设备树.mXmlDataProvider;
                    this.TreeView_模块树.SetBinding(TreeView.ItemsSourceProperty, new Binding());
                }
            }
        }
        #endregion
        #region  设备树界面处理

        /// <summary>
        /// Starts a drag only when a Module press armed it, the left button is down, no rename is
        /// active, the pointer is off the scrollbar, and the pointer has moved at least 22 px
        /// vertically. Example: a press at y=100 does nothing at 121 and starts the drag at 122.
        /// </summary>
        private void TreeView_模块树_MouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(TreeView_模块树);
            double y = position.Y;
            if (old_Y == 0.0)
            {
                return;
            }
            if ((e.LeftButton == MouseButtonState.Pressed) && !Global.isEdit)
            {
                if (Class_常用.IsMouseOverScrollbar(sender, e.GetPosition(sender as IInputElement))) return;
                if (drag && (Math.Abs(y - old_Y) >= 22.0))//点击下移动时候判断
                {
                    DataObject data = new DataObject();
                    // The payload is the selected item; selecting it already set
                    // Global.mClass_当前设备, which Drop uses when building the write-address frame.
                    XmlNode comNode = (XmlNode)TreeView_模块树.SelectedItem;
                    if (comNode != null)
                    {
                        // Drop checks for this string format to tell a node-to-node drag within
                        // the tree.
                        data.SetData(DataFormats.StringFormat, comNode);
                        data.SetData("XmlNode", comNode);
                        data.SetData("Object", this);
                        // DoDragDrop blocks until the drop finishes, so Drop runs inside this
                        // call.
                        DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
                    }
                }
            }
        }
        /// <summary>
        /// Starts with effect None, reads the dragged node and hit-tests for the target item, and
        /// refuses to drag groups. A cross-group move first sends a write-address frame with the
        /// target group's ID and the device's sub address. It then saves the args and starts the
        /// timer that moves the XML node. A drop off any item throws on item.Header, the catch
        /// swallows it, and the effect stays None.
        /// </summary>
        private void TreeView_模块树_Drop(object sender, DragEventArgs e)
        {
            try
            {
                e.Effects = DragDropEffects.None;

                拖动节点 = (XmlElement)e.Data.GetData("XmlNode");
                Point p = e.GetPosition(TreeView_模块树);
                var r = VisualTreeHelper.HitTest(TreeView_模块树, p);
                var item = Class_常用.FindVisualParent<TreeViewItem>(r.VisualHit);
                目标节点 = (XmlNode)item.Header;
                if (拖动节点.Attributes.GetNamedItem("Type").Value.Equals("Group"))
                {
                    MessageBox.Show(Application.Current.FindResource("拖动设备").ToString(), Application.Current.FindResource("错误").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (e.Data.GetDataPresent(DataFormats.StringFormat))//在节点间拖动的时候
                {
                    if (目标节点.Attributes.GetNamedItem("Type").Value.Equals("Group"))//拖动到组节点上面
                    {

                        // Refused when the target group already holds this device.
                        if (!Global.mClass_设备树.搜索组节点下子节点是否存在(目标节点, 拖动节点))
                        {
                            string strID = ((XmlElement)目标节点).Attributes.GetNamedItem("ID").Value;
                            Class_IX报文 mClass_IX报文 = Class_IX485协议.写地址(Global.mClass_当前设备, Class_常用.得到_Byte(strID), Global.mClass_当前设备.地址L);
                            this.发送报文到串口(mClass_IX报文);
                            拖放参数 = e;
                            timer.Start();
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.FindResource("子设备已存在").ToString(), Application.Current.FindResource("注意").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else if (目标节点.Attributes.GetNamedItem("Type").Value.Equals("Module"))//拖动到节点上面
                    {
                        // Same group: the node is moved directly with no frame sent, and Count and
                        // the device count are updated around the InsertAfter.
                        if (目标节点.ParentNode.Attributes.GetNamedItem("ID").Value == 拖动节点.ParentNode.Attributes.GetNamedItem("ID").Value)
                        {
                            ((XmlElement)拖动节点.ParentNode).Attributes.GetNamedItem("Count").Value = (拖动节点.ParentNode.ChildNodes.Count - 1).ToString();
                            目标节点.ParentNode.InsertAfter(拖动节点, 目标节点);
                            Global.mClass_设备树.更新设备数(目标节点.ParentNode);
                            e.Effects = DragDropEffects.Move;
                        }
                        else if ((!Global.mClass_设备树.搜索组节点下子节点是否存在(目标节点.ParentNode, 拖动节点)) && (目标节点.ParentNode.Attributes.GetNamedItem("ID").Value != 拖动节点.ParentNode.Attributes.GetNamedItem("ID").Value))
                        {
                            // Different group: the target's parent group supplies the new group
                            // address, and the move is deferred to Timer_Tick.
                            string strID = ((XmlElement)目标节点.ParentNode).Attributes.GetNamedItem("ID").Value;
                            Class_IX报文 mClass_IX报文 = Class_IX485协议.写地址(Global.mClass_当前设备, Class_常用.得到_Byte(strID), Global.mClass_当前设备.地址L);
                            this.发送报文到串口(mClass_IX报文);
                            拖放参数 = e;
                            timer.Start();
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.FindResource("子设备已存在").ToString(), Application.Current.FindResource("注意").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                    }
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Arms a drag only for Module items, recording the press Y. It records the hit item for
        /// renaming. A miss or an exception clears all three fields.
        /// </summary>
        private void TreeView_模块树_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point position = e.GetPosition(TreeView_模块树);
                HitTestResult _r = VisualTreeHelper.HitTest(TreeView_模块树, position);
                TreeViewItem item = Class_常用.FindVisualParent<TreeViewItem>(_r.VisualHit);
                if (item != null)
                {
                    XmlElement mXmlElement = (XmlElement)item.Header;
                    if (!mXmlElement.Attributes.GetNamedItem("Type").Value.Equals("Module"))
                    {
                        drag = false;
                        old_Y = 0;
                    }
                    else
                    {
                        drag = true;
                        old_Y = position.Y;
                    }
                    当前TreeViewItem = item;
                }
                else
                {
                    drag = false;
                    old_Y = 0;
                    当前TreeViewItem = null;
                }
            }
            catch (Exception)
            {
                drag = false;
                old_Y = 0;
                当前TreeViewItem = null;

            }
        }
        /// <summary>
        /// Releasing the button disarms any pending drag.
        /// </summary>
        private void TreeView_模块树_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            drag = false;
            old_Y = 0;
        }
        /// <summary>
        /// Records the item under a right press, so 重命名_Click acts on that item.
        /// </summary>
        private void TreeView_模块树_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Point position = e.GetPosition(TreeView_模块树);
                HitTestResult _r = VisualTreeHelper.HitTest(TreeView_模块树, position);
                TreeViewItem item = Class_常用.FindVisualParent<TreeViewItem>(_r.VisualHit);
                if (item != null)
                {
                    当前TreeViewItem = item;
                }
                else
                {
                    当前TreeViewItem = null;
                }
            }
            catch (Exception)
            {
                当前TreeViewItem = null;
            }
        }
        /// <summary>
        /// The click handlers never read their arguments, so passing null is enough here.
        /// </summary>
        private void CommandBinding_Rename(object sender, ExecutedRoutedEventArgs e)
        {
            重命名_Click(null, null);
        }
        private void CommandBinding_NewGroup(object sender, ExecutedRoutedEventArgs e)
        {
            新建分组_Click(null, null);
        }
        #endregion

    

    }
}

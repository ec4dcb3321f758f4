/*
 * Runs a group alignment over a serial device protocol against one reference device chosen in
 * ComboBox_基准. Reading the reference's actual stroke records that stroke on every other device,
 * may have them delete their stored strokes, then reads their Hall counts; after that, corrected
 * strokes can be written. Each step fills a per-step queue in 设备列表 order, and timer_报文 sends one
 * queued message per 500 ms tick, checks each device's done flag after every full pass and gives
 * up after a bounded number of passes. Replies reach 报文处理 by being set as the page's Tag; it
 * rebuilds read data in the shared tmpBuf, sets the done flags and moves 当前状态 from deletion to
 * Hall reads. A reference must be selected first, since that builds 设备列表 and resets the queues and
 * counters, while the remaining buttons send single commands to Global.mClass_当前设备.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data;
using GlobalDebug;
using System.Collections.ObjectModel;
using System.Xml;


namespace TalleLia
{
    /// <summary>
    /// Page_群控.xaml 的交互逻辑
    /// </summary>
    public partial class Page_群控 : Page
    {
        /// <summary>
        /// Reference device picked in ComboBox_基准; while it is null, 报文处理 skips both the reference
        /// branch and the follower branch.
        /// </summary>
        public Class_设备 mClass_基准设备 = null;
        /// <summary>
        /// Limit on send passes per step; timer_报文_Tick compares the pass count with it after each
        /// full pass over 设备列表.
        /// </summary>
        private const int 尝试次数 = 5;
        /// <summary>
        /// Step the send timer is in; the values run 1 to 4 in declaration order, and 无 makes the
        /// next tick stop the timer.
        /// </summary>
        public enum 状态_类型 { 删除行程=1, 读取霍尔数, 修改行程, 无 };
        public delegate void 委托_更新UI(string str);
        public delegate void AsyncHandler(XmlNode mXmlNode, ObservableCollection<Class_设备> mClass_设备列表);
        /// <summary>
        /// Wired to upComboBoxStr in the constructor and invoked through the Dispatcher when the
        /// reference drop-down opens.
        /// </summary>
        public 委托_更新UI 委托_更新;

        /// <summary>
        /// Devices offered as references; it is the ComboBox_基准 item source and is refilled from
        /// the device tree each time the drop-down opens.
        /// </summary>
        public ObservableCollection<Class_设备> 所选设备列表 =new ObservableCollection<Class_设备>();//基准设备列表下拉列表显示从所选设备列表删除
        /// <summary>
        /// Followers of the reference: a copy of 所选设备列表 without the reference, made when a
        /// reference is selected. Every send queue is indexed by a position in this list.
        /// </summary>
        public List<Class_设备> 设备列表 = new List<Class_设备>();//所选设备列表

        /// <summary>
        /// Started in the constructor with a 0.2 s interval; its handler, timer_Tick, has an empty
        /// body.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        double TimerInterval = 0.2;
        /// <summary>
        /// Values derived from K, D and L when a 0x30 read reply from the reference is decoded.
        /// </summary>
        private double a;
        private double b;
        private double c;
        /// <summary>
        /// Raw fields of that reply: K from bytes 0 to 3, D from bytes 4 to 5, L from bytes 6 to 7,
        /// each big-endian.
        /// </summary>
        private UInt32 K;
        private UInt32 D;
        private UInt32 L;

        public Page_群控()
        {
            InitializeComponent();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(TimerInterval);
            timer.Start();

            // timer_报文 only gets its handler and 500 ms interval here; it runs only once a step
            // sets IsEnabled to true.
            timer_报文.Tick += new EventHandler(timer_报文_Tick);
            timer_报文.Interval = TimeSpan.FromMilliseconds(500);

            // Binding the collection lets the refill in the drop-down handler show up in the list
            // without resetting ItemsSource.
            ComboBox_基准.ItemsSource = 所选设备列表;
            委托_更新 += new 委托_更新UI(upComboBoxStr);

        }
        /// <summary>
        /// The string argument is not used; the collection is refilled from Global.mClass_设备树 for
        /// the currently selected tree node.
        /// </summary>
        private void upComboBoxStr(string str)
        {
            Global.mClass_设备树.返回设备(Global.mXmlElement_当前节点, 所选设备列表 );
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }
        Class_串口 mClass_串口 = new Class_串口(); 
        void timer_Tick(object sender, EventArgs e)
        {

           

        }
        /// <summary>
        /// Second half of an alignment: once every follower has confirmed stroke deletion, a Hall
        /// count read is queued for each follower into the list for the current position, and the
        /// send timer restarts in the 读取霍尔数 state. The counters are reset so the new step starts at
        /// device 0 with no passes spent.
        /// </summary>
        private void 删除行程后()
        {
            重发次数 = 0;
            发送序号 = 0;
            foreach (Class_设备 设备 in 设备列表)
            {
                // Reads 4 bytes from register 12 (0x0C), the window that 报文处理 decodes as a 32-bit
                // Hall count.
                Class_IX报文 报文 = Class_IX485协议.读命令(设备, 12, 4);
                if (读霍尔_序号 == 1)
                {
                    报文.str描述 += "上部读霍尔数";
                    // The list is not cleared here, so a device that already has an entry from an
                    // earlier alignment keeps it and 添加报文 skips the new one.
                    添加报文(List_读取上部霍尔数报文,报文);
                }
                if (读霍尔_序号 == 2)
                {
                    报文.str描述 += "中部读霍尔数";
                    添加报文(List_读取中部霍尔数报文,报文);
                }
                if (读霍尔_序号 == 3) 
                {
                    报文.str描述 += "下部读霍尔数";
                    添加报文(List_读取下部霍尔数报文, 报文);
                }
            }
            当前状态 = 状态_类型.读取霍尔数;
            timer_报文.IsEnabled = true;

        }
        /// <summary>
        /// Per-step send queues. timer_报文_Tick indexes each one with 发送序号, a position in 设备列表, so
        /// each queue must hold one entry per device in 设备列表 order.
        /// </summary>
        List<Class_IX报文> List_删除行程报文 = new List<Class_IX报文>();
        List<Class_IX报文> List_读取上部霍尔数报文 = new List<Class_IX报文>();
        List<Class_IX报文> List_读取中部霍尔数报文 = new List<Class_IX报文>();
        List<Class_IX报文> List_读取下部霍尔数报文 = new List<Class_IX报文>();
        List<Class_IX报文> List_修改行程报文 = new List<Class_IX报文>();
        public DispatcherTimer timer_报文 = new DispatcherTimer();
        /// <summary>
        /// Position being aligned: 1 upper, 2 middle, 3 lower, taken from the alignment button's
        /// Tag; it picks the queue, the done flag and the button in every step.
        /// </summary>
        private int 读霍尔_序号 = 0;//0,1,2,3
        private int 读实际_序号 = 0;
        /// <summary>
        /// Position whose corrected stroke is being written, 1 to 3, set by the three 修正行程 buttons.
        /// </summary>
        private int 修正行程_序号 = 0;
        /// <summary>
        /// Index in 设备列表 of the device the next tick sends to.
        /// </summary>
        private int 发送序号 = 0;
        /// <summary>
        /// Completed passes in the current step.
        /// </summary>
        private int 重发次数 = 0;
        /// <summary>
        /// Sends at most one message per tick, to the device at 发送序号, and only if that device has
        /// not yet reported the current step done. After the last device it wraps 发送序号 to 0 and
        /// ANDs every device's done flag. Replies are handled in 报文处理, so the flags reflect the
        /// replies that arrived before this check. With 3 devices and 500 ms ticks, one pass takes
        /// 1.5 s.
        /// </summary>
        void timer_报文_Tick(object sender, EventArgs e)//对发送通道报文处理
        {
            // With no followers the timer stops, and the range test below also fails, so the tick
            // does nothing.
            if (设备列表 == null || 设备列表.Count == 0) timer_报文.IsEnabled = false;
            if (发送序号 < 设备列表.Count)//需要发送的设备索引未超出范围
            {
                // 无 stops the timer; none of the branches below match it.
                if (当前状态 == 状态_类型.无)
                {
                    timer_报文.IsEnabled = false;
                }

                if (当前状态 == 状态_类型.删除行程)
                {

                    // Devices that have already acknowledged are skipped, but the tick still
                    // advances 发送序号.
                    if (!设备列表[发送序号].删除行程完成)
                    {
                        Global.mWindow_Main.发送报文到串口(List_删除行程报文[发送序号]);
                    }
                    if (++发送序号 == 设备列表.Count)
                    {
                        发送序号 = 0;
                        bool 成功 = true;
                        foreach (Class_设备 设备 in 设备列表)
                        {
                            成功 &= 设备.删除行程完成;
                        }
                        // 重发次数 counts finished passes. After passes 1 to 5 it holds 1 to 5, so the
                        // pass either ends the step on success or leaves the timer running. The
                        // sixth finished pass makes it 6, above 尝试次数, and goes to the failure
                        // branch whatever the flags say.
                        if (++重发次数 <= 尝试次数)
                        {
                            if (成功)
                            {
                                timer_报文.IsEnabled = false;
                                重发次数 = 0;
                                // The timer is stopped first; 删除行程后 switches to 读取霍尔数 and starts
                                // the timer again with fresh counters.
                                删除行程后();
                            }
                            else
                            {
                                timer_报文.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // Out of passes: stop, and re-enable the alignment button for the
                            // position so the user can retry.
                            timer_报文.IsEnabled = false;
                            重发次数 = 0;
                            if(读霍尔_序号==1) Button_上部对齐.IsEnabled = true;
                            if(读霍尔_序号==2) Button_中部对齐.IsEnabled = true;
                            if (读霍尔_序号 == 3) Button_下部对齐.IsEnabled = true;
                        }
                    }
                }
                // The three positions run the same pass logic against their own queue and done
                // flag. On success only a message box is shown, and the alignment button stays
                // disabled.
                if (当前状态 == 状态_类型.读取霍尔数)
                {
                    if (读霍尔_序号 == 1)
                    {
                        if (!设备列表[发送序号].读取上部霍尔数完成)
                        {
                            Global.mWindow_Main.发送报文到串口(List_读取上部霍尔数报文[发送序号]);
                        }
                        if (++发送序号 == 设备列表.Count)
                        {
                            发送序号 = 0;
                            bool 成功 = true;
                            foreach (Class_设备 设备 in 设备列表)
                            {
                                成功 &= 设备.读取上部霍尔数完成;
                            }
                            if (++重发次数 <= 尝试次数)
                            {
                                if (成功)
                                {
                                    timer_报文.IsEnabled = false;
                                    重发次数 = 0;
                                    MessageBox.Show(Application.Current.FindResource("上部对齐成功").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                else
                                {
                                    timer_报文.IsEnabled = true;
                                }
                            }
                            else
                            {
                                timer_报文.IsEnabled = false;
                                重发次数 = 0;
                                Button_上部对齐.IsEnabled = true;
                                MessageBox.Show(Application.Current.FindResource("上部对齐失败").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                    if (读霍尔_序号 == 2)
                    {
                        if (!设备列表[发送序号].读取中部霍尔数完成)
                        {
                            Global.mWindow_Main.发送报文到串口(List_读取中部霍尔数报文[发送序号]);
                        }
                        if (++发送序号 == 设备列表.Count)
                        {
                            发送序号 = 0;
                            bool 成功 = true;
                            foreach (Class_设备 设备 in 设备列表)
                            {
                                成功 &= 设备.读取中部霍尔数完成;
                            }
                            if (++重发次数 <= 尝试次数)
                            {
                                if (成功)
                                {
                                    timer_报文.IsEnabled = false;
                                    重发次数 = 0;
                                    MessageBox.Show(Application.Current.FindResource("中部对齐成功").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                else
                                {
                                    timer_报文.IsEnabled = true;
                                }
                            }
                            else
                            {
                                timer_报文.IsEnabled = false;
                                重发次数 = 0;
                                Button_中部对齐.IsEnabled = true;
                                MessageBox.Show(Application.Current.FindResource("中部对齐失败").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                    if (读霍尔_序号 == 3)
                    {
                        if (!设备列表[发送序号].读取下部霍尔数完成)
                        {
                            Global.mWindow_Main.发送报文到串口(List_读取下部霍尔数报文[发送序号]);
                        }
                        if (++发送序号 == 设备列表.Count)
                        {
                            发送序号 = 0;
                            bool 成功 = true;
                            foreach (Class_设备 设备 in 设备列表)
                            {
                                成功 &= 设备.读取下部霍尔数完成;
                            }
                            if (++重发次数 <= 尝试次数)
                            {
                                if (成功)
                                {
                                    timer_报文.IsEnabled = false;
                                    重发次数 = 0;
                                    MessageBox.Show(Application.Current.FindResource("下部对齐成功").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                                }
                                else
                                {
                                    timer_报文.IsEnabled = true;
                                }
                            }
                            else
                            {
                                timer_报文.IsEnabled = false;
                                重发次数 = 0;
                                Button_下部对齐.IsEnabled = true;
                                MessageBox.Show(Application.Current.FindResource("下部对齐失败").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                }
                // Sends the corrected-stroke writes queued by a 修正行程 button; 修改行程完成 is set when a
                // synced follower's write reply arrives.
                if (当前状态 == 状态_类型.修改行程)
                {
                    if (!设备列表[发送序号].修改行程完成)
                    {
                        Global.mWindow_Main.发送报文到串口(List_修改行程报文[发送序号]);
                    }
                    if (++发送序号 == 设备列表.Count)
                    {
                        发送序号 = 0;
                        bool 成功 = true;
                        foreach (Class_设备 设备 in 设备列表)
                        {
                            成功 &= 设备.修改行程完成;
                        }
                        if (++重发次数 <= 尝试次数)
                        {
                            if (成功)
                            {
                                timer_报文.IsEnabled = false;
                                重发次数 = 0;
                                // 修正行程_序号 picks which success text is shown; the set button stays
                                // disabled on success.
                                if (修正行程_序号 == 1) MessageBox.Show(Application.Current.FindResource("设置上成功").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                                if (修正行程_序号 == 2) MessageBox.Show(Application.Current.FindResource("设置中成功").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                                if (修正行程_序号 == 3) MessageBox.Show(Application.Current.FindResource("设置下成功").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else
                            {
                                timer_报文.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // On failure the set button for the position is re-enabled and the
                            // matching failure text is shown.
                            timer_报文.IsEnabled = false;
                            重发次数 = 0;
                            if (修正行程_序号 == 1)
                            {
                                Button_设置上.IsEnabled = true;
                                MessageBox.Show(Application.Current.FindResource("设置上失败").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            if (修正行程_序号 == 2)
                            {
                                Button_设置中.IsEnabled = true;
                                MessageBox.Show(Application.Current.FindResource("设置中失败").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            if (修正行程_序号 == 3)
                            {
                                Button_设置下.IsEnabled = true;
                                MessageBox.Show(Application.Current.FindResource("设置下失败").ToString(), Application.Current.FindResource("提示").ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            }

                        }
                    }
                }

            }
        }




        /// <summary>
        /// Received messages arrive by assignment to this page's Tag. Only a value whose runtime
        /// type is exactly Class_IX报文 goes to 报文处理, so a subclass instance would be ignored.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)//接收报文处理
        {
            base.OnPropertyChanged(e);

            if (e.Property == Page.TagProperty)
            {
                Object o = this.GetValue(Page.TagProperty);
                if (o.GetType().Equals(typeof(Class_IX报文)))
                {
                    报文处理((Class_IX报文)o);
                }
            }
        }
        private void 更新状态UI()
        {

        }
        /// <summary>
        /// Linear search of 设备列表 by address. It returns the first match, or null for an unknown
        /// address or an empty list; the reference is not in 设备列表, so it is never returned.
        /// </summary>
        private Class_设备 返回当前报文设备(Class_IX报文 mClass_报文)
        {
            if (设备列表 != null && 设备列表.Count > 0)
            {
                foreach (Class_设备 设备 in 设备列表)
                {
                    if (设备.地址 == mClass_报文.器件地址)
                    {
                        return 设备;
                    }
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Buffer for rebuilding read replies, with offset 0 at Class_IX485协议.读_起始地址. It is shared
        /// by the reference and every follower, so a decode uses whatever bytes the latest replies
        /// left in it.
        /// </summary>
        byte[] tmpBuf = new byte[16];

        /// <summary>
        /// Checks that a read reply can be copied into tmpBuf before 报文处理 indexes it.
        /// </summary>
        private bool 读数据在范围内(Class_IX报文 mClass_报文)
        {
            if (mClass_报文.数据 == null || mClass_报文.数据.Length < 2) return false;
            // Reply layout: 数据[0] is the start address, 数据[1] the byte count, and the bytes follow
            // from index 2.
            int i地址 = mClass_报文.数据[0];
            int i长度 = mClass_报文.数据[1];
            // Addresses before the window pass without size checks; neither copy branch in 报文处理
            // writes tmpBuf for them.
            if (i地址 < Class_IX485协议.读_起始地址) return true;
            int i偏移 = i地址 - Class_IX485协议.读_起始地址;
            // Example: window start 0x10, reply address 0x13 and length 2 give offset 3; 3 + 2 = 5
            // fits in 16 bytes, and the payload must hold at least 4 bytes.
            return i偏移 + i长度 <= tmpBuf.Length && 2 + i长度 <= mClass_报文.数据.Length;
        }
        
        /// <summary>
        /// An empty list gives false; otherwise every device's 同步完成 is ANDed, so one unsynced
        /// follower makes the result false.
        /// </summary>
        private bool 全部同步完成()
        {
            bool 全部同步完成 = true;
            if (设备列表 != null)
            {
                if (设备列表.Count == 0) 全部同步完成 = false;
                foreach (Class_设备 设备 in 设备列表)
                {
                    全部同步完成 &= 设备.同步完成;
                }
            }
            return 全部同步完成;
        }
        private 状态_类型 当前状态 = 状态_类型.无;
        /// <summary>
        /// Adds the message only if no entry in the list already targets the same 器件地址, which keeps
        /// at most one message per device in each queue.
        /// </summary>
        private void 添加报文(List<Class_IX报文> mClass报文列表, Class_IX报文 mClass报文)
        {
            bool 添加 = false;
            foreach (Class_IX报文 报文 in mClass报文列表)
            {
                if (报文.器件地址 == mClass报文.器件地址)
                {
                    添加 = true;
                }
            }
            if (!添加)
            {
                mClass报文列表.Add(mClass报文);
            }
        }
        /// <summary>
        /// Handles one received message. Replies from the reference fill tmpBuf and, once the
        /// window is complete, decode its reading; the 0x10 actual-stroke reading starts the
        /// alignment steps. Replies from followers set the done flags that timer_报文_Tick checks,
        /// and their Hall counts lead to the KDL write.
        /// </summary>
        public void 报文处理(Class_IX报文 mClass_报文)//接收报文处理
        {
            if (mClass_报文 != null)
            {
            	
                if (mClass_报文.器件地址 == Global.mClass_当前设备.地址)
                {
                    更新状态UI();
                }
                
            }
            // Both branches below need a reference. Replies from the reference feed its readings,
            // and replies from the followers track their progress through the steps.
            if (mClass_报文 != null && mClass_基准设备 != null)
            {
                if (mClass_报文.器件地址 == mClass_基准设备.地址)
                {
                    if (mClass_报文.命令 == Class_IX报文.命令_读)
                    {
                        // Drops replies whose window cannot fit in tmpBuf or whose payload is
                        // shorter than its declared length.
                        if (!读数据在范围内(mClass_报文)) return;
                        byte i地址 = mClass_报文.数据[0];
                        byte i长度 = mClass_报文.数据[1];
                        // A reply that starts at the window start is copied from tmpBuf[0].
                        if (i地址 == Class_IX485协议.读_起始地址)
                        {
                            for (int i = 0; i < i长度; i++)
                            {
                                tmpBuf[i] = mClass_报文.数据[2 + i];
                            }

                        }
                        else if (i地址 > Class_IX485协议.读_起始地址 && i地址 + i长度 == Class_IX485协议.读_起始地址 + Class_IX485协议.读_长度)
                        {
                            // A reply that starts inside the window is copied at its offset, but
                            // only when it ends exactly at the window end. Example: with window
                            // 0x10 and length 5, a reply at 0x13 with length 2 fills tmpBuf[3] and
                            // tmpBuf[4].
                            for (int i = 0; i < i长度; i++)
                            {
                                tmpBuf[i地址 - Class_IX485协议.读_起始地址 + i] = mClass_报文.数据[2 + i];
                            }
                        }
                        // Decoding runs only once a reply that reaches the window end has arrived.
                        // One reply at 0x10 with length 5, or one at 0x10 with length 3 followed
                        // by one at 0x13 with length 2, both decode on the reply that ends at
                        // 0x15.
                        if (i地址 + i长度 == Class_IX485协议.读_起始地址 + Class_IX485协议.读_长度)
                        {
                            // The decoder is chosen by Class_IX485协议.读_起始地址, not by the address in
                            // this reply.
                            if (Class_IX485协议.读_起始地址 == 0x02)
                            {
                                // tmpBuf[0] is a byte, so only values above 100 are rejected
                                // before the slider moves.
                                if (tmpBuf[0] <= 100 && tmpBuf[0] >= 0)
                                {
                                    Slider_百分比.Value = tmpBuf[0];
                                }
                            }
                            if (Class_IX485协议.读_起始地址 == 0x0c)//读霍尔数
                            {
                                // Big-endian 32-bit value from tmpBuf[0..3]: bytes 00 00 01 2C
                                // give 300.
                                int i霍尔数 = tmpBuf[0];
                                i霍尔数 <<= 8;
                                i霍尔数 |= tmpBuf[1];
                                i霍尔数 <<= 8;
                                i霍尔数 |= tmpBuf[2];
                                i霍尔数 <<= 8;
                                i霍尔数 |= tmpBuf[3];

                                mClass_基准设备.更新霍尔数(i霍尔数, 读霍尔_序号);
                            }
                            if (Class_IX485协议.读_起始地址 == 0x10)//读实际值
                            {
                                int i实际 = tmpBuf[0];
                                i实际 <<= 8;
                                i实际 |= tmpBuf[1];
                                i实际 <<= 8;
                                i实际 |= tmpBuf[2];
                                i实际 <<= 8;
                                i实际 |= tmpBuf[3];
                                // The same big-endian assembly, then halved: bytes 00 00 03 E8
                                // give 1000, so d实际 is 500.0.
                                double d实际 = i实际;
                                d实际 /= 2;
                                // The result of 更新实际行程 chooses the path. False queues a stroke
                                // deletion (control 0x07) on every follower before the Hall reads,
                                // and true goes straight to the Hall reads. Either way d实际 is
                                // stored as each follower's stroke for the current position.
                                if (!mClass_基准设备.更新实际行程(d实际, 读霍尔_序号))
                                {

                                    foreach (Class_设备 设备 in 设备列表)
                                    {
                                        if (读霍尔_序号 == 1)
                                        {
                                            设备.上行程 = d实际;
                                        }
                                        if (读霍尔_序号 == 2)
                                        {
                                            设备.中行程 = d实际;
                                        }
                                        if (读霍尔_序号 == 3)
                                        {
                                            设备.下行程 = d实际;
                                        }

                                        // Its acknowledgement is recognised in the follower branch
                                        // by 数据[0] == 0x07, which sets 删除行程完成.
                                        Class_IX报文 报文 = Class_IX485协议.控制命令(设备, 0x07, null);
                                        报文.str描述 += "删除行程";
                                        添加报文(List_删除行程报文,报文);
                                    }

                                    // Counters are reset so the first tick starts the deletion
                                    // step at device 0.
                                    重发次数 = 0;
                                    发送序号 = 0;
                                    mClass_基准设备.删除行程 = true;
                                    当前状态 = 状态_类型.删除行程;
                                    timer_报文.IsEnabled = true;
                                    if (读霍尔_序号 == 1)
                                    {
                                        Button_上部对齐.IsEnabled = false;
                                    }
                                    if (读霍尔_序号 == 2)
                                    {
                                        Button_中部对齐.IsEnabled = false;
                                    }
                                    if (读霍尔_序号 == 3)
                                    {
                                        Button_下部对齐.IsEnabled = false;
                                    }
                                }
                                else
                                {
                                    // Queues a Hall count read for each follower, as 删除行程后 does.
                                    foreach (Class_设备 设备 in 设备列表)
                                    {
                                        Class_IX报文 报文 = Class_IX485协议.读命令(设备, 12, 4);
                                        if (读霍尔_序号 == 1)
                                        {
                                            设备.上行程 = d实际;
                                            报文.str描述 += "上部读霍尔数";
                                            添加报文(List_读取上部霍尔数报文,报文);
                                        }
                                        if (读霍尔_序号 == 2) 
                                        {
                                            设备.中行程 = d实际;
                                            报文.str描述 += "中部读霍尔数";
                                            添加报文(List_读取中部霍尔数报文, 报文);
                                        }
                                        if (读霍尔_序号 == 3) 
                                        {
                                            设备.下行程 = d实际;
                                            报文.str描述 += "下部读霍尔数";
                                            添加报文(List_读取下部霍尔数报文, 报文);
                                        }
                                    }
                                    重发次数 = 0;
                                    发送序号 = 0;
                                    当前状态 = 状态_类型.读取霍尔数;
                                    timer_报文.IsEnabled = true;
                                    if (读霍尔_序号 == 1) Button_上部对齐.IsEnabled = false;
                                    if (读霍尔_序号 == 2) Button_中部对齐.IsEnabled = false;
                                    if (读霍尔_序号 == 3) Button_下部对齐.IsEnabled = false;
                                }
                            }
                            // Copies the five value bytes 数据[2..6] into a local array; the length
                            // test guarantees that index 6 exists.
                            if (Class_IX485协议.读_起始地址 == 0x14 && mClass_报文.数据.Length >= 7)//同步值
                            {
                                byte[] tmpBuf1 = { mClass_报文.数据[2], mClass_报文.数据[3], mClass_报文.数据[4], mClass_报文.数据[5], mClass_报文.数据[6] };
                            }
                            if (Class_IX485协议.读_起始地址 == 0x30)//读KDL
                            {
                                // Example: tmpBuf 00 00 00 02 05 DC 01 2C gives K = 2, D = 1500
                                // and L = 300.
                                K = tmpBuf[0];
                                K <<= 8;
                                K |= tmpBuf[1];
                                K <<= 8;
                                K |= tmpBuf[2];
                                K <<= 8;
                                K |= tmpBuf[3];

                                D = tmpBuf[4];
                                D <<= 8;
                                D |= tmpBuf[5];

                                L = tmpBuf[6];
                                L <<= 8;
                                L |= tmpBuf[7];


                                a = K;
                                b = D;
                                c = L;

                                // Continuing the example: a = 1 / 64 = 0.015625, b = 1.5 and c =
                                // 150. K = 0 makes 32 * a zero, and this double division gives
                                // positive infinity rather than throwing.
                                a = 1 / (32 * a);
                                b /= 1000;
                                c /= 2;

                            }
                        }
                    }
                    // Write replies from the reference are matched on 数据[0] and update
                    // Global.mClass_当前设备 with the value re-read from the matching text box;
                    // Double.Parse throws if that text is not a number.
                    if (mClass_报文.命令 == Class_IX报文.命令_写)
                    {
                        if (mClass_报文.数据[0] == 0x60)//上修正行程
                        {
                            Global.mClass_当前设备.更新修正行程(Double.Parse(TextBox_上.Text), 1);
                        }
                        if (mClass_报文.数据[0] == 0x68)//中修正行程
                        {
                            Global.mClass_当前设备.更新修正行程(Double.Parse(TextBox_中.Text), 2);
                        }
                        if (mClass_报文.数据[0] == 0x64)//下修正行程
                        {
                            Global.mClass_当前设备.更新修正行程(Double.Parse(TextBox_下.Text), 3);
                        }
                    }
                }
                else
                {
                    // Replies from followers; an address not in 设备列表 gives null, and the reply is
                    // ignored.
                    Class_设备 设备 = 返回当前报文设备(mClass_报文);
                    // Until a follower is synced it takes part in alignment: Hall count reads, the
                    // KDL write and stroke deletion. Once synced it only accepts the
                    // corrected-stroke write.
                    if (设备 != null && 设备.同步完成 == false)
                    {
                        if (mClass_报文.命令 == Class_IX报文.命令_读)
                        {
                            if (!读数据在范围内(mClass_报文)) return;
                            byte i地址 = mClass_报文.数据[0];
                            byte i长度 = mClass_报文.数据[1];
                            if (i地址 == Class_IX485协议.读_起始地址)
                            {
                                for (int i = 0; i < i长度; i++)
                                {
                                    tmpBuf[i] = mClass_报文.数据[2 + i];
                                }

                            }
                            else if (i地址 > Class_IX485协议.读_起始地址 && i地址 + i长度 == Class_IX485协议.读_起始地址 + Class_IX485协议.读_长度)
                            {
                                for (int i = 0; i < i长度; i++)
                                {
                                    tmpBuf[i地址 - Class_IX485协议.读_起始地址 + i] = mClass_报文.数据[2 + i];
                                }
                            }
                            if (i地址 + i长度 == Class_IX485协议.读_起始地址 + Class_IX485协议.读_长度)
                            {
                                // Here the decoder keys on the reply's own start address, 数据[0],
                                // rather than on Class_IX485协议.读_起始地址.
                                if (mClass_报文.数据[0] == 0x0C)//读霍尔数
                                {
                                    int i霍尔数 = tmpBuf[0];
                                    i霍尔数 <<= 8;
                                    i霍尔数 |= tmpBuf[1];
                                    i霍尔数 <<= 8;
                                    i霍尔数 |= tmpBuf[2];
                                    i霍尔数 <<= 8;
                                    i霍尔数 |= tmpBuf[3];

                                    // Sets the done flag that the timer ANDs for this position.
                                    if (读霍尔_序号 == 1) 
                                    {
                                        设备.读取上部霍尔数完成 = true;
                                    }
                                    if (读霍尔_序号 == 2)
                                    {
                                        设备.读取中部霍尔数完成 = true;
                                    }
                                    if (读霍尔_序号 == 3)
                                    {
                                        设备.读取下部霍尔数完成 = true;
                                    }
                                    设备.更新霍尔数(i霍尔数, 读霍尔_序号);

                                    // 写入KDL is called only when 计算KDL reports success; the reply
                                    // to that write, with window 0x30, marks the device as synced.
                                    if (设备.计算KDL())
                                    {
                                        设备.写入KDL(设备);
                                    }
                                }
                            }
                        }//if (mClass_报文.命令 == Class_IX报文.命令_读)
                        if (mClass_报文.命令 == Class_IX报文.命令_写)
                        {
                            // Keyed on the protocol's 写_起始地址, not on anything in the reply.
                            if (Class_IX485协议.写_起始地址 == 0x30)
                            {
                                设备.同步完成 = true;
                                // The set buttons unlock only once every follower is synced.
                                if (全部同步完成())
                                {
                                    Button_设置上.IsEnabled = true;
                                    Button_设置中.IsEnabled = true;
                                    Button_设置下.IsEnabled = true;
                                }
                            }// if (Class_IX485协议.写_起始地址 == 0x30)
                             
                        }//if (mClass_报文.命令 == Class_IX报文.命令_写)
                        if (mClass_报文.命令 == Class_IX报文.命令_控制)
                        {
                            // Acknowledges the deletion queued with control 0x07, so the timer
                            // stops resending to this device.
                            if (mClass_报文.数据[0] == 0x07)//删除行程
                            {
                                设备.删除行程完成 = true;
                            }
                        }//if (mClass_报文.命令 == Class_IX报文.命令_控制)
                    }//if (设备 != null && 设备.同步完成 == false)
                    else if (设备 != null && 设备.同步完成 == true)
                    {
                        if (mClass_报文.命令 == Class_IX报文.命令_写)
                        {
                            // Each window maps to a position: 0x60 upper, 0x68 middle, 0x64 lower,
                            // as in the reference branch. The done flag is set before Double.Parse
                            // runs, so text that fails to parse still leaves the write counted as
                            // done.
                            if(Class_IX485协议.写_起始地址 == 0x60)
                            {
                                设备.修改行程完成 = true;
                                设备.更新修正行程(Double.Parse(TextBox_上.Text), 1);
                            }
                            if (Class_IX485协议.写_起始地址 == 0x68)
                            {
                                设备.修改行程完成 = true;
                                设备.更新修正行程(Double.Parse(TextBox_中.Text), 2);
                            }
                            if (Class_IX485协议.写_起始地址 == 0x64)
                            {
                                设备.修改行程完成 = true;
                                设备.更新修正行程(Double.Parse(TextBox_下.Text), 3);
                            }
                        }
                        
                    }
                }
            }
        }
        /// <summary>
        /// Parses a text reading: for ":a1.25m", 'm' is at index 6, so the substring from index 2
        /// with length 4 is "1.25".
        /// </summary>
        private void 串口数据接收(byte[] bs)
        {
            string s = System.Text.Encoding.Default.GetString(bs);
            if (s.StartsWith(":"))
            {
                int i = s.IndexOf('m');
                if (i == -1)
                {
                    return;
                }
                string s1 = s.Substring(2, i - 2);
                // double.Parse then scaling by 1000 turns "1.25" into 1250.
                double d接收数值 = double.Parse(s1);
                d接收数值 *= 1000;
                
                读实际_序号 = 0;


            }
        }

        public void 指定模块(Class_设备 模块)
        {

        }
        #region 控制指令按钮
        /// <summary>
        /// The button's Tag holds the command as text: the first two characters give the function
        /// code and the rest the data bytes, both converted by Class_常用. The command goes to
        /// Global.mClass_当前设备.
        /// </summary>
        private void 控制按钮_Click(object sender, RoutedEventArgs e)
        {
            Object o = (sender as Button).Tag;
            if (o != null)
            {
                string str = (string)o;
                byte b功能码 = Class_常用.得到_Byte(str.Substring(0, 2));
                byte[] data = Class_常用.得到_串行数据(str.Substring(2));
                Class_IX报文 报文 = Class_IX485协议.控制命令(Global.mClass_当前设备, b功能码, data);
                报文.str描述 += (sender as Button).Content;
                
                Global.mWindow_Main.发送报文到串口(报文);
            }
        }
        private void Slider_百分比及角度_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The casts truncate the slider values: 37.8 becomes 37.
            byte 百分比 = (byte)(Slider_百分比.Value);
            byte 角度 = (byte)(Slider_角度.Value);
            // Control 4 carries both bytes in one message, percentage first.
            Class_IX报文 报文 = Class_IX485协议.控制命令(Global.mClass_当前设备, 4, new byte[] { 百分比, 角度 });
            报文.str描述 += "百分比及角度";
            Global.mWindow_Main.发送报文到串口(报文);

        }
        
        private void TextBox_输入_PreviewTouchDown(object sender, TouchEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// The Tag value becomes both position indexes. Values 1 to 3 send a read of the
        /// reference's actual stroke, and 4 only sets the indexes.
        /// </summary>
        private void Button读霍尔数_Click(object sender, RoutedEventArgs e)
        {
            Object o = (sender as Button).Tag;
            if (o != null && mClass_基准设备 != null)
            {
                byte k = Class_常用.得到_Byte((string)o);
                读霍尔_序号 = k;
                读实际_序号 = k;
                if (k != 4)
                {

                    string 描述="";
                    switch (k)
                    {
                        case 1: 描述 = "上部读实际值"; break;
                        case 2: 描述 = "中部读实际值"; break;
                        case 3: 描述 = "下部读实际值"; break;
                    }
                    // The 5-byte read at 0x10 comes back to 报文处理, whose 0x10 branch starts the
                    // alignment sequence for the position set above.
                    Class_IX报文 报文 = Class_IX485协议.读命令(mClass_基准设备, 0x10, 5);
                    报文.str描述 += 描述;
                    Global.mWindow_Main.发送报文到串口(报文);
                }
            }

        }

        private void TextBox计算KDL_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// The reply is decoded into K, D and L only when it comes from the reference device,
        /// because 报文处理 decodes reads from the reference only.
        /// </summary>
        private void Button读KDL_Click(object sender, RoutedEventArgs e)
        {
            Class_IX报文 报文 = Class_IX485协议.读命令(Global.mClass_当前设备, 0x30, 8);
            报文.str描述 += "读KDL";
            Global.mWindow_Main.发送报文到串口(报文);
        }

        /// <summary>
        /// The done flags and send counters are reset before the text is parsed. If the number
        /// cannot be parsed, nothing is queued, the timer is stopped and the error is shown.
        /// </summary>
        private void Button_修正行程上_Click(object sender, RoutedEventArgs e)
        {
            List_修改行程报文.Clear();
            foreach (Class_设备 设备 in 设备列表)
            {
                设备.修改行程完成 = false;
            }
            重发次数 = 0;
            发送序号 = 0;
            // Selects the upper texts and button in the timer's 修改行程 branch.
            修正行程_序号 = 1;
            try
            {
                double d = Double.Parse(TextBox_上.Text);
            
                if (设备列表 != null && 设备列表.Count > 0)
                {
                    foreach (Class_设备 设备 in 设备列表)
                    {
                        // Each device is handed the shared queue to fill; the timer later indexes
                        // that queue by the device's position in 设备列表.
                        设备.修正行程_上(d,设备,List_修改行程报文);   
                    }
                    // With no followers, nothing is queued and neither the state nor the timer
                    // changes.
                    当前状态 = 状态_类型.修改行程;
                    timer_报文.IsEnabled = true;
                    Button_设置上.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                // The queue is already cleared, so the timer must not go on sending from it.
                timer_报文.IsEnabled = false;
                MessageBox.Show(ex.Message, Application.Current.FindResource("错误").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as the upper button with position 2; the reply handlers map window 0x68 to
        /// this position.
        /// </summary>
        private void Button_修正行程中_Click(object sender, RoutedEventArgs e)
        {
            List_修改行程报文.Clear();
            foreach (Class_设备 设备 in 设备列表)
            {
                设备.修改行程完成 = false;
            }
            重发次数 = 0;
            发送序号 = 0;
            修正行程_序号 = 2;
            try
            {
                double d = Double.Parse(TextBox_中.Text);

                if (设备列表 != null && 设备列表.Count > 0)
                {
                    foreach (Class_设备 设备 in 设备列表)
                    {
                        设备.修正行程_中(d, 设备, List_修改行程报文);   
                    }
                    当前状态 = 状态_类型.修改行程;
                    timer_报文.IsEnabled = true;
                    Button_设置中.IsEnabled = false;
                }
            }
            catch(Exception ex)
            {
                timer_报文.IsEnabled = false;
                MessageBox.Show(ex.Message, Application.Current.FindResource("错误").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow with position 3, matched in the reply handlers by window 0x64.
        /// </summary>
        private void Button_修正行程下_Click(object sender, RoutedEventArgs e)
        {
            List_修改行程报文.Clear();
            foreach (Class_设备 设备 in 设备列表)
            {
                设备.修改行程完成 = false;
            }
            重发次数 = 0;
            发送序号 = 0;
            修正行程_序号 = 3;
            try
            {
                double d = Double.Parse(TextBox_下.Text);
            
                if (设备列表 != null && 设备列表.Count > 0)
                {
                    foreach (Class_设备 设备 in 设备列表)
                    {
                        设备.修正行程_下(d, 设备, List_修改行程报文);
                    }
                    当前状态 = 状态_类型.修改行程;
                    timer_报文.IsEnabled = true;
                    Button_设置下.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                timer_报文.IsEnabled = false;
                MessageBox.Show(ex.Message, Application.Current.FindResource("错误").ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //遥控添删码
        private void Button_遥控添删码_Click(object sender, RoutedEventArgs e)
        {
            // Built directly from the current device's high and low address bytes rather than
            // through Class_IX485协议.
            Class_IX报文 报文 = new Class_IX报文(Global.mClass_当前设备.地址H, Global.mClass_当前设备.地址L, 0x00, 0x0c, new byte[] { 0x20 });
            报文.str描述 = "遥控添删码";
            Global.mWindow_Main.发送报文到串口(报文);
        }

        /// <summary>
        /// Choosing a reference restarts every step: queues are cleared, followers rebuilt,
        /// counters zeroed and the send timer stopped.
        /// </summary>
        private void ComboBox_基准_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Class_设备 selected = (Class_设备)ComboBox_基准.SelectedItem;
                if (selected != null)
                {
                    // Cleared so that entries for the old followers cannot be sent at the new
                    // list's positions.
                    List_删除行程报文.Clear();
                    List_读取上部霍尔数报文.Clear();
                    List_读取中部霍尔数报文.Clear();
                    List_读取下部霍尔数报文.Clear();
                    List_修改行程报文.Clear();

                    mClass_基准设备 = selected;
                    设备列表 = 所选设备列表.ToList();
                    // The reference is dropped from the copy, so every queue and every done-flag
                    // check covers followers only.
                    设备列表.Remove(mClass_基准设备);

                    DockPanel_行程相关.IsEnabled = true;
                    读霍尔_序号 = 0;
                    重发次数 = 0;
                    发送序号 = 0;
                    修正行程_序号 = 0;

                    // Stops any pass still running against the previous lists.
                    if (timer_报文 != null)
                    {
                        if (timer_报文.IsEnabled) timer_报文.IsEnabled = false;
                    }

                    // Alignment buttons are enabled, and the set buttons stay off until every
                    // follower is synced.
                    Button_上部对齐.IsEnabled = true;
                    Button_中部对齐.IsEnabled = true;
                    Button_下部对齐.IsEnabled = true;
                    Button_设置上.IsEnabled = false;
                    Button_设置中.IsEnabled = false;
                    Button_设置下.IsEnabled = false;
                }
                else
                {
                    // A null selection clears the reference, so 报文处理 ignores both reference and
                    // follower replies.
                    mClass_基准设备 = null;
                    DockPanel_行程相关.IsEnabled = false;
                    读霍尔_序号 = 0;
                    重发次数 = 0;
                    发送序号 = 0;
                    修正行程_序号 = 0;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a selected item that is not a Class_设备, falls back to no
                // reference and stops the timer.
                mClass_基准设备 = null;
                DockPanel_行程相关.IsEnabled = false;
                读霍尔_序号 = 0;
                重发次数 = 0;
                发送序号 = 0;
                修正行程_序号 = 0;
                if (timer_报文 != null)
                {
                    if (timer_报文.IsEnabled) timer_报文.IsEnabled = false;
                }
            }
           
        }

        /// <summary>
        /// Opening the drop-down resets every listed device with 恢复默认值, empties both lists and
        /// refills 所选设备列表 from the device tree.
        /// </summary>
        private void ComboBox_基准_DropDownOpened(object sender, EventArgs e)
        {
            if (所选设备列表 != null)
            {
                foreach (Class_设备 设备 in 所选设备列表)
                {
                    设备.恢复默认值();
                }
            }
            所选设备列表.Clear();
            设备列表.Clear();
            // Dispatcher.Invoke on the page's own thread runs 委托_更新 synchronously, so the list is
            // refilled before the drop-down shows.
            this.Dispatcher.Invoke(委托_更新, "");
        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {
        }
        
        private void 改地址_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Reads the current device's actual value; the reply is decoded only when that device is
        /// the reference.
        /// </summary>
        private void Button_读实际_Click(object sender, RoutedEventArgs e)
        {

            Class_IX报文 报文 = Class_IX485协议.读命令(Global.mClass_当前设备, 0x10, 5);
            报文.str描述 += "读实际值";
            Global.mWindow_Main.发送报文到串口(报文);
        }

        /// <summary>
        /// Reads the current device's sync value; the 0x14 branch in 报文处理 handles the reply when it
        /// comes from the reference.
        /// </summary>
        private void Button_读同步值_Click(object sender, RoutedEventArgs e)
        {
            Class_IX报文 报文 = Class_IX485协议.读命令(Global.mClass_当前设备, 0x14, 5);
            报文.str描述 += "读同步值";
            Global.mWindow_Main.发送报文到串口(报文);
        }
    }
}

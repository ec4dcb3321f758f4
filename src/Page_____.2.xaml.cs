/*
 * Uploads a HEX or BIN firmware image to the current device, either to the module or to the
 * baseboard, over a wired or a wireless link. 固件升级_开始 parses the file into mClass_Hex and starts
 * 固件升级_新 on a background thread. That thread steps through states by sending status strings to
 * 更新_UI信息 on the UI thread, which performs each step's serial I/O: entering upgrade mode,
 * reopening the port with this page's receive handler, and sending connect, data and end packets.
 * The receive handler 串口_数据接收处理_新 checks each reply's CRC and advances 升级状态 and 包索引, and the
 * worker thread polls those fields for progress, retries and timeouts. 包尺寸 and 已发包索引 are also
 * shared between the two threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using System.IO.Ports;
using System.Threading;

using Microsoft.Win32;


using GlobalDebug;

namespace TalleLia 
{
    /// <summary>
    /// Page_固件升级.xaml 的交互逻辑
    /// </summary>
	public partial class Page_固件升级 : Page
    {
        /// <summary>
        /// Holds the parsed image: 缓存 is indexed by the low 16 bits of each address, and the object
        /// supplies the start address, the packet count and each packet's address.
        /// </summary>
        Class_HexDo mClass_Hex = new Class_HexDo();
        /// <summary>
        /// Set by the file dialog and read by 固件升级_开始 when choosing the parser.
        /// </summary>
        string FileName;

        /// <summary>
        /// Set by the four upgrade buttons before each run; they choose framing in 发送数据至串口 and the
        /// steps taken in 更新_UI信息.
        /// </summary>
        bool Is升级底板 = false;
        bool Is无线升级 = false;

        /// <summary>
        /// Written by the worker thread and by the receive handler, and compared by string equality
        /// with the STATE constants. Only the connect, progress, sent and result states are ever
        /// stored here; the others only travel as UI messages.
        /// </summary>
        private string 升级状态;
        /// <summary>
        /// Each constant is both status text and a switch key in 更新_UI信息. Text after '&lt;' is
        /// ignored when matching, so "升级进度&lt;3/10&gt;" selects the progress case.
        /// </summary>
        const string STATE_封锁总线 = "封锁总线";
        const string STATE_模块重启 = "模块重启";
        const string STATE_开始升级 = "开始升级";

        const string STATE_尝试连接 = "尝试连接中";
        const string STATE_连接失败 = "连接失败,请重试";

        const string STATE_升级进度 = "升级进度";

        const string STATE_发送完成 = "数据发送完成";
        const string STATE_升级成功 = "升级成功";
        const string STATE_升级失败 = "升级失败,请重试";

        const string STATE_释放总线 = "升级结束";



        /// <summary>
        /// First byte of every upgrade packet; replies are recognized by FCODE_OK or FCODE_OVER in
        /// their first payload byte.
        /// </summary>
        const byte FCODE_MAC = 0xF8;

        const byte FCODE_ENTER = 0xF9;
        const byte FCODE_CONN = 0xFA;
        const byte FCODE_DAT = 0xFB;
        const byte FCODE_OK = 0xFC;
        const byte FCODE_NOK = 0xFD;
        const byte FCODE_OVER = 0xFE;

     	//用于发控制数据包
        ushort 已发包索引 = 0xFFFF;
        /// <summary>
        /// 包索引 is the packet to send next and is advanced only by the receive handler on a matching
        /// ack. 已发包索引 records the packet last sent, with 0xFFFF meaning none yet.
        /// </summary>
        ushort 包索引 = 0;

        /// <summary>
        /// Data bytes per packet. It is reset to 256 at each start and halved during failed connect
        /// attempts unless 固定包大小 is set.
        /// </summary>
        ushort 包尺寸;

        /// <summary>
        /// False lets connect retries shrink the packet size; true keeps the size and fails after a
        /// countdown instead.
        /// </summary>
        bool 固定包大小 = false;

        //委托，提供子线程UPadate其他线程中的UI
        private delegate void 委托_更新UI(string str);
        /// <summary>
        /// Bound to 更新_UI信息 in the constructor; the worker thread raises it through
        /// Dispatcher.Invoke, so the handler always runs on the UI thread.
        /// </summary>
        private event 委托_更新UI 事件_更新UI;


		/// 构造函数，初始化UI,添加事件委托
        public Page_固件升级()
        {
            InitializeComponent();

            事件_更新UI +=new 委托_更新UI(更新_UI信息);
        }


        /// <summary>
        /// 下位机返回数据后，会进入报文处理，进行实时刷新页面内容
        /// </summary>

        public void 报文处理(Class_IX报文 mClass_报文)
        {
            // Handles replies to the two version buttons: a read reply fills the baseboard label
            // and a template-read reply fills the module label. In both cases data must start with
            // register 0xD0, and the bytes from index 2 on are decoded as ASCII.
            if (mClass_报文 != null)
                if (mClass_报文.器件地址 == Global.mClass_当前设备.地址)
                {
                    if (mClass_报文.命令 == Class_IX报文.命令_读)
                    {
                        if (mClass_报文.数据[0] == 0xD0)
                        {
                            // Skips the two leading data bytes, so a reply with 2 + 15 data bytes
                            // yields a 15-character version string.
                            byte[] 版本数据 = new byte[mClass_报文.数据.Length - 2];
                            for (int i = 2; i < mClass_报文.数据.Length; i++)
                            {
                                版本数据[i - 2] = mClass_报文.数据[i];
                            }

                            Label_底板版本号.Content = Encoding.ASCII.GetString(版本数据);
                        }
                    }

                    if (mClass_报文.命令 == Class_IX报文.命令_读模板)
                    {
                        if (mClass_报文.数据[0] == 0xD0)
                        {
                            byte[] 版本数据 = new byte[mClass_报文.数据.Length - 2];
                            for (int i = 2; i < mClass_报文.数据.Length; i++)
                            {
                                版本数据[i - 2] = mClass_报文.数据[i];
                            }

                            Label_模块版本号.Content = Encoding.ASCII.GetString(版本数据);
                        }
                    }
                }

        }


        /// <param name="设备"></param>
        public void 指定设备(Class_设备 设备)
        {
        }

#region 固件升级协议处理
        //单数据包
        void 发送数据包()
        {
            //包指令(251)+包起始地址(4B)+数据包大小(包尺寸)+CRC
            byte[] bs = new byte[包尺寸 + 6];
            // The layout is 1 code byte, a 4-byte address, 包尺寸 data bytes and 1 CRC byte, so 包尺寸 +
            // 6 bytes in total, e.g. 262 for 256-byte packets.
            bs[0] = FCODE_DAT;
            uint 包地址;
            包地址 = mClass_Hex.得到_包地址(包索引);

            // The address goes out big-endian, e.g. 0x08001900 becomes 08 00 19 00.
            bs[1] = (byte)((包地址 / 0x1000000) & 0xff);
            bs[2] = (byte)((包地址 / 0x10000) & 0xff);
            bs[3] = (byte)((包地址 / 0x100) & 0xff);
            bs[4] = (byte)((包地址 / 0x1) & 0xff);

            for (int i = 0; i < 包尺寸; i++)
            {
                // The buffer is indexed by the low 16 bits of the address, so packet address
                // 0x08001900 reads from 缓存[0x1900].
                int idx = (int)((包地址 & 0xffff) + i); //得到缓存中的偏移
                bs[i + 5] = mClass_Hex.缓存[idx];
            }

            // CRC8 covers every byte before the last one, and the result fills that last byte.
            byte crc = Class_常用.得到_Crc8(bs, 0, bs.Length - 1);
            bs[bs.Length - 1] = crc;

            发送数据至串口(bs); //发送			

            // Recorded after sending so the receive handler can check that the ack names this
            // packet's address.
            已发包索引 = 包索引;
        }
        void 发送结束包(uint StartAddr)
        {
            // Six bytes: FCODE_OVER, four address bytes written as zero, then a CRC8 over the
            // first five.
            byte[] bs = new byte[6];
            bs[0] = FCODE_OVER;
            bs[1] = 0;
            bs[2] = 0;
            bs[3] = 0;
            bs[4] = 0;

            byte crc = Class_常用.得到_Crc8(bs, 0, 5);
            bs[bs.Length - 1] = crc;

            发送数据至串口(bs); //发送
        }
        void 发送连接包(uint StartAddr, byte[] Mac, ushort PackSize, ushort PackCount)
        {
            // The layout is code, big-endian start address, target address bytes, big-endian
            // packet size and packet count, then CRC8 over everything before it. With 8 address
            // bytes, size 256 and 2 packets, the frame is 18 bytes ending 01 00 00 02 crc.
            List<byte> ls = new List<byte>();
            ls.Add(FCODE_CONN);
            ls.Add((byte)((StartAddr / 0x1000000) & 0xff));
            ls.Add((byte)((StartAddr / 0x10000) & 0xff));
            ls.Add((byte)((StartAddr / 0x100) & 0xff));
            ls.Add((byte)((StartAddr / 0x1) & 0xff));

            // A null target becomes eight 0xFF bytes, the broadcast target; otherwise every byte
            // of Mac is copied, so the frame length follows Mac's length.
            if (Mac == null)
            {
                ls.Add(0xff);
                ls.Add(0xff);
                ls.Add(0xff);
                ls.Add(0xff);
                ls.Add(0xff);
                ls.Add(0xff);
                ls.Add(0xff);
                ls.Add(0xff); //默认广播无线升级
            }
            else
            {
                foreach (byte d in Mac)
                {
                    ls.Add(d);
                }
            }
            // Size and count are sent high byte first, e.g. 256 becomes 01 00.
            ls.Add((byte)(PackSize / 256));
            ls.Add((byte)(PackSize % 256));
            ls.Add((byte)(PackCount / 256));
            ls.Add((byte)(PackCount % 256));
            byte crc = Class_常用.得到_Crc8(ls.ToArray());

            ls.Add(crc);

            发送数据至串口(ls.ToArray()); //发送			
        }
        #endregion


        /// <summary>
        /// 选择升级文件
        /// </summary>
        private void button_选择升级文件_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            
            dlg.Filter = "所有文件(*.*)|*.*|Program Files(*.hex,*.bin)|*.hex;*.bin";  //文件过滤器
            dlg.FilterIndex = 2;		//文件过滤器默认项2
            dlg.RestoreDirectory = true;	//退出时恢复打开文件对话框的默认目录


            // The page changes only when a file was actually chosen; cancelling keeps the previous
            // FileName.
            if (dlg.ShowDialog() == true)
            {
                FileName = dlg.FileName;

                label_提示信息.Content = FileName;

                // Files whose names begin with either of two fixed prefixes enable only the module
                // button; all other files enable only the wired baseboard button.
                if (dlg.SafeFileName.StartsWith(@"Ixvivia_RF868_RS485") || dlg.SafeFileName.StartsWith(@"Max_RF868_485"))
                {
                    button_固件升级1.IsEnabled = true;
                    Button升级底板.IsEnabled = false;
                }
                else
                {
                    button_固件升级1.IsEnabled = false;
                    Button升级底板.IsEnabled = true;
                }
            }


        }

        void 更新_UI信息(string str)
        {
            // The label shows the whole message, including any "<...>" suffix.
            label_提示信息.Content = str;

            switch (str.Split('<')[0])
            {
                // On a wired link this resets the progress bar and sends the upgrade command with
                // the device's MAC bytes through the main window; both branches build the same
                // frame. A wireless link does nothing here.
                case STATE_封锁总线:    //过程
                    progressBar_升级进度.Value = 0;
                    if(Is无线升级)
                    {
                    }else
                    {
                        Class_IX报文 mClass_报文;

                        if (Is升级底板) // 升级底板时
                            mClass_报文 = new Class_IX报文(Global.mClass_当前设备, Class_IX报文.命令_升级, Global.mClass_当前设备.MacDatas);
                        else // 升级模块时
                            mClass_报文 = new Class_IX报文(Global.mClass_当前设备, Class_IX报文.命令_升级, Global.mClass_当前设备.MacDatas);

                        mClass_报文.str描述 = "进入升级模式";
                        Global.mWindow_Main.发送报文到串口(mClass_报文);
                    }
                    break;

                case STATE_模块重启:            //过程
                    // Closes the main window's port so this page can reopen it with its own
                    // receive handler.
                    Global.mWindow_Main.串口_关闭();
                    break;

                case STATE_开始升级:            //过程
                    // Removing before adding keeps a single subscription when this step runs twice
                    // or when upgrades are repeated; the port is then reopened at a fixed 19200
                    // baud.
                    Global.mClass_串口.事件_串口数据接收 -= 串口_数据接收处理_新;
                    Global.mClass_串口.事件_串口数据接收 += new Class_串口.委托_串口数据接收(串口_数据接收处理_新);
                    Global.mClass_串口.打开串口(Global.mWindow_Main.comboBox_串口列表.Text, 19200);

                    if (Is无线升级)
                    {
                        byte[] bs = new byte[] {  //发送由上位机激活升级命令，底板才进入升级的阻塞状态
								    FCODE_ENTER,
								    0x00,0x00,0x00,0x00,
								    0xff,0xff,0xff,0xff,0xff,0xff,0xff,0xff,
								    0xaa
							  };
                        // The placeholder last byte is overwritten with the CRC8 of the bytes
                        // before it.
                        bs[bs.Length - 1] = Class_常用.得到_Crc8(bs, bs.Length - 1);
                        Global.mClass_串口.发送数据至串口(bs);
                    }
                    break;

                case STATE_尝试连接:          //过程
                    if (Is无线升级)
                    {
                        // A wireless link targets a fixed 8-byte address, while a wired link
                        // passes null to use the broadcast target.
                        发送连接包(mClass_Hex.起始包_地址, new byte[] { 0x82, 0x57, 0x2D, 0x98, 0x09, 0xF6, 0x00, 0x00 }, 包尺寸, mClass_Hex.包个数);
                    }
                    else
                    {
                        发送连接包(mClass_Hex.起始包_地址, null, 包尺寸, mClass_Hex.包个数);
                    }

                    break;

                case STATE_升级进度:          //过程
                    // Every progress message, including the retry messages that carry a counter
                    // suffix, sends the packet at the current 包索引 again.
                    progressBar_升级进度.Maximum = mClass_Hex.包个数;
                    progressBar_升级进度.Value = 包索引;

                    发送数据包();

                    break;

                case STATE_发送完成:            //过程
                    // Announces the end of the data once the receive handler reports that the last
                    // packet was acknowledged.
                    发送结束包(0x0);
                    break;
                //结果
                case STATE_连接失败:
                case STATE_升级失败:
                case STATE_升级成功:
                    // Any result closes this page's port; the release message that always follows
                    // reopens the main window's port for monitoring.
                    Global.mClass_串口.关闭串口();
                    break;
                case STATE_释放总线:
                    Global.mWindow_Main.串口_打开();  //做监视
                    break;


            }
        }

        void 发送数据至串口_处理(byte[] bs)
        {
            // This local shadows the 包尺寸 field; wireless chunks always hold at most 56 bytes,
            // whatever the firmware packet size is.
            int 包尺寸 = 56;
            int 索引 = 0;
            int 剩余 = 0;

            if (Is无线升级)
            {
                // Splits the frame into chunks, each with a 6-byte header. For a 68-byte frame:
                // total (68 + 55) / 56 = 2 chunks, chunk 0 carries 56 bytes with sequence 0, chunk
                // 1 carries 12 bytes with sequence 1, and byte 2 is always 56. An empty frame
                // sends nothing.
                while (true)
                {
                    剩余 = bs.Length - 索引;    //发送长度
                    if (剩余 > 包尺寸) 剩余 = 包尺寸;
                    if (剩余 == 0) break;

                    byte[] bs2 = new byte[剩余 + 6];

                    bs2[0] = 0x00;
                    bs2[1] = 0x02;           //常规无线数据
                    bs2[2] = (byte)(包尺寸); //总包长
                    bs2[3] = (byte)((bs.Length + 包尺寸 - 1) / 包尺寸); //总包数
                    bs2[4] = (byte)(索引 / 包尺寸);    //当前包序
                    bs2[5] = (byte)(剩余);         //当前数据长

                    for (int i = 0; i < 剩余; i++)
                    {
                        bs2[6 + i] = bs[索引 + i];
                    }
                    索引 += 剩余;

                    Global.mClass_串口.发送数据至串口(bs2); //发送

                    //单片机处理超时
                    Thread.Sleep(包尺寸 + 20);
                }
            }
            else
            {
                Global.mClass_串口.发送数据至串口(bs); //发送
            }
        }

        void 发送数据至串口(byte[] bs)
        {
            // Baseboard frames get a two-byte prefix: 0xD0 and then 0x1B for wireless or 0x1A for
            // wired.
            if (Is升级底板)
            {
                byte[] bs2 = new byte[bs.Length + 2]; //[0] = 0xd0
                bs2[0] = 0xD0;
                if (Is无线升级)
                    bs2[1] = 0x1B;
                else
                    bs2[1] = 0x1A;

                for (int i = 0; i < bs.Length; i++)
                {
                    bs2[i + 2] = bs[i];
                }

                // The packet's own CRC byte lands in the last slot and is then replaced by a CRC8
                // over the prefix and the rest of the packet, so the frame keeps a single check
                // byte.
                bs2[bs2.Length - 1] = Class_常用.得到_Crc8(bs2, bs2.Length - 1);

                // Every outgoing frame is logged to the main window's monitor before it is sent.
                Global.mWindow_Main.监视报文(new Class_IX报文(bs2));

                发送数据至串口_处理(bs2);
            }
            else
            {
                Global.mWindow_Main.监视报文(new Class_IX报文(bs));

                发送数据至串口_处理(bs);
            }
        }


		/// 函数说明:在另外一个线程中进行接收数据解析
        public void 串口_数据接收处理_新(byte[] bs)
        {
            

            // Every received frame is logged, even one that is then rejected.
            Global.mWindow_Main.监视报文(new Class_IX报文(bs));

            int offset = 0;
            if (bs.Length < 4) return;

            // A frame is accepted only when CRC8 over all its bytes, check byte included, comes
            // out 0; frames shorter than 4 bytes are ignored before this.
            byte crc = Class_常用.得到_Crc8(bs);
            if (crc == 0)
            {
                #region 压入设备节点
                // Baseboard replies carry the same two-byte prefix, so the reply fields are read
                // from offset 2.
                if (Is升级底板)
                    offset = 2;

                // Each state acts only on the reply it expects; anything else leaves the state and
                // the counters unchanged.
                switch (this.升级状态)    // 按升级的流程解析本模块的返回值
                {
                    case STATE_尝试连接:           //过程
                        if (bs[0 + offset] == FCODE_OK)
                        {
                            // An OK to the connect packet starts the data phase at packet 0 and
                            // clears the record of the last sent packet.
                            升级状态 = STATE_升级进度;
                            包索引 = 0;
                            已发包索引 = 0xffff;
                        }
                        break;

                    case STATE_升级进度:           //过程
                        if (bs[0 + offset] == FCODE_OK)
                        {
                            //FCODE_OK+ 包起始地址 + 下一个包
                            uint 已发包地址 = mClass_Hex.得到_包地址(已发包索引);
                            // The ack repeats the packet's start address, and its bytes 3 and 4
                            // must equal the low two bytes of the packet last sent, e.g. 0x19 and
                            // 0x00 for 0x08001900. A stale or mismatched ack is ignored.
                            if ((bs[3 + offset] == ((已发包地址 / 0x100) & 0xff)
                              && bs[4 + offset] == ((已发包地址 / 0x1) & 0xff)))
                            {
                                包索引++;
                                // After the last packet the state moves to 发送完成 and the end packet
                                // is sent at once; otherwise the progress message sends the next
                                // packet straight from this thread.
                                if (包索引 >= mClass_Hex.包个数)
                                {
                                    升级状态 = STATE_发送完成;
                                    更新_UI信息(STATE_发送完成);
                                    break;
                                }
                                更新_UI信息("升级进度<" + 包索引 + "/" + mClass_Hex.包个数 + ">");
                            }
                        }
                        break;


                    case STATE_发送完成:           //过程  //瑕疵，最后一个条没有响应
                        if (bs[0 + offset] == FCODE_OK)
                        {
                            // Either an OK or an FCODE_OVER reply counts as success.
                            升级状态 = STATE_升级成功;
                        }
                        else if (bs[0 + offset] == FCODE_OVER)
                        {
                            升级状态 = STATE_升级成功;
                        }
                        break;
                }
                #endregion
            }
        }


		/// 委托升级
        void 固件升级_新()
        {
            DateTime sTime;
            int 超时计数 = 0;
            string 提示 = ".";
            int 索引 = 0;

            try
            {
                // Every step is sent through the UI thread and most are sent twice with 200 ms
                // gaps, so on a wired link the upgrade command goes out twice, and the port reopen
                // and the wireless enter packet also happen twice.
                this.Dispatcher.Invoke(事件_更新UI, STATE_封锁总线);
                Thread.Sleep(200);

                this.Dispatcher.Invoke(事件_更新UI, STATE_封锁总线);
                Thread.Sleep(200);

                Thread.Sleep(200);

                this.Dispatcher.Invoke(事件_更新UI, STATE_模块重启);
                Thread.Sleep(200);

                this.Dispatcher.Invoke(事件_更新UI, STATE_开始升级);
                Thread.Sleep(200);

                this.Dispatcher.Invoke(事件_更新UI, STATE_开始升级);
                Thread.Sleep(200);		//升级已阻塞住通讯

                包索引 = 0;
                // Must be set before the loop below; the receive handler leaves this state only on
                // an OK reply.
                升级状态 = STATE_尝试连接;
                int 倒计时 = 10;
                // Each 600 ms attempt resends the connect packet. Every fifth failure either
                // halves the size or, when the size is fixed, counts down from 10. Starting at
                // 256, the size goes 128, 64, 32, 16, and reaching 8 fails, so the loop gives up
                // after 25 attempts, about 15 s. With a fixed size it gives up after 50 attempts.
                while (升级状态 == STATE_尝试连接)
                {
                    // Keeps the parser's packet size equal to the size announced in the connect
                    // packet.
                    mClass_Hex.包尺寸 = 包尺寸;
                    this.Dispatcher.Invoke(事件_更新UI, STATE_尝试连接 + "<" + 提示 + ">");
                    Thread.Sleep(600);
                    提示 += ".";
					
					if( 5 == (超时计数 = 超时计数 + 1))
					{
						提示 = ".";
						超时计数 = 0;

						if(固定包大小 == false)
						{
							包尺寸 /= 2;
							if(包尺寸 == 8)
							{
								升级状态 = STATE_连接失败;
								this.Dispatcher.Invoke(事件_更新UI, STATE_连接失败);
								Thread.Sleep(300);
								this.Dispatcher.Invoke(事件_更新UI, STATE_释放总线 + "<" + STATE_连接失败 + ">");
								return;
							}
						}else if(固定包大小 == true)
						{ 
						    倒计时 = 倒计时 - 1;
						    if(倒计时 == 0)
							{
								升级状态 = STATE_连接失败;
								this.Dispatcher.Invoke(事件_更新UI, STATE_连接失败);
								Thread.Sleep(300);
								this.Dispatcher.Invoke(事件_更新UI, STATE_释放总线 + "<" + STATE_连接失败 + ">");
								return;
							}

						}
					}
                }

                Thread.Sleep(300);
                // Sends packet 0, since the receive handler reset 包索引 when the connection was
                // accepted.
                this.Dispatcher.Invoke(事件_更新UI, STATE_升级进度 + "<" + 包索引 + "/" + mClass_Hex.包个数 + ">");


                sTime = DateTime.Now;

                超时计数 = 0;
                // Runs until the receive handler moves the state on, waiting for 包索引 to change
                // each time.
                while (升级状态 == STATE_升级进度)
                {
                    索引 = 包索引;

                    //等待超时 请重传数据包			
                    int timeout = 包尺寸 / 32 + 26;
                    do
                    {
                        Thread.Sleep(50);
                        if (0 == (timeout = timeout - 1))
                            break;
                    } while (索引 == 包索引);
                    //超时 - 为及时响应

                    if (索引 == 包索引)
                    {
                        //发送请求条数据包
                        this.Dispatcher.Invoke(事件_更新UI, STATE_升级进度 + "<" + 包索引 + "/" + mClass_Hex.包个数 + ">" + 超时计数);

                        if ((超时计数 = 超时计数 + 1) > 10) //重传10次
                        {
                            this.Dispatcher.Invoke(事件_更新UI, STATE_升级失败);
                            Thread.Sleep(200);
                            this.Dispatcher.Invoke(事件_更新UI, STATE_释放总线 + "<" + STATE_升级失败 + ">");
                            return;
                        }
                    }
                    else
                    {
                        超时计数 = 0;
                    }

                }

                超时计数 = 0;
                // Waits up to 10 checks of 500 ms, about 5 s, for the end reply; nothing is resent
                // in this loop.
                while (升级状态 == STATE_发送完成)  //指令重传策略
                {
                    Thread.Sleep(500);
                    超时计数 = 超时计数+1;
					if(超时计数 >= 10)
					{
							this.Dispatcher.Invoke(事件_更新UI, STATE_升级失败);
							Thread.Sleep(500);

							this.Dispatcher.Invoke(事件_更新UI, STATE_释放总线 + "<" + STATE_升级失败 + ">");
							return;
					}
                }

                if (升级状态 == STATE_升级成功)
                {
                    Thread.Sleep(100);
                    // Time from the first data packet to the success reply, shown in the release
                    // message, e.g. "升级成功,耗时12.3秒".
                    double time = new TimeSpan(DateTime.Now.Ticks - sTime.Ticks).TotalSeconds;				

                    this.Dispatcher.Invoke(事件_更新UI, STATE_升级成功);
                    Thread.Sleep(500);

                    this.Dispatcher.Invoke(事件_更新UI, STATE_释放总线 + "<" + "升级成功,耗时" + time + "秒>");
                }

            }
            catch (Exception ex)
            {
                // Any exception reports failure with its message and still sends the release
                // message, so the main window's port is reopened.
                this.Dispatcher.Invoke(事件_更新UI, STATE_升级失败);
                Thread.Sleep(500);
                this.Dispatcher.Invoke(事件_更新UI, STATE_释放总线 + "<" + "升级失败," + ex.Message + ">");
            }
        }  

		/// 固件升级开始
        void 固件升级_开始()
        {
            // Every run starts with start address 0, 256-byte packets and shrinking enabled.
            mClass_Hex.完整的起始地址 = 0;
            包尺寸 = 256;  //包尺寸
            固定包大小 = false;

            // Names ending in "bin" in any case use the BIN parser; every other name is parsed as
            // Intel HEX.
            if (FileName.ToLower().EndsWith("bin"))
            {
                mClass_Hex.解析Bin文件(FileName, mClass_Hex.完整的起始地址);
            }
            else   //hex
            {
                mClass_Hex.解析HEX文件(FileName);
            }

            // The upgrade runs on a new thread, so the click handler returns at once and the UI
            // stays live for the status updates.
            new Thread(固件升级_新).Start();
        }



        /// <summary>
        /// 有线方式升级模块
        /// </summary>
        private void button_固件升级1_Click(object sender, RoutedEventArgs e)
        {
            // Each upgrade button sets both flags before starting, so no setting from an earlier
            // run carries over.
            Is升级底板 = false;
            Is无线升级 = false;            
            固件升级_开始();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// 有线方式升级底板
        /// </summary>
        private void button升级底板_Click(object sender, RoutedEventArgs e)
        {
            Is升级底板 = true;
            Is无线升级 = false;
                        
            固件升级_开始();       
        }

        //无线方式升级底板
        private void Button无线升级底板_Click(object sender, RoutedEventArgs e)
        {
            Is升级底板 = true;
            Is无线升级 = true;


            固件升级_开始();
        }

        private void button无线升级模块_Click(object sender, RoutedEventArgs e)
        {
            Is升级底板 = false;
            Is无线升级 = true;

            固件升级_开始();
        }

        private void 模块版本号_Click(object sender, RoutedEventArgs e)
        {
            // Reads 0x0F bytes from register 0xD0 with the template-read command; 报文处理 shows the
            // reply in the module label.
            Class_IX报文 mClass_报文 = new Class_IX报文(Global.mClass_当前设备, Class_IX报文.命令_读模板, new byte[] { 0xd0, 0x0F });
            mClass_报文.str描述 = "读模板版本号";
            Global.mWindow_Main.发送报文到串口(mClass_报文);
        }

        private void 底板版本号_Click(object sender, RoutedEventArgs e)
        {
            // Same read with the plain read command; 报文处理 shows the reply in the baseboard label.
            Class_IX报文 mClass_报文 = new Class_IX报文(Global.mClass_当前设备, Class_IX报文.命令_读, new byte[] { 0xd0, 0x0F });
            mClass_报文.str描述 = "读底板版本号";
            Global.mWindow_Main.发送报文到串口(mClass_报文);
        }
    }
}

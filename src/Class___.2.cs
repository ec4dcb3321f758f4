/*
 * Wraps one SerialPort for a WPF window: it fills combo boxes with port names and baud rates,
 * opens and closes the port, and sends raw bytes. Opening also starts a background thread that
 * reads bytes one at a time while Global.是否接收 is set. When the port stays silent for ReadTimeout,
 * the thread treats the bytes collected so far as one message and passes them on the UI thread
 * through 事件_串口数据接收. Error text from open and close is left in str信息, and 关闭串口 drops all event
 * subscribers, so handlers must be attached again after each close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using TalleLia;

namespace TalleLia
{
    public class Class_串口
    {

        public SerialPort serialPort_串口 = null;


        public string str信息;
        //////////////////////////////////////////////////////////////////
        //串口发送、接收
        public bool is打开
        {
            get { return (serialPort_串口 != null && serialPort_串口.IsOpen); }
        }


        public void 刷新串口列表(ComboBox comboBox_串口列表)
        {
            comboBox_串口列表.Items.Clear();
            string[] serialport = SerialPort.GetPortNames();
            if (serialport.Length != 0)
            {
                foreach (string str in serialport)
                    comboBox_串口列表.Items.Add(str);
            }
            // The first listed port is preselected; with no ports nothing is selected.
            if (comboBox_串口列表.Items.Count > 0) comboBox_串口列表.SelectedIndex = 0;
        }

        public void 刷新波特率(ComboBox comboBox_波特率)
        {
            comboBox_波特率.Items.Clear();
            comboBox_波特率.Items.Add(4800);
            comboBox_波特率.Items.Add(9600);
            comboBox_波特率.Items.Add(19200);
            comboBox_波特率.Items.Add(38400);
            comboBox_波特率.Items.Add(57600);
            comboBox_波特率.Items.Add(115200);
            // Index 1 makes 9600 the default baud rate.
            comboBox_波特率.SelectedIndex = 1;
        }

        Thread Thread_串口接收;
        private void 串口接收()
        {
            List<byte> list数据 = new List<byte>();

            while (true)  //接收线程
            {
                // While reception is switched off, the port is not read and bytes wait in the
                // driver buffer; the flag is polled every 200 ms.
                if (!Global.是否接收)
                {
                    Thread.Sleep(200);
                    continue;
                }
                try
                {
                    if (serialPort_串口.IsOpen)
                    {
                        // Blocks until a byte arrives or ReadTimeout passes; the timeout is what
                        // ends a message.
                        byte c = (byte)serialPort_串口.ReadByte();
                        
                        list数据.Add(c);
                    }
                    else //port在关闭模式下
                    {
                        Thread.Sleep(1);
                    }
                }
                catch (TimeoutException)
                {
                    if (list数据.Count > 0)
                    {
                        byte[] bs = list数据.ToArray();

                        //以下在UI线程中，传递子线程处理串口数据
                        Application.Current.Dispatcher.Invoke(事件_串口数据接收, bs);
                        
                        list数据.Clear();
                    }

                    Thread.Sleep(1);
                }
                catch (Exception)
                {
                    // Other read errors, such as the port closing during a read, are swallowed and
                    // the loop continues.
                    Thread.Sleep(1);
                }
            }
        }
        
        public bool 打开串口(string 串口名称, string 波特率)
        {
            try
            {
                // A non-numeric baud rate throws here and is reported through str信息.
                int baudRate = int.Parse(波特率);
                return 打开串口(串口名称, baudRate);
            }
            catch (Exception ex)
            {
                str信息 = ex.Message;
                return false;
            }
        }

        public bool 打开串口(string 串口名称, int 波特率)
        {
            try
            {
                // Open the port for communications
                if (serialPort_串口 == null)
                {
                    // The port object is created only on the first open; later opens reuse it and
                    // reconfigure it below.
                    serialPort_串口 = new SerialPort(串口名称, 波特率, Parity.None, 8);
                }
                else if (serialPort_串口.IsOpen)
                {
                    serialPort_串口.Close();
                }

                //接收数据线程 需要检查端口
                if (Thread_串口接收 != null) Thread_串口接收.Abort();
                Thread_串口接收 = new Thread(串口接收);
                Thread_串口接收.Start();


                //串口初始设置
                serialPort_串口.PortName = 串口名称;
                serialPort_串口.RtsEnable = true;
                serialPort_串口.DtrEnable = true;
                serialPort_串口.StopBits = StopBits.One;
                serialPort_串口.Parity = Parity.None;
                serialPort_串口.ReadBufferSize = 128;
                serialPort_串口.WriteBufferSize = 128;
                serialPort_串口.DataBits = 8;
                serialPort_串口.BaudRate = 波特率;
                serialPort_串口.Open();

                // Timeout in milliseconds is 480000 / baud with integer division, e.g. 50 ms at
                // 9600 and 4 ms at 115200.
                serialPort_串口.ReadTimeout = 480000 / 波特率;

                return true;
            }
            catch (Exception ex)
            {
                str信息 = ex.Message;
                return false;
            }
        }

        public bool 关闭串口()
        {
            try
            {
                if (serialPort_串口 != null)
                {
                    serialPort_串口.Close();
                }
                if (Thread_串口接收 != null)
                {
                    Thread_串口接收.Abort();
                    Thread_串口接收 = null;
                }

                // Removes every subscriber, so callers must subscribe again after reopening.
                事件_串口数据接收 = null;
                return true;
            }
            catch (Exception ex)
            {
                str信息 = ex.Message;
                return false;
            }
        }

        public event 委托_串口数据接收 事件_串口数据接收;
        public delegate void 委托_串口数据接收(byte[] bs);

        public bool 发送数据至串口(byte[] 数据)
        {
            if (serialPort_串口 != null && serialPort_串口.IsOpen)
            {
                if (数据 != null)
                {
                    // Returns false without sending when the port is closed or 数据 is null.
                    serialPort_串口.Write(数据, 0, 数据.Length);
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Builds and parses frames for an RS-485 device protocol. Class_IX485协议 offers static helpers that
 * take a device and a command's parameters and return a Class_IX报文 with the matching payload and
 * log text. Class_IX报文 lays out the wire frame: lead byte 0x55, address low byte then high byte, a
 * byte with the channel in the high nibble and the command in the low nibble, the payload, and two
 * CRC bytes. A frame built from fields is serialised the first time 报文数据 is read, while a frame
 * built from received bytes is checked by CRC and split back into fields, with is解析成功 recording
 * the result. 写数据 is the one helper that also sends, passing each frame to the main window's
 * serial port in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleLia;

namespace GlobalDebug
{
    public class Class_IX485协议
    {
        #region 发送报文

        /// <summary>
        /// 响应需要的时间
        /// </summary>
        public int time_wait_ack = 0;

        /// <summary>
        /// Command codes go into the low nibble of the channel/command byte; each value equals the
        /// same-named constant in Class_IX报文.
        /// </summary>
        public const byte 命令_读 = 7;
        public const byte 命令_写 = 2;
        public const byte 命令_控制 = 3;
        public const byte 命令_请求 = 4;
        public const byte 命令_场景读 = 5;
        public const byte 命令_场景写 = 6;
        public const byte 命令_升级 = 11;

        /// <summary>
        /// Static, so shared by all callers: 读命令 overwrites the read address and length, 写数据 and
        /// 写命令 overwrite the write address, and 写命令新 leaves all three alone.
        /// </summary>
        public static byte 读_起始地址;
        public static byte 写_起始地址;
        public static byte 读_长度;

        /// <summary>
        /// 读场景
        /// </summary>
        /// <param name="场景号">0-255,共256个场景</param>
        public static Class_IX报文 读场景(Class_设备 mClass_设备, byte 场景号)
        {
            // The payload is just the scene number byte.
            byte[] mda = { 场景号 };
            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_场景读, mda);
            mClass_报文.str描述 = "读场景:" + Class_常用.得到_十六进制字符串(场景号);
            return mClass_报文;
        }

        /// <summary>
        /// 写场景
        /// </summary>
        /// <param name="场景号">0-255,共256个场景</param>
        /// <param name="数据">存入场景中的数据</param>
        public static Class_IX报文 写场景(Class_设备 mClass_设备, byte 场景号, byte[] 数据)
        {
            // Payload layout is scene number, data length, then the data. A null 数据 throws here,
            // and a length above 255 wraps in the byte cast, so 256 bytes would be announced as 0.
            int Count_data = 数据.Length;
            byte[] mda = new byte[Count_data + 2];
            mda[0] = 场景号;
            mda[1] = (byte)Count_data;
            for (int i = 0; i < Count_data; i++)
            {
                mda[2 + i] = 数据[i];
            }

            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_场景写, mda);
            mClass_报文.str描述 = "写场景:" + Class_常用.得到_十六进制字符串(场景号);
            return mClass_报文;
        }

        /// <summary>
        /// 读命令
        /// </summary>
        public static Class_IX报文 读命令(Class_设备 mClass_设备, byte 起始地址, byte 长度)
        {
            读_起始地址 = 起始地址;
            读_长度 = 长度;

            // Payload is start address then byte count; for example, start 0x10 with length 4
            // gives {0x10, 0x04}.
            byte[] mda = { 起始地址, 长度 };
            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_读, mda);
            mClass_报文.str描述 = "读命令:" + Class_常用.得到_十六进制字符串(起始地址) + "," + Class_常用.得到_十六进制字符串(长度);
            return mClass_报文;
        }

        /// <summary>
        /// 写数据到设备
        /// </summary>
        /// <param name="数据">超过6个字节时分多条报文发送</param>
        public static void 写数据(Class_设备 mClass_设备, byte 起始地址, byte[] 数据, string 描述)
        {
            // Only the first start address is recorded, even when the data is split over several
            // frames.
            写_起始地址 = 起始地址;

            Class_IX报文 mClass_报文;

            // Fewer than six bytes, including an empty array, go out as one frame. Exactly six
            // bytes take the loop below and still yield one frame. A null 数据 throws at Length.
            if (数据.Length < 6)
            {
                mClass_报文 = 写命令新(mClass_设备, 起始地址, 数据, 描述);
                Global.mWindow_Main.发送报文到串口(mClass_报文);
            }
            else
            {
                // offset counts the bytes already sent; each pass takes at most six, and the loop
                // ends when none remain. Example: 14 bytes at start 0x10 go out as three frames,
                // at 0x10 (6 bytes), 0x16 (6 bytes) and 0x1C (2 bytes).
                int offset = 0;
                while (true)
                {
                    int data_last = 数据.Length - offset;
                    if (data_last == 0)
                    {
                        break;
                    }

                    int data_cnt = data_last > 6 ? 6 : data_last;
                    byte[] data = new byte[data_cnt];
                    for (int i = 0; i < data_cnt; i++)
                    {
                        data[i] = 数据[i + offset];
                    }

                    // The address is advanced by offset and cast to byte, so it wraps past 0xFF;
                    // every chunk carries the same 描述.
                    mClass_报文 = 写命令新(mClass_设备, (byte)(起始地址 + offset), data, 描述);
                    // Each frame is handed to the serial port as soon as it is built, so the
                    // chunks go out in rising address order.
                    Global.mWindow_Main.发送报文到串口(mClass_报文);
                    offset += data_cnt;
                }
            }
        }

        /// <summary>
        /// 写命令新
        /// </summary>
        /// <param name="起始地址">0X00-0XFF,共256个字节</param>
        /// <param name="数据">写入数据：0-6个字节</param>
        public static Class_IX报文 写命令新(Class_设备 mClass_设备, byte 起始地址, byte[] 数据, string 描述)
        {
            // Payload is start address, byte count, then the data; a null 数据 gives count 0 and a
            // two-byte payload. Unlike 写命令, this does not record 写_起始地址, and it appends the
            // caller's 描述 to the log text.
            byte 长度 = 0;
            if (数据 != null)
                长度 = (byte)数据.Length;

            byte[] mda = new byte[长度 + 2];
            mda[0] = 起始地址;
            mda[1] = 长度;
            for (int i = 0; i < 长度; i++)
            {
                mda[2 + i] = 数据[i];
            }

            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_写, mda);
            mClass_报文.str描述 = "写命令:" + Class_常用.得到_十六进制字符串(起始地址) + "," + Class_常用.得到_十六进制字符串(长度) + 描述;
            return mClass_报文;
        }

        /// <summary>
        /// 写命令
        /// </summary>
        /// <param name="起始地址">0X00-0XFF,共256个字节</param>
        /// <param name="数据">写入数据：0-6个字节</param>
        public static Class_IX报文 写命令(Class_设备 mClass_设备, byte 起始地址, byte[] 数据)
        {
            // Builds the same payload as 写命令新, but records 写_起始地址 and adds no caller text to the
            // description.
            写_起始地址 = 起始地址;
            byte 长度 = 0;

            if (数据 != null)
                长度 = (byte)数据.Length;

            byte[] mda = new byte[长度 + 2];
            mda[0] = 起始地址;
            mda[1] = 长度;
            for (int i = 0; i < 长度; i++)
            {
                mda[2 + i] = 数据[i];
            }

            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_写, mda);
            mClass_报文.str描述 = "写命令:" + Class_常用.得到_十六进制字符串(起始地址) + "," + Class_常用.得到_十六进制字符串(长度);
            return mClass_报文;
        }

        /// <summary>
        /// 从站改组地址 --广播改组 以后广播不通
        /// </summary>
        /// <param name="Addr_H">从站地址 -高字节(如00 05 00中的"00")</param>
        /// <param name="Addr_L">从站地址 -低字节(如00 05 00中的"05")</param>
        public static Class_IX报文 写地址_广播(byte Addr_H, byte Addr_L)
        {
            // Uses the write-payload layout: start address 0x00, count 2, then the new address
            // with the low byte first.
            byte[] mda = { 0X00, 0X02, Addr_L, Addr_H };

            // The integer constants bind this call to the ushort-address constructor, so the frame
            // header carries address 0 and channel 0.
            Class_IX报文 mClass_报文 = new Class_IX报文(0X00, 0X00, 命令_写, mda);
            mClass_报文.str描述 = "写地址:" + Class_常用.得到_十六进制字符串(new byte[] { Addr_H, Addr_L });
            return mClass_报文;
        }

        /// <summary>
        /// 写地址（原MAC地址写电机地址/组地址）
        /// </summary>
        /// <param name="NAddr_H">写入地址 高字节</param>
        /// <param name="NAddr_L">写入地址 低字节</param>
        public static Class_IX报文 写地址(Class_设备 mClass_设备, byte NAddr_H, byte NAddr_L)
        {
            // The 0x0A count matches the ten bytes that follow: the device's eight MacDatas bytes,
            // then the new address with the low byte first. MacDatas must hold at least eight
            // bytes, or building the array throws.
            byte[] mda ={
                         0XF2, 0X0A, //写电机/组地址
                         mClass_设备.MacDatas[0],
                         mClass_设备.MacDatas[1],
                         mClass_设备.MacDatas[2],
                         mClass_设备.MacDatas[3],
                         mClass_设备.MacDatas[4],
                         mClass_设备.MacDatas[5],
                         mClass_设备.MacDatas[6],
                         mClass_设备.MacDatas[7],
                         NAddr_L,
                         NAddr_H
                     };

            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_写, mda);
            mClass_报文.str描述 = "写地址:" + Class_常用.得到_十六进制字符串(new byte[] { NAddr_H, NAddr_L });
            return mClass_报文;
        }

        /// <summary>
        /// 写电机地址
        /// </summary>
        /// <param name="NAddr_L">写入的电机地址</param>
        public static Class_IX报文 写电机地址(Class_设备 mClass_设备, byte NAddr_L)
        {
            // Follows the write layout: start 0x00, count 1, then one address byte.
            byte[] mda = {
                         0x00,0x01,//编码0x0001
                         NAddr_L//电机地址
                     };

            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_写, mda);
            mClass_报文.str描述 = "写电机地址:" + Class_常用.得到_十六进制字符串(new byte[] { NAddr_L });
            return mClass_报文;
        }

        /// <summary>
        /// 写组地址
        /// </summary>
        /// <param name="NAddr">写入的组地址</param>
        public static Class_IX报文 写组地址(Class_设备 mClass_设备, byte NAddr)
        {
            // Same write layout at start 0x01 with a single byte.
            byte[] mda = {
                         0x01,0x01,//编码0x0101
                         NAddr//组地址
                     };

            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_写, mda);
            mClass_报文.str描述 = "写组地址:" +Class_常用.得到_十六进制字符串(new byte[] { NAddr });
            return mClass_报文;
        }

        /// <summary>
        /// 控制命令
        /// </summary>
        public static Class_IX报文 控制命令(Class_设备 mClass_设备, byte 指令, byte[] 参数)
        {
            // A control payload is the instruction byte followed by the parameters, with no count
            // byte; a null 参数 sends the instruction alone. The description is fixed and does not
            // name the instruction.
            byte 长度 = 0;
            byte[] mda;
            if (参数 != null)
            {
                长度 = (byte)参数.Length;
                mda = new byte[长度 + 1];
                mda[0] = 指令;
                for (int i = 0; i < 参数.Length; i++)
                {
                    mda[1 + i] = 参数[i];
                }
            }
            else
            {
                mda = new byte[1];
                mda[0] = 指令;
            }

            Class_IX报文 mClass_报文 = new Class_IX报文(mClass_设备, 命令_控制, mda);
            mClass_报文.str描述 = "控制命令:";
            return mClass_报文;
        }
        #endregion
    }

    /// <summary>
    /// One protocol frame, either assembled from address, channel, command and payload, or parsed
    /// from received bytes.
    /// </summary>
    public class Class_IX报文
    {
        #region 常用变量
        public const byte 引导码 = 0X55;
        /// <summary>
        /// Cached wire bytes, set directly by the parsing constructor or the setter, and otherwise
        /// built on first read.
        /// </summary>
        byte[] _报文数据;
        public byte[] 数据;
        /// <summary>
        /// Filled in when 得到_报文 builds a frame or when a received frame is parsed.
        /// </summary>
        public UInt16 Crc16;

        private String _str描述;

        public byte[] 报文数据
        {
            get
            {
                // Built once and then cached, so changing 数据, 命令 or the address after the first
                // read does not change the bytes returned.
                if (_报文数据 == null)
                {
                    _报文数据 = 得到_报文();
                }
                return _报文数据;
            }
            set
            {
                _报文数据 = value;
            }
        }

        public string str数据
        {
            get
            {
                if (数据 != null && 数据.Length > 0)
                {
                    return Class_常用.得到_十六进制字符串(数据);
                }
                else
                    return "";
            }
        }

        public byte 数据长度
        {
            get
            {
                if (数据 == null)
                    return 0;
                return (byte)数据.Length;
            }
        }

        #endregion

        #region IX485协议 定义

        ///高位
        public byte 器件地址H;

        ///低位
        public byte 器件地址L;

        public UInt16 器件地址
        {
            get
            {
                // Combines the two bytes with 器件地址L as the high byte; for example, L = 0x05 and H
                // = 0x00 gives 0x0500.
                return (UInt16)(器件地址L * 0X100 + 器件地址H);
            }
        }

        public string str器件地址
        {
            get
            {
                // Like str命令 and str通道, this returns an empty string when parsing failed, so a
                // rejected frame shows no header fields.
                if (is解析成功)
                {
                    return Class_常用.得到_十六进制字符串(器件地址);
                }
                else
                    return "";
            }
        }

        public byte 命令;
        public const byte 命令_写 = 0X02;
        public const byte 命令_控制 = 0X03;
        public const byte 命令_请求 = 0X04;
        public const byte 命令_场景读 = 0X05;
        public const byte 命令_场景写 = 0X06;
        public const byte 命令_读 = 0X07;
        public const byte 命令_x写 = 0x13;
        public const byte 命令_读模板 = 0X0a;
        public const byte 命令_升级 = 0X0b;

        public string str命令
        {
            get
            {
                if (is解析成功)
                {
                    return Class_常用.得到_十六进制字符串(命令);
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// 通道
        /// </summary>
        public byte 通道;

        public string str通道
        {
            get
            {
                if (is解析成功)
                {
                    return Class_常用.得到_十六进制字符串(通道);
                }
                else
                    return "";
            }
        }

        public string str描述
        {
            get
            {
                // A name is filled in only when nothing was set before and the parse succeeded.
                // Appending to null yields just the name, so command 7 gives "读". An unknown
                // command or a failed parse leaves the value null, and once set it no longer
                // follows 命令.
                if (_str描述 == null)
                {
                    if (is解析成功)
                    {
                        switch (命令)
                        {
                            case 命令_读:
                                _str描述 += "读";
                                break;
                            case 命令_写:
                                _str描述 += "写";
                                break;
                            case 命令_x写:
                                _str描述 += "x写";
                                break;
                            case 命令_控制:
                                _str描述 += "控制";
                                break;
                            case 命令_请求:
                                _str描述 += "请求";
                                break;
                            case 命令_场景读:
                                _str描述 += "场景读";
                                break;
                            case 命令_场景写:
                                _str描述 += "场景写";
                                break;
                            case 命令_升级:
                                _str描述 += "升级";
                                break;
                        }
                    }
                }
                return _str描述;
            }
            set
            {
                _str描述 = value;
            }
        }
        #endregion

        #region 全局变量

        DateTime now;

        /// <summary>
        /// 报文时间
        /// </summary>
        public string str报文时间
        {
            get
            {
                // The time is fixed on the first read of this property, not when the frame is
                // created, because a default DateTime has zero ticks. Milliseconds are padded to
                // three digits, so 7 ms shows as "007".
                if (now.Ticks == 0)
                    now = DateTime.Now;
                return now.ToLongTimeString() + "-" + now.Millisecond.ToString().PadLeft(3, '0');
            }
        }

        public string str原始报文
        {
            get
            {
                // Reading this builds and caches the wire bytes if they do not exist yet.
                return Class_常用.得到_十六进制字符串(报文数据);
            }
        }

        /// <summary>
        /// 报文解析是否成功
        /// </summary>
        public bool is解析成功 = true;

        /// <summary>
        /// 是不是广播地址
        /// </summary>
        public bool is广播地址 = false;
        #endregion

        #region 构造函数
        /// <summary>
        /// Copies the address bytes and channel from the device; the frame bytes are not built
        /// until 报文数据 is read.
        /// </summary>
        public Class_IX报文(Class_设备 mClass_设备, byte _命令, byte[] _数据)
        {
            this.器件地址L = mClass_设备.地址L;
            this.器件地址H = mClass_设备.地址H;
            this.通道 = mClass_设备.通道;
            this.命令 = _命令;
            this.数据 = _数据;
        }

        public Class_IX报文(ushort _器件地址, byte _通道, byte _命令, byte[] _数据)
        {
            // Splits the 16-bit address with the low byte into 器件地址L; for example, 0x1234 gives L
            // = 0x34 and H = 0x12.
            this.器件地址L = (byte)(_器件地址 % 0X100);
            this.器件地址H = (byte)(_器件地址 / 0X100);
            this.通道 = _通道;
            this.命令 = _命令;
            this.数据 = _数据;
        }

        public Class_IX报文(byte _器件地址H, byte _器件地址L, byte _通道, byte _命令, byte[] _数据)
        {
            this.器件地址L = _器件地址L;
            this.器件地址H = _器件地址H;
            this.通道 = _通道;
            this.命令 = _命令;
            this.数据 = _数据;
        }

        public Class_IX报文(byte[] 串行数据)
        {
            // The raw bytes are kept even if parsing fails, so str原始报文 still shows what was
            // received.
            this._报文数据 = 串行数据;
            //这个构造函数，从串口传进来数据 数据判断是否符合外协议，如果符合才去改变变量。。
            try
            {
                // Accepts only frames that start with 0x55 and for which 得到_Crc16, run over the
                // whole frame including its checksum bytes, returns 0.
                if ((串行数据[0] == 引导码) && (Class_常用.得到_Crc16(串行数据, 串行数据.Length) == 0))
                {
                    int i = 1;

                    //低位在前
                    this.器件地址L = 串行数据[i++];
                    this.器件地址H = 串行数据[i++];


                    byte 通道_命令 = 串行数据[i++];
                    // The high nibble is the channel and the low nibble the command; for example,
                    // 0x37 gives channel 3, command 7 (读).
                    this.通道 = (byte)(通道_命令 / 16);
                    this.命令 = (byte)(通道_命令 % 16);

                    // Six bytes are overhead: lead byte, two address bytes, the channel/command
                    // byte and two CRC bytes. A 9-byte frame carries 3 data bytes. A frame shorter
                    // than six makes this negative, and the allocation throws into the catch.
                    int 数据长度 = 串行数据.Length - 6;
                    this.数据 = new byte[数据长度];

                    //数据转移
                    int cnt = 0;
                    // Copies everything between the four header bytes and the final two CRC bytes.
                    while (i < 串行数据.Length - 2)
                    {
                        this.数据[cnt++] = 串行数据[i++];
                    }

                    //取Crc16
                    this.Crc16 = (UInt16)(串行数据[串行数据.Length - 2] * 256 + 串行数据[串行数据.Length - 1]);
                    this.is解析成功 = true;
                    return;
                }
            }
            catch (Exception)
            {
            }
            // Reached on a wrong lead byte, a CRC mismatch or any exception, such as null or
            // too-short input; the header fields keep their default values.
            this.is解析成功 = false;
        }
        #endregion

        #region 公共函数
        /// <summary>
        /// Assembles the lead byte, address low then high, the channel/command byte and the
        /// payload, computes the CRC over those bytes, and appends it low byte first. The channel
        /// is shifted into the high nibble, so a channel above 15 loses its upper bits.
        /// </summary>
        public byte[] 得到_报文()
        {
            List<byte> bytes = new List<byte>();
            bytes.Add(引导码);
            bytes.Add(this.器件地址L);
            bytes.Add(this.器件地址H);
            bytes.Add((byte)((this.通道 << 4) | this.命令));
            
            if (数据 != null)
            {
                foreach (var item in 数据)
                {
                    bytes.Add(item);
                }
            }

            // Also stores the checksum in Crc16 as a side effect.
            Crc16 = Class_常用.得到_Crc16(bytes.ToArray(), bytes.Count);
            bytes.Add((byte)((Crc16 & 0X00FF)));
            bytes.Add((byte)(Crc16 / 256));

            return bytes.ToArray();
        }
        #endregion

        /// <summary>
        /// Returns a tab-separated log line of description, time, address, command and raw hex.
        /// Reading the raw hex builds the frame bytes if needed, and the first call also fixes the
        /// timestamp.
        /// </summary>
        public string To_String()
        {
            StringBuilder str = new StringBuilder();

            str.Append(str描述);
            str.Append("\t");
            str.Append(str报文时间);
            str.Append("\t");
            str.Append(str器件地址);
            str.Append("\t");
            str.Append(str命令);
            str.Append("\t");
            str.Append(str原始报文);
            return str.ToString();
        }
    }
}

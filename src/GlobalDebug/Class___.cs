/*
 * Class_设备 holds one device: two address bytes, a type code, an 8-byte hardware ID, three stroke
 * readings with hall counts, three corrected strokes and the K, D, L values. 初始化行程校正 binds it to
 * an XML element, and from then on each update method writes both the field and its attribute.
 * 计算KDL fits a quadratic through the three stroke/hall pairs and stores it as K, D, L; 写入KDL and
 * 修正行程 pack values big-endian for Class_IX485协议. Class_设备类型 maps type codes to display names.
 */
namespace GlobalDebug
{
    using TalleLia;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    public class Class_设备
    {
        /// <summary>
        /// High byte of the 16-bit 地址; 地址H is the low byte.
        /// </summary>
        public byte 地址L;
        public byte 地址H;
        public byte 通道 = 0;
        public ushort 类型;
        /// <summary>
        /// Eight bytes of 0xFF until a reply frame or a MAC string replaces them.
        /// </summary>
        public byte[] MacDatas = new byte[] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };//8
        /// <summary>
        /// Empty text when MacDatas is null or has no bytes; otherwise the hex form of the array.
        /// </summary>
        public string strMac
        {
            get
            {
                if (MacDatas != null && MacDatas.Length > 0) return Class_常用.得到_十六进制字符串(MacDatas);
                return "";
            }
        }
        public string str类型;

        #region 行程霍尔数
        /// <summary>
        /// 0.001 marks a stroke as not yet measured: 计算KDL refuses to run while any of the three
        /// still holds it, and the string setters fall back to it on empty input.
        /// </summary>
        public double 上行程 = 0.001;
        public double 中行程 = 0.001;
        public double 下行程 = 0.001;
        public int 上行程霍尔数 = 0;
        public int 中行程霍尔数 = 0;
        public int 下行程霍尔数 = 0;
        #endregion

        #region 校正行程
        /// <summary>
        /// Quadratic coefficients shared between methods: 计算KDL, 写入KDL and each 修正行程_ wrapper
        /// overwrite them, and 修正行程 reads whatever was last stored, so it must follow one of the
        /// wrappers.
        /// </summary>
        double a, b, c;
        public double 修正上行程 = 0.001;
        public double 修正中行程 = 0.001;
        public double 修正下行程 = 0.001;

        /// <summary>
        /// Set by 初始化行程校正. The 更新 methods and 计算KDL write through it and throw
        /// NullReferenceException if it was never set; 计算KDL catches that and returns false.
        /// </summary>
        public XmlElement mXmlElement { get; set; }
        public uint K = 0;
        public uint D = 0;
        public uint L = 0;

        /// <summary>
        /// Progress flags: 计算KDL reads the three 读取…完成 flags and 同步完成, 更新实际行程 returns 删除行程, and
        /// 恢复默认值 clears all seven.
        /// </summary>
        public bool 删除行程 = false;
        public bool 同步完成 = false;
        public bool 删除行程完成 = false;
        public bool 读取上部霍尔数完成 = false;
        public bool 读取中部霍尔数完成 = false;
        public bool 读取下部霍尔数完成 = false;
        public bool 修改行程完成 = false;

        public byte 当前通道 = 0;
        /// <summary>
        /// Leaves mXmlElement unset, so the 更新 methods cannot be used until 初始化行程校正 is called.
        /// </summary>
        public Class_设备(byte 地址H, byte 地址L)
        {
            this.地址L = 地址L;
            this.地址H = 地址H;
        }
        /// <summary>
        /// For each of the twelve attributes, an existing value is parsed into its field and a
        /// missing one is created from the field's current default. Afterwards all twelve exist,
        /// which the 更新 methods rely on because they only look attributes up by name. Parsing goes
        /// through the string setters, so an empty attribute gives 0 or 0.001 and non-numeric text
        /// throws.
        /// </summary>
        public void 初始化行程校正(XmlElement Xml)
        {
            this.mXmlElement = Xml;
            //K
            if (mXmlElement.Attributes.GetNamedItem("K") != null)
            {
                this.strK = mXmlElement.Attributes.GetNamedItem("K").Value;
            }
            else
            {
                mXmlElement.SetAttribute("K", strK);
            }
            //D
            if (mXmlElement.Attributes.GetNamedItem("D") != null)
            {
                this.strD = mXmlElement.Attributes.GetNamedItem("D").Value;
            }
            else
            {
                mXmlElement.SetAttribute("D", strD);
            }
            //L
            if (mXmlElement.Attributes.GetNamedItem("L") != null)
            {
                this.strL = mXmlElement.Attributes.GetNamedItem("L").Value;
            }
            else
            {
                mXmlElement.SetAttribute("L", strL);
            }
            //上行程
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.上行程) != null)
            {
                this.str上行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.上行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.上行程, str上行程);
            }
            //中行程
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.中行程) != null)
            {
                this.str中行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.中行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.中行程, str中行程);
            }
            //下行程
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.下行程) != null)
            {
                this.str下行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.下行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.下行程, str下行程);
            }
        
            //上行程霍尔数
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.上行程霍尔数) != null)
            {
                this.str上行程霍尔数 = mXmlElement.Attributes.GetNamedItem(Class_常用.上行程霍尔数).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.上行程霍尔数, str上行程霍尔数);
            }
            //中行程霍尔数
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.中行程霍尔数) != null)
            {
                this.str中行程霍尔数 = mXmlElement.Attributes.GetNamedItem(Class_常用.中行程霍尔数).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.中行程霍尔数, str中行程霍尔数);
            }
            //下行程霍尔数
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.下行程霍尔数) != null)
            {
                this.str下行程霍尔数 = mXmlElement.Attributes.GetNamedItem(Class_常用.下行程霍尔数).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.下行程霍尔数, str下行程霍尔数);
            }

            //修正上行程
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.修正上行程) != null)
            {
                this.str修正上行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.修正上行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.修正上行程, str修正上行程);
            }
            //修正中行程
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.修正中行程) != null)
            {
                this.str修正中行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.修正中行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.修正中行程, str修正中行程);
            }
            //修正下行程
            if (mXmlElement.Attributes.GetNamedItem(Class_常用.修正下行程) != null)
            {
                this.str修正下行程 = mXmlElement.Attributes.GetNamedItem(Class_常用.修正下行程).Value;
            }
            else
            {
                mXmlElement.SetAttribute(Class_常用.修正下行程, str修正下行程);
            }

        }
        public Class_设备(byte 地址H, byte 地址L, XmlNode xmlNode)
        {
            this.地址L = 地址L;
            this.地址H = 地址H;
            // A node that is not an XmlElement throws InvalidCastException here.
            初始化行程校正((XmlElement)xmlNode);
        }
        public Class_设备(byte 地址H, byte 地址L, string strMAC, XmlNode xmlNode)
        {
            this.地址L = 地址L;
            this.地址H = 地址H;
            // Replaces the all-0xFF default hardware ID with bytes produced from the MAC text.
            this.MacDatas = Class_常用.得到_串行数据(strMAC);
            初始化行程校正((XmlElement)xmlNode);
        }
        public Class_设备()
        {
            // 254 in both bytes gives 地址 = 254 × 256 + 254 = 65278 (0xFEFE).
            this.地址L = 254;
            this.地址H = 254;

        }
        /// <summary>
        /// Clears only the progress flags; measured strokes, hall counts and K, D, L stay as they
        /// are.
        /// </summary>
        public void 恢复默认值()
        {
            删除行程 = false;
            同步完成 = false;
            删除行程完成 = false;
            读取上部霍尔数完成 = false;
            读取中部霍尔数完成 = false;
            读取下部霍尔数完成 = false;
            修改行程完成 = false;
        }
        /// <summary>
        /// Parses a reply frame: needs at least 16 bytes and a CRC that checks to zero over the
        /// whole frame, otherwise the object keeps its defaults (address 0/0, hardware ID all
        /// 0xFF).
        /// </summary>
        public Class_设备(byte[] bs)
        {
            if (bs == null || bs.Length < 16) return;
            if (Class_常用.得到_Crc16(bs) != 0) return;
            {
                // Byte 1 becomes the high byte of 地址 and byte 2 the low byte, so bytes 0x12, 0x34
                // give 地址 0x1234.
                this.地址L = bs[1];
                this.地址H = bs[2];
                // Bytes 6 and 7 are read big-endian: 0x01 and 0x31 give 类型 0x0131.
                this.类型 = bs[6];
                this.类型 <<= 8;
                this.类型 |= bs[7];

                // Bytes 8 to 15 become the 8-byte hardware ID; the 16-byte minimum guarantees they
                // exist.
                MacDatas = new byte[8];
                for (int i = 0; i < MacDatas.Length; i++)
                {
                    MacDatas[i] = bs[i + 8];
                }
            }
        }
        #endregion

        #region 数据对象
        /// <summary>
        /// Always "1", whatever 通道 holds.
        /// </summary>
        public string str通道总数 { get { return "1"; } }


        public ushort 地址
        {
            get
            {
                // For example, 地址L 0x12 and 地址H 0x34 give 0x1234; the setter splits a value back
                // the same way.
                return (ushort)(地址L * 256 + 地址H);
            }
            set
            {
                this.地址L = (byte)(value / 256);
                this.地址H = (byte)(value % 256);
            }
        }
        public string str地址
        {
            get
            {
                return Class_常用.得到_十六进制字符串(地址);
            }
            set
            {
                // Parsed as hex, as the getter shows it; an empty string gives 0.
                地址 = (value.Equals("")) ? (ushort)0 : Class_常用.得到_Uint16(value.Replace(" ", ""));
            }
        }
        public string str地址L
        {
            get
            {
                return Class_常用.得到_十六进制字符串(地址L);
            }
            set
            {
                地址L = Class_常用.得到_Byte(value);
            }
        }
        public string str地址H
        {
            get
            {
                return Class_常用.得到_十六进制字符串(地址H);
            }
            set
            {
                地址H = Class_常用.得到_Byte(value);
            }
        }
        public string str通道
        {
            get
            {
                return Class_常用.得到_十六进制字符串(通道);
            }
            set
            {
                通道 = Class_常用.得到_Byte(value);
            }
        }
        public string strK
        {
            get
            {
                return this.K.ToString();
            }
            set
            {
                // An empty string gives 0. Any other text is parsed as a decimal uint in the
                // current culture, so negative or non-numeric text throws.
                this.K = value.Equals("") ? 0 : uint.Parse(value);
            }
        }
        public string strD
        {
            get
            {
                return this.D.ToString();
            }
            set
            {
                this.D = value.Equals("") ? 0 : uint.Parse(value);
            }
        }
        public string strL
        {
            get
            {
                return this.L.ToString();
            }
            set
            {
                this.L = value.Equals("") ? 0 : uint.Parse(value);
            }
        }
        public string str上行程
        {
            get
            {
                return 上行程.ToString();
            }
            set
            {
                // Empty text restores the 0.001 not-measured marker instead of 0. Parsing and
                // ToString both use the current culture, so the attribute text follows its decimal
                // separator.
                this.上行程 = value.Equals("") ? 0.001 : double.Parse(value);
            }
        }
        public string str中行程
        {
            get
            {
                return 中行程.ToString();
            }
            set
            {
                this.中行程 = value.Equals("") ? 0.001 : double.Parse(value);
            }
        }
        public string str下行程
        {
            get
            {
                return 下行程.ToString();
            }
            set
            {
                this.下行程 = value.Equals("") ? 0.001 : double.Parse(value);
            }
        }
        public string str上行程霍尔数
        {
            get
            {
                return 上行程霍尔数.ToString();
            }
            set
            {
                this.上行程霍尔数 = value.Equals("") ? 0 : int.Parse(value);
            }
        }
        public string str中行程霍尔数
        {
            get
            {
                return 中行程霍尔数.ToString();
            }
            set
            {
                this.中行程霍尔数 = value.Equals("") ? 0 : int.Parse(value);
            }
        }
        public string str下行程霍尔数
        {
            get
            {
                return 下行程霍尔数.ToString();
            }
            set
            {
                this.下行程霍尔数 = value.Equals("") ? 0 : int.Parse(value);
            }
        }
        public string str修正上行程
        {
            get
            {
                return 修正上行程.ToString();
            }
            set
            {
                this.修正上行程 = value.Equals("") ? 0.001 : double.Parse(value);
            }
        }
        public string str修正中行程
        {
            get
            {
                return 修正中行程.ToString();
            }
            set
            {
                this.修正中行程 = value.Equals("") ? 0.001 : double.Parse(value);
            }
        }
        public string str修正下行程
        {
            get
            {
                return 修正下行程.ToString();
            }
            set
            {
                this.修正下行程 = value.Equals("") ? 0.001 : double.Parse(value);
            }
        }

        #endregion

        #region 更新数据
        /// <summary>
        /// Overwrites K, D, L and mirrors them into the attributes. It updates existing attributes
        /// without creating any, so 初始化行程校正 must have run first.
        /// </summary>
        public void 更新KDL(uint k, uint d, uint l)
        {
            K = k;
            D = d;
            L = l;
            mXmlElement.Attributes.GetNamedItem("K").Value = this.strK;
            mXmlElement.Attributes.GetNamedItem("D").Value = this.strD;
            mXmlElement.Attributes.GetNamedItem("L").Value = this.strL;
        }
        /// <summary>
        /// 序号 1, 2 and 3 select the 上, 中 and 下 pair; any other number changes nothing.
        /// </summary>
        public void 更新行程霍尔数(double 行程, int 霍尔数, int 序号)
        {
            if (序号 == 1)
            {
                this.上行程 = 行程; this.上行程霍尔数 = 霍尔数;
                mXmlElement.Attributes.GetNamedItem(Class_常用.上行程).Value = this.str上行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.上行程霍尔数).Value = this.str上行程霍尔数;
            }
            if (序号 == 2)
            {
                this.中行程 = 行程; this.中行程霍尔数 = 霍尔数;
                mXmlElement.Attributes.GetNamedItem(Class_常用.中行程).Value = this.str中行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.中行程霍尔数).Value = this.str中行程霍尔数;
            }
            if (序号 == 3)
            {
                this.下行程 = 行程; this.下行程霍尔数 = 霍尔数;
                mXmlElement.Attributes.GetNamedItem(Class_常用.下行程).Value = this.str下行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.下行程霍尔数).Value = this.str下行程霍尔数;
            }
        }
        /// <summary>
        /// Same index rule, but only the stroke changes. The return value is simply the current
        /// 删除行程 flag and does not report whether anything was updated.
        /// </summary>
        public bool 更新实际行程(double 行程, int 序号)
        {
            if (序号 == 1)
            {
                this.上行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.上行程).Value = this.str上行程;
            }
            if (序号 == 2)
            {
                this.中行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.中行程).Value = this.str中行程;
            }
            if (序号 == 3)
            {
                this.下行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.下行程).Value = this.str下行程;
            }
            return 删除行程;
        }
        /// <summary>
        /// Besides the hall count, the selected stroke attribute is written again from its current
        /// field value.
        /// </summary>
        public void 更新霍尔数(int 霍尔数, int 序号)
        {
            if (序号 == 1)
            { 
                this.上行程霍尔数 = 霍尔数;
                mXmlElement.Attributes.GetNamedItem(Class_常用.上行程).Value = this.str上行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.上行程霍尔数).Value = this.str上行程霍尔数;
            }
            if (序号 == 2)
            { this.中行程霍尔数 = 霍尔数;
            mXmlElement.Attributes.GetNamedItem(Class_常用.中行程).Value = this.str中行程;
            mXmlElement.Attributes.GetNamedItem(Class_常用.中行程霍尔数).Value = this.str中行程霍尔数;
            }
            if (序号 == 3)
            { this.下行程霍尔数 = 霍尔数;
            mXmlElement.Attributes.GetNamedItem(Class_常用.下行程).Value = this.str下行程;
            mXmlElement.Attributes.GetNamedItem(Class_常用.下行程霍尔数).Value = this.str下行程霍尔数;
            }
        }
        /// <summary>
        /// Same index rule as above; only the 修正 fields and their attributes change.
        /// </summary>
        public void 更新修正行程(double 行程, int 序号)
        {
            if(序号==1)
            {
                this.修正上行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.修正上行程).Value = this.str修正上行程;
            }
            if (序号 == 2) 
            {
                this.修正中行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.修正中行程).Value = this.str修正中行程;
            }
            if (序号 == 3) 
            {
                this.修正下行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.修正下行程).Value = this.str修正下行程;
            }
        }
        #endregion

        #region 计算
        /// <summary>
        /// Runs only when all three strokes differ from 0.001, all three hall counts have been read
        /// and 同步完成 is still false; otherwise it returns false without computing. Any exception
        /// also returns false.
        /// </summary>
        public bool 计算KDL()
        {
            try
            {
                if (上行程 != 0.001 && 中行程 != 0.001 && 下行程 != 0.001 && 读取上部霍尔数完成 && 读取中部霍尔数完成 && 读取下部霍尔数完成 && !同步完成)
                {
                    // Each stroke is doubled and paired with its hall count y, giving three points
                    // through which x = a·y² + b·y + c is solved exactly.
                    double x1 = 上行程 * 2;
                    double x2 = 中行程 * 2;
                    double x3 = 下行程 * 2;
                    double y1 = 上行程霍尔数;
                    double y2 = 中行程霍尔数;
                    double y3 = 下行程霍尔数;
                    // a and b come from eliminating c between the pairwise differences of the
                    // three equations. Equal hall counts make the denominator zero, which yields
                    // infinity or NaN rather than an exception.
                    a = ((x1 - x2) * (y2 - y3) - (x2 - x3) * (y1 - y2)) / ((y1 * y1 - y2 * y2) * (y2 - y3) - (y2 * y2 - y3 * y3) * (y1 - y2));
                    b = ((x1 - x2) * (y2 * y2 - y3 * y3) - (x2 - x3) * (y1 * y1 - y2 * y2)) / ((y1 - y2) * (y2 * y2 - y3 * y3) - (y2 - y3) * (y1 * y1 - y2 * y2));
                    c = x1 - a * y1 * y1 - b * y1;
                    // Each result has 0.4 added before truncation, so fractions of 0.6 and above
                    // round up. Example: a = 0.0001, b = 0.05, c = 10 give 1/(32·0.0001) = 312.5 →
                    // K 312, 1000·0.05 = 50 → D 50, and 2·10 = 20 → L 20.
                    K = (uint)(0.4 + 1 / (32f * a));
                    D = (uint)(0.4 + 1000f * b);
                    L = (uint)(0.4 + c * 2);
                    mXmlElement.Attributes.GetNamedItem("K").Value = this.strK;
                    mXmlElement.Attributes.GetNamedItem("D").Value = this.strD;
                    mXmlElement.Attributes.GetNamedItem("L").Value = this.strL;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Rebuilds a, b, c from the stored K, D, L, reversing the 计算KDL encoding. It then sends K
        /// as four bytes and D and L as two bytes each, all big-endian, to the device passed in,
        /// which need not be this one.
        /// </summary>
        public void 写入KDL(Class_设备 mClass_设备)
        {
            byte[] bs = new byte[8];
            a = K;
            b = D;
            c = L;

            a = 1 /(32f*a);
            b = b / 1000f;
            c = c / 2f;

            bs[0] = (byte)(K >> 24);
            bs[1] = (byte)(K >> 16);
            bs[2] = (byte)(K >> 8);
            bs[3] = (byte)(K);
            // Only the low 16 bits of D and L are sent; higher bits are dropped by the byte casts.
            bs[4] = (byte)(D >> 8);
            bs[5] = (byte)(D);
            bs[6] = (byte)(L >> 8);
            bs[7] = (byte)(L);
            Class_IX485协议.写数据(mClass_设备, 48, bs, "写入KDL");
        }
        /// <summary>
        /// Each wrapper rebuilds a, b, c from K, D, L and differs only in the address byte: 0x60
        /// for _上, 0x68 for _中, 0x64 for _下.
        /// </summary>
        public void 修正行程_上(double v, Class_设备 mClass_设备, List<Class_IX报文> mClass_列表)
        {
            a = 1.0 / (32.0 * K);
            b = D / 1000.0;
            c = L / 2.0;
            修正行程(v, 0x60, mClass_设备, mClass_列表);
        }
        public void 修正行程_中(double v, Class_设备 mClass_设备, List<Class_IX报文> mClass_列表)
        {
            a = 1.0 / (32.0 * K);
            b = D / 1000.0;
            c = L / 2.0;
            修正行程(v, 0x68, mClass_设备, mClass_列表);
        }
        public void 修正行程_下(double v, Class_设备 mClass_设备, List<Class_IX报文> mClass_列表)
        {
            a = 1.0 / (32.0 * K);
            b = D / 1000.0;
            c = L / 2.0;
            修正行程(v, 0x64, mClass_设备, mClass_列表);
        }
        /// <summary>
        /// Inverts the fitted curve. The stroke v is doubled to match the x scale of 计算KDL, and the
        /// +√ root of a·y² + b·y + (c − 2v) = 0 is taken as the hall count. Example with a =
        /// 0.0001, b = 0.05, c = 10, v = 60: √(0.0025 + 0.044) ≈ 0.2156; minus 0.05 and divided by
        /// 0.0002 gives ≈ 828.2, sent as 828.
        /// </summary>
        public void 修正行程(double v, byte Addr ,Class_设备 mClass_设备, List<Class_IX报文> mClass_列表)
        {
            double v1 = v * 2;
            double v2 = (Math.Sqrt(b * b - 4 * a * (c - v1)) - b) / (2 * a);
            // Truncated toward zero, then packed into four big-endian bytes.
            uint v3 = (uint)v2;
            byte[] bs = new byte[4];
            bs[0] = (byte)(v3 >> 24);
            bs[1] = (byte)(v3 >> 16);
            bs[2] = (byte)(v3 >> 8);
            bs[3] = (byte)(v3);
            // The message from 写命令 is appended to mClass_列表 for the caller. An address outside the
            // three known ones gets no text added to its description.
            Class_IX报文 mClass_IX报文 = Class_IX485协议.写命令(mClass_设备, Addr, bs);
            if(Addr==0x60)
            {
                mClass_IX报文.str描述 += "设置上行程";
            }
            if (Addr == 0x68)
            {
                mClass_IX报文.str描述 += "设置第三行程";
            }
            if (Addr == 0x64)
            {
                mClass_IX报文.str描述 += "设置下行程";
            }
            mClass_列表.Add(mClass_IX报文);

        }
        #endregion
    }
    /// <summary>
    /// Two parallel lists hold type codes and names at matching indexes; both Add overloads store
    /// the same pair and differ only in argument order.
    /// </summary>
    public class Class_设备类型
    {
        public List<byte> 类型_uint8 = new List<byte>();
        public List<string> 类型_String = new List<string>();

        private void Add(byte type_uint8, string type_string)
        {
            类型_uint8.Add(type_uint8);
            类型_String.Add(type_string);
        }
        private void Add(string type_string, byte type_uint8)
        {
            类型_uint8.Add(type_uint8);
            类型_String.Add(type_string);
        }
        /// <summary>
        /// Linear search for the first matching code; when none matches, v ends equal to the count
        /// and the name is "未知设备".
        /// </summary>
        public string 得到_类型名字(byte type_uint8)
        {
            int v = 0;
            foreach (byte a1 in 类型_uint8)
            {
                if (a1 == type_uint8) break;
                v++;
            }
            if (v < 类型_String.Count) return 类型_String[v];
            return "未知设备";
        }
        /// <summary>
        /// Reverse lookup by exact, case-sensitive name. An unknown name returns 0, the same code
        /// registered for 电机-开合帘.
        /// </summary>
        public byte 得到_类型代号(string type_string)
        {
            int v = 0;
            foreach (string a1 in 类型_String)
            {
                if (a1.Equals(type_string)) break;
                v++;
            }
            if (v < 类型_uint8.Count) return 类型_uint8[v];
            return 0;
        }
        public Class_设备类型()
        {
            // The order here fixes lookup order, so a repeated code or name would resolve to its
            // first entry.
            Add("灯-普通灯", 0x31);
            Add("灯-调光灯", 0x33);
            Add("电机-卷帘", 0x11);
            Add("电机-开合帘", 0x00);
            Add("电机-百叶帘", 0x12);
            Add("电机-推窗器", 0x0C);
            Add("电机-继电器", 0x21);
        }

    }
}

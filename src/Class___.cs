/*
 * Holds one configurable value read from an XML element: its name, read-only flag, type code,
 * length, start address, raw text and byte content. The constructor fills every field from the
 * element's attributes. str值 turns the bytes back into text according to the type code. 修正值
 * rebuilds the bytes from the raw text for the two decimal types.
 */
using System;
using System.Text;
using System.Xml;

namespace TalleLia
{
    public  class Class_属性
    {
        public  string 值名字;
        public  bool 只读;
        public  string 值类型;
        public  byte 值长度;
        public string 值原始内容;
        public byte 值起始地址;
        public  byte[]  值内容;
        public Class_属性() { }
        /// <summary>
        /// Chooses a decoding by type code. D16 is read big-endian, so bytes {0x01, 0x2C} give 300.
        /// Any unknown type falls back to the hex form.
        /// </summary>
        public string str值
        {
            get 
            {
                if (值类型.Equals("HEX"))
                {
                    return Class_常用.得到_十六进制字符串(值内容);
                }
                if (值类型.Equals("STR")) 
                {
                    // Encoding.Default depends on the platform, so the same bytes can decode
                    // differently on different machines.
                    return Encoding.Default.GetString(值内容);
                }
                if (值类型.Equals("D8"))
                {
                    return 值内容[0].ToString();
                }
                if (值类型.Equals("D16"))
                {
                    UInt16 t= 值内容[0];
                    t <<= 8;
                    t += 值内容[1];
                    return t.ToString();
                }
                return Class_常用.得到_十六进制字符串(值内容);
            }
        }
        /// <summary>
        /// Only D8 and D16 are rebuilt; other types keep their content. D8 keeps only the low byte,
        /// so 300 becomes 44.
        /// </summary>
        public void 修正值()
        {
            if (值类型.Equals("D8"))
            {
                UInt16 t =Class_常用.得到_Uint16_十进制(值原始内容);
                值内容 = new byte[1];
                值内容[0] = (byte) t;
            }
            if (值类型.Equals("D16"))
            {
                UInt16 t = Class_常用.得到_Uint16_十进制(值原始内容);
                值内容 = new byte[2];
                // A raw value of 300 gives {1, 44}.
                值内容[0] = (byte)(t / 256);
                值内容[1] = (byte)(t % 256);
            }
        }
        /// <summary>
        /// All six attributes are required; a missing one makes GetNamedItem return null and the
        /// constructor throws.
        /// </summary>
        public Class_属性(XmlElement mXmlElement)
        {
            string 只读属性 = mXmlElement.Attributes.GetNamedItem("OnlyRead").Value;
            string 属性地址 = mXmlElement.Attributes.GetNamedItem("Address").Value.Replace("0x", "");
            string 属性长度 = mXmlElement.Attributes.GetNamedItem("Len").Value.Replace("0x", "");
            string 属性类型 = mXmlElement.Attributes.GetNamedItem("Type").Value.Trim();
            string 属性名字 = mXmlElement.Attributes.GetNamedItem("Name").Value;
            string 属性值 = mXmlElement.Attributes.GetNamedItem("Value").Value.Replace("0x", "");


            // Any OnlyRead value starting with an uppercase "T" counts as read-only.
            只读 = 只读属性.StartsWith("T");
            值名字 = 属性名字;
            值类型 = 属性类型;
            值长度 = Class_常用.得到_Byte(属性长度);
            值起始地址 = Class_常用.得到_Byte(属性地址);
            值原始内容 = 属性值;
            值内容= Class_常用.得到_串行数据(属性值);
           
        }
    }
}

/*
 * Holds one motor's travel calibration: K, D and L values, measured upper, middle and lower
 * travels with their Hall counts, and corrected travels. In the constructors and update methods,
 * 序号 1, 2 or 3 selects the upper, middle or lower slot, and any other number changes nothing. The
 * string properties convert values for display and input. The 更新 methods set fields and write the
 * same text back into attributes of an XmlElement, keeping the object and the XML in step.
 */
using System.Xml;
using TalleLia;

namespace GlobalDebug
{
    public class Class_行程校正
    {     
        /// <summary>
        /// Travels start at 0.001 and Hall counts at 0; the string setters fall back to these same
        /// values on empty input.
        /// </summary>
        public double 上行程 = 0.001;
        public double 中行程 = 0.001;
        public double 下行程 = 0.001;
        public int 上行程霍尔数 = 0;
        public int 中行程霍尔数 = 0;
        public int 下行程霍尔数 = 0;

        public double 修正上行程 = 0.001;
        public double 修正中行程 = 0.001;
        public double 修正下行程 = 0.001;

        public uint K=0;
        public uint D=0;
        public uint L=0;
        
        /// <summary>
        /// Resets to the same values the field initialisers already give.
        /// </summary>
        public Class_行程校正() 
        {
            K = 0;
            D = 0;
            L = 0;
          
            上行程 = 0.001;
            中行程 = 0.001;
            下行程 = 0.001;
            上行程霍尔数 = 0;
            中行程霍尔数 = 0;
            下行程霍尔数 = 0;
            
            修正上行程 = 0.001;
            修正中行程 = 0.001;
            修正下行程 = 0.001;
        }

        /// <summary>
        /// Sets only K, D and L; the travels keep their initial 0.001 and the counts stay 0.
        /// </summary>
        public Class_行程校正( uint k, uint d, uint l) 
        {
            this.K = k;
            this.D = d;
            this.L = l;
            
        }

        /// <summary>
        /// Fills one measured slot chosen by 序号 (1 upper, 2 middle, 3 lower); any other number
        /// leaves every slot at its default.
        /// </summary>
        public Class_行程校正( double 行程, int 霍尔数,int 序号)
        {
            if (序号 == 1)
            {
                上行程 = 行程;
                上行程霍尔数 = 霍尔数;
            }
            if (序号 == 2)
            {
                中行程 = 行程;
                中行程霍尔数 = 霍尔数;
            }
            if (序号 == 3)
            {
                下行程 = 行程;
                下行程霍尔数 = 霍尔数;
            }
        }
        /// <summary>
        /// Uses the same slot selection for a corrected travel only.
        /// </summary>
        public Class_行程校正(double 修正行程, int 序号)
        {
            if (序号 == 1)
            {
                修正上行程 = 修正行程; 
            }
            if (序号 == 2)
            {
                修正中行程 = 修正行程; 
            }
             if (序号 == 3)
             {
                 修正下行程 = 修正行程; 
             }

        }

        public string strK
        {
            get
            {
                return K.ToString();
            }
            set
            {
                // An empty string maps to 0; otherwise uint.Parse runs, which throws on negative
                // or non-numeric text, and a null value throws at Equals.
                K = value.Equals("") ? 0 : ((uint.Parse(value)));
            }
        }
        public string strD
        {
            get
            {
                return D.ToString();
            }
            set
            {
                D = value.Equals("") ? 0 : ((uint.Parse(value)));
            }
        }
        public string strL
        {
            get
            {
                return L.ToString();
            }
            set
            {
                L = value.Equals("") ? 0 : ((uint.Parse(value)));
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
                // Empty input maps back to the 0.001 default. Both double.Parse and ToString use
                // the current culture, so the decimal separator must match it.
                上行程 = value.Equals("") ? 0.001 : ((double.Parse(value)));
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
                中行程 = value.Equals("") ? 0.001 : ((double.Parse(value)));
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
                下行程 = value.Equals("") ? 0.001 : ((double.Parse(value)));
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
                // Follows the same empty-to-0 rule as strK, but parsed as int, so negative counts
                // are accepted.
                上行程霍尔数 = value.Equals("") ? 0 : ((int.Parse(value)));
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
                中行程霍尔数 = value.Equals("") ? 0 : ((int.Parse(value)));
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
                下行程霍尔数 = value.Equals("") ? 0 : ((int.Parse(value)));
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
                // Follows the same rules as str上行程, for the corrected travels.
                修正上行程 = value.Equals("") ? 0.001 : ((double.Parse(value)));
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
                修正中行程 = value.Equals("") ? 0.001 : ((double.Parse(value)));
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
                修正下行程 = value.Equals("") ? 0.001 : ((double.Parse(value)));
            }
        }

        /// <summary>
        /// Sets the fields, then writes their text into attributes K, D and L. Those attributes
        /// must already exist, because GetNamedItem returns null for a missing name and setting
        /// Value would then throw.
        /// </summary>
        public void 更新KDL(XmlElement mXmlElement,uint k, uint d, uint l)
        {
            K = k;
            D = d;
            L = l;
            mXmlElement.Attributes.GetNamedItem("K").Value = strK;
            mXmlElement.Attributes.GetNamedItem("D").Value = strD;
            mXmlElement.Attributes.GetNamedItem("L").Value = strL;
        }

        public void 更新行程霍尔数(XmlElement mXmlElement,double 行程, int 霍尔数, int 序号)
        {
            // Updates the field pair for the chosen slot and its two attributes, named by Class_常用
            // constants. Values pass through the string properties, so the XML holds the same text
            // the getters return.
            if (序号 == 1)
            {
                上行程 = 行程;
                上行程霍尔数 = 霍尔数;
                mXmlElement.Attributes.GetNamedItem(Class_常用.上行程).Value = str上行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.上行程霍尔数).Value = str上行程霍尔数;

            }
            if (序号 == 2)
            {
                中行程 = 行程;
                中行程霍尔数 = 霍尔数;
                mXmlElement.Attributes.GetNamedItem(Class_常用.中行程).Value = str中行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.中行程霍尔数).Value = str中行程霍尔数;
            }
            if (序号 == 3)
            {
                下行程 = 行程;
                下行程霍尔数 = 霍尔数;
                mXmlElement.Attributes.GetNamedItem(Class_常用.下行程).Value = str下行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.下行程霍尔数).Value = str下行程霍尔数;
            }
        }

        /// <summary>
        /// Writes only the corrected travel for the slot, leaving the measured travel and Hall
        /// count unchanged.
        /// </summary>
        public void 更新行程(XmlElement mXmlElement, double 行程, int 序号)
        {
            if (序号 == 1)
            {
                修正上行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.修正上行程).Value = str修正上行程;
            }
            if (序号 == 2)
            {
                修正中行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.修正中行程).Value = str修正中行程;
            }
            if (序号 == 3)
            {
                修正下行程 = 行程;
                mXmlElement.Attributes.GetNamedItem(Class_常用.修正下行程).Value = str修正下行程;
            }
        }
    }
}

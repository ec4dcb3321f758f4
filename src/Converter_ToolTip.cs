/*
 * Builds tooltip text from an XML node's Value, whose first letter marks the kind of input; that
 * letter is swapped for a localized word looked up in the application resources. Anything that is
 * not an XmlNode, or whose Value starts with another letter, comes back unchanged.
 */
namespace TalleLia
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    [ValueConversion(typeof(string), typeof(string))]
    public class Converter_ToolTip : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is System.Xml.XmlNode)
            {
                string xml_Value = ((System.Xml.XmlNode)value).Value;
                // "L" is tested first and returns the resource text alone, dropping the rest of
                // the value.
                if (xml_Value.StartsWith("L"))
                {
                    return global::System.Windows.Application.Current.FindResource("下拉选择").ToString();
                }
                if (xml_Value.StartsWith("S"))
                {
                    // Replace swaps every occurrence of the letter, not just the leading one, so
                    // "S[1-32]" becomes the resource text followed by "[1-32]".
                    return xml_Value.Replace("S", global::System.Windows.Application.Current.FindResource("字符串").ToString());
                }
                if (xml_Value.StartsWith("D"))
                {
                    return xml_Value.Replace("D", global::System.Windows.Application.Current.FindResource("十进制数").ToString());
                }
                if (xml_Value.StartsWith("H"))
                {
                    return xml_Value.Replace("H", global::System.Windows.Application.Current.FindResource("十六进制数").ToString());
                }
                if (xml_Value.StartsWith("F"))
                {
                    // Only the exact substring "F[0-255]" is replaced; an F value written any
                    // other way is returned as it is.
                    return xml_Value.Replace("F[0-255]", global::System.Windows.Application.Current.FindResource("是否确认修改").ToString());
                }
            }
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

    }
}

/*
 * Turns a bound value plus a string ConverterParameter into a Visibility, combining two inputs:
 * whether the value is a string, and the Global.Is中文 language flag. The parameter picks which rule
 * applies, and ConvertBack maps a bool back to Visible or Collapsed.
 */
namespace TalleLia
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    [ValueConversion(typeof(string), typeof(Visibility))]
    public class Converter_Edit : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Becomes true for any string value, whether empty, "null" or anything else; a null or
            // non-string value leaves it false.
            bool IS报警 = false;
            if (value is string == true)
            {
                string temp = (string)value;
                if (temp != null && temp.Length > 0)
                {
                    IS报警 = true;
                }
                else if (temp.Equals("") || temp.Equals("null"))
                {
                    IS报警 = true;
                }
            }
            string paras = (string)parameter;
            if (paras.Equals("Zh_N"))
            {
                if (Global.Is中文) return Visibility.Visible;
                else return Visibility.Collapsed;
            }
            else if (paras.Equals("En_N"))
            {
                if (Global.Is中文) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
            else if (paras.Equals("T"))
            {
                // With "T" the element shows only when the value is not a string, which is the
                // opposite of the Zh/En rule below.
                if (IS报警) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
            else
            {
                // Any other parameter shows the element only for a string value with a matching
                // language: "Zh" in Chinese mode, "En" otherwise. An unrecognised parameter always
                // gives Collapsed.
                if (IS报警 == true)
                {
                    if (Global.Is中文 && paras.Equals("Zh"))
                    {
                        return Visibility.Visible;
                    }
                    else if (!Global.Is中文 && paras.Equals("En"))
                    {
                        return Visibility.Visible;
                    }
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {

                return (bool)value ? Visibility.Visible : Visibility.Collapsed;
            }
            return value;
        }

    }
}

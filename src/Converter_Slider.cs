/*
 * Formats a slider's double value as display text, with the string ConverterParameter choosing a
 * unit suffix or a colour-channel prefix; converting back returns the value unchanged.
 */
namespace TalleLia
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    [ValueConversion(typeof(double), typeof(string))]
    public class Converter_Slider : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                string param = (string)parameter;
                // The cast truncates toward zero, so 42.9 shows as "42%" and -3.7 as "-3°".
                int GetInt = (int)(double)value;
                if (param.Equals("MotorPre"))
                {
                    return GetInt + "%";
                }
                else if (param.Equals("Angle"))
                {
                    return GetInt + "°";
                }
                else if (param.Equals("Lightness"))
                {
                    return GetInt + "%";
                }
                else if (param.Equals("R"))
                {
                    return "R:" + GetInt;
                }
                else if (param.Equals("G"))
                {
                    return "G:" + GetInt;
                }
                else if (param.Equals("B"))
                {
                    return "B:" + GetInt;
                }
                // A parameter outside the six known ones yields empty text rather than the number.
                return "";
            }
            // Non-double values pass through unformatted.
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

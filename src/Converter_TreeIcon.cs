/*
 * Picks a tree-node icon by mapping the node's kind string to a pack URI of an image resource; a
 * non-string value is returned unchanged.
 */
namespace TalleLia
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    [ValueConversion(typeof(string), typeof(string))]
    public class Converter_TreeIcon : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string strval = (string)value;
                if (strval.Equals("Project")) return "/Free_ConfigTool;component/Images/flag.png";
                if (strval.Equals("Group")) return "/Free_ConfigTool;component/Images/传感器.png";
                if (strval.Equals("Module")) return "/Free_ConfigTool;component/Images/电机.png";
                // Exact names are checked before the "Channel_" prefix, and every other string
                // gets the fallback image.
                if (strval.StartsWith("Channel_")) return "/Free_ConfigTool;component/Images/2268.png";
                return "/Free_ConfigTool;component/Images/1706.png";
            }
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

    }
}

/*
 * Shows a TimeSpan as text cut two characters after its first '.'. ConvertBack divides a double by
 * an integer parsed from the parameter, which stays 6 when the parameter is missing or not a whole
 * number.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Calvirel.BrabeLor.PresentationHelper
{
    public class TimeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            TimeSpan timeSpan = (TimeSpan)value;
            string result = timeSpan.ToString();
            // 00:01:05.1234567 becomes 00:01:05.12, and a span with no '.' is returned as is.
            int index = result.IndexOf(".");
            if (index > 0)
            {
                result = result.Substring(0, index + 3);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            Double doubleValue = (Double)value;
            int result = 6;
            try
            {
                result = int.Parse(parameter.ToString());
            }
            catch
            {

            }
            return doubleValue / result;
        }
    }
}

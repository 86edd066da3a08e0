/*
 * Subtracts an offset parsed from the converter parameter in en-US number format, and ConvertBack
 * adds it back; a missing or unparseable parameter leaves the offset at 0.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calvirel.BrabeLor.PresentationHelper
{
    public class SubtractionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Double doubleValue = (Double)value;
            Double result = 0;
            try
            {
                // Failures from a null or bad parameter are swallowed, so the value passes through
                // unchanged; 100 with "25" gives 75.
                result = Double.Parse(parameter.ToString(), CultureInfo.GetCultureInfo("en-US"));
            }
            catch
            {

            }
            return doubleValue - result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Double doubleValue = (Double)value;
            Double result = 0;
            try
            {
                result = Double.Parse(parameter.ToString(), CultureInfo.GetCultureInfo("en-US"));
            }
            catch
            {

            }
            return doubleValue + result;
        }
    }
}

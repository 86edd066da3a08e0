/*
 * Divides a bound double by a divisor parsed from the converter parameter in en-US number format,
 * and ConvertBack multiplies by it so the two undo each other; a missing or unparseable parameter
 * leaves the divisor at 5.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calvirel.BrabeLor.PresentationHelper
{
    public class AverageValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            Double doubleValue = (Double)value;
            Double result = 5;
            try
            {
                // A null parameter throws on ToString and a bad string throws on Parse; both are
                // swallowed, so value 20 with no parameter gives 4.
                result = Double.Parse(parameter.ToString(), CultureInfo.GetCultureInfo("en-US"));
            }
            catch
            {

            }
            return doubleValue / result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            Double doubleValue = (Double)value;
            Double result = 5;
            try
            {
                result = Double.Parse(parameter.ToString(), CultureInfo.GetCultureInfo("en-US"));
            }
            catch
            {

            }
            return doubleValue * result;
        }
    }
}

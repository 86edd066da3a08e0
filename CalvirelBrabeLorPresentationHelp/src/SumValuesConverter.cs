/*
 * Multiplies a bound double by a factor parsed from the converter parameter in en-US number
 * format, and ConvertBack divides by it; a missing or unparseable parameter leaves the factor at
 * 6.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calvirel.BrabeLor.PresentationHelper
{
    public class SumValuesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            Double doubleValue = (Double)value;
            Double result = 6;
            try
            {
                // Parse failures are swallowed, so 10 with "3" gives 30 and 10 with no parameter
                // gives 60.
                result = Double.Parse(parameter.ToString(), CultureInfo.GetCultureInfo("en-US"));
            }
            catch
            {
                
            }
            
            return doubleValue * result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            Double doubleValue = (Double)value;
            Double result = 6;
            try
            {
                result = Double.Parse(parameter.ToString(), CultureInfo.GetCultureInfo("en-US"));
            }
            catch
            {

            }
            return doubleValue / result;
        }
    }
}

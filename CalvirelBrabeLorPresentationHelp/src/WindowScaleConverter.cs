/*
 * Scales a bound height by its ratio to a 580-unit design height, times a factor parsed from the
 * parameter in en-US number format. A missing or bad parameter throws, and ConvertBack throws too,
 * so conversion is one-way.
 */
namespace Calvirel.BrabeLor.PresentationHelper
{
    using System;
    using System.Windows.Data;
    using System.Windows;
    using System.Globalization;

    public class WindowScaleConverter : IValueConverter
    {
        private const int DesignScreenHeight = 580;

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            double height = (double)value;
            double scale = double.Parse(parameter.ToString(), CultureInfo.GetCultureInfo("en-US"));

            // The *100 and *0.01 cancel, so height 1160 with parameter "0.5" gives 1160 / 580 *
            // 0.5 = 1.
            height = height * 100 / DesignScreenHeight * 0.01 * scale;

            return height;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Scales a length by its ratio to a fixed 320 by 240 reference frame for a multi-binding. The
 * second bound value is measured against the reference width or height, and that ratio multiplies
 * the first value. The reverse modes invert the ratio. The parameter string picks the mode, and an
 * unknown or null mode or an unresolved binding yields 0.
 */
namespace Calvirel.BrabeLor.PresentationHelper
{
    using System;
    using System.Windows;
    using System.Globalization;
    using System.Windows.Controls;
    using Calvirel.BrabeLor.Utils;
    using System.Windows.Data;


    public class GraphicSizeConverter : IMultiValueConverter
    {
        public const string PARAM_HORIZONTAL = "Horizontal";
        public const string PARAM_VERTICAL = "Vertical";
        public const string PARAM_HORIZONTAL_REVERSE = "HorizontalReverse";
        public const string PARAM_VERTICAL_REVERSE = "VerticalReverse";
        private const int WIDTH = 320;
        private const int HEIGHT = 240;

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            double result = 0;
            // Bindings deliver UnsetValue before their source resolves; answer 0 instead of
            // letting either double cast throw.
            if (value[0] == DependencyProperty.UnsetValue || value[1] == DependencyProperty.UnsetValue)
            {
                return result;
            }
            // Both values must arrive boxed as double, since any other type makes the cast throw.
            double d = (double)value[0];
            double p = (double)value[1];

            switch ((string)parameter)
            {
                case PARAM_HORIZONTAL:
                    // The *100 and *0.01 cancel, so this is p / 320 * d; p = 640 and d = 10 give
                    // 20.
                    result = p * 100 / WIDTH * 0.01 * d;
                    break;
                case PARAM_VERTICAL:
                    result = p * 100 / HEIGHT * 0.01 * d;
                    break;
                case PARAM_HORIZONTAL_REVERSE:
                    // A zero p leaves the result at 0 instead of dividing by zero.
                    if (p != 0)
                    {
                        // This is 320 / p * d; p = 640 and d = 10 give 5.
                        result = (WIDTH * 100) / p * 0.01 * d;
                    }
                    break;
                case PARAM_VERTICAL_REVERSE:
                    if (p != 0)
                    {
                        result = (HEIGHT * 100) / p * 0.01 * d;
                    }
                    break;
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

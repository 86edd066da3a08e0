/*
 * Turns a bound bitmap into a grayscale copy by wrapping it in a FormatConvertedBitmap with the
 * Gray32Float pixel format; any value that is not a BitmapSource, null included, yields null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace Calvirel.BrabeLor.PresentationHelper
{
    public class ImageGrayScaleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapSource image = null;
            FormatConvertedBitmap formatImage = null;
            if (value is BitmapSource)
            {
                image = value as BitmapSource;
                formatImage = new FormatConvertedBitmap();
                // Source and target format are set inside one BeginInit/EndInit pair, so the
                // conversion is set up from both together.
                formatImage.BeginInit();
                formatImage.Source = image;
                formatImage.DestinationFormat = PixelFormats.Gray32Float;
                formatImage.EndInit();
            }
            return formatImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // ConvertBack expects a Boolean and returns its negation; any other value makes the
            // cast throw.
            Boolean b = (Boolean)value;
            return !b;
        }
    }
}

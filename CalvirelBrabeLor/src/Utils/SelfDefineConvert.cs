using System;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Conversions between times, timeline pixels (at the current Scale) and slider units.
    /// </summary>
    public static class SelfDefineConvert
    {
        public const double UNITSPERSECOND = 115740.75;

        public static double ConvertTimeSpanToDouble(TimeSpan value)
        {
            return value.TotalSeconds * UNITSPERSECOND * Scale.GetScaleWidth() / Scale.CurrentUnit;
        }

        public static TimeSpan ConvertDoubleToTimeSpan(double value)
        {
            return TimeSpan.FromSeconds(value * Scale.CurrentUnit / (UNITSPERSECOND * Scale.GetScaleWidth()));
        }

        /// <summary>
        /// Slider units as a date whose TimeOfDay is their length; a negative value gives its
        /// magnitude.
        /// </summary>
        public static DateTime ConvertDoubleToDateTime(double value)
        {
            return DateTime.FromOADate(value / (UNITSPERSECOND * 86400));
        }

        /// <summary>
        /// Cuts a TimeSpan string to the given number of fractional digits.
        /// </summary>
        public static string FormatString(string value, int digits)
        {
            int index = value.IndexOf('.', value.LastIndexOf(':') + 1);
            if (index < 0)
            {
                return value;
            }
            return value.Substring(0, Math.Min(value.Length, digits == 0 ? index : index + 1 + digits));
        }
    }
}

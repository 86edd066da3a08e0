using System;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// The timeline's zoom state. A scale step is GetScaleWidth() pixels wide and lasts CurrentUnit
    /// slider units; a second is SelfDefineConvert.UNITSPERSECOND slider units.
    /// </summary>
    public static class Scale
    {
        private const double SCALEWIDTH = 14;
        private const double ADDITIONALWIDTH = 700;
        /// <summary>
        /// Seconds per scale step, from the most detailed zoom to the widest.
        /// </summary>
        private static readonly double[] s_secondsPerStep = { 0.5, 1, 2, 5, 10, 20, 30, 60 };
        private static int s_index = 2;

        public static double CurrentUnit
        {
            get { return s_secondsPerStep[s_index] * SelfDefineConvert.UNITSPERSECOND; }
        }

        public static double GetScaleWidth()
        {
            return SCALEWIDTH;
        }

        public static double GetAdditionalWidth()
        {
            return ADDITIONALWIDTH;
        }

        /// <summary>
        /// Zooms in the given direction when it may (isReduce shrinks the items) and tells whether
        /// a further step that way is possible.
        /// </summary>
        public static bool CanChangeUnit(bool isReduce)
        {
            if (isReduce ? CanZoomIn : CanZoomOut)
            {
                s_index += isReduce ? 1 : -1;
            }
            return isReduce ? CanZoomIn : CanZoomOut;
        }

        public static bool CanZoomIn
        {
            get { return s_index < s_secondsPerStep.Length - 1; }
        }

        public static bool CanZoomOut
        {
            get { return s_index > 0; }
        }
    }
}

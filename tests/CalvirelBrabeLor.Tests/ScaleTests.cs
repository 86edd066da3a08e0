/*
 * Steps through every zoom level of the static Scale, which is shared state. At each level it
 * checks that the time-to-double conversion gets smaller and still inverts to the same time.
 */
using System;
using Calvirel.BrabeLor.Utils;
using Xunit;

namespace Calvirel.BrabeLor.Tests
{
    public class ScaleTests
    {
        [Fact]
        public void EachZoomStepKeepsTheConversionsInverse()
        {
            TimeSpan time = TimeSpan.FromSeconds(42.5);
            // The loop has no body because each call itself changes the scale, and calls go on
            // until it reports no further step.
            while (Scale.CanChangeUnit(false)) { }
            Assert.False(Scale.CanZoomOut);
            double before = SelfDefineConvert.ConvertTimeSpanToDouble(time);
            bool more = true;
            while (more)
            {
                // The assertions still run once after the call that returns false.
                more = Scale.CanChangeUnit(true);
                double pixels = SelfDefineConvert.ConvertTimeSpanToDouble(time);
                Assert.True(pixels < before);
                Assert.Equal(time.TotalSeconds, SelfDefineConvert.ConvertDoubleToTimeSpan(pixels).TotalSeconds, 6);
                before = pixels;
            }
            Assert.False(Scale.CanZoomIn);
            Assert.True(Scale.CanZoomOut);
        }
    }
}

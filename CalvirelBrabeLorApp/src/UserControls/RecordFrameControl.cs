using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calvirel.BrabeLor.UserControls
{
    /// <summary>
    /// The red frame laid over the preview while the camera records. MainControl adds it when the
    /// recording starts and removes it when the recording finishes.
    /// </summary>
    public class RecordFrameControl : Border
    {
        public RecordFrameControl()
        {
            this.BorderBrush = Brushes.Red;
            this.BorderThickness = new Thickness(4);
            // The frame must not take the clicks meant for the controls below it.
            this.IsHitTestVisible = false;
        }
    }
}

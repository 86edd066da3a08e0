/*
 * Widens a WPF slider to run from 0 to 255 and passes its thumb drag start and end on to
 * subscribers, after the slider's own handling.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Calvirel.BrabeLor.PresentationHelper;

namespace Calvirel.BrabeLor.CustomerControls
{
    /// <summary>
    /// Volume slider over the byte range; it reports the start and the end of a thumb drag.
    /// </summary>
    public class ScrollControl : Slider
    {
        public event ThumbDragStartedEventHandler ScrollDragStart;

        public event ThumbDragCompletedEventHandler ScrollDragCompleted;

        public ScrollControl()
        {
            // Minimum keeps the Slider default of 0, so Value spans 0 to 255.
            this.Maximum = byte.MaxValue;
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // The base handler runs first, so listeners see the slider already updated for the
            // drag.
            base.OnThumbDragStarted(e);
            // With no subscribers the event is simply not raised.
            if (ScrollDragStart != null)
            {
                ScrollDragStart(e);
            }
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            if (ScrollDragCompleted != null)
            {
                ScrollDragCompleted(e);
            }
        }
    }
}

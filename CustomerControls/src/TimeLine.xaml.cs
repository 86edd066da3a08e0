using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Calvirel.BrabeLor.PresentationHelper;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.CustomerControls
{
    /// <summary>
    /// The time ruler with the playhead. Its DataContext is the TimeLineControlManager, which gives
    /// the width, maximum, tick frequency and labels.
    /// </summary>
    public partial class TimeLine : Slider
    {
        public event ThumbDragDeltaEventHandler ThumbDragDelta;

        public event ThumbDragCompletedEventHandler ThumbDragCompleted;

        public TimeLine()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks that the next Value change was made from code.
        /// </summary>
        public bool IsInvoked
        {
            get;
            set;
        }

        /// <summary>
        /// The time at the playhead: Value holds 115740.75 units a second.
        /// </summary>
        public TimeSpan TimeValue
        {
            get
            {
                return TimeSpan.FromTicks((long)Math.Round(this.Value / SelfDefineConvert.UNITSPERSECOND * TimeSpan.TicksPerSecond));
            }
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            if (ThumbDragDelta != null)
            {
                ThumbDragDelta(e);
            }
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            if (ThumbDragCompleted != null)
            {
                ThumbDragCompleted(e);
            }
        }
    }
}

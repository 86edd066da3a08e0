/*
 * Keeps one shared timeline state, created lazily by GetInstance, that exposes width, maximum and
 * tick frequency as change-notifying properties, plus a collection of TimeScale labels for the
 * ruler. SetTickFrequency stores the current unit and calls SetTimeLineWidth, which sets Width,
 * then derives Maximum from it and rebuilds the labels. MaxValueChanged widens Width and repeats
 * the last two steps. Maximum and the labels both read Width, so Width must be updated first.
 */
namespace Calvirel.BrabeLor.PresentationHelper
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System;
    using Calvirel.BrabeLor.Utils;


    public class TimeLineControlManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Width reserved for the slider thumb; it is subtracted from Width to get the usable track
        /// length.
        /// </summary>
        private const double THUMBWIDTH = 14;
        /// <summary>
        /// Subtracted from the left margin of each label after the first.
        /// </summary>
        private const double SCALETEXTWIDTH = 25;
        private const int SCALEGROUP = 1;
        private double tickFrequency = 231481.5;
        private double width = 1414;
        private double maximum = 23148150;
        private double minWidth = 1414;

        /// <summary>
        /// Private, so instances come only from GetInstance; the labels are built here once from
        /// the initial width.
        /// </summary>
        private TimeLineControlManager()
        {
            InitializeScales();
        }

        public double TickFrequency
        {
            get
            {
                return this.tickFrequency;

            }
            set
            {
                this.tickFrequency = value;
                this.NotifyPropertyChanged("TickFrequency");
            }
        }

        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
                this.NotifyPropertyChanged("Width");
            }
        }

        public double Maximum
        {
            get
            {
                return this.maximum;
            }
            set
            {
                this.maximum = value;
                NotifyPropertyChanged("Maximum");
            }
        }

        public double MinWidth
        {
            get
            {
                return this.minWidth;
            }
        }

        private ObservableCollection<TimeScale> textScales;

        public ObservableCollection<TimeScale> TextScales
        {
            get
            {
                return this.textScales;
            }
        }

        private void InitializeScales()
        {
            if (this.textScales == null)
            {
                this.textScales = new ObservableCollection<TimeScale>();
            }
            this.textScales.Clear();
            TimeSpan scale = new TimeSpan(0, 0, 0);
            // The step between labels is turned into whole milliseconds, and the int cast drops
            // any fraction.
            double unitFrequency = Scale.CurrentUnit / SelfDefineConvert.UNITSPERSECOND;
            TimeSpan timeStep = new TimeSpan(0, 0, 0, 0, (int)(unitFrequency * SCALEGROUP * 1000));
            double step = Scale.GetScaleWidth() * SCALEGROUP;
            // Example: Width 1414 and a step of 100 give number 14, so the loop adds 13 labels
            // after the one at zero, and labels 5 and 10 are flagged.
            double number = (this.Width - THUMBWIDTH) / step;

            this.textScales.Add(new TimeScale(scale, 0, true));

            for (int i = 0; i < number - 1; i++)
            {
                scale = scale.Add(timeStep);
                this.textScales.Add(new TimeScale(scale, step - SCALETEXTWIDTH, (i + 1) % 5 == 0));

            }
        }

        protected void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private static TimeLineControlManager timeLineControlManager;

        public static TimeLineControlManager GetInstance()
        {
            if (timeLineControlManager == null)
            {
                timeLineControlManager = new TimeLineControlManager();
            }
            return timeLineControlManager;
        }

        public void SetTimeLineWidth(TimeSpan maxValue)
        {
            double result = SelfDefineConvert.ConvertTimeSpanToDouble(maxValue) + THUMBWIDTH;
            // Widths at or below MinWidth, which has no setter and stays 1414, are clamped to it;
            // only larger widths get the extra width from Scale.
            if (result > this.MinWidth)
            {
                this.Width = result + Scale.GetAdditionalWidth();
            }
            else
            {
                this.Width = this.MinWidth;
            }

            SetTimelineMaximum();
            InitializeScales();
        }

        private void SetTimelineMaximum()
        {
            double scaleWidth = Scale.GetScaleWidth();
            // Maximum is the track length in scale steps times the current unit; a 1400 track with
            // a scale width of 100 and a unit of 10 gives 140.
            this.Maximum = (this.Width - THUMBWIDTH) / scaleWidth * Scale.CurrentUnit;
        }

        public void MaxValueChanged()
        {
            // Each call adds the extra width again, so repeated calls keep widening the timeline.
            this.Width += Scale.GetAdditionalWidth();
            SetTimelineMaximum();
            this.InitializeScales();
        }

        public void SetTickFrequency(TimeSpan maxValue)
        {
            this.TickFrequency = Scale.CurrentUnit;
            SetTimeLineWidth(maxValue);
        }
    }
}

/*
 * Holds one ruler label: text formatted from a TimeSpan, a left margin as a Thickness, and an
 * IsTime flag that TimeLineControlManager sets on the first and every fifth label. Each property
 * setter raises PropertyChanged only when the value actually differs, so assigning the same value
 * again causes no refresh.
 */
namespace Calvirel.BrabeLor.PresentationHelper
{
    using Calvirel.BrabeLor.Utils;
    using System;
    using System.ComponentModel;
    using System.Windows;

    public class TimeScale : INotifyPropertyChanged
    {
        private string scaleText;
        private Thickness marginLeft;
        private bool isTime;

        /// <summary>
        /// Writes the fields directly and leaves IsTime false; no handler can be attached during
        /// construction, so this form and the three-argument form give the same result apart from
        /// the flag.
        /// </summary>
        public TimeScale(TimeSpan scale, double left)
        {
            this.scaleText = SelfDefineConvert.FormatString(scale.ToString(), 1);
            this.marginLeft = new Thickness(left, 0, 0, 0);
            this.isTime = false;
        }

        public TimeScale(TimeSpan scale, double left, bool isTime)
        {
            this.ScaleText = SelfDefineConvert.FormatString(scale.ToString(), 1);
            this.MarginLeft = new Thickness(left, 0, 0, 0);
            this.IsTime = isTime;
        }

        public string ScaleText
        {
            set
            {
                if (this.scaleText != value)
                {
                    this.scaleText = value;
                    this.NotifyPropertyChanged("ScaleText");

                }
            }

            get
            {
                return this.scaleText;
            }
        }

        public bool IsTime
        {
            set
            {
                if (this.isTime != value)
                {
                    this.isTime = value;
                    this.NotifyPropertyChanged("IsTime");
                }
            }

            get
            {
                return this.isTime;
            }
        }

        public Thickness MarginLeft
        {
            set
            {
                // Thickness compares by value, so assigning an equal margin raises nothing.
                if (this.marginLeft != value)
                {
                    {
                        this.marginLeft = value;
                        this.NotifyPropertyChanged("MarginLeft");
                    }
                }
            }

            get
            {
                return this.marginLeft;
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
    }
}

/*
 * Represents a photo on the timeline with a start and stop time on its source. The constructor
 * sets the reference stop to the length of that range, so Duration starts as stopTime minus
 * startTime.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    public class PhotoElement : BaseTimelineItem, ISplitableMovieElement
    {
        public PhotoElement(Guid uniqueID, BitmapSource bitmap, LibraryName type, string fullPath, TimeSpan startTime, 
                                TimeSpan stopTime, string name, string description)
             : base(uniqueID, bitmap, type, fullPath, name, description)
        {
            m_startTime = startTime;
            m_stopTime = stopTime;
            // Written to the field directly, so no Description notification fires. Later changes
            // to StartTime or StopTime leave this value as it is.
            m_referenceStopTime = stopTime - startTime;
        }

        public TimeSpan StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }
        public TimeSpan StopTime
        {
            get { return m_stopTime; }
            set { m_stopTime = value; }
        }
        
        /// <summary>
        /// first for start time on original movie
        /// </summary>
        private TimeSpan m_startTime = TimeSpan.Zero;
        /// <summary>
        /// second for stop time on original movie.
        /// </summary>
        private TimeSpan m_stopTime = TimeSpan.Zero;
    }
}

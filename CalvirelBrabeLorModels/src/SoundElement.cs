/*
 * Represents a sound on the timeline that keeps a start and stop time on its source, a volume and
 * a fade setting. The constructor sets the reference stop to the range length and leaves the
 * reference start at zero, so Duration and Description in the base follow from that range.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    public class SoundElement : BaseTimelineItem, IVolumeMovieElement, ISplitableMovieElement
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SoundElement(Guid uniqueID, BitmapSource bitmap, LibraryName type, string fullPath, TimeSpan startTime,
								TimeSpan stopTime, string name, string description)
             : base(uniqueID, bitmap, type, fullPath, name, description)
        {
            m_startTime = startTime;
            m_stopTime = stopTime;
            // For startTime 2s and stopTime 10s, the reference range becomes 0 to 8s. The field is
            // written directly, so no notification fires, and later StartTime or StopTime changes
            // do not update it.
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

        public byte Volume
        {
            // A byte, so the value runs from 0 to 255; it starts at 100 and no limit is applied
            // here.
            get { return m_volume; }
            set { m_volume = value; }
        }
        public SoundFadeInOut Fade
        {
            get { return m_fade; }
            set { m_fade = value; }
        }

        /// <summary>
        /// first for start time on original movie'
        /// </summary>
        private TimeSpan m_startTime = TimeSpan.Zero;
        /// <summary>
        /// second for stop time on original movie.
        /// </summary>
        private TimeSpan m_stopTime = TimeSpan.Zero;
        /// <summary>
        /// volume
        /// </summary>
        private byte m_volume = 100;
        private SoundFadeInOut m_fade = SoundFadeInOut.None;
    }
}

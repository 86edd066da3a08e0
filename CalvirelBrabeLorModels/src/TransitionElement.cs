using System;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// This class is wrote for time-line element
    /// </summary>
    /// <remarks>
    /// This is the one instance shown in time-line, so could be very easy, but has other instances.
    /// </remarks>
    public sealed class TransitionElement : BaseTimelineItem, ITransition
    {
        /// <summary>
        /// This constructor init an transition-split element.
        /// </summary>
        /// <remarks>
        /// This constructor is only wrote for time-line element.
        /// </remarks>
        /// <param name="transitionID">the reference unique id</param>
        /// <param name="uniqueID">the unique id of this time-line instance.</param>
        /// <param name="bitmap">thumb nail of this element.</param>
        /// <param name="type">transition type</param>
        /// <param name="duration">the playback duration</param>
        /// <param name="fullPath">the full path of original media file.</param>
        /// <param name="name">the name of this element</param>
        /// <param name="description">for UI display</param>
        public TransitionElement(Guid transitionID, Guid uniqueID, BitmapSource bitmap, LibraryName type, 
                                    TimeSpan duration, string fullPath, string name, string description)
            : base(uniqueID, bitmap, type, fullPath, name, description)
        {
            // Id of the library transition; uniqueID identifies this timeline instance.
            this.m_transitionID = transitionID;
            // Start is set first because the stop is computed from it; Duration then equals the
            // given duration, e.g. 1.5s gives 00:00:01.5000000.
            ReferenceStartTime = TimeSpan.Zero;
            ReferenceStopTime = ReferenceStartTime + duration;
        }

        /// <summary>
        /// The reference ID
        /// </summary>
        public Guid TransitionID
        {
            get { return m_transitionID; }
        }

		#region Private Fields
		/// <summary>
        /// Transition id
        /// </summary>
        private Guid m_transitionID;
		#endregion
    }
}

/*
 * Carries one playback progress report: a name, the current position and the total duration. All
 * three are set once in the constructor and read through getter-only properties, and their backing
 * fields are declared public.
 */
using System;

namespace Calvirel.BrabeLor.Models
{
    public class PlaybackProgressEventArgs : EventArgs
    {
        public PlaybackProgressEventArgs(string name, TimeSpan currentPosition, TimeSpan duration)
        {
            m_name = name;
            m_currentPosition = currentPosition;
            m_duration = duration;
        }

        public string Name
        {
            get { return m_name; }
        }
        public TimeSpan CurrentPosition
        {
            get { return m_currentPosition; }
        }
        public TimeSpan Duration
        {
            get { return m_duration; }
        }

        public string m_name;
        public TimeSpan m_currentPosition;
        public TimeSpan m_duration;
    }
}

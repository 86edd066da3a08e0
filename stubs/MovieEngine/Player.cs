// Stand-in for the movie engine's player: it runs a clock over the duration of what it is given
// (a library item or the timeline movie) with the real states, positions, rate and end, and sends
// a blank 320x240 24-bit frame with each progress report instead of decoded video.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.MovieEngine
{
    public class Player : IPlayback
    {
        /// <summary>
        /// Progress is reported every half second while playing.
        /// </summary>
        private const int INTERVAL = 500;
        private const int FRAMEWIDTH = 320;
        private const int FRAMEHEIGHT = 240;

        private static readonly GCHandle s_blankFrame = GCHandle.Alloc(new byte[FRAMEWIDTH * FRAMEHEIGHT * 3], GCHandleType.Pinned);

        public Player(string name, TimeSpan duration)
        {
            m_name = name;
            m_duration = duration;
            m_timer = new Timer(Timer_Tick, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Raised when playing reaches the end; the position is then back at the start.
        /// </summary>
        public event PlaybackFinishedEventHandler PlaybackFinished;
        public event PlaybackProgressEventHandler PlaybackProgressChanged;
        public event PlaybackStateChangedEventHandler PlaybackStateChanged;
        public event VideoStreamUpdatedHandler VideoStreamUpdated;

        public string Name
        {
            get { return m_name; }
        }

        public TimeSpan Duration
        {
            get { return m_duration; }
        }

        public TimeSpan CurrentPosition
        {
            get
            {
                lock (m_lock)
                {
                    return Advance();
                }
            }
        }

        /// <summary>
        /// Playing speed: 1 is normal, more is fast forward, a negative value plays backward.
        /// </summary>
        public double Rate
        {
            get { return m_rate; }
            set
            {
                lock (m_lock)
                {
                    Advance();
                    m_rate = value;
                }
            }
        }

        /// <summary>
        /// Plays from the start.
        /// </summary>
        public void Play()
        {
            GoTo(TimeSpan.Zero);
            Resume();
        }

        /// <summary>
        /// Plays on from the current position, or from the start when at the end.
        /// </summary>
        public void Resume()
        {
            lock (m_lock)
            {
                if (m_position >= m_duration)
                {
                    m_position = TimeSpan.Zero;
                }
            }
            SetState(PlaybackState.Started);
        }

        public void Pause()
        {
            SetState(PlaybackState.Paused);
        }

        /// <summary>
        /// Stops and keeps the position, so that a later Resume goes on from there.
        /// </summary>
        public void Stop()
        {
            SetState(PlaybackState.Stopped);
        }

        public void GoTo(TimeSpan position)
        {
            lock (m_lock)
            {
                Advance();
                position = position < TimeSpan.Zero ? TimeSpan.Zero : position > m_duration ? m_duration : position;
                m_position = position;
            }
            Report(position);
        }

        /// <summary>
        /// Stops the clock for good.
        /// </summary>
        public void Release()
        {
            Stop();
            m_timer.Dispose();
        }

        /// <summary>
        /// Moves the position on by the time passed while playing and returns it; called under the lock.
        /// </summary>
        private TimeSpan Advance()
        {
            if (m_state == PlaybackState.Started)
            {
                double ticks = m_position.Ticks + m_clock.Elapsed.Ticks * m_rate;
                m_position = TimeSpan.FromTicks((long)Math.Max(0, Math.Min(m_duration.Ticks, ticks)));
                m_clock.Restart();
            }
            return m_position;
        }

        private void SetState(PlaybackState state)
        {
            lock (m_lock)
            {
                Advance();
                if (m_state == state)
                {
                    return;
                }
                m_state = state;
                m_clock.Restart();
                m_timer.Change(state == PlaybackState.Started ? INTERVAL : Timeout.Infinite, INTERVAL);
            }
            if (PlaybackStateChanged != null)
            {
                PlaybackStateChanged(this, state);
            }
        }

        private void Report(TimeSpan position)
        {
            if (VideoStreamUpdated != null)
            {
                VideoStreamUpdated(new VideoStreamUpdatedEventArgs(s_blankFrame.AddrOfPinnedObject(), FRAMEWIDTH * FRAMEHEIGHT * 3, FRAMEWIDTH, FRAMEHEIGHT));
            }
            if (PlaybackProgressChanged != null)
            {
                PlaybackProgressChanged(this, new PlaybackProgressEventArgs(m_name, position, m_duration));
            }
        }

        private void Timer_Tick(object state)
        {
            // A tick that comes while the last one is still reporting is skipped.
            if (!Monitor.TryEnter(m_tickLock))
            {
                return;
            }
            try
            {
                TimeSpan position;
                bool finished;
                bool atStart;
                lock (m_lock)
                {
                    if (m_state != PlaybackState.Started)
                    {
                        return;
                    }
                    position = Advance();
                    finished = m_rate > 0 && position >= m_duration;
                    atStart = m_rate < 0 && position == TimeSpan.Zero;
                }
                Report(position);
                if (finished)
                {
                    Stop();
                    GoTo(TimeSpan.Zero);
                    if (PlaybackFinished != null)
                    {
                        PlaybackFinished(this, m_name);
                    }
                }
                else if (atStart)
                {
                    Pause();
                }
            }
            finally
            {
                Monitor.Exit(m_tickLock);
            }
        }

        private readonly string m_name;
        private readonly TimeSpan m_duration;
        private readonly Timer m_timer;
        private readonly Stopwatch m_clock = new Stopwatch();
        private readonly object m_lock = new object();
        private readonly object m_tickLock = new object();
        private TimeSpan m_position = TimeSpan.Zero;
        private double m_rate = 1;
        private PlaybackState m_state = PlaybackState.Stopped;
    }
}

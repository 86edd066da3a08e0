using System;
using Calvirel.BrabeLor.Models;
using Calvirel.BrabeLor.MovieEngine;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Plays a library item or the timeline movie. Its events come from the current playback,
    /// which is their sender, and may arrive on a worker thread.
    /// </summary>
    public class PlaybackManager
    {
        public enum PlaybackType { Item, MovieOrMyMovie }

        /// <summary>
        /// Speed of fast forward and fast backward.
        /// </summary>
        private const double FASTRATE = 4;

        /// <summary>
        /// One frame at 25 frames a second, the step of GoForward and GoBackward.
        /// </summary>
        private static readonly TimeSpan STEP = TimeSpan.FromMilliseconds(40);

        public static PlaybackManager GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new PlaybackManager();
            }
            return s_instance;
        }

        #region Events
        public event PlaybackProgressEventHandler PlaybackProgressChanged;
        public event PlaybackFinishedEventHandler PlaybackFinished;
        public event PlaybackStateChangedEventHandler PlaybackStateChanged;
        public event VideoStreamUpdatedHandler VideoStreamUpdated;
        #endregion

        #region Properties
        public PlaybackType Type
        {
            get { return m_type; }
        }

        public string Name
        {
            get { return m_player == null ? string.Empty : m_player.Name; }
        }

        public IPlayback CurrentPlayback
        {
            get { return m_player; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Plays a library item from its start.
        /// </summary>
        public void Play(ILibraryItem item)
        {
            Open(new Player(item.Name, item.StopTime > item.StartTime ? item.StopTime - item.StartTime : TimelineLibraryManager.DEFAULTDURATION),
                PlaybackType.Item);
            m_player.Play();
        }

        /// <summary>
        /// Puts the timeline movie, as the timeline now is, at the position and leaves it stopped.
        /// </summary>
        public void GoTimelineAndStop(TimeSpan position)
        {
            TimelineLibraryManager timeline = TimelineLibraryManager.GetInstance();
            if (m_type != PlaybackType.MovieOrMyMovie || m_player == null || m_player.Duration != timeline.GetMaxValue() ||
                m_player.Name != timeline.CurrentMovieName)
            {
                Open(new Player(timeline.CurrentMovieName, timeline.GetMaxValue()), PlaybackType.MovieOrMyMovie);
            }
            m_player.Stop();
            m_player.GoTo(position);
        }

        /// <summary>
        /// Plays on; the timeline movie from the start when nothing is open.
        /// </summary>
        public void Resume()
        {
            if (m_player == null)
            {
                GoTimelineAndStop(TimeSpan.Zero);
            }
            m_player.Resume();
        }

        public void Pause()
        {
            if (m_player != null)
            {
                m_player.Pause();
            }
        }

        public void Stop()
        {
            if (m_player != null)
            {
                m_player.Stop();
            }
        }

        public void Rewind()
        {
            if (m_player != null)
            {
                m_player.GoTo(TimeSpan.Zero);
            }
        }

        public void GoForward()
        {
            Step(STEP);
        }

        public void GoBackward()
        {
            Step(-STEP);
        }

        public void FastForward()
        {
            SetRate(FASTRATE);
        }

        public void StopFastForward()
        {
            SetRate(1);
        }

        public void FastBackward()
        {
            SetRate(-FASTRATE);
        }

        public void StopFastBackward()
        {
            SetRate(1);
        }

        /// <summary>
        /// Every command runs at once here, so no task is ever left pending.
        /// </summary>
        public void ClearAllTask()
        {
        }

        /// <summary>
        /// Closes the current playback.
        /// </summary>
        public void ReleaseMovie()
        {
            if (m_player != null)
            {
                m_player.Release();
                m_player = null;
            }
        }
        #endregion

        #region Private Methods
        private void Open(Player player, PlaybackType type)
        {
            ReleaseMovie();
            player.PlaybackProgressChanged += delegate(object sender, PlaybackProgressEventArgs args)
            {
                if (PlaybackProgressChanged != null)
                {
                    PlaybackProgressChanged(sender, args);
                }
            };
            player.PlaybackFinished += delegate(object sender, string name)
            {
                if (PlaybackFinished != null)
                {
                    PlaybackFinished(sender, name);
                }
            };
            player.PlaybackStateChanged += delegate(object sender, PlaybackState state)
            {
                if (PlaybackStateChanged != null)
                {
                    PlaybackStateChanged(sender, state);
                }
            };
            player.VideoStreamUpdated += delegate(VideoStreamUpdatedEventArgs args)
            {
                if (VideoStreamUpdated != null)
                {
                    VideoStreamUpdated(args);
                }
            };
            m_type = type;
            m_player = player;
        }

        /// <summary>
        /// Moves the position by the step, going no further than the start or the end.
        /// </summary>
        private void Step(TimeSpan step)
        {
            if (m_player != null)
            {
                m_player.GoTo(m_player.CurrentPosition + step);
            }
        }

        /// <summary>
        /// Plays at the rate; any rate but 1 also starts playing.
        /// </summary>
        private void SetRate(double rate)
        {
            if (m_player != null)
            {
                m_player.Rate = rate;
                if (rate != 1)
                {
                    m_player.Resume();
                }
            }
        }
        #endregion

        private static PlaybackManager s_instance;
        private Player m_player;
        private PlaybackType m_type;
    }
}

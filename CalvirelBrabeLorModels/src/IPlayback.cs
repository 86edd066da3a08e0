using System;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// These are the states reported through PlaybackStateChanged. Play and Resume are both
    /// documented as setting the state to Run.
    /// </summary>
    public enum PlaybackState { Started, Paused, Stopped }

	/// <summary>
	/// Represents the method that will handle PlayFinished event which is raised when the last element of
	/// a playback has been reached.
	/// </summary>
	public delegate void PlaybackFinishedEventHandler(object sender, string name);

    /// <summary>
	/// Represents the method that will handle PlaybackProgress event which is raised every 0.5 second while
	/// the playback is in progress.
	/// </summary>
	public delegate void PlaybackProgressEventHandler(object sender, PlaybackProgressEventArgs args);

    /// <summary>
	/// Represents the method that will handle PlaybackStateChanged event which is raised whenever the playback
	/// state is changed from another state. 
	/// </summary>
	public delegate void PlaybackStateChangedEventHandler(object sender, PlaybackState newState);

    /// <summary>
    /// Represents the playback functionality of the player object.
    /// </summary>
    public interface IPlayback
    {
        /// <summary>
        /// Name of playback
        /// </summary>
        string Name { get;}

        /// <summary>
        /// Sets the global state to Run.
        /// </summary>
        void Play();

        /// <summary>
        /// Sets the global state to Pause.
        /// </summary>
        void Pause();

        /// <summary>
        /// Sets the global state to Run.
        /// </summary>
        void Resume();

        /// <summary>
        /// Sets the global state to Stop.
        /// </summary>
        void Stop();

        /// <summary>
        /// Gets the current clock position of the player.
        /// </summary>
        TimeSpan CurrentPosition { get;}

        /// <summary>
        /// Gets the duration of the currently playing movie.
        /// </summary>
        TimeSpan Duration { get; }

        /// <summary>
        /// Goes to a specified position within the timeline of the movie being played.
        /// </summary>
        void GoTo(TimeSpan position);

        /// <summary>
        /// Raised every 0.5 second during the playback of a movie.
        /// </summary>
        event PlaybackProgressEventHandler PlaybackProgressChanged;

        /// <summary>
        /// Raised whenever the playback state is changed.
        /// </summary>
        event PlaybackStateChangedEventHandler PlaybackStateChanged;

        /// <summary>
        /// Raised whenever a frame is drew, 
        /// contains the bitmap buffer of the currently playing video frame.
        /// </summary>
        event VideoStreamUpdatedHandler VideoStreamUpdated;
    }

    /// <summary>
    /// Frames arrive as a raw pointer with a byte length and pixel dimensions, not as a managed
    /// array. Time is a double here, while IPlayback uses TimeSpan.
    /// </summary>
    public interface ISampleCallback
    {
        void UpdateSample(double time, IntPtr buffer, long bufferSize, int width, int height);

        /// <summary>
        /// Uses the same delegate type as IPlayback.VideoStreamUpdated, so one handler method can
        /// subscribe to either source.
        /// </summary>
        event VideoStreamUpdatedHandler VideoStreamUpdated;
    }
}

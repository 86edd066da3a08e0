namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Represents the method that will handle the VideoStreamingUpdated event.<br />
    /// </summary>
    /// <param name="args"></param>
    public delegate void VideoStreamUpdatedHandler(VideoStreamUpdatedEventArgs args);
}

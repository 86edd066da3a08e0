namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Handles TimelineLibraryManager.OnNoValidClips, raised when a loaded movie has no clip left to play.
    /// </summary>
    public delegate void NoValidClipsEventHandler();
}

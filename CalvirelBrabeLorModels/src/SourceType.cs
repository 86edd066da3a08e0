namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// Where the media adn thumbnail was taken from
    /// </summary>
    public enum SourceType
    {
        /// <summary>
        /// Explicit values keep the numbers fixed if members are reordered. Unknown is zero, so it
        /// is the default.
        /// </summary>
        Unknown = 0,
        Installed = 1,
        DownloadedFromDoll = 2,
        ImportedFromRemovableDevice = 3,
        ImportedFromHardDisk = 4,
        UserCreated = 5
    }

}

using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.Libraries
{
    /// <summary>
    /// The clips track: clips, photos, transitions, titles and credits played one after another.
    /// </summary>
    public class VideoTimeLineLibrary : TimeLineLibrary
    {
        public VideoTimeLineLibrary()
            : base(false, LibraryName.TLClips, LibraryName.TLPhoto, LibraryName.TLTransition, LibraryName.TLTitle, LibraryName.TLCredit)
        {
        }
    }
}

using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.Libraries
{
    /// <summary>
    /// The sounds track: music and sound effects placed anywhere, with gaps between them.
    /// </summary>
    public class SoundTimeLineLibrary : TimeLineLibrary
    {
        public SoundTimeLineLibrary()
            : base(true, LibraryName.TLMusic, LibraryName.TLSFX)
        {
        }
    }
}

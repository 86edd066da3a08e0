using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.Libraries
{
    /// <summary>
    /// The graphics track: graphics placed anywhere, with gaps between them.
    /// </summary>
    public class GraphicsTimeLineLibrary : TimeLineLibrary
    {
        public GraphicsTimeLineLibrary()
            : base(true, LibraryName.TLGraphics)
        {
        }
    }
}

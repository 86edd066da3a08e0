// Stand-in for the movie engine's media decoder: it reads a file's duration from its container
// header where the header states it (AVI, WAV) and gives a blank placeholder as the thumbnail
// instead of a decoded frame.
using System;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calvirel.BrabeLor.MovieEngine
{
    public static class MediaReader
    {
        /// <summary>
        /// The thumbnail keeps the 4:3 shape of the video frame.
        /// </summary>
        private const int THUMBNAILWIDTH = 80;
        private const int THUMBNAILHEIGHT = 60;

        /// <summary>
        /// An AVI gives microseconds per frame times the frame count of its main header, a WAV the
        /// size of its data over its bytes per second. Any other file throws NotSupportedException.
        /// </summary>
        public static TimeSpan GetDuration(string filePath)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(filePath)))
            {
                Stream stream = reader.BaseStream;
                if (stream.Length >= 12 && ReadFourCC(reader) == "RIFF")
                {
                    reader.ReadUInt32();
                    string form = ReadFourCC(reader);
                    uint bytesPerSecond = 0;
                    while (stream.Position + 8 <= stream.Length)
                    {
                        string chunk = ReadFourCC(reader);
                        uint size = reader.ReadUInt32();
                        long next = stream.Position + size + (size & 1);
                        if (chunk == "LIST" && ReadFourCC(reader) == "hdrl")
                        {
                            // The AVI main header is the first chunk of the header list.
                            continue;
                        }
                        if (form == "AVI " && chunk == "avih")
                        {
                            uint microSecPerFrame = reader.ReadUInt32();
                            // max bytes per second, padding granularity and flags
                            reader.ReadBytes(12);
                            uint totalFrames = reader.ReadUInt32();
                            return TimeSpan.FromTicks((long)microSecPerFrame * totalFrames * 10);
                        }
                        if (form == "WAVE" && chunk == "fmt ")
                        {
                            // format tag, channels and sample rate come first
                            reader.ReadBytes(8);
                            bytesPerSecond = reader.ReadUInt32();
                        }
                        else if (form == "WAVE" && chunk == "data" && bytesPerSecond > 0)
                        {
                            return TimeSpan.FromSeconds((double)size / bytesPerSecond);
                        }
                        stream.Position = next;
                    }
                }
            }

            throw new NotSupportedException(string.Format("MediaReader: No duration can be read from {0}.", filePath));
        }

        /// <summary>
        /// A frozen blank image for every file.
        /// </summary>
        public static BitmapSource GetThumbNail(string filePath)
        {
            BitmapSource blankThumbNail = BitmapSource.Create(THUMBNAILWIDTH, THUMBNAILHEIGHT, 96, 96, PixelFormats.Gray8, null,
                new byte[THUMBNAILWIDTH * THUMBNAILHEIGHT], THUMBNAILWIDTH);
            blankThumbNail.Freeze();
            return blankThumbNail;
        }

        private static string ReadFourCC(BinaryReader reader)
        {
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }
    }
}

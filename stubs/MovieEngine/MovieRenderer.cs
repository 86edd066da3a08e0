// Stand-in for the movie engine's export renderer: on a worker thread it writes the movie's length
// as an uncompressed AVI of blank frames (about one a second, 320x240 or 160x120) to the given path,
// reporting progress per frame; a cancelled export deletes its partial file.
using System;
using System.IO;
using System.Text;
using System.Threading;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.MovieEngine
{
    public class MovieRenderer
    {
        private const int FRAMESPERSECOND = 1;
        /// <summary>
        /// Time spent on each frame, so that rendering takes a while as a real one does.
        /// </summary>
        private const int FRAMEDELAY = 100;

        public MovieRenderer(string name, TimeSpan duration)
        {
            m_name = name;
            m_duration = duration;
        }

        public event ExportProgressEventHandler ExportProgressChanged;

        /// <summary>
        /// Raised with the file path when the file is complete; not raised after Cancel.
        /// </summary>
        public event ExportFinishedEventHandler ExportFinished;

        /// <summary>
        /// Starts writing the file and returns at once. Option 1 is the original size, 2 the small size.
        /// </summary>
        public void Start(string filePath, int exportFileOption)
        {
            m_filePath = filePath;
            m_small = exportFileOption == 2;
            m_running = true;
            Thread thread = new Thread(Render);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Asks a running export to stop; false when none is running, also once the file is complete.
        /// </summary>
        public bool Cancel()
        {
            lock (m_lock)
            {
                m_cancel = m_running;
                return m_cancel;
            }
        }

        private void Render()
        {
            int width = m_small ? 160 : 320;
            int height = m_small ? 120 : 240;
            int frameSize = width * height * 3;
            int frames = Math.Max(1, (int)Math.Ceiling(m_duration.TotalSeconds * FRAMESPERSECOND));
            // The frames share the movie's length, so the file lasts as long as the movie.
            int microSecPerFrame = (int)Math.Round(m_duration.Ticks / 10.0 / frames);
            int moviSize = 4 + frames * (8 + frameSize);
            using (BinaryWriter writer = new BinaryWriter(File.Create(m_filePath)))
            {
                Write(writer, "RIFF", 212 + moviSize, "AVI ", "LIST", 192, "hdrl");
                // main header: time per frame, bytes per second, padding, flags, frames, initial
                // frames, streams, buffer size, width, height and four reserved values
                Write(writer, "avih", 56, microSecPerFrame, frameSize * FRAMESPERSECOND, 0, 0, frames, 0, 1, frameSize, width, height, 0, 0, 0, 0);
                Write(writer, "LIST", 116, "strl");
                // stream header: type, handler, flags, priority and language, initial frames, scale,
                // rate, start, length, buffer size, quality, sample size and the frame rectangle
                Write(writer, "strh", 56, "vids", "DIB ", 0, 0, 0, microSecPerFrame, 1000000, 0, frames, frameSize, -1, 0, 0, width | (height << 16));
                // format: a bottom-up 24-bit bitmap header
                Write(writer, "strf", 40, 40, width, height, 1 | (24 << 16), 0, frameSize, 0, 0, 0, 0);
                Write(writer, "LIST", moviSize, "movi");
                byte[] blank = new byte[frameSize];
                for (int i = 1; i <= frames; i++)
                {
                    if (m_cancel)
                    {
                        break;
                    }
                    Write(writer, "00db", frameSize);
                    writer.Write(blank);
                    Thread.Sleep(FRAMEDELAY);
                    if (ExportProgressChanged != null)
                    {
                        ExportProgressChanged(new ExportProgressEventArgs(m_name, TimeSpan.FromTicks(10L * microSecPerFrame * i), m_duration));
                    }
                }
            }
            lock (m_lock)
            {
                m_running = false;
            }
            if (m_cancel)
            {
                File.Delete(m_filePath);
            }
            else if (ExportFinished != null)
            {
                ExportFinished(m_filePath);
            }
        }

        /// <summary>
        /// Writes strings as four-character codes and numbers as 32-bit values.
        /// </summary>
        private static void Write(BinaryWriter writer, params object[] values)
        {
            foreach (object value in values)
            {
                if (value is string)
                {
                    writer.Write(Encoding.ASCII.GetBytes((string)value));
                }
                else
                {
                    writer.Write((int)value);
                }
            }
        }

        private readonly string m_name;
        private readonly TimeSpan m_duration;
        private string m_filePath;
        private bool m_small;
        private readonly object m_lock = new object();
        private bool m_running;
        private volatile bool m_cancel;
    }
}

// Stand-in for the webcam/microphone capture engine (the capture graph driving the real devices).
// It acts as one camera and one microphone: the preview raises VideoStreamUpdated with generated
// frames (160 x 120, BGR24, top-down, 10 per second), a recording writes them into an uncompressed
// AVI at the given path (its headers hold the frame count, so the duration is the recorded time),
// and a capture writes the current frame as a plain BMP at the given path.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.RecordEngine
{
    public delegate void RecordEventHandler(string str);
    public delegate void PreviewEventHandler();

    /// <summary>
    /// The capture device engine, one per process. Events are posted to the synchronization
    /// context of the thread that created it; frames arrive on the capture thread.
    /// </summary>
    public class Recorder : IDisposable
    {
        public enum GraphState
        {
            None,
            PreviewGraph,
            /// <summary>The record graph is built; it becomes Recording with its first written frame.</summary>
            RecordGraph,
            Recording
        }

        public enum WebCamStatus
        {
            Stopped,
            Previewing,
            Recording
        }

        // 160 x 120 x 3 bytes at 10 frames per second is about 35 MB a minute, within the 50 MB
        // that RecordControl checks for once a minute.
        private const int Width = 160;
        private const int Height = 120;
        private const int FrameSize = Width * Height * 3;
        private const int FramePeriod = 100;
        private const int AviHeaderSize = 224;

        private static Recorder s_instance;

        private readonly object m_lock = new object();
        private readonly SynchronizationContext m_context;
        private readonly byte[] m_frame = new byte[FrameSize];
        private readonly GCHandle m_frameHandle;
        private GraphState m_state = GraphState.None;
        private Thread m_thread;
        private BinaryWriter m_file;
        private string m_path;
        private int m_frames;

        public event PreviewEventHandler PreviewStarted;
        /// <summary>Not raised by this stand-in: its camera always starts.</summary>
        public event PreviewEventHandler StartPreviewFailed;
        public event PreviewEventHandler PreviewStopped;
        public event RecordEventHandler RecordStarted;
        /// <summary>Gives the recorded file, or an empty name when no frame was recorded.</summary>
        public event RecordEventHandler RecordFinished;
        public event RecordEventHandler CaptureImageFinished;
        public event VideoStreamUpdatedHandler VideoStreamUpdated;

        private Recorder()
        {
            m_context = SynchronizationContext.Current ?? new SynchronizationContext();
            m_frameHandle = GCHandle.Alloc(m_frame, GCHandleType.Pinned);
        }

        public static Recorder GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new Recorder();
            }
            return s_instance;
        }

        public GraphState GetGraphState()
        {
            return m_state;
        }

        public WebCamStatus GetWebCamStatus()
        {
            lock (m_lock)
            {
                if (m_file != null)
                {
                    return WebCamStatus.Recording;
                }
                return m_state == GraphState.None ? WebCamStatus.Stopped : WebCamStatus.Previewing;
            }
        }

        public bool IsVideoCaptureDeviceExist()
        {
            return true;
        }

        public bool IsAudioCaptureDeviceExist()
        {
            return true;
        }

        public void StartPreview()
        {
            lock (m_lock)
            {
                if (m_state == GraphState.None)
                {
                    Start(GraphState.PreviewGraph);
                }
            }
        }

        public void StartRecord(string path)
        {
            lock (m_lock)
            {
                if (m_file != null)
                {
                    return;
                }
                m_path = path;
                m_frames = 0;
                m_file = new BinaryWriter(File.Create(path), Encoding.ASCII);
                WriteAviHeader();
                Start(GraphState.RecordGraph);
            }
        }

        /// <summary>
        /// Stopping the graph also ends a recording in progress.
        /// </summary>
        public void StopPreview()
        {
            Stop();
        }

        /// <summary>
        /// The record graph holds the preview, so this stops both; StartPreview starts it again.
        /// </summary>
        public void StopRecord()
        {
            Stop();
        }

        public void CaptureImage(string path)
        {
            lock (m_lock)
            {
                using (BinaryWriter writer = new BinaryWriter(File.Create(path), Encoding.ASCII))
                {
                    writer.Write(Encoding.ASCII.GetBytes("BM"));
                    writer.Write(14 + 40 + FrameSize);
                    writer.Write(0);
                    writer.Write(14 + 40);
                    WriteBitmapInfoHeader(writer);
                    writer.Write(m_frame);
                }
            }
            Post(CaptureImageFinished, path);
        }

        public void Dispose()
        {
            Stop();
        }

        private void Start(GraphState state)
        {
            m_state = state;
            if (m_thread == null)
            {
                m_thread = new Thread(Capture);
                m_thread.IsBackground = true;
                m_thread.Start();
            }
        }

        private void Stop()
        {
            lock (m_lock)
            {
                if (m_state == GraphState.None)
                {
                    return;
                }
                m_state = GraphState.None;
                m_thread = null;
                if (m_file != null)
                {
                    WriteAviHeader();
                    m_file.Close();
                    m_file = null;
                    if (m_frames == 0)
                    {
                        File.Delete(m_path);
                    }
                    Post(RecordFinished, m_frames == 0 ? string.Empty : m_path);
                }
                Post(PreviewStopped);
            }
        }

        /// <summary>
        /// The capture thread: one frame every FramePeriod until the graph stops or another
        /// thread takes over.
        /// </summary>
        private void Capture()
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (int n = 1; ; n++)
            {
                Thread.Sleep(Math.Max(0, (int)(n * FramePeriod - clock.ElapsedMilliseconds)));
                lock (m_lock)
                {
                    if (m_thread != Thread.CurrentThread)
                    {
                        return;
                    }
                    for (int i = 0; i < FrameSize; i += 3)
                    {
                        int x = i / 3 % Width, y = i / 3 / Width;
                        m_frame[i] = (byte)(x + n * 4);
                        m_frame[i + 1] = (byte)(y * 2);
                        m_frame[i + 2] = (byte)(n * 2);
                    }
                    if (m_state == GraphState.RecordGraph)
                    {
                        m_state = GraphState.Recording;
                        Post(RecordStarted, m_path);
                    }
                    if (m_file != null)
                    {
                        try
                        {
                            m_file.Write(Encoding.ASCII.GetBytes("00db"));
                            m_file.Write(FrameSize);
                            m_file.Write(m_frame);
                            m_frames++;
                        }
                        catch (IOException)
                        {
                            Stop();
                        }
                    }
                }
                if (n == 1)
                {
                    // Read when the posted call runs: RecordControl subscribes after StartPreview.
                    m_context.Post(delegate { Post(PreviewStarted); }, null);
                }
                VideoStreamUpdatedHandler handler = VideoStreamUpdated;
                if (handler != null)
                {
                    handler(new VideoStreamUpdatedEventArgs(m_frameHandle.AddrOfPinnedObject(), FrameSize, Width, Height));
                }
            }
        }

        /// <summary>
        /// Writes at the start of the file (again when the recording stops) the AVI headers for m_frames frames:
        /// RIFF 'AVI ', LIST 'hdrl' with 'avih' and one video 'strl', then LIST 'movi'.
        /// </summary>
        private void WriteAviHeader()
        {
            BinaryWriter w = m_file;
            int moviSize = 4 + m_frames * (8 + FrameSize);
            w.Seek(0, SeekOrigin.Begin);
            WriteFourCC(w, "RIFF"); w.Write(AviHeaderSize - 12 + moviSize); WriteFourCC(w, "AVI ");
            WriteFourCC(w, "LIST"); w.Write(192); WriteFourCC(w, "hdrl");
            WriteFourCC(w, "avih"); w.Write(56);
            w.Write(FramePeriod * 1000);                // dwMicroSecPerFrame
            w.Write(FrameSize * 1000 / FramePeriod);    // dwMaxBytesPerSec
            w.Write(0);                                 // dwPaddingGranularity
            w.Write(0);                                 // dwFlags
            w.Write(m_frames);                          // dwTotalFrames
            w.Write(0);                                 // dwInitialFrames
            w.Write(1);                                 // dwStreams
            w.Write(FrameSize + 8);                     // dwSuggestedBufferSize
            w.Write(Width); w.Write(Height);
            w.Write(new byte[16]);                      // dwReserved
            WriteFourCC(w, "LIST"); w.Write(116); WriteFourCC(w, "strl");
            WriteFourCC(w, "strh"); w.Write(56);
            WriteFourCC(w, "vids"); WriteFourCC(w, "DIB ");
            w.Write(0);                                 // dwFlags
            w.Write(0);                                 // wPriority, wLanguage
            w.Write(0);                                 // dwInitialFrames
            w.Write(FramePeriod);                       // dwScale
            w.Write(1000);                              // dwRate: dwRate / dwScale frames a second
            w.Write(0);                                 // dwStart
            w.Write(m_frames);                          // dwLength
            w.Write(FrameSize + 8);                     // dwSuggestedBufferSize
            w.Write(-1);                                // dwQuality
            w.Write(0);                                 // dwSampleSize
            w.Write((short)0); w.Write((short)0); w.Write((short)Width); w.Write((short)Height);
            WriteFourCC(w, "strf"); w.Write(40);
            WriteBitmapInfoHeader(w);
            WriteFourCC(w, "LIST"); w.Write(moviSize); WriteFourCC(w, "movi");
        }

        /// <summary>
        /// BITMAPINFOHEADER of a frame; the negative height marks the rows as top-down.
        /// </summary>
        private static void WriteBitmapInfoHeader(BinaryWriter w)
        {
            w.Write(40); w.Write(Width); w.Write(-Height);
            w.Write((short)1); w.Write((short)24);
            w.Write(0); w.Write(FrameSize);
            w.Write(new byte[16]);
        }

        private static void WriteFourCC(BinaryWriter w, string code)
        {
            w.Write(Encoding.ASCII.GetBytes(code));
        }

        private void Post(Delegate handler, params object[] args)
        {
            if (handler != null)
            {
                m_context.Post(delegate { handler.DynamicInvoke(args); }, null);
            }
        }
    }
}

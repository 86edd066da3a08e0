using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.CustomerControls
{
    /// <summary>
    /// Shows the video frames of playback or of the webcam preview. A frame is BGR, 3 or 4 bytes a
    /// pixel, rows top down, BufferSize / Height bytes a row. It fills the control, so overlays on
    /// the same area map the 320 x 240 frame the same way.
    /// </summary>
    public class PreviewControl : Image
    {
        private WriteableBitmap m_bitmap;

        public PreviewControl()
        {
            this.Stretch = Stretch.Fill;
        }

        /// <summary>
        /// While true, incoming frames are ignored.
        /// </summary>
        public bool ShouldStopUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// May be called on the engine's thread: the frame is copied at once, since the buffer is
        /// only valid during the call, and drawn on the control's thread.
        /// </summary>
        public void UpdateVideoStream(VideoStreamUpdatedEventArgs args)
        {
            if (ShouldStopUpdate || args.Buffer == IntPtr.Zero)
            {
                return;
            }
            byte[] pixels = new byte[args.BufferSize];
            Marshal.Copy(args.Buffer, pixels, 0, pixels.Length);
            int width = args.Width;
            int height = args.Height;
            this.Dispatcher.BeginInvoke(new Action(() => DrawFrame(pixels, width, height)));
        }

        private void DrawFrame(byte[] pixels, int width, int height)
        {
            int stride = pixels.Length / height;
            PixelFormat format = stride >= width * 4 ? PixelFormats.Bgr32 : PixelFormats.Bgr24;
            if (m_bitmap == null || m_bitmap.PixelWidth != width || m_bitmap.PixelHeight != height || m_bitmap.Format != format)
            {
                m_bitmap = new WriteableBitmap(width, height, 96, 96, format, null);
                this.Source = m_bitmap;
            }
            m_bitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, 0);
        }
    }
}

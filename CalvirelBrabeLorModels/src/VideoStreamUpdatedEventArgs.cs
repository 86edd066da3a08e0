using System;

namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// To notify manager to update video preview frame
    /// </summary>
    public class VideoStreamUpdatedEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Holds only a raw pointer to the caller's frame buffer; no data is copied. BufferSize is
        /// stored as given and is not checked against width and height.
        /// </summary>
        public VideoStreamUpdatedEventArgs(IntPtr buffer, long bufferSize, int width, int height)
        {
            m_buffer = buffer;
            m_bufferSize = bufferSize;
            m_width = width;
            m_height = height;
        }
        #endregion

        #region Public Properties
        public IntPtr Buffer
        {
            get { return m_buffer; }
        }
        
        public long BufferSize
        {
            get { return m_bufferSize; }
        }

        public int Width
        {
            get { return m_width; }
        }

        public int Height
        {
            get { return m_height; }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// the buffer for preview image
        /// </summary>
        private IntPtr m_buffer;
        /// <summary>
        /// the size of preview image
        /// </summary>
        private long m_bufferSize;
        /// <summary>
        /// the width of preivew image
        /// </summary>
        private int m_width;
        /// <summary>
        /// the height of preview image
        /// </summary>
        private int m_height;
        #endregion

    }
}

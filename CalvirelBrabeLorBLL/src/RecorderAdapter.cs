using Calvirel.BrabeLor.RecordEngine;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// Drives the shared Recorder for the capture mode; one adapter serves every capture session.
    /// </summary>
    public class RecorderAdapter
    {
        private Recorder m_recorder = Recorder.GetInstance();

        public Recorder.GraphState GraphState
        {
            get { return m_recorder.GetGraphState(); }
        }

        public void StartPreview()
        {
            m_recorder.StartPreview();
        }

        public void StopPreview()
        {
            m_recorder.StopPreview();
        }

        /// <summary>
        /// Records to path; the Recorder reports RecordStarted and, when stopped, RecordFinished.
        /// </summary>
        public void StartRecord(string path)
        {
            m_recorder.StartRecord(path);
        }

        public void StopRecord()
        {
            m_recorder.StopRecord();
        }

        /// <summary>
        /// Saves the current frame to path; the Recorder reports CaptureImageFinished.
        /// </summary>
        public void CaptureImage(string path)
        {
            m_recorder.CaptureImage(path);
        }

        /// <summary>
        /// Stops whatever still runs; the Recorder itself is disposed by the main window.
        /// </summary>
        public void Release()
        {
            m_recorder.StopPreview();
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Calvirel.BrabeLor.RecordEngine;
using Calvirel.BrabeLor.Utils;

[assembly: InternalsVisibleTo("CalvirelBrabeLor.Tests")]

namespace Calvirel.BrabeLor.Devices
{
    /// <summary>
    /// Watches, once a second, the machine's removable drives (the camera's storage) and the
    /// recorder's camera. Its events are posted to the synchronization context of the thread that
    /// created it, except OnUSBArrived, which TryAccessDrive raises on its caller's thread.
    /// </summary>
    public class DeviceDetector
    {
        private const int PollInterval = 1000;

        private readonly Func<string[]> m_findDrives;
        private readonly SynchronizationContext m_context;
        private readonly Timer m_timer;
        private string[] m_drives;
        private bool m_webCamExist;

        public event DeviceEventHandler OnWebCamArrived;
        public event DeviceEventHandler OnWebCamRemoved;
        public event DeviceEventHandler OnFindMultipleUSBStorageDevicesHandler;
        /// <summary>
        /// A drive has appeared; it may be accessed only after a wait.
        /// </summary>
        public event USBDeviceEventHandler OnArrivedNeedWait;
        /// <summary>
        /// A drive is readable (raised by TryAccessDrive).
        /// </summary>
        public event USBDeviceEventHandler OnUSBArrived;
        public event USBDeviceEventHandler OnUSBRemoved;

        public DeviceDetector()
            : this(FindRemovableDrives)
        {
        }

        /// <summary>
        /// findDrives gives the roots of the drives to watch. The drives present now are not
        /// reported as arrivals; FindOurStorageDevices reports them.
        /// </summary>
        internal DeviceDetector(Func<string[]> findDrives)
        {
            m_findDrives = findDrives;
            m_context = SynchronizationContext.Current ?? new SynchronizationContext();
            m_drives = findDrives();
            m_webCamExist = Recorder.GetInstance().IsVideoCaptureDeviceExist();
            m_timer = new Timer(Poll, null, PollInterval, Timeout.Infinite);
        }

        /// <summary>
        /// Reports the storage drives already connected: one is handled as an arrival, several
        /// only raise OnFindMultipleUSBStorageDevicesHandler.
        /// </summary>
        public void FindOurStorageDevices()
        {
            string[] drives = m_findDrives();
            if (drives.Length > 1)
            {
                Post(OnFindMultipleUSBStorageDevicesHandler);
            }
            else if (drives.Length == 1)
            {
                Post(OnArrivedNeedWait, this, new USBDeviceEventArgs(drives[0]));
            }
        }

        /// <summary>
        /// Raises OnUSBArrived if the drive can be read now; otherwise only logs.
        /// </summary>
        public void TryAccessDrive(string driveLetter)
        {
            try
            {
                Directory.GetFileSystemEntries(driveLetter);
            }
            catch (Exception ex)
            {
                Trace.Warning("DeviceDetector: drive {0} is not readable, {1}", driveLetter, ex.Message);
                return;
            }
            USBDeviceEventHandler handler = OnUSBArrived;
            if (handler != null)
            {
                handler(this, new USBDeviceEventArgs(driveLetter));
            }
        }

        private static string[] FindRemovableDrives()
        {
            return DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable && d.IsReady).Select(d => d.Name).ToArray();
        }

        private void Poll(object state)
        {
            try
            {
                string[] drives = m_findDrives();
                foreach (string drive in drives.Except(m_drives))
                {
                    Post(OnArrivedNeedWait, this, new USBDeviceEventArgs(drive));
                }
                foreach (string drive in m_drives.Except(drives))
                {
                    Post(OnUSBRemoved, this, new USBDeviceEventArgs(drive));
                }
                m_drives = drives;

                bool webCamExist = Recorder.GetInstance().IsVideoCaptureDeviceExist();
                if (webCamExist != m_webCamExist)
                {
                    m_webCamExist = webCamExist;
                    Post(webCamExist ? OnWebCamArrived : OnWebCamRemoved);
                }
            }
            catch (Exception ex)
            {
                // An exception on the timer thread would end the program.
                Trace.Error("DeviceDetector: error when watching the devices", ex);
            }
            m_timer.Change(PollInterval, Timeout.Infinite);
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

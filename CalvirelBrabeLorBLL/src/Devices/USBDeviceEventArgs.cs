/*
 * Event signatures for device watching: drive events carry the drive's root in a
 * USBDeviceEventArgs, which cannot change after construction.
 */
using System;

namespace Calvirel.BrabeLor.Devices
{
    public delegate void USBDeviceEventHandler(object sender, USBDeviceEventArgs e);

    /// <summary>
    /// Carries no arguments, so a handler learns only that the camera came or went, or that several
    /// drives were found.
    /// </summary>
    public delegate void DeviceEventHandler();

    public class USBDeviceEventArgs : EventArgs
    {
        private string m_driveLetter;

        public USBDeviceEventArgs(string driveLetter)
        {
            m_driveLetter = driveLetter;
        }

        /// <summary>
        /// The drive's root, such as "E:\".
        /// </summary>
        public string DriveLetter
        {
            get { return m_driveLetter; }
        }
    }
}

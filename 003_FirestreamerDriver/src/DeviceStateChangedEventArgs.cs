using System;
using System.Runtime.InteropServices;

namespace Firestreamer.Driver
{
    /// <summary>
    /// This event is raised when a changer device or subordinate device (such as a media drive) device has been added to or
    /// removed from the system.
    /// </summary>
    public class DeviceStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and never changed, so one instance describes a single
        /// arrival or removal.
        /// </summary>
        private bool m_isDeviceArrived;

        /// <summary>
        /// Initializes a new DeviceStateChangedEventArgs.
        /// </summary>
        /// <param name="isDeviceArrived">True to indicate the device was added, or False if the device was removed.</param>
        public DeviceStateChangedEventArgs([MarshalAs(UnmanagedType.U1)] bool isDeviceArrived)
        {
            m_isDeviceArrived = isDeviceArrived;
        }

        /// <summary>
        /// Returns True when a device was added, or False when a device was removed from the system.
        /// </summary>
        public bool DeviceArrived
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_isDeviceArrived;
            }
        }
    }
};

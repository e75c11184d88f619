using System;

namespace Firestreamer.Driver
{
    /// <summary>
    /// This event is raised when the driver has received a new device event from the changer.
    /// </summary>
    public class DeviceEventReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Held as passed; the event is not copied or checked for null.
        /// </summary>
        private DeviceEvent m_DeviceEvent;

        /// <summary>
        /// Initializes a new DeviceEventReceivedEventArgs.
        /// </summary>
        /// <param name="deviceEvent">The DeviceEvent.</param>
        public DeviceEventReceivedEventArgs(DeviceEvent deviceEvent)
        {
            // A null device event is accepted and handed back unchanged by the property.
            m_DeviceEvent = deviceEvent;
        }

        /// <summary>
        /// Returns the DeviceEvent.
        /// </summary>
        public DeviceEvent DeviceEvent
        {
            get
            {
                return m_DeviceEvent;
            }
        }
    }
};

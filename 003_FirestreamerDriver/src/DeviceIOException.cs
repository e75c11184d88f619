using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using CalnoVan;

namespace Firestreamer.Driver
{
    /// <summary>
    /// The exception that is thrown when input/output to or from a device fails.
    /// This kind of exception indicates a device or operating system error.
    /// </summary>
    [Serializable()]
    public sealed class DeviceIOException : Exception
    {
        private int m_ntStatus;

        /// <summary>
        /// Restores the status code written by GetObjectData; the key must match the one used
        /// there.
        /// </summary>
        private DeviceIOException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            m_ntStatus = ((Int32)(info.GetValue("NTStatus", typeof(Int32))));
        }

        internal DeviceIOException(string sMessage, int ntStatus)
            : base(sMessage)
        {
            // This constructor has no inner exception, so IsDeviceError is true for it.
            m_ntStatus = ntStatus;
        }

        /// <summary>
        /// Creates and initializes a new instance of the DeviceIOException class.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public DeviceIOException(string message)
            : base(message, new Exception(message))
        {
        }

        /// <summary>
        /// Creates and initializes a new instance of the DeviceIOException class.
        /// </summary>
        public DeviceIOException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Creates and initializes a new instance of the DeviceIOException class.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public DeviceIOException()
            : base("Unspecified error", new Exception())
        {
        }

        /// <summary>
        /// Gets the NT Status code (if one exists).   If no status code exists zero is returned.
        /// Refer to your system's documentation for further details regarding NT Status codes.
        /// </summary>
        public int NTStatus
        {
            get
            {
                return m_ntStatus;
            }
        }

        /// <summary>
        /// Gets whether this exception wraps an inner exception.
        /// </summary>
        public bool IsInterfaceError
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Classification rests only on whether an inner exception exists, not on the
                // status code.
                return InnerException != null;
            }
        }

        /// <summary>
        /// Gets whether this exception was caused by a device or other operation in the system.
        /// </summary>
        public bool IsDeviceError
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return !IsInterfaceError;
            }
        }

        internal static DeviceIOException CreateFromWin32Error(uint dwError, string message)
        {
            // The Win32 text becomes part of the message and the inner exception, so NTStatus
            // stays 0.
            Exception inner = new Win32Exception((int)dwError);
            string errorMessage;
            // A null message uses the system text alone; otherwise the result reads as "message:
            // system text".
            if (message == null)
                errorMessage = inner.Message;
            else
                errorMessage = String.Format(CultureInfo.CurrentCulture, "{0}: {1}", message, inner.Message);
            return new DeviceIOException(errorMessage, inner);
        }

        internal static DeviceIOException CreateFromNtStatus(Controller controller, int ntStatus)
        {
            // Carries the status code with no inner exception, so it is reported as a device
            // error.
            return new DeviceIOException(controller.GetNTStatusText(ntStatus), ntStatus);
        }

        /// <summary>
        /// Sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public sealed override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Written under the same key the serialization constructor reads back.
            info.AddValue("NTStatus", m_ntStatus);
        }
    };
};

using System;
using System.Globalization;
using System.Threading;
using System.Collections.ObjectModel;

// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
    #region Base classes

    /// <summary>
    /// Base class for all events initiated by FirestreamerInterface.
    /// </summary>
    // this is an internal class, so doesn't need to be documented
    #pragma warning disable 1591

    public abstract class BaseUserModeEvent : DeviceEvent
    {
        /// <summary>
        /// These events come from user mode and have no driver buffer, so pre-initialization gets
        /// null and a zero length.
        /// </summary>
        protected unsafe BaseUserModeEvent()
        {
            PreInitialize(null, 0);
        }
    }

    /// <summary>
    /// Base class for all events initiated by FirestreamerInterface.
    /// </summary>
    // this is an internal class, so doesn't need to be documented
    #pragma warning disable 1591

    public abstract class BaseUserModeEventExceptionMessage : BaseUserModeEvent
    {
        private Exception m_Exception;

        protected BaseUserModeEventExceptionMessage(Exception ex)
        {
            m_Exception = ex;
            // Text must already hold the format template with placeholder {0} when this runs; a
            // null ex throws here.
            Text = string.Format(CultureInfo.CurrentCulture, Text, ex.Message);
        }

        public Exception Exception
        {
            get { return m_Exception; }
        }
    }

    #endregion // base classes

    #region private events

    // private events don't need to be documented in interop docs

    /// <summary>
    /// Early device initialization failed due to an exception.
    /// </summary>
    #pragma warning disable 1591

    [DeviceEvent(Id = "E801")]
    public sealed class EventUnableToInitializeController : BaseUserModeEventExceptionMessage
    {

        public EventUnableToInitializeController(Exception ex)
            : base(ex)
        {
        }
    }

    /// <summary>
    /// Service has failed to load default medium map due to an exception.
    /// </summary>
    [DeviceEvent(Id = "E802")]
    public sealed class EventUnableToLoadDefaultMedia : BaseUserModeEventExceptionMessage
    {
        public EventUnableToLoadDefaultMedia(Exception ex)
            : base(ex)
        {
        }
    }

    /// <summary>
    /// Service has failed to initialize and open Firestreamer device due to an exception.
    /// </summary>
    [DeviceEvent(Id = "E803")]
    public sealed class EventUnableToAccessFirestreamer : BaseUserModeEventExceptionMessage
    {
        public EventUnableToAccessFirestreamer(Exception ex)
            : base(ex)
        {
        }
    }

    #endregion

    /// <summary>
    /// Firestreamer device and driver were successfully initialized.
    /// </summary>
    [DeviceEvent(Id = "M801", WriteToEventLog = WriteToEventLog.Yes)]
    public sealed class EventFirestreamerDriverLoaded : BaseUserModeEvent
    {
        public EventFirestreamerDriverLoaded(string apiVersion, string driverVersion)
        {
            // The template fills {0} with the API version and {1} with the driver version.
            Text = string.Format(CultureInfo.CurrentCulture, Text, apiVersion, driverVersion);
        }
    }

    /// <summary>
    /// Firestreamer driver was unloaded.
    /// </summary>
    [DeviceEvent(Id = "M802", WriteToEventLog = WriteToEventLog.Yes)]
    public sealed class EventFirestreamerDriverUnloaded : BaseUserModeEvent
    {
        public EventFirestreamerDriverUnloaded()
        {
        }
    }

    /// <summary>
    /// Helper service started.
    /// </summary>
    [DeviceEvent(Id = "M803", WriteToEventLog = WriteToEventLog.Yes)]
    public sealed class EventHelperServiceStarted : BaseUserModeEvent
    {
        public EventHelperServiceStarted()
        {
        }
    }

    /// <summary>
    /// Helper service stopped.
    /// </summary>
    [DeviceEvent(Id = "M804", WriteToEventLog = WriteToEventLog.Yes)]
    public sealed class EventHelperServiceStopped : BaseUserModeEvent
    {
        public EventHelperServiceStopped()
        {
        }
    }

	/// <summary>
	/// Could not load media into ancillary libraries.
	/// </summary>
	[DeviceEvent(Id = "E804")]
	public sealed class EventUnableToLoadMediaIntoLibraries : BaseUserModeEvent
	{
		public EventUnableToLoadMediaIntoLibraries(ReadOnlyCollection<string> errors)
		{
			// Entries that are null are skipped, but numbering still follows their positions. For
			// example, with the errors "a", null and "c", the result is lines #1: a and #3: c.
			string errorsText = String.Empty;

			for (int i = 0; i < errors.Count; ++i)
			{
				string error = errors[i];
				if (error != null)
					errorsText = string.Format(CultureInfo.CurrentCulture, "{0}\r\n#{1}: {2}", errorsText, i+1, error);
			}

			// With no errors, or only null errors, this still appends two line breaks after Text.
			Text = string.Format(CultureInfo.CurrentCulture, "{0}\r\n{1}", Text, errorsText);
		}
	}

    #region Events For Testing

    /// <summary>
    /// User Mode Test Message.
    /// </summary>
    // this is a test event, so not needed externally
    #pragma warning disable 1591

    [DeviceEvent(Severity = DeviceEventSeverity.Information)]
    public class EventUserModeTestMessage : BaseUserModeEvent
    {
        /// <summary>
        /// This is shared by all instances, so serial numbers rise across every test message.
        /// </summary>
        private static int SerialNumberCounter;

        public EventUserModeTestMessage(string message)
        {
            // Interlocked gives each concurrent caller a distinct serial; the first serial is 1.
            int serialNumber = Interlocked.Increment(ref SerialNumberCounter);

            Text = string.Format(
                CultureInfo.CurrentCulture,
                "{0}: {1}",
                serialNumber,
                message
                );
        }
    }

    #endregion

}

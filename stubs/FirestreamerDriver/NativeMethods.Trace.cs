// Stand-in for the ETW trace API of advapi32 (StartTrace, EnableTrace, ControlTrace): a session
// writes the log file named in its EVENT_TRACE_PROPERTIES, and the stand-in device writes its
// trace messages there while the driver's provider is enabled in the session.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Firestreamer.Driver
{
	internal static partial class NativeMethods
	{
		sealed class TraceSession
		{
			public string Name;
			public ulong Handle;
			public bool DriverEnabled;
			public StreamWriter Log;
		}

		static readonly List<TraceSession> s_TraceSessions = new List<TraceSession>();

		internal static int StartTrace(out ulong sessionHandle, string sessionName, IntPtr properties)
		{
			sessionHandle = 0;
			lock(s_TraceSessions)
			{
				if(s_TraceSessions.Exists(s => s.Name == sessionName))
					return ERROR_ALREADY_EXISTS;
				// EVENT_TRACE_PROPERTIES.LogFileNameOffset follows the LoggerThreadId handle.
				int logFileNameOffset = Marshal.ReadInt32(properties, 104 + IntPtr.Size);
				if(logFileNameOffset == 0)
					return ERROR_INVALID_PARAMETER;
				TraceSession session = new TraceSession { Name = sessionName };
				// The log here is UTF-8 text with one timestamped line per message. The real API
				// writes a binary event trace log and honours the mode and buffer settings in the
				// properties.
				try { session.Log = new StreamWriter(Marshal.PtrToStringUni(properties + logFileNameOffset), false, new UTF8Encoding(false)); }
				catch(IOException) { return 3; }                       // ERROR_PATH_NOT_FOUND
				catch(UnauthorizedAccessException) { return ERROR_ACCESS_DENIED; }
				session.Handle = (ulong)(long)AddHandle(session);
				WriteTrace(session, "session " + sessionName + " started");
				s_TraceSessions.Add(session);
				sessionHandle = session.Handle;
				return 0;
			}
		}

		internal static int EnableTrace(uint enable, uint enableFlag, uint enableLevel, ref Guid controlGuid, ulong sessionHandle)
		{
			lock(s_TraceSessions)
			{
				TraceSession session = s_TraceSessions.Find(s => s.Handle == sessionHandle);
				if(session == null)
					return ERROR_INVALID_HANDLE;
				if(controlGuid == DriverIoctl.TraceProviderGuid)
				{
					session.DriverEnabled = enable != 0;
					WriteTrace(session, String.Format(CultureInfo.InvariantCulture, "driver provider {0} (flags 0x{1:X}, level {2})",
						enable != 0 ? "enabled" : "disabled", enableFlag, enableLevel));
				}
				return 0;
			}
		}

		internal static int ControlTrace(ulong sessionHandle, string sessionName, IntPtr properties, uint controlCode)
		{
			lock(s_TraceSessions)
			{
				TraceSession session = s_TraceSessions.Find(s => (sessionHandle != 0) ? s.Handle == sessionHandle : s.Name == sessionName);
				if(session == null)
					return ERROR_WMI_INSTANCE_NOT_FOUND;
				// Only the stop code does anything here. Query, flush and update return success
				// without filling in the properties, which the real call would fill in.
				if(controlCode == 1)                                    // EVENT_TRACE_CONTROL_STOP
				{
					WriteTrace(session, "session stopped");
					session.Log.Dispose();
					s_TraceSessions.Remove(session);
					CloseHandle((IntPtr)(long)session.Handle);
				}
				return 0;
			}
		}

		/// <summary>
		/// A trace message of the (stand-in) driver.
		/// </summary>
		internal static void WriteDriverTrace(string message)
		{
			lock(s_TraceSessions)
				foreach(TraceSession session in s_TraceSessions)
					if(session.DriverEnabled)
						WriteTrace(session, message);
		}

		static void WriteTrace(TraceSession session, string message)
		{
			session.Log.WriteLine(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + message);
			session.Log.Flush();
		}
	}
}

/*
 * Wraps a storage controller driver device for COM and .NET callers, tracking when it appears and
 * disappears and offering media-map, serial-number, path and URL helpers. Initialize creates a
 * NotifyWindow that calls back into OnDeviceQueryRemove and OnDeviceArrivalRemoval. On each
 * successful arrival the controller opens the device, reads the changer configuration, raises
 * DeviceStateChanged and signals _ConnectEvent, which ConnectWithTimeout waits on. The native
 * device handle and the cached configuration are shared by these callbacks and by the public
 * queries. Most instance calls go through CheckOk, so Initialize must run first. Media maps pass
 * between callers and the driver through local temp files that are deleted in finally blocks.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;
using System.Threading;
using CalnoVan;
using CalnoVan.Win32;
using Microsoft.Win32.SafeHandles;

namespace Firestreamer.Driver
{
	[ComVisible(true)]
	[SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[Guid("E19984BE-C3E8-4CB5-B7D5-C9DB498E0B7C")]
	[ProgId("Firestreamer.Controller")]
	public partial class Controller : IDisposable, IDeviceNotify
	{
		#region Resources
		/// <summary>
		/// Localized strings looked up by key: error message formats, custom status texts, the
		/// library name format and confirmation texts.
		/// </summary>
		static private ResourceManager ms_Resources = new ResourceManager(
			"FirestreamerInterface.Resources", System.Reflection.Assembly.GetExecutingAssembly());
		[ComVisible(false)]
		static public ResourceManager Resources { get { return ms_Resources; } }
		#endregion

		#region Invariant resources
		/// <summary>
		/// Culture-independent strings: the URL templates and the SDDL text for the default device
		/// security descriptor.
		/// </summary>
		static private ResourceManager ms_InvariantResources = new ResourceManager(
			"FirestreamerInterface.InvariantResources", System.Reflection.Assembly.GetExecutingAssembly());
		[ComVisible(false)]
		static public ResourceManager InvariantResources { get { return ms_InvariantResources; } }
		#endregion

		#region Development mode
		/// <summary>
		/// Computed once during type initialization; CheckDevelopmentMode returns false, so
		/// DevelopmentMode reads false.
		/// </summary>
		static private bool ms_DevelopmentMode = CheckDevelopmentMode();
		[ComVisible(false)]
		static public bool DevelopmentMode { get { return ms_DevelopmentMode; } }
		#endregion


		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		public virtual event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged;
		[SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
		public virtual event EventHandler<DeviceEventReceivedEventArgs> DeviceEventReceived;

		/// <summary>
		/// Set only by DisposeManagedObjects; CheckDisposed reads it, both directly and through
		/// CheckOk.
		/// </summary>
		bool m_isDisposed = false;

		/// <summary>
		/// Native handle wrapper shared by the notification callbacks and IsDeviceAccessible; the
		/// code dereferences it without a null check.
		/// </summary>
		unsafe private NUtl.InterlockedFileHandle* m_pDeviceHandle = null;
		/// <summary>
		/// Besides receiving device notifications, its being non-null is the initialization flag
		/// that CheckInitialized tests.
		/// </summary>
		NotifyWindow m_NotifyWindow;

		/// <summary>
		/// Replaced on each successful arrival; it validates library and drive numbers and supplies
		/// the base serial number.
		/// </summary>
		ChangerConfiguration m_ChangerConfiguration;

		/// <summary>
		/// A nonzero value is what IsDiagnosticLogging reports as logging being active.
		/// </summary>
		ulong m_hTrace = 0;
		unsafe uint** m_ppTraceProps = null;

		unsafe NUtl.MountMgr* m_pMountMgr = null;

		/// <summary>
		/// Set by OnDeviceArrivalRemoval after a successful open. A ManualResetEvent stays signaled
		/// until it is reset, so once it is set, later waits return at once.
		/// </summary>
		ManualResetEvent _ConnectEvent;

#region Disposal
		/// <summary>
		/// Disposes the window and event and nulls them so a second call skips them. It then
		/// releases native resources and marks the object disposed. Dispose(true) is the only
		/// caller.
		/// </summary>
		private void DisposeManagedObjects()
		{
			if(m_NotifyWindow != null)
			{
				m_NotifyWindow.Dispose();
				m_NotifyWindow = null;
			}
			if(_ConnectEvent != null)
			{
				_ConnectEvent.Dispose();
				_ConnectEvent = null;
			}

			DisposeUnmanagedResources();
			m_isDisposed = true;
		}
#endregion

		[ComVisible(false)]
		public void Initialize()
		{
			CheckDisposed();

			// Creates the window only once. The field is assigned before Create runs, so
			// CheckInitialized already passes while Create is working with this controller as its
			// callback target.
			if(m_NotifyWindow == null)
			{
				NotifyWindow notifyWindow = new NotifyWindow();
				m_NotifyWindow = notifyWindow;
				notifyWindow.Create(this);
			}
		}

		public virtual void Connect()
		{
			// Uses the default five-second wait.
			ConnectWithTimeout(5);
		}
		/// <summary>
		/// Converts seconds to milliseconds, and a negative value waits forever. For example, 5
		/// gives 5000 ms. 3,000,000 seconds would be 3e9 ms, which is above int.MaxValue, so it is
		/// clamped to 2147483647 ms. Zero only tests whether the event is already set.
		/// </summary>
		public virtual void ConnectWithTimeout(int waitSeconds)
		{
			int timeout;
			if(waitSeconds < 0)
				timeout = Timeout.Infinite;
			else
			{
				// The long multiplier keeps a large seconds value from overflowing int before the
				// clamp.
				long timeoutLong = waitSeconds * 1000L;
				timeout = (timeoutLong <= int.MaxValue) ? unchecked((int)timeoutLong) : int.MaxValue;
			}

			// Makes sure the notify window exists, and throws ObjectDisposedException after
			// disposal.
			Initialize();

			// Fails unless a successful arrival has signaled the event within the timeout.
			if(!_ConnectEvent.WaitOne(timeout))
				throw new TimeoutException("Unable to connect to the Firestreamer Storage Controller driver.");
		}

		#region Device monitoring
		/// <summary>
		/// Forwards arrival or removal to DeviceStateChanged subscribers on the calling thread.
		/// </summary>
		internal void OnDeviceStateChanged(bool isDeviceArrived)
		{
			raise_DeviceStateChanged(this, new DeviceStateChangedEventArgs(isDeviceArrived));
		}
		/// <summary>
		/// Cancels pending I/O and stores the closed marker in place of the live handle. A handle
		/// that is already invalid or closed is skipped, so a repeated query does not cancel twice.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Target = "Global::CancelIo")]
		unsafe internal void OnDeviceQueryRemove()
		{
			// Per documentation, we should close the WDM handle to enable safe unloading:
			if(m_pDeviceHandle->getHandleValue() != Module1.INVALID_HANDLE_VALUE
				&& m_pDeviceHandle->getHandleValue() != Module1.CLOSED_HANDLE_VALUE)
			{
				// If we don't cancel I/Os here, all pending I/Os will
				// fail in the device at IRP_MN_REMOVE_DEVICE instead:
				Module1.CancelIo(m_pDeviceHandle->getHandleValue());
				m_pDeviceHandle->setHandleValue(Module1.CLOSED_HANDLE_VALUE);
			}
		}
		/// <summary>
		/// Any arrival or removal first tears down a live handle, telling subscribers it is gone.
		/// An arrival then reopens the device, refreshes the configuration and registers handle
		/// notifications. If any of these steps throws, the handle is closed and the failure is
		/// reported only through DeviceEventReceived. The method then returns before
		/// DeviceStateChanged(true) and before the connect signal, so waiters time out.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Target = "Global::CancelIo")]
		unsafe internal void OnDeviceArrivalRemoval(bool isArrived)
		{
			// If the removal was not communicated by QUERYREMOVE, clear out the old handle:
			if(m_pDeviceHandle->getHandleValue() != Module1.INVALID_HANDLE_VALUE)
			{
				// Subscribers hear about the removal before the outstanding I/O is cancelled.
				OnDeviceStateChanged(false);

				// We were either in SURPRISEREMOVE or REMOVEDEVICE stage
				Module1.CancelIo(m_pDeviceHandle->getHandleValue());
				m_pDeviceHandle->Close();
			}

			if(isArrived)
			{
				try
				{
					OpenDevice();
					m_ChangerConfiguration = GetChangerConfiguration();
					// Registration comes last, so it happens only once opening and reading the
					// configuration have succeeded.
					m_NotifyWindow.RegisterDeviceHandleNotification(m_pDeviceHandle->getHandleValue());
				}
				catch(Exception ex)
				{
					m_pDeviceHandle->Close();
					OnDeviceEventReceived(new EventUnableToAccessFirestreamer(ex));
					return;
				}

				OnDeviceStateChanged(true);
				// Signaled after subscribers are told of the arrival, which releases
				// ConnectWithTimeout.
				_ConnectEvent.Set();
			}
		}
#endregion

#region Status and Versioning
		/// <summary>
		/// True for any stored value other than INVALID_HANDLE_VALUE.
		/// </summary>
		public virtual bool IsDeviceAccessible { get { unsafe { return m_pDeviceHandle->getHandleValue() != Module1.INVALID_HANDLE_VALUE; } } }

		/// <summary>
		/// The configuration read at the last successful arrival.
		/// </summary>
		public virtual ChangerConfiguration ChangerConfiguration { get { return m_ChangerConfiguration; } }

		[ComVisible(false)]
		public virtual Controller GetController() { return this; }
#endregion

#region Misc utility functions and properties
		/// <summary>
		/// A status of zero skips the lookup. A nonzero status is named through CustomNTStatus, and
		/// that name is used as a resource key. When there is no enum name or no resource, or the
		/// status is zero, Utl.FormatNTStatus produces the text.
		/// </summary>
		public string GetNTStatusText(int status)
		{
			CheckOk();
			string statusMsg = null;
			if(status != 0)
			{
				String statusKey = Enum.GetName(typeof(CustomNTStatus), status);
				if(statusKey != null)
				{
					statusMsg = Resources.GetString(statusKey);
				}
			}
			if(statusMsg == null)
				statusMsg = Utl.FormatNTStatus(status);
			return statusMsg;
		}

		/// <summary>
		/// Writes the map as a UTF-16 temp file, loads it, and deletes the file even if the load
		/// throws. A write failure becomes an IOException that names the file.
		/// </summary>
		public void ChangerLoadMediaFromString(int libraryNumber, string mediaMap)
		{
			CheckOk();

			String tempFile = GetLocalTempFileName();
			try
			{
				try { File.WriteAllText(tempFile, mediaMap, Encoding.Unicode); }
				catch(Exception ex)
				{
					throw new IOException(string.Format(CultureInfo.CurrentCulture,
							Resources.GetString("UnableToWriteFile"),
								Strings.SafeString(tempFile), ex.Message), ex);
				}
				ChangerLoadMediaFromLocalFile(libraryNumber, tempFile);
			}
			finally
			{ File.Delete(tempFile); }
		}

		[ComVisible(false)]
		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		public void ChangerLoadMediaFromCollection(int libraryNumber, MediaMapCollection mediaMap)
		{
			CheckOk();

			// The collection writes its own temp file, which is deleted after the load whether or
			// not the load succeeded.
			String tempFile = mediaMap.WriteToUnicodeTempFile();
			try
			{ ChangerLoadMediaFromLocalFile(libraryNumber, tempFile); }
			finally
			{ File.Delete(tempFile); }
		}

		/// <summary>
		/// Each Initial/Current pair differs only in the flag passed to the shared helper.
		/// </summary>
		public void ChangerGetInitialMediaMapToFile(int libraryNumber, string mediaMapFileName)
		{ ChangerGetMediaMapToFile(true, libraryNumber, mediaMapFileName); }

		public void ChangerGetCurrentMediaMapToFile(int libraryNumber, string mediaMapFileName)
		{ ChangerGetMediaMapToFile(false, libraryNumber, mediaMapFileName); }

		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		[ComVisible(false)]
		public MediaMapCollection ChangerGetInitialMediaMapAsCollection(int libraryNumber)
		{ return ChangerGetMediaMapAsCollection(true, libraryNumber); }

		[ComVisible(false)]
		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		public MediaMapCollection ChangerGetCurrentMediaMapAsCollection(int libraryNumber)
		{ return ChangerGetMediaMapAsCollection(false, libraryNumber); }

		public string ChangerGetInitialMediaMapAsString(int libraryNumber)
		{ return ChangerGetMediaMapAsString(true, libraryNumber); }

		public string ChangerGetCurrentMediaMapAsString(int libraryNumber)
		{ return ChangerGetMediaMapAsString(false, libraryNumber); }

		[ComVisible(false)]
		public static bool LooksLikeLicenseKey(string value)
		{
			// Looks for the header marker with an ordinal search, then for the end marker at or
			// after the header's position. An end marker that appears only before the header gives
			// false, and a null value throws.
			int firstLine = value.IndexOf("--- Firestreamer", StringComparison.Ordinal);
			if(firstLine >= 0
				&& value.IndexOf("End ---", firstLine, StringComparison.Ordinal) >= 0)
				return true;
			return false;
		}

		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow")]
		public string GetLibrarySerialNumber(int libraryNumber)
		{
			// Library numbers are 1-based but printed 0-based in hex with a minimum of one digit.
			// Library 1 gives "L0CHGR" plus the base, library 12 gives "LBCHGR…", and library 17
			// gives "L10CHGR…".
			m_ChangerConfiguration.CheckLibraryNumber(libraryNumber);

			return string.Format(CultureInfo.InvariantCulture,
				"L{0:X1}CHGR{1}", libraryNumber - 1, m_ChangerConfiguration.BaseSerialNumber);
		}

		[SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow")]
		public string GetTapeDriveSerialNumber(int libraryNumber, int tapeDriveNumber)
		{
			// Library 2, drive 10 gives "L1TD09" followed by the base serial number.
			m_ChangerConfiguration.CheckTapeDriveNumber(libraryNumber, tapeDriveNumber);

			return string.Format(CultureInfo.InvariantCulture,
				"L{0:X1}TD{1:X2}{2}", libraryNumber - 1, tapeDriveNumber - 1, m_ChangerConfiguration.BaseSerialNumber);
		}

		/// <summary>
		/// Validation happens inside GetLibrarySerialNumber.
		/// </summary>
		public string GetLibraryName(int libraryNumber)
		{ return string.Format(CultureInfo.CurrentCulture,
			Resources.GetString("LibraryNameFormat"), libraryNumber, GetLibrarySerialNumber(libraryNumber)); }

		/// <summary>
		/// Reads only the field, with no CheckOk, so it also works before Initialize.
		/// </summary>
		public bool IsDiagnosticLogging { get { return m_hTrace != 0; } }

		/// <summary>
		/// The driver version falls back to InterfaceVersion on any exception, and a missing serial
		/// number becomes SafeString(null). The template arguments are, in order: version parts
		/// 0–2, OS major and minor, processor count, vendor id, architecture and serial number. A
		/// template that references more than these nine arguments throws FormatException.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public Uri GetSupportUri()
		{
			CheckOk();

			Version productVersion = null;
			try { productVersion = GetDriverVersion(); }
			catch(Exception) { productVersion = InterfaceVersion; }

			string serialNumber = null;
			try { serialNumber = GetLicenseKeyInfo().SerialNumber; }
			catch(Exception) { }

			SystemInfo nativeSystemInfo = Win32Api.GetSystemInfo();

			return new Uri(string.Format(CultureInfo.InvariantCulture,
				InvariantResources.GetString("FirestreamerUrlSupport", CultureInfo.InvariantCulture),
				productVersion.VersionMajor,
				productVersion.VersionMinorHigh,
				productVersion.VersionMinorLow,
				Environment.OSVersion.Version.Major,
				Environment.OSVersion.Version.Minor,
				nativeSystemInfo.NumberOfProcessors,
				GetVendorIdStatic(),
				GetSystemArchitectureForUri(),
				Strings.SafeString(serialNumber)));
		}
		/// <summary>
		/// Same version fallback as GetSupportUri, but with only five template arguments: three
		/// version parts, vendor id and architecture.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public Uri GetPurchaseUri()
		{
			CheckOk();

			Version productVersion = null;
			try { productVersion = GetDriverVersion(); }
			catch(Exception) { productVersion = InterfaceVersion; }

			return new Uri(string.Format(CultureInfo.InvariantCulture,
				InvariantResources.GetString("FirestreamerUrlPurchase", CultureInfo.InvariantCulture),
				productVersion.VersionMajor,
				productVersion.VersionMinorHigh,
				productVersion.VersionMinorLow,
				GetVendorIdStatic(),
				GetSystemArchitectureForUri()));
		}
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		[ComVisible(false)]
		static public string GetVendorIdStatic()
		{
			// Returns String.Empty, so the vendor slot in both URL templates is filled with
			// nothing.
			return string.Empty;
		}
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public string GetVendorId()
		{ return GetVendorIdStatic(); }
		[ComVisible(false)]
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		[SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings")]
		static public string GetSystemArchitectureForUri()
		{
			// IA64 and AMD64 get their own labels, and any other architecture value maps to "x86".
			ushort processorArchitecture = (ushort)(Win32Api.GetSystemInfo().ProcessorArchitecture);
			switch(processorArchitecture)
			{
				case (ushort)Win32ProcessorArchitecture.PROCESSOR_ARCHITECTURE_IA64:
					return "IA-64";
				case (ushort)Win32ProcessorArchitecture.PROCESSOR_ARCHITECTURE_AMD64:
					return "x64";
			}
			return "x86";
		}

		[ComVisible(false)]
		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		static public string GetLocalTempFileName()
		{
			string localTempFileName = null;
			try { localTempFileName = Path.GetTempFileName(); }
			catch(Exception ex)
			{
				throw new IOException(string.Format(CultureInfo.CurrentCulture,
					Resources.GetString("UnableToCreateTempFile"), ex.Message), ex);
			}
			return localTempFileName;
		}

		/// <summary>
		/// Copies bytes into a fresh temp file and returns its path. On any failure the exception
		/// propagates and the temp file is deleted. Errors from closing the streams or deleting the
		/// file are swallowed.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[ComVisible(false)]
		static public string CopyFileToLocalTempFile(string sourceFile)
		{
			String localTempFileName = GetLocalTempFileName();
			Stream source = null;
			Stream destination = null;
			bool fileCopySucceeded = false;
			try
			{
				try { source = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read, 10000); }
				catch(Exception ex)
				{
					throw new IOException(string.Format(CultureInfo.CurrentCulture,
						Resources.GetString("UnableToOpenFileForReading"), sourceFile, ex.Message), ex);
				}

				// Truncate succeeds because GetLocalTempFileName has already created the file.
				try { destination = new FileStream(localTempFileName, FileMode.Truncate, FileAccess.Write, FileShare.None, 10000); }
				catch(Exception ex)
				{
					throw new IOException(string.Format(CultureInfo.CurrentCulture,
						Resources.GetString("UnableToOpenFileForWriting"), localTempFileName, ex.Message), ex);
				}

				Files.CopyStreams(source, sourceFile, destination, localTempFileName, 10000, true);
				fileCopySucceeded = true;
				return localTempFileName;
			}
			finally
			{
				if(source != null) { try { source.Close(); } catch(Exception) { } }
				if(destination != null) { try { destination.Close(); } catch(Exception) { } }
				if(!fileCopySucceeded) { try { File.Delete(localTempFileName); } catch(Exception) { } }
			}
		}

		/// <summary>
		/// Reads with Encoding.Default, letting a byte order mark override it, and writes UTF-16.
		/// ANSI or BOM-marked text therefore ends up as Unicode. Cleanup works the same way as in
		/// CopyFileToLocalTempFile.
		/// </summary>
		[ComVisible(false)]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		static public string CopyTextFileToUnicodeLocalTempFile(string sourceFile)
		{
			String localTempFileName = GetLocalTempFileName();
			TextReader source = null;
			TextWriter destination = null;
			bool fileCopySucceeded = false;
			try
			{
				try { source = new StreamReader(sourceFile, Encoding.Default, true, 10000); }
				catch(Exception ex)
				{
					throw new IOException(string.Format(CultureInfo.CurrentCulture,
						Resources.GetString("UnableToOpenFileForReading"), sourceFile, ex.Message), ex);
				}

				try { destination = new StreamWriter(localTempFileName, false, Encoding.Unicode, 10000); }
				catch(Exception ex)
				{
					throw new IOException(string.Format(CultureInfo.CurrentCulture,
						Resources.GetString("UnableToOpenFileForWriting"), localTempFileName, ex.Message), ex);
				}

				Files.CopyStreams(source, sourceFile, destination, localTempFileName, 10000, true);
				fileCopySucceeded = true;
				return localTempFileName;
			}
			finally
			{
				if(source != null) { try { source.Close(); } catch(Exception) { } }
				if(destination != null) { try { destination.Close(); } catch(Exception) { } }
				if(!fileCopySucceeded) { try { File.Delete(localTempFileName); } catch(Exception) { } }
			}
		}
#endregion

#region ADMIN
		/// <summary>
		/// Wraps the event in args and raises DeviceEventReceived.
		/// </summary>
		[ComVisible(false)]
		public void OnDeviceEventReceived(DeviceEvent deviceEvent)
		{
			raise_DeviceEventReceived(this, new DeviceEventReceivedEventArgs(deviceEvent));
		}

		/// <summary>
		/// Builds a new descriptor from the SDDL on every read, so callers such as
		/// NormalizeDeviceSecurityDescriptor can modify it freely.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[ComVisible(false)]
		static public CommonSecurityDescriptor DeviceDefaultSecurityDescriptor
		{
			get
			{
				string sddlString = InvariantResources.GetString("FirestreamerDeviceDefaultSecurityDescriptor");
				return new CommonSecurityDescriptor(false, false, sddlString);
			}
		}

		/// <summary>
		/// Trims the path and returns UNC paths unchanged. Mapped network drives are converted to
		/// their universal name. Fixed drives whose DOS device starts with "\??\" are redirected,
		/// so "S:\data" on a drive mapped to "\??\C:\work" becomes "C:\work\data". Any other drive
		/// type is returned trimmed.
		/// </summary>
		[ComVisible(false)]
		static public string ResolveNetworkPath(string path)
		{
			path = path.Trim();
			if(Win32Api.PathIsUnc(path))
				return path;

			bool hasDriveLetter = path.StartsWithDriveLetter();
			DriveInfo driveInfo = new DriveInfo(path);
			if(driveInfo.DriveType == DriveType.Network)
			{
				// This doesn't work for "NOT_CONNECTED" drives. We fall back to querying the DOS device for those
				try{ path = Win32Api.WNetGetUniversalName(path); }
				catch(Win32Exception)
				{
					if(!hasDriveLetter)
						throw;
					// The fallback takes "X:" as the connection name and keeps everything after
					// the leading "X:\" characters.
					path = Strings.AppendFileName(Win32Api.WNetGetConnection(path.Substring(0, 2)), path.Substring(3));
				}

			}
			else if(driveInfo.DriveType == DriveType.Fixed && hasDriveLetter)
			{
				try
				{
					String dosDevice = Win32Api.QueryDosDevice(path.Substring(0, 2));
					if(dosDevice.StartsWith("\\??\\", StringComparison.Ordinal))
						path = Strings.AppendFileName(dosDevice.Substring(4), path.Substring(3));
				}
				catch(Win32Exception) { }
			}
			return path;
		}

		[ComVisible(false)]
		static public string GetLoadActionConfirmationText(bool isLoad, int libraryNumber)
		{
			// The dpm warning is appended after a blank line.
			return string.Format(CultureInfo.CurrentCulture,
				Resources.GetString(isLoad ? "LoadActionConfirmation" : "UnloadActionConfirmation"),
				libraryNumber) + "\r\n\r\n" + Resources.GetString("MediaLoadDpmWarning");
		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		static private bool CheckDevelopmentMode()
		{
			return false;
		}

		/// <summary>
		/// Checks disposal first. DisposeManagedObjects nulls the window, so checking
		/// initialization first would report a disposed object as uninitialized.
		/// </summary>
		private void CheckOk()
		{ CheckDisposed(); CheckInitialized(); }
		private void CheckInitialized()
		{ if(m_NotifyWindow == null) throw new InvalidOperationException("Initialization required"); }
		private void CheckDisposed()
		{ if(m_isDisposed) throw new ObjectDisposedException(GetType().FullName); }

		/// <summary>
		/// Fetches the map into a temp file and parses it with BOM detection. The reader is
		/// disposed before the temp file is deleted, and the file is deleted even if parsing
		/// throws.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		private MediaMapCollection ChangerGetMediaMapAsCollection(bool initialMediaMap, int libraryNumber)
		{
			CheckOk();
			m_ChangerConfiguration.CheckLibraryNumber(libraryNumber);

			StreamReader mediaMap;
			MediaMapCollection result = null;
			string tempFile = GetLocalTempFileName();
			try
			{
				ChangerGetMediaMapToFile(initialMediaMap, libraryNumber, tempFile);

				mediaMap = new StreamReader(tempFile, true);
				try { result = new MediaMapCollection(mediaMap); }
				finally { if(mediaMap != null) mediaMap.Dispose(); }
			}
			finally
			{ File.Delete(tempFile); }
			return result;
		}

		[ComVisible(true)]
		private string ChangerGetMediaMapAsString(bool initialMediaMap, int libraryNumber)
		{
			CheckOk();
			m_ChangerConfiguration.CheckLibraryNumber(libraryNumber);

			string tempFile = GetLocalTempFileName();
			string result;
			try
			{
				ChangerGetMediaMapToFile(initialMediaMap, libraryNumber, tempFile);
				// ReadAllText picks the encoding from the file's byte order mark.
				result = File.ReadAllText(tempFile);
			}
			finally
			{ File.Delete(tempFile); }
			return result;
		}
#endregion

#region Object allocation and finalization
		/// <summary>
		/// Starts from a fresh default descriptor. The caller's access ACEs are copied first, then
		/// every entry for a SID in the default DACL is purged, so those principals end up with
		/// exactly the default rights once the default ACEs are appended. A null descriptor or null
		/// DACL yields the default. The capacity is only a sizing hint.
		/// </summary>
		private static CommonSecurityDescriptor NormalizeDeviceSecurityDescriptor(CommonSecurityDescriptor securityDescriptor)
		{
			CommonSecurityDescriptor defaultDescriptor = DeviceDefaultSecurityDescriptor;
			DiscretionaryAcl defaultDacl = defaultDescriptor.DiscretionaryAcl;
			DiscretionaryAcl fullDacl = new DiscretionaryAcl(false, false, defaultDacl.Count*2);
			if(securityDescriptor != null && securityDescriptor.DiscretionaryAcl != null)
			{
				Utl.DiscretionaryAclCopyAccessAces(fullDacl, securityDescriptor.DiscretionaryAcl);
				for(int n = 0; n < defaultDacl.Count; ++n)
					fullDacl.Purge(((KnownAce)defaultDacl[n]).SecurityIdentifier);
			}
			Utl.DiscretionaryAclCopyAccessAces(fullDacl, defaultDacl);
			defaultDescriptor.DiscretionaryAcl = fullDacl;
			return defaultDescriptor;
		}

		/// <summary>
		/// The true path goes through DisposeManagedObjects, which also releases native resources.
		/// The false path touches only native resources.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				DisposeManagedObjects();
			}
			else
			{
				DisposeUnmanagedResources();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			// Called after cleanup, since the finalizer has nothing left to release.
			GC.SuppressFinalize(this);
		}
#endregion

#region Events
		/// <summary>
		/// Copying the delegate to a local means an unsubscribe between the null test and the call
		/// cannot cause a NullReferenceException.
		/// </summary>
		protected virtual void raise_DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
		{
			EventHandler<DeviceStateChangedEventArgs> handler = DeviceStateChanged;
			if(handler != null)
				handler(sender, e);
		}
		protected virtual void raise_DeviceEventReceived(object sender, DeviceEventReceivedEventArgs e)
		{
			EventHandler<DeviceEventReceivedEventArgs> handler = DeviceEventReceived;
			if(handler != null)
				handler(sender, e);
		}
#endregion
	}
}

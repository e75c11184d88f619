using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Firestreamer.Driver
{
	/// <summary>
	/// The Windows API calls of the interface (kernel32, user32, advapi32, setupapi).
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	internal static class NativeMethods
	{
		/// <summary>
		/// Returns INVALID_HANDLE_VALUE (-1) on failure, not zero; SetLastError lets
		/// Marshal.GetLastWin32Error give the reason.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
			uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

		/// <summary>
		/// The code shown passes no OVERLAPPED, so each call returns only when the request
		/// completes.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool DeviceIoControl(IntPtr device, uint ioControlCode, byte[] inBuffer, int inBufferSize,
			byte[] outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool CancelIo(IntPtr file);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool CloseHandle(IntPtr handle);

		/// <summary>
		/// The length is in characters and is taken from the StringBuilder capacity.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "FindFirstVolumeW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr FindFirstVolume(StringBuilder volumeName, int length);

		[DllImport("kernel32.dll", EntryPoint = "FindNextVolumeW", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool FindNextVolume(IntPtr findVolume, StringBuilder volumeName, int length);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool FindVolumeClose(IntPtr findVolume);

		/// <summary>
		/// returnLength is in characters and includes the terminators; on ERROR_MORE_DATA it is the
		/// length needed.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetVolumePathNamesForVolumeNameW", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool GetVolumePathNamesForVolumeName(string volumeName, char[] pathNames, int length, out int returnLength);

		/// <summary>
		/// Returns zero on failure; SafeDeviceNotifyHandle treats zero and -1 as invalid.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "RegisterDeviceNotificationW", SetLastError = true)]
		internal static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool UnregisterDeviceNotification(IntPtr handle);

		[DllImport("user32.dll", EntryPoint = "PostMessageW", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool PostMessage(IntPtr window, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// The trace functions return their Win32 error code directly instead of through
		/// SetLastError.
		/// </summary>
		[DllImport("advapi32.dll", EntryPoint = "StartTraceW", CharSet = CharSet.Unicode)]
		internal static extern int StartTrace(out ulong sessionHandle, string sessionName, IntPtr properties);

		[DllImport("advapi32.dll", EntryPoint = "ControlTraceW", CharSet = CharSet.Unicode)]
		internal static extern int ControlTrace(ulong sessionHandle, string sessionName, IntPtr properties, uint controlCode);

		/// <summary>
		/// Returns a Win32 error code as well; 0 means success.
		/// </summary>
		[DllImport("advapi32.dll")]
		internal static extern int EnableTrace(uint enable, uint enableFlag, uint enableLevel, ref Guid controlGuid, ulong sessionHandle);

		/// <summary>
		/// Called with a small buffer, lengthNeeded gives the size for a second call.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool GetKernelObjectSecurity(IntPtr handle, int securityInformation, byte[] securityDescriptor,
			int length, out int lengthNeeded);

		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool SetKernelObjectSecurity(IntPtr handle, int securityInformation, byte[] securityDescriptor);

		/// <summary>
		/// Returns INVALID_HANDLE_VALUE on failure; a valid set must be freed with
		/// SetupDiDestroyDeviceInfoList.
		/// </summary>
		[DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsW", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr parent, int flags);

		/// <summary>
		/// The caller sets cbSize in deviceInterfaceData before the call.
		/// </summary>
		[DllImport("setupapi.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid,
			int memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

		[DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetailW", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
			IntPtr deviceInterfaceDetailData, int deviceInterfaceDetailDataSize, out int requiredSize, ref SP_DEVINFO_DATA deviceInfoData);

		/// <summary>
		/// Sizes here are in bytes, not characters.
		/// </summary>
		[DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceRegistryPropertyW", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, int property,
			out int propertyRegDataType, byte[] propertyBuffer, int propertyBufferSize, out int requiredSize);

		[DllImport("setupapi.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
	}
}

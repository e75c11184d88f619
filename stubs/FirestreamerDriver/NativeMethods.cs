// Stand-in for the Windows API calls of FirestreamerInterface (kernel32, user32, advapi32, setupapi).
// Same class and members as 003_FirestreamerDriver/src/NativeMethods.cs. Device I/O reaches the
// stand-in device (stubs/FirestreamerDevice); RegisterDeviceNotification and PostMessage deliver
// WM_DEVICECHANGE and posted messages to the registered NativeWindow on its own message loop; the
// trace API writes the requested log file; SetupDi and the volume functions list this machine's
// block devices (/sys/block).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;
using Firestreamer.StandIn;

namespace Firestreamer.Driver
{
	internal static partial class NativeMethods
	{
		const int ERROR_FILE_NOT_FOUND = 2, ERROR_INVALID_HANDLE = 6, ERROR_INVALID_PARAMETER = 87, ERROR_INSUFFICIENT_BUFFER = 122;
		const int ERROR_ALREADY_EXISTS = 183, ERROR_MORE_DATA = 234, ERROR_NO_MORE_ITEMS = 259, ERROR_NO_MORE_FILES = 18;
		const int ERROR_DEVICE_NOT_CONNECTED = 1167, ERROR_INVALID_WINDOW_HANDLE = 1400, ERROR_WMI_INSTANCE_NOT_FOUND = 4201;
		const int ERROR_ACCESS_DENIED = 5;
		static readonly IntPtr INVALID_HANDLE_VALUE = (IntPtr)(-1);

		static readonly object s_Lock = new object();
		static readonly Dictionary<long, object> s_Handles = new Dictionary<long, object>();
		static long s_NextHandle = 0x1000;

		static readonly MethodInfo s_SetLastError = typeof(Marshal).GetMethod("SetLastWin32Error", BindingFlags.Static | BindingFlags.NonPublic);

		/// <summary>
		/// What Marshal.GetLastWin32Error reads after the call.
		/// </summary>
		static void SetLastError(int error)
		{
			if(s_SetLastError != null)
				s_SetLastError.Invoke(null, new object[] { error });
		}

		static bool Fail(int error)
		{
			SetLastError(error);
			return false;
		}

		static IntPtr AddHandle(object target)
		{
			lock(s_Lock)
			{
				long handle = s_NextHandle;
				s_NextHandle += 4;
				s_Handles[handle] = target;
				return (IntPtr)handle;
			}
		}

		static T GetHandle<T>(IntPtr handle) where T : class
		{
			object target;
			lock(s_Lock)
				s_Handles.TryGetValue((long)handle, out target);
			return target as T;
		}

		#region kernel32: files and device I/O
		sealed class DeviceFile { public StandInDevice Device; }
		sealed class BlockFile { public BlockDevices.Volume Volume; }

		internal static IntPtr CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes,
			uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile)
		{
			StandInDevice device = StandInDevice.FromInterfacePath(fileName);
			if(device != null)
			{
				if(!device.Present)
				{
					SetLastError(ERROR_FILE_NOT_FOUND);
					return INVALID_HANDLE_VALUE;
				}
				SetLastError(0);
				return AddHandle(new DeviceFile { Device = device });
			}
			BlockDevices.Volume volume = BlockDevices.Find(fileName);
			if(volume == null)
			{
				SetLastError(ERROR_FILE_NOT_FOUND);
				return INVALID_HANDLE_VALUE;
			}
			int error = volume.CheckAccess();
			if(error != 0)
			{
				SetLastError(error);
				return INVALID_HANDLE_VALUE;
			}
			return AddHandle(new BlockFile { Volume = volume });
		}

		internal static bool DeviceIoControl(IntPtr device, uint ioControlCode, byte[] inBuffer, int inBufferSize,
			byte[] outBuffer, int outBufferSize, out int bytesReturned, IntPtr overlapped)
		{
			bytesReturned = 0;
			DeviceFile deviceFile = GetHandle<DeviceFile>(device);
			BlockFile blockFile = GetHandle<BlockFile>(device);
			if(deviceFile != null)
			{
				if(!deviceFile.Device.Present)
					return Fail(ERROR_DEVICE_NOT_CONNECTED);
				if(outBuffer == null || outBufferSize < DriverIoctl.ResultHeaderSize)
					return Fail(ERROR_INSUFFICIENT_BUFFER);
				// The overlapped argument is ignored and every call completes before returning.
				// The real call on a handle opened for overlapped I/O may instead fail with
				// ERROR_IO_PENDING and finish later.
				bytesReturned = deviceFile.Device.Ioctl(ioControlCode, inBuffer, inBufferSize, outBuffer, outBufferSize);
				return true;
			}
			if(blockFile != null && ioControlCode == 0x2D1080 && outBuffer != null && outBufferSize >= 12)
			{
				// IOCTL_STORAGE_GET_DEVICE_NUMBER: DeviceType, DeviceNumber, PartitionNumber
				BitConverter.GetBytes(blockFile.Volume.Disk.IsCdRom ? 2 : 7).CopyTo(outBuffer, 0);
				BitConverter.GetBytes(blockFile.Volume.Disk.Number).CopyTo(outBuffer, 4);
				BitConverter.GetBytes(blockFile.Volume.PartitionNumber).CopyTo(outBuffer, 8);
				bytesReturned = 12;
				return true;
			}
			return Fail(blockFile == null ? ERROR_INVALID_HANDLE : ERROR_INVALID_PARAMETER);
		}

		internal static bool CancelIo(IntPtr file)
		{
			return GetHandle<object>(file) != null || Fail(ERROR_INVALID_HANDLE);
		}

		internal static bool CloseHandle(IntPtr handle)
		{
			lock(s_Lock)
				return s_Handles.Remove((long)handle) || Fail(ERROR_INVALID_HANDLE);
		}
		#endregion

		#region kernel32: volumes
		sealed class VolumeSearch { public List<BlockDevices.Volume> Volumes; public int Next; }

		internal static IntPtr FindFirstVolume(StringBuilder volumeName, int length)
		{
			VolumeSearch search = new VolumeSearch { Volumes = BlockDevices.GetVolumes() };
			IntPtr handle = AddHandle(search);
			if(!FindNextVolume(handle, volumeName, length))
			{
				CloseHandle(handle);
				SetLastError(ERROR_NO_MORE_FILES);
				return INVALID_HANDLE_VALUE;
			}
			return handle;
		}

		internal static bool FindNextVolume(IntPtr findVolume, StringBuilder volumeName, int length)
		{
			VolumeSearch search = GetHandle<VolumeSearch>(findVolume);
			if(search == null)
				return Fail(ERROR_INVALID_HANDLE);
			if(search.Next >= search.Volumes.Count)
				return Fail(ERROR_NO_MORE_FILES);
			volumeName.Length = 0;
			volumeName.Append(search.Volumes[search.Next++].VolumeName);
			return true;
		}

		internal static bool FindVolumeClose(IntPtr findVolume)
		{
			return CloseHandle(findVolume);
		}

		internal static bool GetVolumePathNamesForVolumeName(string volumeName, char[] pathNames, int length, out int returnLength)
		{
			BlockDevices.Volume volume = BlockDevices.Find(volumeName);
			returnLength = 0;
			if(volume == null)
				return Fail(ERROR_FILE_NOT_FOUND);
			StringBuilder list = new StringBuilder();
			foreach(string mountPoint in volume.MountPoints)
				list.Append(mountPoint).Append('\0');
			list.Append('\0');
			returnLength = list.Length;
			if(pathNames == null || length < list.Length)
				return Fail(ERROR_MORE_DATA);
			list.ToString().CopyTo(0, pathNames, 0, list.Length);
			return true;
		}
		#endregion

		#region advapi32: security of the device object
		internal static bool GetKernelObjectSecurity(IntPtr handle, int securityInformation, byte[] securityDescriptor,
			int length, out int lengthNeeded)
		{
			lengthNeeded = 0;
			DeviceFile deviceFile = GetHandle<DeviceFile>(handle);
			if(deviceFile == null)
				return Fail(ERROR_INVALID_HANDLE);
			CommonSecurityDescriptor kept = deviceFile.Device.SecurityDescriptor;
			// Only the owner, group and DACL bits are honoured here, and a SACL request is
			// ignored. The real call returns the SACL, or fails without the security privilege.
			CommonSecurityDescriptor part = new CommonSecurityDescriptor(false, false, ControlFlags.None,
				(securityInformation & 1) != 0 ? kept.Owner : null, (securityInformation & 2) != 0 ? kept.Group : null,
				null, (securityInformation & 4) != 0 ? kept.DiscretionaryAcl : null);
			lengthNeeded = part.BinaryLength;
			if(securityDescriptor == null || length < lengthNeeded)
				return Fail(ERROR_INSUFFICIENT_BUFFER);
			part.GetBinaryForm(securityDescriptor, 0);
			return true;
		}

		internal static bool SetKernelObjectSecurity(IntPtr handle, int securityInformation, byte[] securityDescriptor)
		{
			DeviceFile deviceFile = GetHandle<DeviceFile>(handle);
			if(deviceFile == null)
				return Fail(ERROR_INVALID_HANDLE);
			CommonSecurityDescriptor given = new CommonSecurityDescriptor(false, false, securityDescriptor, 0);
			CommonSecurityDescriptor kept = deviceFile.Device.SecurityDescriptor;
			// No access right is checked here, while the real call fails with ERROR_ACCESS_DENIED
			// unless the handle grants WRITE_OWNER or WRITE_DAC as the bits require.
			if((securityInformation & 1) != 0) kept.Owner = given.Owner;
			if((securityInformation & 2) != 0) kept.Group = given.Group;
			if((securityInformation & 4) != 0) kept.DiscretionaryAcl = given.DiscretionaryAcl;
			deviceFile.Device.SecurityDescriptor = kept;
			return true;
		}
		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Firestreamer.Driver
{
	// The disk and CD/DVD drives that can serve as drive media.
	public partial class Controller
	{
		static readonly Guid GUID_DEVINTERFACE_DISK = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");
		static readonly Guid GUID_DEVINTERFACE_CDROM = new Guid("53f56308-b6bf-11d0-94f2-00a0c91efb8b");
		const uint IOCTL_STORAGE_GET_DEVICE_NUMBER = 0x2D1080;
		const int SPDRP_DEVICEDESC = 0x0, SPDRP_HARDWAREID = 0x1, SPDRP_MFG = 0xB, SPDRP_FRIENDLYNAME = 0xC, SPDRP_LOCATION_INFORMATION = 0xD;
		const int FILE_DEVICE_CD_ROM = 2, ERROR_MORE_DATA = 234;

		/// <summary>
		/// The present disk and CD/DVD drives, with their properties and volume links.
		/// </summary>
		[ComVisible(false)]
		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		public List<DriveMediumInfo> GetDriveMediaCandidates()
		{
			CheckOk();
			// Volume links are gathered once up front, so each volume is opened once however many
			// drives are listed.
			Dictionary<string, List<string>> volumeLinks = GetVolumeLinksByDevice();
			List<DriveMediumInfo> candidates = new List<DriveMediumInfo>();
			// Disks are added before CD/DVD drives, and the result keeps that order.
			AddDriveMediaCandidates(candidates, GUID_DEVINTERFACE_DISK, MediaDriveType.Disk, volumeLinks);
			AddDriveMediaCandidates(candidates, GUID_DEVINTERFACE_CDROM, MediaDriveType.CdRom, volumeLinks);
			return candidates;
		}

		private static void AddDriveMediaCandidates(List<DriveMediumInfo> candidates, Guid interfaceGuid, MediaDriveType type,
			Dictionary<string, List<string>> volumeLinks)
		{
			// The callback runs once per present device interface and adds exactly one candidate.
			EnumerateDeviceInterfaces(interfaceGuid, delegate(IntPtr deviceInfoSet, string path, SP_DEVINFO_DATA deviceInfo)
			{
				DriveMediumInfo candidate = new DriveMediumInfo();
				candidate.MediaDriveType = type;
				candidate.DevicePath = path;
				candidate.DeviceDescription = GetDeviceProperty(deviceInfoSet, deviceInfo, SPDRP_DEVICEDESC);
				candidate.DeviceFriendlyName = GetDeviceProperty(deviceInfoSet, deviceInfo, SPDRP_FRIENDLYNAME);
				candidate.DeviceManufacturer = GetDeviceProperty(deviceInfoSet, deviceInfo, SPDRP_MFG);
				candidate.DeviceLocationInformation = GetDeviceProperty(deviceInfoSet, deviceInfo, SPDRP_LOCATION_INFORMATION);
				// Hardware ids come as REG_MULTI_SZ with their zero separators kept; empty entries
				// are dropped.
				string hardwareIds = GetDeviceProperty(deviceInfoSet, deviceInfo, SPDRP_HARDWAREID);
				if(hardwareIds != null)
					foreach(string hardwareId in hardwareIds.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
						candidate.DeviceHardwareIds.Add(hardwareId);
				// A drive counts as present even if the open below fails; the failure text goes
				// into Error instead.
				candidate.Present = true;

				// The drive is usable if it can be opened; its device number links it to its volumes.
				IntPtr handle = NativeMethods.CreateFile(path, 0, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
				// -1 is INVALID_HANDLE_VALUE; the last error is read at once, before another call
				// can overwrite it.
				if(handle == (IntPtr)(-1))
					candidate.Error = new Win32Exception(Marshal.GetLastWin32Error()).Message;
				else
				{
					try
					{
						// Without a device number the candidate keeps no access name and no volume
						// links, but is still listed.
						int[] number = GetStorageDeviceNumber(handle);
						if(number != null)
						{
							// Anything not reported as a CD-ROM is named as a disk: disk number 2
							// gives \Device\Harddisk2\DR2.
							candidate.AccessName = (number[0] == FILE_DEVICE_CD_ROM)
								? String.Format(CultureInfo.InvariantCulture, @"\Device\CdRom{0}", number[1])
								: String.Format(CultureInfo.InvariantCulture, @"\Device\Harddisk{0}\DR{0}", number[1]);
							List<string> links;
							// The key leaves out the partition number, so every volume on the same
							// disk or drive is linked to it.
							if(volumeLinks.TryGetValue(number[0] + ":" + number[1], out links))
								foreach(string link in links)
									candidate.VolumeSymbolicLinks.Add(link);
						}
					}
					finally
					{ NativeMethods.CloseHandle(handle); }
				}
				candidates.Add(candidate);
			});
		}

		/// <summary>
		/// A registry property of a device as a string (REG_MULTI_SZ values keep their zero
		/// separators), or null if the device has none.
		/// </summary>
		private static string GetDeviceProperty(IntPtr deviceInfoSet, SP_DEVINFO_DATA deviceInfo, int property)
		{
			int type, required;
			// This first call only asks for the size; its false result is expected. A required
			// size of 0 means the property is absent.
			NativeMethods.SetupDiGetDeviceRegistryProperty(deviceInfoSet, ref deviceInfo, property, out type, null, 0, out required);
			if(required <= 0)
				return null;
			byte[] buffer = new byte[required];
			if(!NativeMethods.SetupDiGetDeviceRegistryProperty(deviceInfoSet, ref deviceInfo, property, out type, buffer, buffer.Length, out required))
				return null;
			// The required size is in bytes of UTF-16; only trailing terminators are trimmed, so
			// inner separators stay.
			return Encoding.Unicode.GetString(buffer, 0, required).TrimEnd('\0');
		}

		/// <summary>
		/// STORAGE_DEVICE_NUMBER (device type, device number, partition number) of an open device.
		/// </summary>
		private static int[] GetStorageDeviceNumber(IntPtr handle)
		{
			// STORAGE_DEVICE_NUMBER is three 32-bit values, 12 bytes; a shorter reply is treated
			// as no number.
			byte[] output = new byte[12];
			int returned;
			if(!NativeMethods.DeviceIoControl(handle, IOCTL_STORAGE_GET_DEVICE_NUMBER, null, 0, output, output.Length, out returned, IntPtr.Zero)
				|| returned < 12)
				return null;
			return new int[] { BitConverter.ToInt32(output, 0), BitConverter.ToInt32(output, 4), BitConverter.ToInt32(output, 8) };
		}

		/// <summary>
		/// The volume links (\DosDevices\Volume{...} and \DosDevices\X:) of every volume, by the
		/// "type:number" of the device the volume lies on.
		/// </summary>
		private static Dictionary<string, List<string>> GetVolumeLinksByDevice()
		{
			Dictionary<string, List<string>> links = new Dictionary<string, List<string>>();
			// 260 characters is ample for a volume GUID name such as "\\?\Volume{...}\".
			StringBuilder volumeName = new StringBuilder(260);
			IntPtr find = NativeMethods.FindFirstVolume(volumeName, volumeName.Capacity);
			// With no volumes, or a failed search, the map is empty and no candidate gets volume
			// links.
			if(find == (IntPtr)(-1))
				return links;
			try
			{
				do
				{
					string name = volumeName.ToString();
					// The trailing backslash is removed so the volume itself is opened, not its
					// root directory.
					IntPtr handle = NativeMethods.CreateFile(name.TrimEnd('\\'), 0, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
					if(handle == (IntPtr)(-1))
						continue;
					int[] number;
					try { number = GetStorageDeviceNumber(handle); }
					finally { NativeMethods.CloseHandle(handle); }
					if(number == null)
						continue;
					// Same "type:number" key as in AddDriveMediaCandidates; several volumes of one
					// disk share one list.
					string key = number[0] + ":" + number[1];
					if(!links.ContainsKey(key))
						links[key] = new List<string>();
					// "\\?\Volume{...}\" becomes "\DosDevices\Volume{...}".
					links[key].Add(@"\DosDevices\" + name.Substring(4).TrimEnd('\\'));
					// Only drive-letter roots such as "C:\" become links ("\DosDevices\C:");
					// folder mount points are skipped.
					foreach(string pathName in GetVolumePathNames(name))
						if(pathName.Length == 3 && pathName.EndsWith(@":\", StringComparison.Ordinal))
							links[key].Add(@"\DosDevices\" + pathName.Substring(0, 2));
				}
				while(NativeMethods.FindNextVolume(find, volumeName, volumeName.Capacity));
			}
			finally
			{ NativeMethods.FindVolumeClose(find); }
			return links;
		}

		private static string[] GetVolumePathNames(string volumeName)
		{
			// On ERROR_MORE_DATA the first call reports the needed length in characters, and the
			// call is repeated once with that size.
			char[] buffer = new char[260];
			int returned;
			if(!NativeMethods.GetVolumePathNamesForVolumeName(volumeName, buffer, buffer.Length, out returned))
			{
				if(Marshal.GetLastWin32Error() != ERROR_MORE_DATA)
					return new string[0];
				buffer = new char[returned];
				if(!NativeMethods.GetVolumePathNamesForVolumeName(volumeName, buffer, buffer.Length, out returned))
					return new string[0];
			}
			// The list is zero-separated and ends in two zeros; empty entries are dropped, so no
			// volume path gives an empty array.
			return new string(buffer, 0, returned).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}

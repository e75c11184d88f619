// Stand-in for setupapi's device interface enumeration: the Firestreamer device interface of the
// stand-in device (when present), and this machine's disks and CD/DVD drives from /sys/block.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Firestreamer.StandIn;

namespace Firestreamer.Driver
{
	internal static partial class NativeMethods
	{
		sealed class DeviceInterface
		{
			public string Path;
			public Dictionary<int, string[]> Properties = new Dictionary<int, string[]>();
		}

		sealed class DeviceInfoSet
		{
			public List<DeviceInterface> Interfaces = new List<DeviceInterface>();
		}

		/// <summary>
		/// Enumerator, parent and every flag but DIGCF_PRESENT are ignored here, unlike the real
		/// function, which returns device classes rather than interfaces unless
		/// DIGCF_DEVICEINTERFACE is set.
		/// </summary>
		internal static IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr parent, int flags)
		{
			DeviceInfoSet set = new DeviceInfoSet();
			if(classGuid == DriverIoctl.InterfaceGuid)
			{
				StandInDevice device = StandInDevice.ForFolder(StandInDevice.CurrentFolder);
				if(device.Present || (flags & 2) == 0)                   // DIGCF_PRESENT
				{
					DeviceInterface entry = new DeviceInterface { Path = device.InterfacePath };
					entry.Properties[0] = new string[] { "Firestreamer Storage Controller" };
					entry.Properties[1] = new string[] { @"ROOT\FIRESTREAMERCHANGER" };
					set.Interfaces.Add(entry);
				}
			}
			else
				foreach(BlockDevices.Disk disk in BlockDevices.GetDisks())
					if(classGuid == disk.InterfaceGuid)
					{
						DeviceInterface entry = new DeviceInterface { Path = disk.InterfacePath };
						entry.Properties[0] = new string[] { disk.IsCdRom ? "CD-ROM drive" : "Disk drive" };
						entry.Properties[1] = disk.HardwareIds;
						entry.Properties[0xB] = new string[] { disk.Vendor };
						entry.Properties[0xC] = new string[] { disk.FriendlyName };
						entry.Properties[0xD] = new string[] { disk.Location };
						set.Interfaces.Add(entry);
					}
			return AddHandle(set);
		}

		internal static bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid,
			int memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData)
		{
			DeviceInfoSet set = GetHandle<DeviceInfoSet>(deviceInfoSet);
			if(set == null)
				return Fail(ERROR_INVALID_HANDLE);
			if(memberIndex < 0 || memberIndex >= set.Interfaces.Count)
				return Fail(ERROR_NO_MORE_ITEMS);
			// Any class GUID matches every entry here, while the real function returns only
			// interfaces of that class.
			deviceInterfaceData.InterfaceClassGuid = interfaceClassGuid;
			deviceInterfaceData.Flags = 1;                                // SPINT_ACTIVE
			deviceInterfaceData.Reserved = (IntPtr)memberIndex;
			return true;
		}

		internal static bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
			IntPtr deviceInterfaceDetailData, int deviceInterfaceDetailDataSize, out int requiredSize, ref SP_DEVINFO_DATA deviceInfoData)
		{
			requiredSize = 0;
			DeviceInfoSet set = GetHandle<DeviceInfoSet>(deviceInfoSet);
			int index = (int)deviceInterfaceData.Reserved;
			if(set == null || index < 0 || index >= set.Interfaces.Count)
				return Fail(ERROR_INVALID_PARAMETER);
			string path = set.Interfaces[index].Path;
			requiredSize = 4 + 2 * (path.Length + 1);
			deviceInfoData.DevInst = index;
			deviceInfoData.Reserved = (IntPtr)index;
			// The cbSize at the start of the detail buffer is not checked here, while the real
			// function fails with ERROR_INVALID_USER_BUFFER when it does not match.
			if(deviceInterfaceDetailData == IntPtr.Zero || deviceInterfaceDetailDataSize < requiredSize)
				return Fail(ERROR_INSUFFICIENT_BUFFER);
			Marshal.Copy((path + "\0").ToCharArray(), 0, deviceInterfaceDetailData + 4, path.Length + 1);
			return true;
		}

		internal static bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, int property,
			out int propertyRegDataType, byte[] propertyBuffer, int propertyBufferSize, out int requiredSize)
		{
			propertyRegDataType = 0;
			requiredSize = 0;
			DeviceInfoSet set = GetHandle<DeviceInfoSet>(deviceInfoSet);
			int index = (int)deviceInfoData.Reserved;
			string[] values;
			if(set == null || index < 0 || index >= set.Interfaces.Count)
				return Fail(ERROR_INVALID_PARAMETER);
			if(!set.Interfaces[index].Properties.TryGetValue(property, out values) || values == null || values.Length == 0 || values[0] == null)
				return Fail(13);                                         // ERROR_INVALID_DATA
			// REG_MULTI_SZ for the hardware ids, REG_SZ otherwise.
			propertyRegDataType = (property == 1) ? 7 : 1;
			byte[] bytes = Encoding.Unicode.GetBytes(String.Join("\0", values) + ((property == 1) ? "\0\0" : "\0"));
			requiredSize = bytes.Length;
			if(propertyBuffer == null || propertyBufferSize < bytes.Length)
				return Fail(ERROR_INSUFFICIENT_BUFFER);
			bytes.CopyTo(propertyBuffer, 0);
			return true;
		}

		internal static bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet)
		{
			return CloseHandle(deviceInfoSet);
		}
	}
}

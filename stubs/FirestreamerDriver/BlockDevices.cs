// Stand-in for the Windows view of disks, CD/DVD drives and volumes: this machine's block devices
// from /sys/block (disks with a hardware device, sr* as CD/DVD drives), their partitions as volumes
// and their mount points from /proc/mounts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Firestreamer.Driver
{
	internal static class BlockDevices
	{
		static readonly Guid DiskGuid = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");
		static readonly Guid CdRomGuid = new Guid("53f56308-b6bf-11d0-94f2-00a0c91efb8b");

		internal sealed class Disk
		{
			public string Name;
			public int Number;
			public bool IsCdRom;
			public string Vendor, FriendlyName, Location;
			public string[] HardwareIds;
			public List<Volume> Volumes = new List<Volume>();
			public Guid InterfaceGuid { get { return IsCdRom ? CdRomGuid : DiskGuid; } }
			public string InterfacePath { get { return @"\\?\SYSBLOCK#" + Name + "#" + InterfaceGuid.ToString("B"); } }
		}

		internal sealed class Volume
		{
			public Disk Disk;
			public string Name;
			public int PartitionNumber;
			public List<string> MountPoints = new List<string>();

			public string VolumeName
			{
				get
				{
					// The GUID is an MD5 hash of the node name, so it follows that name, whereas
					// Windows' mount manager assigns each volume its GUID and keeps it.
					byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("volume:" + Name));
					return @"\\?\Volume" + new Guid(hash).ToString("B") + @"\";
				}
			}

			/// <summary>
			/// 0 when the device node can be opened, else the Win32 error.
			/// </summary>
			public int CheckAccess()
			{
				// access only tests read permission and opens nothing, so a node that would fail
				// to open still gives 0; only errno 2 and 13 keep their Win32 meaning, and any
				// other failure becomes 21, not the error Windows would report.
				if(access("/dev/" + Name, 4) == 0)                        // R_OK
					return 0;
				int errno = Marshal.GetLastWin32Error();
				return (errno == 2) ? 2 : (errno == 13) ? 5 : 21;         // not found, access denied, ERROR_NOT_READY
			}
		}

		[DllImport("libc", SetLastError = true)]
		static extern int access(string path, int mode);

		static string ReadSys(string path)
		{
			try { return File.Exists(path) ? File.ReadAllText(path).Trim() : String.Empty; }
			catch(IOException) { return String.Empty; }
		}

		public static List<Disk> GetDisks()
		{
			List<Disk> disks = new List<Disk>();
			if(!Directory.Exists("/sys/block"))
				return disks;
			List<string[]> mounts = new List<string[]>();
			if(File.Exists("/proc/mounts"))
				foreach(string line in File.ReadAllLines("/proc/mounts"))
					mounts.Add(line.Split(' '));
			string[] names = Directory.GetDirectories("/sys/block");
			Array.Sort(names, StringComparer.Ordinal);
			int diskNumber = 0, cdRomNumber = 0;
			foreach(string path in names)
			{
				string name = Path.GetFileName(path);
				bool isCdRom = name.StartsWith("sr", StringComparison.Ordinal);
				if(!isCdRom && !Directory.Exists(Path.Combine(path, "device")))
					continue;
				Disk disk = new Disk { Name = name, IsCdRom = isCdRom, Number = isCdRom ? cdRomNumber++ : diskNumber++ };
				disk.Vendor = ReadSys(Path.Combine(path, "device/vendor"));
				string model = ReadSys(Path.Combine(path, "device/model"));
				disk.FriendlyName = ((disk.Vendor + " " + model).Trim() + " (" + name + ")").Trim();
				disk.Location = ReadSys(Path.Combine(path, "dev"));
				disk.HardwareIds = new string[] { (isCdRom ? @"SCSI\CdRom" : @"SCSI\Disk") + (disk.Vendor + model).Replace(' ', '_'), isCdRom ? "GenCdRom" : "GenDisk" };
				foreach(string partition in Directory.GetDirectories(path, name + "*"))
				{
					int number;
					if(Int32.TryParse(ReadSys(Path.Combine(partition, "partition")), out number))
						disk.Volumes.Add(new Volume { Disk = disk, Name = Path.GetFileName(partition), PartitionNumber = number });
				}
				if(disk.Volumes.Count == 0)
					disk.Volumes.Add(new Volume { Disk = disk, Name = name });
				foreach(Volume volume in disk.Volumes)
					foreach(string[] mount in mounts)
						if(mount.Length > 1 && mount[0] == "/dev/" + volume.Name)
							volume.MountPoints.Add(mount[1].Replace("\\040", " ").TrimEnd('/') + "/");
				disks.Add(disk);
			}
			return disks;
		}

		public static List<Volume> GetVolumes()
		{
			List<Volume> volumes = new List<Volume>();
			foreach(Disk disk in GetDisks())
				volumes.AddRange(disk.Volumes);
			return volumes;
		}

		/// <summary>
		/// The volume of a volume name, or the whole device of a disk interface path.
		/// </summary>
		public static Volume Find(string path)
		{
			foreach(Disk disk in GetDisks())
			{
				if(String.Equals(disk.InterfacePath, path, StringComparison.OrdinalIgnoreCase))
					return new Volume { Disk = disk, Name = disk.Name };
				foreach(Volume volume in disk.Volumes)
					if(String.Equals(volume.VolumeName.TrimEnd('\\'), path.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
						return volume;
			}
			return null;
		}
	}
}

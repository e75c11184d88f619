// Stand-in for the Firestreamer kernel-mode driver (the virtual tape library device).
// It keeps what the driver keeps in a state folder (FIRESTREAMER_DEVICE_DIR, default
// <temp>/firestreamer-device), so that separate processes see one device: the configuration
// (file "settings"), per library the initial and the current media map (libraryN.initial,
// libraryN.current), the settings and counters (file "state"), and the notifications it sent
// (file "notifications", the cache of recent notifications). Requests from other programs
// (stubs/FirestreamerDevice/devicectl) arrive as files in "requests".
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Firestreamer.Driver;

namespace Firestreamer.StandIn
{
	internal sealed partial class StandInDevice
	{
		static readonly List<StandInDevice> s_Devices = new List<StandInDevice>();
		static int s_NextInstance;

		public readonly string Folder;
		public readonly string InterfacePath;
		readonly AutoResetEvent m_Wake = new AutoResetEvent(false);
		long m_LogOffset;
		long m_LastDeliveredSerial;

		/// <summary>
		/// The state folder named by the environment at the time of the call.
		/// </summary>
		public static string CurrentFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("FIRESTREAMER_DEVICE_DIR");
				if(String.IsNullOrEmpty(folder))
					folder = Path.Combine(Path.GetTempPath(), "firestreamer-device");
				return Path.GetFullPath(folder);
			}
		}

		public static StandInDevice ForFolder(string folder)
		{
			lock(s_Devices)
			{
				foreach(StandInDevice device in s_Devices)
					if(device.Folder == folder)
						return device;
				StandInDevice created = new StandInDevice(folder, s_NextInstance++);
				s_Devices.Add(created);
				return created;
			}
		}

		public static StandInDevice FromInterfacePath(string path)
		{
			lock(s_Devices)
				foreach(StandInDevice device in s_Devices)
					if(String.Equals(device.InterfacePath, path, StringComparison.OrdinalIgnoreCase))
						return device;
			return null;
		}

		StandInDevice(string folder, int instance)
		{
			Folder = folder;
			InterfacePath = String.Format(CultureInfo.InvariantCulture, @"\\?\ROOT#FIRESTREAMERCHANGER#{0:D4}#{1:B}", instance, DriverIoctl.InterfaceGuid);
			Directory.CreateDirectory(Path.Combine(folder, "requests"));
			using(Lock())
			{
				ReadSettings();
				foreach(string line in ReadLog())
					m_LastDeliveredSerial = Math.Max(m_LastDeliveredSerial, NotificationRecord.Parse(line).Serial);
				m_LogOffset = LogLength;
			}
			Thread thread = new Thread(PollLoop);
			thread.Name = "Firestreamer stand-in device";
			thread.IsBackground = true;
			thread.Start();
		}

		string PathOf(string name) { return Path.Combine(Folder, name); }

		#region Settings and state files
		public DeviceSettings ReadSettings()
		{
			string file = PathOf("settings");
			if(!File.Exists(file))
				File.WriteAllText(file, DeviceSettings.DefaultText);
			return new DeviceSettings(ReadKeyValues(file));
		}

		public bool Present { get { return ReadSettings().Present; } }

		static Dictionary<string, string> ReadKeyValues(string file)
		{
			Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if(File.Exists(file))
				foreach(string line in File.ReadAllLines(file))
				{
					int equals = line.IndexOf('=');
					if(!line.TrimStart().StartsWith("#", StringComparison.Ordinal) && equals > 0)
						values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
				}
			return values;
		}

		/// <summary>
		/// Rewrites one key of a key=value file, keeping its other lines.
		/// </summary>
		static void WriteKeyValue(string file, string key, string value)
		{
			List<string> lines = new List<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
			int index = lines.FindIndex(l => !l.TrimStart().StartsWith("#", StringComparison.Ordinal) && l.IndexOf('=') > 0
				&& String.Equals(l.Substring(0, l.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase));
			if(index >= 0)
				lines[index] = key + "=" + value;
			else
				lines.Add(key + "=" + value);
			File.WriteAllLines(file, lines.ToArray());
		}

		string GetState(string key, string defaultValue)
		{
			string value;
			return ReadKeyValues(PathOf("state")).TryGetValue(key, out value) ? value : defaultValue;
		}

		void SetState(string key, string value) { WriteKeyValue(PathOf("state"), key, value); }

		int GetStateInt(string key, int defaultValue)
		{
			return Int32.Parse(GetState(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		}

		void SetPresent(bool present) { WriteKeyValue(PathOf("settings"), "Present", present ? "true" : "false"); }
		#endregion

		#region Lock shared by the processes that use the folder
		sealed class FolderLock : IDisposable
		{
			readonly StandInDevice m_Device;
			readonly FileStream m_File;

			public FolderLock(StandInDevice device)
			{
				m_Device = device;
				Monitor.Enter(device);
				m_File = new FileStream(device.PathOf("lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				for(int attempt = 0; ; ++attempt)
				{
					try { m_File.Lock(0, 1); break; }
					catch(IOException)
					{
						if(attempt > 500)
							throw;
						Thread.Sleep(20);
					}
				}
			}

			public void Dispose()
			{
				m_File.Unlock(0, 1);
				m_File.Dispose();
				Monitor.Exit(m_Device);
			}
		}

		IDisposable Lock() { return new FolderLock(this); }
		#endregion

		#region Notifications
		long LogLength { get { FileInfo log = new FileInfo(PathOf("notifications")); return log.Exists ? log.Length : 0; } }

		List<string> ReadLog()
		{
			string file = PathOf("notifications");
			List<string> lines = new List<string>();
			if(File.Exists(file))
				foreach(string line in File.ReadAllLines(file, Encoding.UTF8))
					if(line.Length > 0)
						lines.Add(line);
			return lines;
		}

		/// <summary>
		/// Appends a notification to the log (caller holds the lock); every process that uses the
		/// device delivers it to its registered windows.
		/// </summary>
		void Notify(char kind, Type eventClass, int library, int status, int[] data, params string[] strings)
		{
			NotificationRecord record = new NotificationRecord();
			record.Serial = GetStateInt("NotificationSerial", 0) + 1;
			SetState("NotificationSerial", record.Serial.ToString(CultureInfo.InvariantCulture));
			record.Kind = kind;
			record.EventType = (eventClass == null) ? 0 : DeviceEvent.GetEventType(eventClass);
			record.DeviceId = (uint)library << 16;
			record.Status = status;
			record.FileTime = DateTime.UtcNow.ToFileTimeUtc();
			if(data != null)
				Array.Copy(data, record.Data, data.Length);
			record.Strings = strings;
			// The log keeps the last notifications only.
			List<string> log = ReadLog();
			if(log.Count >= 400)
				File.WriteAllLines(PathOf("notifications"), log.GetRange(log.Count - 100, 100).ToArray(), new UTF8Encoding(false));
			File.AppendAllText(PathOf("notifications"), record.ToLine() + "\n", new UTF8Encoding(false));
			Firestreamer.Driver.NativeMethods.WriteDriverTrace(String.Format(CultureInfo.InvariantCulture,
				"notification {0} kind {1} type {2} device {3:X8} status 0x{4:X8} {5}", record.Serial, kind, record.EventType,
				record.DeviceId, status, String.Join(" | ", strings)));
			m_Wake.Set();
		}

		void PollLoop()
		{
			for(;;)
			{
				m_Wake.WaitOne(100);
				// A state folder that was deleted ends the device.
				if(!Directory.Exists(Folder))
				{
					lock(s_Devices)
						s_Devices.Remove(this);
					return;
				}
				try
				{
					ProcessRequests();
					DeliverNotifications();
				}
				catch(Exception ex)
				{
					Trace.WriteLine("Firestreamer stand-in device: " + ex);
				}
			}
		}

		void DeliverNotifications()
		{
			string file = PathOf("notifications");
			if(!File.Exists(file))
				return;
			string text;
			using(FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				if(stream.Length < m_LogOffset)
					m_LogOffset = 0;
				stream.Seek(m_LogOffset, SeekOrigin.Begin);
				byte[] bytes = new byte[stream.Length - m_LogOffset];
				int read = stream.Read(bytes, 0, bytes.Length);
				int complete = Array.LastIndexOf(bytes, (byte)'\n', Math.Max(read - 1, 0)) + 1;
				text = Encoding.UTF8.GetString(bytes, 0, complete);
				m_LogOffset += complete;
			}
			foreach(string line in text.Split('\n'))
			{
				if(line.Length == 0)
					continue;
				NotificationRecord record = NotificationRecord.Parse(line);
				if(record.Serial <= m_LastDeliveredSerial)
					continue;
				m_LastDeliveredSerial = record.Serial;
				Firestreamer.Driver.NativeMethods.DeliverDeviceNotification(this, record);
			}
		}

		/// <summary>
		/// The cached notifications as the driver returns them: a count, then the records.
		/// </summary>
		byte[] GetCachedNotifications()
		{
			List<byte[]> records = new List<byte[]>();
			foreach(string line in ReadLog())
			{
				NotificationRecord record = NotificationRecord.Parse(line);
				if(record.Kind == 'E')
					records.Add(record.ToNotification());
			}
			if(records.Count > 100)
				records.RemoveRange(0, records.Count - 100);
			MemoryStream stream = new MemoryStream();
			stream.Write(BitConverter.GetBytes(records.Count), 0, 4);
			foreach(byte[] record in records)
				stream.Write(record, 0, record.Length);
			return stream.ToArray();
		}
		#endregion

		#region Requests of other programs (devicectl)
		void ProcessRequests()
		{
			foreach(string request in Directory.GetFiles(PathOf("requests"), "*.req"))
			{
				if(!request.EndsWith(".req", StringComparison.Ordinal))
					continue;
				string work = request + "." + Process.GetCurrentProcess().Id + ".work";
				try { File.Move(request, work); }
				catch(IOException) { continue; }
				catch(UnauthorizedAccessException) { continue; }
				string result;
				try { result = "OK " + ExecuteRequest(File.ReadAllText(work).Trim()); }
				catch(DeviceStatusException ex) { result = String.Format(CultureInfo.InvariantCulture, "ERROR 0x{0:X8} {1}", ex.Status, ex.Message); }
				catch(Exception ex) { result = "ERROR " + ex.Message; }
				string done = Path.ChangeExtension(request, ".done");
				File.WriteAllText(done + ".tmp", result + "\n");
				File.Move(done + ".tmp", done);
				File.Delete(work);
			}
		}

		string ExecuteRequest(string command)
		{
			string[] words = command.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			string verb = (words.Length > 0) ? words[0].ToLowerInvariant() : String.Empty;
			using(Lock())
			{
				if(verb == "move" && words.Length == 4)
					return MoveMedium(ParseInt(words[1]), words[2], words[3]);
				if(verb == "volid" && words.Length == 4)
					return WriteVolumeId(ParseInt(words[1]), words[2], words[3]);
				if((verb == "arrive" || verb == "leave") && words.Length == 1)
				{
					bool arrive = verb == "arrive";
					if(Present == arrive)
						return arrive ? "already present" : "already absent";
					SetPresent(arrive);
					Notify(arrive ? 'A' : 'R', null, 0, 0, null);
					return arrive ? "arrived" : "removed";
				}
			}
			throw new ArgumentException("usage: move <library> <element> <element> | volid <library> <element> <volume id> | arrive | leave");
		}

		static int ParseInt(string text)
		{
			int value;
			if(!Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				throw new ArgumentException("not a number: " + text);
			return value;
		}
		#endregion
	}

	/// <summary>
	/// An NTSTATUS failure of a device request.
	/// </summary>
	internal sealed class DeviceStatusException : Exception
	{
		public readonly int Status;

		public DeviceStatusException(int status, string message)
			: base(message)
		{
			Status = status;
		}

		public DeviceStatusException(CustomNTStatus status, string message)
			: this((int)status, message)
		{
		}
	}

	/// <summary>
	/// The device configuration from the settings file.
	/// </summary>
	internal sealed class DeviceSettings
	{
		public const string DefaultText =
			"# Stand-in Firestreamer device. Lists (a,b) give one value per library; the last value repeats.\n" +
			"Present=true\nLibraries=2\nTapeDrives=2\nStorageSlots=10\nBaseSerialNumber=FS00000001\n" +
			"BarcodeCounterLength=6\nDriverVersion=1.0.0\n";

		public readonly bool Present;
		public readonly int Libraries;
		public readonly int[] TapeDrives;
		public readonly int[] StorageSlots;
		public readonly string BaseSerialNumber;
		public readonly int BarcodeCounterLength;
		public readonly short[] DriverVersion;

		public DeviceSettings(Dictionary<string, string> values)
		{
			Present = !String.Equals(Get(values, "Present", "true"), "false", StringComparison.OrdinalIgnoreCase);
			Libraries = Math.Max(1, Math.Min(Firestreamer.ChangerConfiguration.MaximumLibraryCount, Int32.Parse(Get(values, "Libraries", "2"), CultureInfo.InvariantCulture)));
			TapeDrives = PerLibrary(Get(values, "TapeDrives", "2"));
			StorageSlots = PerLibrary(Get(values, "StorageSlots", "10"));
			BaseSerialNumber = Get(values, "BaseSerialNumber", "FS00000001");
			BarcodeCounterLength = Int32.Parse(Get(values, "BarcodeCounterLength", "6"), CultureInfo.InvariantCulture);
			string[] version = Get(values, "DriverVersion", "1.0.0").Split('.');
			DriverVersion = new short[3];
			for(int n = 0; n < 3 && n < version.Length; ++n)
				DriverVersion[n] = Int16.Parse(version[n], CultureInfo.InvariantCulture);
		}

		static string Get(Dictionary<string, string> values, string key, string defaultValue)
		{
			string value;
			return values.TryGetValue(key, out value) && value.Length > 0 ? value : defaultValue;
		}

		int[] PerLibrary(string list)
		{
			string[] items = list.Split(',');
			int[] counts = new int[Libraries];
			for(int n = 0; n < Libraries; ++n)
				counts[n] = Int32.Parse(items[Math.Min(n, items.Length - 1)].Trim(), CultureInfo.InvariantCulture);
			return counts;
		}
	}
}

// Stand-in for the Firestreamer driver: its IOCTL requests, media map loading and the changer
// operations that backup applications request (media moves, volume ids).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using Firestreamer.Driver;

namespace Firestreamer.StandIn
{
	internal sealed partial class StandInDevice
	{
		const int StatusInvalidParameter = unchecked((int)0xC000000D);
		const int StatusObjectNameNotFound = unchecked((int)0xC0000034);
		const int StatusObjectPathNotFound = unchecked((int)0xC000003A);
		const int StatusInvalidDeviceRequest = unchecked((int)0xC0000010);
		const string DefaultSecurityDescriptor = "O:BAG:SYD:(A;;FA;;;SY)(A;;FA;;;BA)";
		const string FileMediumExtension = ".img";

		/// <summary>
		/// Handles a request; the output starts with the result header (status, bytes required).
		/// </summary>
		public int Ioctl(uint code, byte[] input, int inputLength, byte[] output, int outputLength)
		{
			int status = 0;
			byte[] result = new byte[0];
			try
			{
				IoctlInput reader = new IoctlInput(input, inputLength);
				using(Lock())
					result = Execute(code, reader);
			}
			catch(DeviceStatusException ex)
			{
				status = ex.Status;
			}
			Firestreamer.Driver.NativeMethods.WriteDriverTrace(String.Format(CultureInfo.InvariantCulture,
				"ioctl 0x{0:X8} status 0x{1:X8}", code, status));
			int required = DriverIoctl.ResultHeaderSize + result.Length;
			if(status == 0 && required > outputLength)
				status = DriverIoctl.StatusBufferTooSmall;
			BitConverter.GetBytes(status).CopyTo(output, 0);
			BitConverter.GetBytes(required).CopyTo(output, 4);
			if(status != 0)
				return DriverIoctl.ResultHeaderSize;
			result.CopyTo(output, DriverIoctl.ResultHeaderSize);
			return required;
		}

		unsafe byte[] Execute(uint code, IoctlInput input)
		{
			DeviceSettings settings = ReadSettings();
			switch(code)
			{
				case DriverIoctl.GetVersion:
					return Concat(BitConverter.GetBytes(settings.DriverVersion[0]), BitConverter.GetBytes(settings.DriverVersion[1]),
						BitConverter.GetBytes(settings.DriverVersion[2]));
				case DriverIoctl.GetConfiguration:
					byte[] configuration = new byte[sizeof(Firestreamer.ChangerConfiguration)];
					fixed(byte* p = configuration)
					{
						Firestreamer.ChangerConfiguration* c = (Firestreamer.ChangerConfiguration*)p;
						c->LibraryCount = settings.Libraries;
						for(int n = 0; n < settings.Libraries; ++n)
						{
							c->TapeDriveCount[n] = settings.TapeDrives[n];
							c->StorageSlotCount[n] = settings.StorageSlots[n];
						}
						c->BarcodeCounterLength = settings.BarcodeCounterLength;
						for(int n = 0; n < settings.BaseSerialNumber.Length && n < Firestreamer.ChangerConfiguration.BaseSerialNumberLength; ++n)
							c->BaseSerialNumber[n] = settings.BaseSerialNumber[n];
					}
					return configuration;
				case DriverIoctl.LoadMediaMap:
				{
					int library = CheckLibrary(settings, input.ReadInt());
					LoadMediaMap(settings, library, input.ReadString());
					return new byte[0];
				}
				case DriverIoctl.GetMediaMap:
				{
					int library = CheckLibrary(settings, input.ReadInt());
					bool initial = input.ReadInt() != 0;
					WriteMediaMap(library, initial, input.ReadString());
					return new byte[0];
				}
				// The reply is always four zero bytes, a fixed value; this stub keeps no license
				// state at all.
				case DriverIoctl.GetLicenseInfo:
					// Not licensed.
					return new byte[4];
				case DriverIoctl.SetLicenseKey:
					// The key string is only read to move past it: this stub refuses every key
					// with the invalid-key status and stores nothing, so no key can change the
					// reply to GetLicenseInfo.
					input.ReadString();
					throw new DeviceStatusException(CustomNTStatus.StatusLicenseKeyInvalid, "licence key refused");
				case DriverIoctl.GetCompression:
					return BitConverter.GetBytes(GetStateInt("Compression", 0));
				case DriverIoctl.SetCompression:
				{
					int compression = input.ReadInt();
					if(compression < 0 || compression > 2)
						throw new DeviceStatusException(StatusInvalidParameter, "compression");
					if(compression != GetStateInt("Compression", 0))
					{
						SetState("Compression", compression.ToString(CultureInfo.InvariantCulture));
						Notify('E', typeof(EventCompressionChanged), 0, 0, new int[] { compression }, "", "", "");
					}
					return new byte[0];
				}
				case DriverIoctl.GetBarcodePrefix:
					return StringBytes(GetState("BarcodePrefix", ""));
				case DriverIoctl.SetBarcodePrefix:
				{
					string prefix = input.ReadString();
					CheckBarcodePrefix(settings, prefix);
					if(prefix != GetState("BarcodePrefix", ""))
					{
						SetState("BarcodePrefix", prefix);
						Notify('E', typeof(EventBarcodePrefixChanged), 0, 0, null, "", "", "", prefix);
					}
					return new byte[0];
				}
				case DriverIoctl.CreateFileMedium:
				{
					int library = CheckLibrary(settings, input.ReadInt());
					string folder = input.ReadString();
					return StringBytes(CreateFileMedium(settings, library, folder, input.ReadString()));
				}
				case DriverIoctl.GetCachedNotifications:
					return GetCachedNotifications();
			}
			throw new DeviceStatusException(StatusInvalidDeviceRequest, "unknown request");
		}

		static byte[] Concat(params byte[][] parts)
		{
			MemoryStream stream = new MemoryStream();
			foreach(byte[] part in parts)
				stream.Write(part, 0, part.Length);
			return stream.ToArray();
		}

		static byte[] StringBytes(string text) { return Encoding.Unicode.GetBytes(text + "\0"); }

		static int CheckLibrary(DeviceSettings settings, int library)
		{
			if(library < 1 || library > settings.Libraries)
				throw new DeviceStatusException(CustomNTStatus.StatusInvalidLibraryNumber, "library " + library);
			return library;
		}

		static bool IsBarcodeChar(char c) { return (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_'; }

		static bool IsBarcode(string text)
		{
			if(text.Length == 0 || text.Length > 36 || text.StartsWith("CLN", StringComparison.Ordinal))
				return false;
			foreach(char c in text)
				if(!IsBarcodeChar(c))
					return false;
			return true;
		}

		static void CheckBarcodePrefix(DeviceSettings settings, string prefix)
		{
			if(prefix.Length + settings.BarcodeCounterLength > 36 || !Array.TrueForAll(prefix.ToCharArray(), IsBarcodeChar))
				throw new DeviceStatusException(CustomNTStatus.StatusInvalidBarcodePrefix, "barcode prefix " + prefix);
		}

		#region Media maps
		sealed class Medium
		{
			public int Id;
			public char ElementType;      // 'S' storage slot, 'D' tape drive
			public int ElementNumber;     // 0 = any free element ("*")
			public string Barcode;
			public string Uri;

			public string ToLine()
			{
				return String.Format(CultureInfo.InvariantCulture, "{0}{1}|{2}|{3}|{4:X}", ElementType, ElementNumber, Barcode, Uri, Id);
			}
		}

		List<Medium> ReadCurrentMap(int library)
		{
			List<Medium> media = new List<Medium>();
			string file = PathOf("library" + library + ".current");
			if(File.Exists(file))
				foreach(string line in File.ReadAllLines(file))
				{
					string[] fields = line.Split('|');
					Medium medium = new Medium();
					medium.ElementType = fields[0][0];
					medium.ElementNumber = Int32.Parse(fields[0].Substring(1), CultureInfo.InvariantCulture);
					medium.Barcode = fields[1];
					medium.Uri = fields[2];
					medium.Id = Int32.Parse(fields[3], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
					media.Add(medium);
				}
			return media;
		}

		void WriteCurrentMap(int library, List<Medium> media)
		{
			File.WriteAllLines(PathOf("library" + library + ".current"), media.ConvertAll(m => m.ToLine()).ToArray());
		}

		/// <summary>
		/// Parses the map as the driver does, numbers its media (high word: the load's serial
		/// number, low word: the position in the map) and puts them into their elements. An empty
		/// file name unloads the library.
		/// </summary>
		void LoadMediaMap(DeviceSettings settings, int library, string file)
		{
			List<Medium> media = new List<Medium>();
			string text = String.Empty;
			if(file.Length > 0)
			{
				try { text = File.ReadAllText(file, Encoding.UTF8); }
				catch(IOException ex)
				{
					Notify('E', typeof(EventUnableToAccessMediaMapFile), library, StatusObjectNameNotFound, null, "", "", "", file);
					throw new DeviceStatusException(StatusObjectNameNotFound, ex.Message);
				}
				int serial = GetStateInt("MediaMapSerial", 0) % 0x7FFF + 1;
				string[] lines = text.Replace("\r\n", "\n").Split('\n');
				for(int n = 0; n < lines.Length; ++n)
				{
					try
					{
						Medium medium = ParseMediaMapLine(settings, library, lines[n]);
						if(medium == null)
							continue;
						medium.Id = (serial << 16) | media.Count;
						media.Add(medium);
					}
					catch(DeviceStatusException ex)
					{
						Notify('E', typeof(EventUnableToLoadMediaMapFile), library, ex.Status, null, "", "", "",
							String.Format(CultureInfo.InvariantCulture, "{0}, line {1}", file, n + 1));
						throw;
					}
				}
				PlaceMedia(settings, library, media, file);
				SetState("MediaMapSerial", serial.ToString(CultureInfo.InvariantCulture));
			}
			File.WriteAllText(PathOf("library" + library + ".initial"), text, Encoding.Unicode);
			WriteCurrentMap(library, media);
			Notify('E', typeof(EventLoadedMediaMapFile), library, 0, null, "", "", "", file);
		}

		static Medium ParseMediaMapLine(DeviceSettings settings, int library, string line)
		{
			line = line.Trim();
			if(line.Length == 0 || line.StartsWith(";", StringComparison.Ordinal))
				return null;
			string[] fields = line.Split('|');
			if(fields.Length < 3)
				throw new DeviceStatusException(CustomNTStatus.StatusMediaMapIncorrectNumberOfFields, line);
			for(int n = 0; n < fields.Length; ++n)
				fields[n] = fields[n].Trim();
			Medium medium = new Medium();
			string element = fields[0].ToUpperInvariant();
			if(element.Length == 0 || (element[0] != 'S' && element[0] != 'D'))
				throw new DeviceStatusException(CustomNTStatus.StatusMediaMapUnknownChangerElementType, element);
			medium.ElementType = element[0];
			int count = (element[0] == 'S') ? settings.StorageSlots[library - 1] : settings.TapeDrives[library - 1];
			if(element.Substring(1) != "*" && (!Int32.TryParse(element.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out medium.ElementNumber)
				|| medium.ElementNumber < 1 || medium.ElementNumber > count))
				throw new DeviceStatusException(CustomNTStatus.StatusMediaMapInvalidChangerElementNumber, element);
			medium.Barcode = fields[1];
			if(medium.Barcode.Length > 0 && medium.Barcode != "-" && !IsBarcode(medium.Barcode))
				throw new DeviceStatusException(CustomNTStatus.StatusMediaMapInvalidBarcode, medium.Barcode);
			medium.Uri = fields[2];
			string[] uri = fields[2].Split('*');
			if(!uri[0].StartsWith("file://", StringComparison.OrdinalIgnoreCase) && !uri[0].StartsWith("drive://", StringComparison.OrdinalIgnoreCase))
				throw new DeviceStatusException(CustomNTStatus.StatusMediaMapUnknownMediumUriType, uri[0]);
			for(int n = 1; n < uri.Length; ++n)
			{
				string option = uri[n].Trim();
				int size;
				if(option.Length > 0 && !option.Equals("RO", StringComparison.OrdinalIgnoreCase) && !option.Equals("NEW", StringComparison.OrdinalIgnoreCase)
					&& !Int32.TryParse(option, NumberStyles.Integer, CultureInfo.InvariantCulture, out size))
					throw new DeviceStatusException(CustomNTStatus.StatusMediaMapUnknownMediumUriOption, option);
			}
			int id;
			if(fields.Length > 3 && !Int32.TryParse(fields[3], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out id))
				throw new DeviceStatusException(CustomNTStatus.StatusMediaMapInvalidMediumId, fields[3]);
			// A field after the id must start a comment.
			if(fields.Length > 4 && !fields[4].StartsWith(";", StringComparison.Ordinal))
				throw new DeviceStatusException(CustomNTStatus.StatusMediaMapUnknownLineField, fields[4]);
			return medium;
		}

		/// <summary>
		/// Media with an element number go there; the others take the first free element of their type.
		/// </summary>
		void PlaceMedia(DeviceSettings settings, int library, List<Medium> media, string file)
		{
			Dictionary<string, Medium> occupied = new Dictionary<string, Medium>();
			foreach(bool explicitNumbers in new bool[] { true, false })
				foreach(Medium medium in media)
				{
					if((medium.ElementNumber != 0) != explicitNumbers)
						continue;
					if(medium.ElementNumber == 0)
					{
						int count = (medium.ElementType == 'S') ? settings.StorageSlots[library - 1] : settings.TapeDrives[library - 1];
						for(int n = 1; n <= count && medium.ElementNumber == 0; ++n)
							if(!occupied.ContainsKey(medium.ElementType.ToString() + n))
								medium.ElementNumber = n;
						if(medium.ElementNumber == 0)
							Refuse(library, file, media.IndexOf(medium), new DeviceStatusException(CustomNTStatus.StatusMediaMapNoFreeChangerElement, medium.ElementType + "*"));
					}
					string key = medium.ElementType.ToString() + medium.ElementNumber;
					if(occupied.ContainsKey(key))
						Refuse(library, file, media.IndexOf(medium), new DeviceStatusException(CustomNTStatus.StatusMediaMapDuplicateChangerElement, key));
					occupied[key] = medium;
				}
		}

		void Refuse(int library, string file, int mediumIndex, DeviceStatusException ex)
		{
			Notify('E', typeof(EventUnableToLoadMediaMapFile), library, ex.Status, null, "", "", "",
				String.Format(CultureInfo.InvariantCulture, "{0}, medium {1}", file, mediumIndex + 1));
			throw ex;
		}

		void WriteMediaMap(int library, bool initial, string file)
		{
			string text;
			if(initial)
			{
				string initialFile = PathOf("library" + library + ".initial");
				text = File.Exists(initialFile) ? File.ReadAllText(initialFile) : String.Empty;
			}
			else
			{
				StringBuilder lines = new StringBuilder();
				foreach(Medium medium in ReadCurrentMap(library))
					lines.Append(medium.ToLine()).Append("\r\n");
				text = lines.ToString();
			}
			try { File.WriteAllText(file, text, Encoding.Unicode); }
			catch(Exception ex)
			{
				throw new DeviceStatusException(StatusObjectPathNotFound, ex.Message);
			}
		}
		#endregion

		#region Changer operations
		static void ParseElement(string text, out char type, out int number)
		{
			text = text.ToUpperInvariant();
			type = (text.Length > 0) ? text[0] : ' ';
			if((type != 'S' && type != 'D') || !Int32.TryParse(text.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out number))
				throw new DeviceStatusException(CustomNTStatus.StatusInvalidMediumElement, text);
		}

		static int ElementTypeCode(char type) { return (int)(type == 'S' ? ChangerElementType.StorageSlot : ChangerElementType.TapeDrive); }

		/// <summary>
		/// Moves the medium of one element to the other; a medium already there takes its place.
		/// </summary>
		string MoveMedium(int library, string from, string to)
		{
			CheckLibrary(ReadSettings(), library);
			char fromType, toType;
			int fromNumber, toNumber;
			ParseElement(from, out fromType, out fromNumber);
			ParseElement(to, out toType, out toNumber);
			List<Medium> media = ReadCurrentMap(library);
			Medium first = media.Find(m => m.ElementType == fromType && m.ElementNumber == fromNumber);
			Medium second = media.Find(m => m.ElementType == toType && m.ElementNumber == toNumber);
			if(first == null)
				throw new DeviceStatusException(CustomNTStatus.StatusInvalidMediumElement, "no medium in " + from);
			first.ElementType = toType;
			first.ElementNumber = toNumber;
			if(second != null)
			{
				second.ElementType = fromType;
				second.ElementNumber = fromNumber;
			}
			WriteCurrentMap(library, media);
			Notify('E', typeof(EventMediaMoved), library, 0, new int[] { first.Id, second == null ? 0 : second.Id,
				ElementTypeCode(toType), toNumber, ElementTypeCode(fromType), fromNumber }, first.Uri, first.Barcode, "");
			return String.Format(CultureInfo.InvariantCulture, "moved {0:X} to {1}", first.Id, to);
		}

		/// <summary>
		/// A volume id written to a medium becomes its barcode.
		/// </summary>
		string WriteVolumeId(int library, string element, string volumeId)
		{
			CheckLibrary(ReadSettings(), library);
			char type;
			int number;
			ParseElement(element, out type, out number);
			if(!IsBarcode(volumeId))
				throw new DeviceStatusException(CustomNTStatus.StatusMediaMapInvalidBarcode, volumeId);
			List<Medium> media = ReadCurrentMap(library);
			Medium medium = media.Find(m => m.ElementType == type && m.ElementNumber == number);
			if(medium == null)
				throw new DeviceStatusException(CustomNTStatus.StatusInvalidMediumElement, "no medium in " + element);
			medium.Barcode = volumeId;
			WriteCurrentMap(library, media);
			Notify('E', typeof(EventMediumVolumeIdChanged), library, 0, new int[] { medium.Id }, medium.Uri, volumeId, volumeId);
			return String.Format(CultureInfo.InvariantCulture, "volume id of {0:X} is {1}", medium.Id, volumeId);
		}

		/// <summary>
		/// Creates an empty media file named after the next free barcode made of the prefix and the counter.
		/// </summary>
		string CreateFileMedium(DeviceSettings settings, int library, string folder, string prefix)
		{
			CheckBarcodePrefix(settings, prefix);
			if(!Directory.Exists(folder))
				throw new DeviceStatusException(StatusObjectPathNotFound, folder);
			HashSet<string> used = new HashSet<string>();
			foreach(Medium medium in ReadCurrentMap(library))
				used.Add(medium.Barcode);
			int counter = GetStateInt("BarcodeCounter", 1);
			for(; counter.ToString(CultureInfo.InvariantCulture).Length <= settings.BarcodeCounterLength; ++counter)
			{
				string barcode = prefix + counter.ToString(new string('0', settings.BarcodeCounterLength), CultureInfo.InvariantCulture);
				string fileName = barcode + FileMediumExtension;
				if(used.Contains(barcode) || Directory.GetFiles(folder, barcode + ".*").Length > 0)
					continue;
				using(new FileStream(Path.Combine(folder, fileName), FileMode.CreateNew)) { }
				SetState("BarcodeCounter", (counter + 1).ToString(CultureInfo.InvariantCulture));
				return fileName;
			}
			throw new DeviceStatusException(CustomNTStatus.StatusNoFreeBarcode, prefix);
		}
		#endregion

		#region Security
		public CommonSecurityDescriptor SecurityDescriptor
		{
			get
			{
				using(Lock())
					return new CommonSecurityDescriptor(false, false, GetState("SecurityDescriptor", DefaultSecurityDescriptor));
			}
			set
			{
				using(Lock())
					SetState("SecurityDescriptor", value.GetSddlForm(AccessControlSections.All));
			}
		}
		#endregion
	}

	/// <summary>
	/// Reads an IOCTL input buffer: ULONGs and zero-terminated UTF-16 strings.
	/// </summary>
	internal sealed class IoctlInput
	{
		readonly byte[] m_Buffer;
		readonly int m_Length;
		int m_Offset;

		public IoctlInput(byte[] buffer, int length)
		{
			m_Buffer = buffer ?? new byte[0];
			m_Length = Math.Min(length, m_Buffer.Length);
		}

		public int ReadInt()
		{
			if(m_Offset + 4 > m_Length)
				throw new DeviceStatusException(unchecked((int)0xC000000D), "input too short");
			int value = BitConverter.ToInt32(m_Buffer, m_Offset);
			m_Offset += 4;
			return value;
		}

		public string ReadString()
		{
			StringBuilder text = new StringBuilder();
			for(;;)
			{
				if(m_Offset + 2 > m_Length)
					throw new DeviceStatusException(unchecked((int)0xC000000D), "input too short");
				char c = BitConverter.ToChar(m_Buffer, m_Offset);
				m_Offset += 2;
				if(c == '\0')
					return text.ToString();
				text.Append(c);
			}
		}
	}
}

// Stand-in for the Firestreamer driver: one notification as the stand-in device logs it (one line of
// the "notifications" file) and as the driver hands it to user mode (a Notification structure).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Firestreamer.StandIn
{
	internal sealed class NotificationRecord
	{
		public long Serial;
		// 'E' driver event, 'A' device arrival, 'R' device removal
		public char Kind;
		public uint EventType;
		public uint DeviceId;
		public int Status;
		public long FileTime;
		public int[] Data = new int[6];
		// Fixed strings (medium URI, medium barcode, volume id), then the event's strings.
		public string[] Strings = new string[0];

		/// <summary>
		/// serial, kind, event type, device id, status, time, data, then the strings; tab separated.
		/// </summary>
		public string ToLine()
		{
			StringBuilder line = new StringBuilder();
			line.AppendFormat(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", Serial, Kind, EventType, DeviceId, Status,
				FileTime, String.Join(",", Array.ConvertAll(Data, d => d.ToString(CultureInfo.InvariantCulture))));
			foreach(string text in Strings)
				line.Append('\t').Append((text ?? String.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"));
			return line.ToString();
		}

		public static NotificationRecord Parse(string line)
		{
			string[] fields = line.Split('\t');
			NotificationRecord record = new NotificationRecord();
			record.Serial = Int64.Parse(fields[0], CultureInfo.InvariantCulture);
			record.Kind = fields[1][0];
			record.EventType = UInt32.Parse(fields[2], CultureInfo.InvariantCulture);
			record.DeviceId = UInt32.Parse(fields[3], CultureInfo.InvariantCulture);
			record.Status = Int32.Parse(fields[4], CultureInfo.InvariantCulture);
			record.FileTime = Int64.Parse(fields[5], CultureInfo.InvariantCulture);
			string[] data = fields[6].Split(',');
			for(int n = 0; n < data.Length && n < record.Data.Length; ++n)
				record.Data[n] = Int32.Parse(data[n], CultureInfo.InvariantCulture);
			List<string> strings = new List<string>();
			for(int n = 7; n < fields.Length; ++n)
				strings.Add(Unescape(fields[n]));
			record.Strings = strings.ToArray();
			return record;
		}

		static string Unescape(string text)
		{
			StringBuilder result = new StringBuilder();
			for(int n = 0; n < text.Length; ++n)
			{
				char c = text[n];
				if(c == '\\' && n + 1 < text.Length)
				{
					char next = text[++n];
					c = next == 't' ? '\t' : next == 'n' ? '\n' : next == 'r' ? '\r' : next;
				}
				result.Append(c);
			}
			return result.ToString();
		}

		/// <summary>
		/// The Notification structure followed by its strings, padded to 8 bytes.
		/// </summary>
		public unsafe byte[] ToNotification()
		{
			int size = sizeof(Notification);
			foreach(string text in Strings)
				size += 4 + 2 * text.Length;
			size = (size + 7) & ~7;
			byte[] buffer = new byte[size];
			fixed(byte* p = buffer)
			{
				Notification* notification = (Notification*)p;
				notification->Size = (uint)size;
				notification->EventType = EventType;
				notification->DeviceId = DeviceId;
				notification->NtStatus = Status;
				notification->TimestampUtc = FileTime;
				notification->SerialNumber = Serial;
				for(int n = 0; n < 6; ++n)
					notification->Data[n] = Data[n];
				notification->StringCount = (uint)Strings.Length;
				byte* s = (byte*)(notification + 1);
				foreach(string text in Strings)
				{
					*(uint*)s = (uint)text.Length;
					s += 4;
					for(int n = 0; n < text.Length; ++n, s += 2)
						*(char*)s = text[n];
				}
			}
			return buffer;
		}
	}
}

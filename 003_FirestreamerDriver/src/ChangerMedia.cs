/*
 * Reads, writes and checks the text tokens of a media map, where each line ties a changer element
 * to a barcode and a medium URI. ParseChangerElement and ParseMediumUri turn fields into
 * ChangerElement and MediumUri objects, and the ToMediaMap methods write those values back in the
 * same token form. IsBarcodeChar and IsBarcodeValid define the barcode rule, and
 * EnsureValidBarcode applies it live to a text box. Malformed input raises MediaMapException with
 * a message from Controller.Resources, unless a caller passes defaultInvalidValues so that unknown
 * enum values fall back to storage slot or file media.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CalnoVan;
namespace Firestreamer.Driver
{
	/// <summary>
	/// Static-only holder of media map tokens and helpers; the private constructor blocks
	/// instances.
	/// </summary>
	public sealed class ChangerMedia
	{
		/// <summary>
		/// Barcode text that marks a medium as having no barcode; ValidateMediumBarcode and
		/// EnsureValidBarcode accept this one character as a complete barcode.
		/// </summary>
		public static char EmptyBarcode
		{
			[return: MarshalAs(UnmanagedType.U2)]
			get { return '-'; }
		}
		public static char StorageSlotElementPrefix
		{
			[return: MarshalAs(UnmanagedType.U2)]
			get { return 'S'; }
		}
		public static char TapeDriveElementPrefix
		{
			[return: MarshalAs(UnmanagedType.U2)]
			get { return 'D'; }
		}
		/// <summary>
		/// Fields that start with this text end a media map line; MediaMapEntry ignores them from
		/// the fifth field on.
		/// </summary>
		public static string MediaMapComment
		{
			get { return ";"; }
		}
		public static char MediaMapSeparator
		{
			[return: MarshalAs(UnmanagedType.U2)]
			get { return '|'; }
		}
		public static char MediumUriOptionSeparator
		{
			[return: MarshalAs(UnmanagedType.U2)]
			get { return '*'; }
		}
		[SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
		public static string ReadOnlyMediumUriOption
		{
			get { return "RO"; }
		}
		[SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
		public static string AutoCreatedMediumUriOption
		{
			get { return "NEW"; }
		}
		[SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
		public static string FileMediaUriPrefix
		{
			get { return "file://"; }
		}
		[SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
		public static string MediaDriveUriPrefix
		{
			get { return "drive://"; }
		}
		public static int FileMediumMinimumSizeMegabytes
		{
			get { return 20; }
		}
		public static int FileMediumMaximumSizeMegabytes
		{
			get { return 8388607; }
		}
		public static int BarcodeMaximumLength
		{
			get { return 36; }
		}
		public static int MediumUriMaximumLength
		{
			get { return 2000; }
		}
		public static ChangerElementType GetChangerElementType([MarshalAs(UnmanagedType.U2)] char prefix)
		{
			// Upper-casing makes the prefix case-insensitive, so 's7' and 'S7' both name storage
			// slot 7.
			prefix = Char.ToUpperInvariant(prefix);
			if (prefix.Equals(StorageSlotElementPrefix))
			{
				return ChangerElementType.StorageSlot;
			}
			else
			{
				return prefix.Equals(TapeDriveElementPrefix) ? ChangerElementType.TapeDrive : ChangerElementType.None;
			}
		}
		/// <summary>
		/// Inverse of GetChangerElementType for the two known element types.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U2)]
		public static char ToMediaMapChar(ChangerElementType value, [MarshalAs(UnmanagedType.U1)] bool defaultInvalidValues)
		{
			switch (value)
			{
				case ChangerElementType.StorageSlot:
					return StorageSlotElementPrefix;
				case ChangerElementType.TapeDrive:
					return TapeDriveElementPrefix;
				default:
					// With defaultInvalidValues, an unknown type is written as a storage slot
					// instead of failing the whole map.
					if (defaultInvalidValues)
					{
						return StorageSlotElementPrefix;
					}
					throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
						Controller.Resources.GetString("MediaMapUnknownChangerElementType"), value));
			}
		}
		/// <summary>
		/// Maps FileMedia and DriveMedia to their URI prefixes; other values go to the file prefix
		/// or throw, as ToMediaMapChar does.
		/// </summary>
		public static string ToMediaMapString(MediumUriType value, [MarshalAs(UnmanagedType.U1)] bool defaultInvalidValues)
		{
			if (!value.Equals(MediumUriType.FileMedia))
			{
				if (value.Equals(MediumUriType.DriveMedia))
				{
					return MediaDriveUriPrefix;
				}
				if (defaultInvalidValues)
				{
					return FileMediaUriPrefix;
				}
				throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
					Controller.Resources.GetString("MediaMapUnknownMediumUriType"), value));
			}
			return FileMediaUriPrefix;
		}
		public static string ToMediaMapString(ChangerElement value, [MarshalAs(UnmanagedType.U1)] bool defaultInvalidValues)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			// A numbered element becomes, for example, "D2"; an element with no number becomes the
			// wildcard "S*", which ParseChangerElement reads back as a null number.
			if (value.ElementNumber.HasValue)
			{
				return String.Format(CultureInfo.InvariantCulture, "{0}{1}",
					ToMediaMapChar(value.ElementType, defaultInvalidValues),
					value.ElementNumber);
			}
			else
			{
				return String.Format(CultureInfo.InvariantCulture, "{0}*",
					ToMediaMapChar(value.ElementType, defaultInvalidValues));
			}
		}
		/// <summary>
		/// Reads "S12" as storage slot 12, "D*" as any tape drive, and throws on an unknown prefix
		/// or non-integer number; value must not be null.
		/// </summary>
		public static ChangerElement ParseChangerElement(string value)
		{
			int elementNumber;
			ChangerElement element = new ChangerElement();
			if (value.Length > 0)
			{
				element.ElementType = ChangerMedia.GetChangerElementType(value[0]);
			}
			if (element.ElementType.Equals(ChangerElementType.None))
			{
				throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
					Controller.Resources.GetString("MediaMapUnknownChangerElementType"), value));
			}
			// The leading type letter is dropped and the rest is the number; "S" alone yields an
			// empty number text, which TryParse rejects.
			string numberText = value.Substring(1);
			if (numberText.Equals("*"))
			{
				element.ElementNumber = null;
				return element;
			}
			if (!Int32.TryParse(numberText, NumberStyles.Integer, CultureInfo.InvariantCulture, out elementNumber))
			{
				throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
					Controller.Resources.GetString("MediaMapInvalidChangerElementNumber"), value));
			}
			element.ElementNumber = elementNumber;
			return element;
		}
		public static MediumUri ParseMediumUri(string value)
		{
			int start, separatorIndex, part;
			MediumUri mediumUri = new MediumUri();
			start = 0;
			part = 0;
			do
			{
				string partText;
				List<string> options;
				separatorIndex = value.IndexOf(MediumUriOptionSeparator, start);
				if (separatorIndex < 0)
				{
					partText = value.Substring(start);
					// A start of -1 marks the last part and ends the do-while loop.
					start = -1;
				}
				else
				{
					partText = value.Substring(start, separatorIndex - start);
					start = separatorIndex + 1;
				}
				partText = partText.Trim();
				options = null;
				if (part == 0)
				{
					if (partText.StartsWith(FileMediaUriPrefix, StringComparison.OrdinalIgnoreCase))
					{
						mediumUri.MediumUriType = MediumUriType.FileMedia;
						mediumUri.MediumName = partText.Substring(FileMediaUriPrefix.Length);
					}
					else
					{
						if (!partText.StartsWith(MediaDriveUriPrefix, StringComparison.OrdinalIgnoreCase))
						{
							throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
								Controller.Resources.GetString("MediaMapUnknownMediumUriType"), value));
						}
						mediumUri.MediumUriType = MediumUriType.DriveMedia;
						mediumUri.MediumName = partText.Substring(MediaDriveUriPrefix.Length);
					}
				}
				else
				{
					// A fresh list holds only the current part, so each option is applied to
					// mediumUri as soon as it is read.
					if (options == null)
					{
						options = new List<string>();
					}
					options.Add(partText);
				}
				if (options != null)
				{
					ParseMediumUriOptions(mediumUri, options);
				}
				part++;
			}
			while (start >= 0);
			return mediumUri;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsBarcodeChar([MarshalAs(UnmanagedType.U2)] char value)
		{
			// The ushort cast makes one compare test a range: '@' - 'A' is -1, which wraps to
			// 65535 and fails <= 25. Only 'A'-'Z', '0'-'9' and '_' pass, so lowercase letters are
			// rejected.
			return ((ushort)(value - 'A') <= 25) || (((ushort)(value - '0') <= 9) || (value == '_'));
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsBarcodeValid(string value)
		{
			int index;
			int length;
			if (value == null)
			{
				return false;
			}
			length = value.Length;
			// An empty string is not a valid barcode.
			if ((length == 0) || (length > BarcodeMaximumLength))
			{
				return false;
			}
			// Barcodes that start with "CLN" are refused even when every character is allowed.
			if (value.StartsWith("CLN", StringComparison.Ordinal))
			{
				return false;
			}
			for (index = 0; index < length; index++)
			{
				if (!ChangerMedia.IsBarcodeChar(value[index]))
				{
					return false;
				}
			}
			return true;
		} // IsBarcodeValid
		/// <summary>
		/// Rewrites the text box so it holds only a legal barcode and keeps the caret where the
		/// user left it. Characters are upper-cased and disallowed ones removed; when
		/// allowForcedEmptyBarcode is set, a leading '-' keeps only that dash and drops everything
		/// typed after it. The result is cut to BarcodeMaximumLength.
		/// </summary>
		public static void EnsureValidBarcode(TextBoxBase textBox, [MarshalAs(UnmanagedType.U1)] bool allowForcedEmptyBarcode)
		{
			char[] filtered;
			int filteredLength, newLength, index;
			char upper;
			int selectionStart = textBox.SelectionStart;
			string text = textBox.Text;
			filtered = new char[text.Length];
			filteredLength = 0;
			bool forcedEmpty = false;
			for (index = 0; index < text.Length; index++)
			{
				upper = Char.ToUpperInvariant(text[index]);
				if (allowForcedEmptyBarcode && ((index == 0) && (upper == '-')))
				{
					forcedEmpty = true;
					filtered[filteredLength++] = '-';
				}
				else if (!forcedEmpty && ChangerMedia.IsBarcodeChar(upper))
				{
					filtered[filteredLength++] = upper;
				}
				else if (selectionStart > filteredLength)
				{
					selectionStart--;
				}
			}
			newLength = filteredLength;
			if (newLength > BarcodeMaximumLength)
			{
				newLength = BarcodeMaximumLength;
			}
			textBox.Text = new string(filtered, 0, newLength);
			// Truncation can leave the saved caret past the end of the new text, so it is clamped.
			if (selectionStart > newLength)
			{
				selectionStart = newLength;
			}
			textBox.SelectionStart = selectionStart;
			textBox.SelectionLength = 0;
		} // EnsureValidBarcode
		private ChangerMedia() {}
		/// <summary>
		/// Applies each option in turn. RO and NEW (any case) set flags, empty options are skipped,
		/// and any other text must be an integer, taken as the maximum size in megabytes; the last
		/// size given wins.
		/// </summary>
		private static void ParseMediumUriOptions(MediumUri mediumUri, List<string> options)
		{
			string option;
			int index, sizeMegabytes;
			for (index = 0; index < options.Count; index++)
			{
				option = options[index];
				if (option.Equals(ReadOnlyMediumUriOption, StringComparison.OrdinalIgnoreCase))
				{
					mediumUri.ReadOnlyMedium = true;
				}
				else if (option.Equals(AutoCreatedMediumUriOption, StringComparison.OrdinalIgnoreCase))
				{
					mediumUri.AutoCreatedMedium = true;
				}
				else if (option.Length > 0)
				{
					if (!Int32.TryParse(option, NumberStyles.Integer, CultureInfo.InvariantCulture, out sizeMegabytes))
					{
						throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
							Controller.Resources.GetString("MediaMapUnknownMediumUriOption"), option));
					}
					mediumUri.MediumMaximumSizeMegabytes = sizeMegabytes;
				}
			}
		} // ParseMediumUriOptions
	} // ChangerMedia
} // namespace Firestreamer.Driver

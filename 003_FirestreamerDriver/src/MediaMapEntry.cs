/*
 * Holds one media map line: a changer element, a barcode, a medium URI and an optional medium id.
 * The string constructor splits a line on '|' and parses the fields through ChangerMedia, while
 * ToMediaMapString writes the element, barcode and URI back out. The pass-through properties read
 * and write the held element and URI objects directly, so those objects must be set before use.
 * Validate runs each per-field check and gathers their messages, returning an empty string when
 * every check passes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using CalnoVan;

namespace Firestreamer.Driver
{
	public class MediaMapEntry
	{
		private ChangerElement element;
		private MediumUri mediumUri;
		private string barcode;
		private MediumId mediumId;

		public MediaMapEntry(string line)
		{
			int start, separatorIndex, fieldIndex;
			if (line == null)
			{
				throw new ArgumentNullException("line");
			}
			line = line.Trim();
			start = 0;
			fieldIndex = 0;
			do
			{
				string field;
				separatorIndex = line.IndexOf(ChangerMedia.MediaMapSeparator, start);
				if (separatorIndex < 0)
				{
					field = line.Substring(start);
					start = -1;
				}
				else
				{
					field = line.Substring(start, (separatorIndex - start));
					start = separatorIndex + 1;
				}
				field = field.Trim();
				if (fieldIndex == 0)
				{
					element = ChangerMedia.ParseChangerElement(field);
				}
				else if (fieldIndex == 1)
				{
					barcode = field;
				}
				else if (fieldIndex == 2)
				{
					mediumUri = ChangerMedia.ParseMediumUri(field);
				}
				else
				{
					int id;
					// Only fields after the medium id may be a comment; a comment in the fourth
					// field would reach the hex parse and fail. Any other extra field throws.
					if (fieldIndex != 3)
					{
						if (field.StartsWith(ChangerMedia.MediaMapComment, StringComparison.OrdinalIgnoreCase))
						{
							// Breaking out of the loop skips fieldIndex++, but by then it is
							// already above 3, so the count check below still passes.
							break;
						}
						throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
							Controller.Resources.GetString("MediaMapUnknownLineField"), field));
					}
					if (!Int32.TryParse(field, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out id))
					{
						throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
							Controller.Resources.GetString("MediaMapInvalidMediumId"), field));
					}
					mediumId = new MediumId(id);
				}
				fieldIndex++;
			}
			while (start >= 0);
			// Strings.LeftEllipsis shortens the quoted line in the message to about 30 characters.
			if (fieldIndex < 3)
			{
				throw new MediaMapException(String.Format(CultureInfo.InvariantCulture,
					Controller.Resources.GetString("MediaMapIncorrectNumberOfLineFields"), Strings.LeftEllipsis(line, 30)));
			}
		} // Constructor(string line)

		/// <summary>
		/// Starts with empty element and URI objects so the pass-through properties can be used at
		/// once; the medium id stays unset.
		/// </summary>
		public MediaMapEntry()
		{
			element = new ChangerElement();
			mediumUri = new MediumUri();
			barcode = String.Empty;
		} // Constructor()

		public ChangerElement ChangerElement
		{
			get { return element; }
			set { element = value; }
		} // ChangerElement

		public ChangerElementType ChangerElementType
		{
			get { return element.ElementType; }
			set { element.ElementType = value; }
		} // ChangerElementType

		public int? ChangerElementNumber
		{
			get { return element.ElementNumber; }
			set { element.ElementNumber = value; }
		} // ChangerElementNumber

		public MediumUri MediumUri
		{
			get { return mediumUri; }
			set { mediumUri = value; }
		} // MediumUri

		public MediumUriType MediumUriType
		{
			get { return mediumUri.MediumUriType; }
			set { mediumUri.MediumUriType = value; }
		} // MediumUriType

		public string MediumName
		{
			get { return mediumUri.MediumName; }
			// The name is trimmed on assignment; ParseMediumUri sets names directly and trims only
			// the whole part, prefix included.
			set { mediumUri.MediumName = Strings.SafeStringTrim(value); }
		} // MediumName

		public bool ReadOnlyMedium
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return mediumUri.ReadOnlyMedium; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { mediumUri.ReadOnlyMedium = value; }
		} // ReadOnlyMedium

		public bool AutoCreatedMedium
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return mediumUri.AutoCreatedMedium; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { mediumUri.AutoCreatedMedium = value; }
		} // AutoCreatedMedium

		public int? MediumMaximumSizeMegabytes
		{
			get { return mediumUri.MediumMaximumSizeMegabytes; }
			set { mediumUri.MediumMaximumSizeMegabytes = value; }
		} // MediumMaximumSizeMegabytes

		/// <summary>
		/// Gives a readable size only for file media that has a maximum set. Values below the
		/// minimum show as 20 MB, and values at or above FileMediumMaximumSizeMegabytes show as
		/// blank.
		/// </summary>
		public string DisplayMaximumSizeMegabytes
		{
			get
			{
				if (mediumUri.MediumUriType.Equals(MediumUriType.FileMedia))
				{
					if (mediumUri.MediumMaximumSizeMegabytes.HasValue)
					{
						long mediumMaximumSizeMegabytes = mediumUri.MediumMaximumSizeMegabytes.Value;
						if (mediumMaximumSizeMegabytes < ChangerMedia.FileMediumMinimumSizeMegabytes)
						{
							mediumMaximumSizeMegabytes = ChangerMedia.FileMediumMinimumSizeMegabytes;
						}
						else if (mediumMaximumSizeMegabytes >= ChangerMedia.FileMediumMaximumSizeMegabytes)
						{
							return String.Empty;
						}
						// Multiplying in long keeps large values from overflowing: 8388606 MB is
						// about 8.8e12 bytes, far above Int32.MaxValue.
						return Win32Api.StrFormatByteSize(mediumMaximumSizeMegabytes * 1048576L);
					}
				}
				return String.Empty;
			} // get
		} // DisplayMaximumSizeMegabytes

		public string MediumBarcode
		{
			get { return barcode; }
			set { barcode = value; }
		} // MediumBarcode

		public MediumId MediumId
		{
			get { return mediumId; }
			set { mediumId = value; }
		} // MediumId

		/// <summary>
		/// The medium id is not written, so writing a line and parsing it back does not restore the
		/// id.
		/// </summary>
		public string ToMediaMapString([MarshalAs(UnmanagedType.U1)] bool defaultInvalidValues)
		{
			StringBuilder text = new StringBuilder();
			text.Append(ChangerMedia.ToMediaMapString(element, defaultInvalidValues));
			text.Append(ChangerMedia.MediaMapSeparator);
			text.Append(barcode);
			text.Append(ChangerMedia.MediaMapSeparator);
			text.Append(mediumUri.ToMediaMapString(defaultInvalidValues));
			return text.ToString();
		}

		public string Validate(int libraryNumber, ChangerConfiguration changerConfiguration)
		{
			// In development mode, library 0 is checked as library 1 against
			// ChangerConfiguration.Dummy.
			if ((libraryNumber == 0) && Controller.DevelopmentMode)
			{
				libraryNumber = 1;
				changerConfiguration = ChangerConfiguration.Dummy;
			}
			// Every check runs, even after an earlier one fails, so the result lists all problems,
			// one per line.
			StringBuilder errors = new StringBuilder();
			string error = ValidateChangerElementType();
			if (error != null)
			{
				errors.AppendLine(error);
			}
			error = ValidateChangerElementNumber(libraryNumber, changerConfiguration);
			if (error != null)
			{
				errors.AppendLine(error);
			}
			error = ValidateMediumUriType();
			if (error != null)
			{
				errors.AppendLine(error);
			}
			error = ValidateMediumName();
			if (error != null)
			{
				errors.AppendLine(error);
			}
			error = ValidateAutoCreatedMedium();
			if (error != null)
			{
				errors.AppendLine(error);
			}
			error = ValidateMediumMaximumSize();
			if (error != null)
			{
				errors.AppendLine(error);
			}
			error = ValidateMediumBarcode();
			if (error != null)
			{
				errors.AppendLine(error);
			}
			return errors.ToString();
		} // Validate

		public string ValidateChangerElementType()
		{
			switch (element.ElementType)
			{
				case ChangerElementType.StorageSlot:
				case ChangerElementType.TapeDrive:
					return null;
			}
			return String.Format(CultureInfo.CurrentCulture,
				Controller.Resources.GetString("MediaMapEntryValidateUnknownChangerElementType"), element.ElementType);
		} // ValidateChangerElementType

		/// <summary>
		/// A wildcard (null) number passes; otherwise the number must lie between 1 and the slot or
		/// drive count of the given library. With four slots, S5 fails and the message reports the
		/// range 1 to 4.
		/// </summary>
		public string ValidateChangerElementNumber(int libraryNumber, ChangerConfiguration changerConfiguration)
		{
			int elementCount;
			string key;
			if (!element.ElementNumber.HasValue)
			{
				return null;
			}
			switch (element.ElementType)
			{
				case ChangerElementType.None:
					return null;
				case ChangerElementType.StorageSlot:
					elementCount = changerConfiguration.GetStorageSlotCount(libraryNumber);
					key = "MediaMapEntryValidateStorageSlotNumber";
					break;
				case ChangerElementType.TapeDrive:
					elementCount = changerConfiguration.GetTapeDriveCount(libraryNumber);
					key = "MediaMapEntryValidateTapeDriveNumber";
					break;
				default:
					throw new NotImplementedException();
			}
			if ((element.ElementNumber >= 1) && (element.ElementNumber <= elementCount))
			{
				return null;
			}
			return String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString(key), 1, elementCount);
		} // ValidateChangerElementNumber

		[SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings")]
		public string ValidateMediumUriType()
		{
			switch (mediumUri.MediumUriType)
			{
				case MediumUriType.FileMedia:
				case MediumUriType.DriveMedia:
					return null;
			}
			return String.Format(CultureInfo.CurrentCulture,
				Controller.Resources.GetString("MediaMapEntryValidateUnknownMediumUriType"), mediumUri.MediumUriType);
		} // ValidateMediumUriType

		/// <summary>
		/// File media needs an absolute path whose file name is a valid barcode. For
		/// C:\t\ab12.v1.ftp the extension is dropped, the name upper-cased to "AB12.V1" and cut at
		/// the first dot to "AB12", which passes. Drive media needs a name longer than three
		/// characters, or two characters that StartsWithDriveLetter accepts, such as "E:". A type
		/// of None passes.
		/// </summary>
		public string ValidateMediumName()
		{
			string key;
			switch (mediumUri.MediumUriType)
			{
				case MediumUriType.None:
					return null;

				case MediumUriType.FileMedia:
					if (!Strings.IsEmpty(mediumUri.MediumName) && !Win32Api.PathIsRelative(mediumUri.MediumName))
					{
						try
						{
							string fileBarcode = Path.GetFileNameWithoutExtension(mediumUri.MediumName).ToUpper(CultureInfo.CurrentCulture);
							int dotIndex = fileBarcode.IndexOf('.');
							if (dotIndex >= 0)
							{
								fileBarcode = fileBarcode.Substring(0, dotIndex);
							}
							if (!Strings.IsEmpty(fileBarcode) && ChangerMedia.IsBarcodeValid(fileBarcode))
							{
								return null;
							}
						}
						catch (ArgumentException)
						{
						}
					}
					key = "MediaMapEntryValidateFileMediumName";
					break;

				case MediumUriType.DriveMedia:
					if (!Strings.IsEmpty(mediumUri.MediumName) && (mediumUri.MediumName.Length > 3))
					{
						return null;
					}
					if ((mediumUri.MediumName.Length == 2) && mediumUri.MediumName.StartsWithDriveLetter())
					{
						return null;
					}
					key = "MediaMapEntryValidateDriveMediumName";
					break;

				default:
					throw new NotImplementedException();
			} // switch

			return String.Format(CultureInfo.CurrentCulture,
					Controller.Resources.GetString(key));
		} // ValidateMediumName

		/// <summary>
		/// The NEW option applies to file media only; on drive media it is reported as an error.
		/// </summary>
		public string ValidateAutoCreatedMedium()
		{
			if (!mediumUri.AutoCreatedMedium)
			{
				return null;
			}
			switch (mediumUri.MediumUriType)
			{
				case MediumUriType.None:
				case MediumUriType.FileMedia:
					return null;

				case MediumUriType.DriveMedia:
					{
						return String.Format(CultureInfo.CurrentCulture,
							Controller.Resources.GetString("MediaMapEntryValidateAutoCreatedMedium"));
					}
			}
			throw new NotImplementedException();
		} // ValidateAutoCreatedMedium

		/// <summary>
		/// A size, when given, must lie within the file-media range; drive media does not take a
		/// size.
		/// </summary>
		public string ValidateMediumMaximumSize()
		{
			if (!mediumUri.MediumMaximumSizeMegabytes.HasValue)
			{
				return null;
			}
			switch (mediumUri.MediumUriType)
			{
				case MediumUriType.None:
					return null;

				case MediumUriType.FileMedia:
					if (mediumUri.MediumMaximumSizeMegabytes >= ChangerMedia.FileMediumMinimumSizeMegabytes)
					{
						if (mediumUri.MediumMaximumSizeMegabytes.Value <= ChangerMedia.FileMediumMaximumSizeMegabytes)
						{
							return null;
						}
					}
					return String.Format(CultureInfo.CurrentCulture,
						Controller.Resources.GetString("MediaMapEntryValidateMaximumSizeRange"),
						ChangerMedia.FileMediumMinimumSizeMegabytes, ChangerMedia.FileMediumMaximumSizeMegabytes);

				case MediumUriType.DriveMedia:
					{
						return String.Format(CultureInfo.CurrentCulture,
							Controller.Resources.GetString("MediaMapEntryValidateMaximumSizeNotApplicable"));
					}
			}
			throw new NotImplementedException();
		} // ValidateMediumMaximumSize

		/// <summary>
		/// An empty barcode and the single "-" empty-barcode marker both pass; anything else must
		/// satisfy IsBarcodeValid.
		/// </summary>
		public string ValidateMediumBarcode()
		{
			if (Strings.IsEmpty(barcode))
			{
				return null;
			}
			if (((barcode.Length == 1) && (barcode[0] == '-')) || ChangerMedia.IsBarcodeValid(barcode))
			{
				return null;
			}
			return String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("MediaMapEntryValidateBarcode"));
		} // ValidateMediumBarcode
	} // MediaMapEntry
} // namespace Firestreamer.Driver

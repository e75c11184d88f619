using System;

namespace Firestreamer.Driver
{
	/// <summary>
	/// The kind of a changer element. None marks an element whose type is not known (yet).
	/// </summary>
	public enum ChangerElementType
	{
		None = 0,
		StorageSlot = 1,
		TapeDrive = 2
	}

	/// <summary>
	/// The kind of a medium URI: a media file (file://) or a disk or CD/DVD drive (drive://).
	/// </summary>
	public enum MediumUriType
	{
		None = 0,
		FileMedia = 1,
		DriveMedia = 2
	}

	/// <summary>
	/// Severity of a device event. Unspecified is used only in DeviceEventAttribute, where the
	/// severity is then derived from the event id.
	/// </summary>
	public enum DeviceEventSeverity
	{
		Unspecified = 0,
		Information,
		Success,
		Warning,
		Error,
		Critical,
		Verbose,
		Internal,
		NoEvent
	}

	/// <summary>
	/// Whether an event is written to the Windows event log; Unspecified derives it from the severity.
	/// </summary>
	public enum WriteToEventLog
	{
		Unspecified = 0,
		Yes,
		No
	}

	/// <summary>
	/// Data compression setting of the tape drives; the values are those the driver keeps.
	/// </summary>
	public enum DataCompression
	{
		Auto = 0,
		AlwaysOn = 1,
		AlwaysOff = 2
	}

	/// <summary>
	/// The kind of device that can serve as drive media.
	/// </summary>
	public enum MediaDriveType
	{
		None = 0,
		Disk = 1,
		CdRom = 2
	}

	/// <summary>
	/// The driver's own NTSTATUS codes (customer bit set, facility 0xF53). Each member name is also
	/// the key of its text in FirestreamerInterface.Resources.
	/// </summary>
	public enum CustomNTStatus
	{
		StatusInvalidLibraryNumber = unchecked((int)0xE0F50001),
		StatusMediaMapIncorrectNumberOfFields = unchecked((int)0xE0F50002),
		StatusMediaMapUnknownChangerElementType = unchecked((int)0xE0F50003),
		StatusMediaMapInvalidChangerElementNumber = unchecked((int)0xE0F50004),
		StatusMediaMapDuplicateChangerElement = unchecked((int)0xE0F50005),
		StatusMediaMapNoFreeChangerElement = unchecked((int)0xE0F50006),
		StatusMediaMapUnknownMediumUriType = unchecked((int)0xE0F50007),
		StatusMediaMapUnknownMediumUriOption = unchecked((int)0xE0F50008),
		StatusMediaMapInvalidBarcode = unchecked((int)0xE0F50009),
		StatusMediaMapInvalidMediumId = unchecked((int)0xE0F5000A),
		StatusMediaMapUnknownLineField = unchecked((int)0xE0F5000B),
		StatusInvalidBarcodePrefix = unchecked((int)0xE0F5000C),
		StatusNoFreeBarcode = unchecked((int)0xE0F5000D),
		StatusLicenseKeyInvalid = unchecked((int)0xE0F5000E),
		StatusInvalidMediumElement = unchecked((int)0xE0F5000F)
	}
}

namespace Firestreamer.Driver
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Globalization;

  public abstract partial class DeviceEvent
  {
    /// <summary>
    /// The library the event comes from: the high 16 bits of the device id (0 for the changer).
    /// </summary>
    public int SourceLibraryNumber
    {
      // Example: device id 0x00030005 gives library 3.
      get { return (Int32)(m_ulDeviceId >> 16); }
    }

    /// <summary>
    /// Takes the class attribute and the text template of the event class, then the common fields
    /// of the notification. User-mode events pass no notification.
    /// </summary>
    internal unsafe void PreInitialize(Notification* pNotification, uint size)
    {
      // Without the attribute a default one is used, so m_Attributes is never null.
      m_Attributes = (DeviceEventAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DeviceEventAttribute))
                     ?? new DeviceEventAttribute();
      // The text template is looked up by the class name.
      m_Text = Controller.Resources.GetString(GetType().Name);
      m_StatusText = String.Empty;
      if (pNotification == null)
      {
        // User-mode events get the current time; the other notification fields keep their
        // defaults.
        m_DateTime = DateTime.UtcNow;
        return;
      }
      // The notification's own Size must cover the fixed structure and stay within the buffer,
      // since the string reads trust Size.
      if (size < sizeof(Notification) || pNotification->Size < sizeof(Notification) || pNotification->Size > size)
        throw new InvalidEventFixedBlockException();
      m_ulEventType = pNotification->EventType;
      m_ulDeviceId = pNotification->DeviceId;
      m_ntStatus = pNotification->NtStatus;
      m_DateTime = DateTime.FromFileTimeUtc(pNotification->TimestampUtc);
      m_DeviceSerialNumber = pNotification->SerialNumber;
      // Fixed strings 0 and 1; a notification with fewer strings throws
      // InvalidEventFixedBlockException.
      m_MediumUri = DriverNative.StringFromDeviceEventFixedBlock(pNotification, 0);
      m_MediumBarcode = DriverNative.StringFromDeviceEventFixedBlock(pNotification, 1);
    }

    /// <summary>
    /// Turns a driver notification into the event class of its event type.
    /// </summary>
    internal static unsafe DeviceEvent Create(Controller controller, Notification* pNotification)
    {
      uint eventType = pNotification->EventType;
      // The table index is the driver's event type, so entries must never move. Types past the
      // end, and type 0, become EventUnknownEvent.
      Type eventClass = (eventType < ms_EventClasses.Length && ms_EventClasses[eventType] != null)
                        ? ms_EventClasses[eventType] : typeof(EventUnknownEvent);
      // Every event class needs a public parameterless constructor.
      DeviceEvent deviceEvent = (DeviceEvent)Activator.CreateInstance(eventClass);
      // Size serves as the buffer size here, so only its lower bounds can fail the check.
      deviceEvent.PreInitialize(pNotification, pNotification->Size);
      // PreInitialize has just reset the status text, so it must run first; a zero status keeps
      // the text empty.
      if (deviceEvent.m_ntStatus != 0)
        deviceEvent.m_StatusText = controller.GetNTStatusText(deviceEvent.m_ntStatus);
      // Runs last so that subclasses can read the common fields, as EventMediumVolumeIdChanged
      // does with MediumBarcode.
      deviceEvent.Initialize(pNotification);
      return deviceEvent;
    }

    /// <summary>
    /// The driver's event type of an event class (the index in the table below).
    /// </summary>
    internal static uint GetEventType(Type eventClass)
    {
      // A class not in the table, EventUnknownEvent included, gives 0xFFFFFFFF (IndexOf returns
      // -1).
      return (uint)Array.IndexOf(ms_EventClasses, eventClass);
    }

    /// <summary>
    /// One line: local time, id, source, text, medium.
    /// </summary>
    public override string ToString()
    {
      // The time is kept in UTC and shown in local time; no time gives an empty column.
      string time = (m_DateTime is DateTime) ? ((DateTime)m_DateTime).ToLocalTime().ToString(CultureInfo.CurrentCulture) : String.Empty;
      // Line breaks become spaces so that each event stays on one tab-separated line.
      string text = (Text ?? String.Empty).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
      return String.Format(CultureInfo.CurrentCulture, "{0}\t{1}\t{2}\t{3}\t{4}", time, Id, Source, text, MediumUri);
    }

    /// <summary>
    /// Event classes by the driver's event type; types missing here become EventUnknownEvent.
    /// </summary>
    static readonly Type[] ms_EventClasses =
    {
      null,
      typeof(EventUnexpectedLowerFilter), typeof(EventNotLicensed), typeof(EventNotEnoughMemory),
      typeof(EventUnexpectedHardwareError), typeof(EventHardwareTimeout), typeof(EventOperationCanceled),
      typeof(EventReadMediumError), typeof(EventReadInvalidFormat), typeof(EventEndOfTapeWhileWriting),
      typeof(EventMediumWriteProtected), typeof(EventWriteMediumError), typeof(EventSeekMediumError),
      typeof(EventFormattingRequired), typeof(EventUnexpectedInternalError), typeof(EventMediumInfo),
      typeof(EventMediumInfo2), typeof(EventScsiCompressionChanged), typeof(EventCompressionUnavailable),
      typeof(EventCompressionOn), typeof(EventCompressionOff), typeof(EventWrittenEndOfDataMark),
      typeof(EventLocateRecoveryStarted), typeof(EventLocateRecoveryProgress), typeof(EventLocateRecoveryDone),
      typeof(EventCannotWriteAtArbitraryLocation), typeof(EventWriteAtArbitraryLocation), typeof(EventNoMediumReported),
      typeof(EventMediumChangeReported), typeof(EventMediumPresentReported), typeof(EventDecompressionFailed),
      typeof(EventMediaDriveError), typeof(EventCheckWriteVerify), typeof(EventInvalidMediumUri),
      typeof(EventUnableToOpenMedium), typeof(EventSyncWriteCacheStarted), typeof(EventSyncWriteCacheOk),
      typeof(EventSyncWriteCacheFailed), typeof(EventCryptoFailed), typeof(EventMediumUpdated),
      typeof(EventUnableToParseMediaMap), typeof(EventUnableToAccessMediaMapFile), typeof(EventUnableToLoadMediaMapFile),
      typeof(EventUnableToUpdateInternalMediaMapFile), typeof(EventUnableToLoadMediaMapMediaLockedInTapeDrives),
      typeof(EventNoSecurityClientContext), typeof(EventUnableToImpersonate), typeof(EventLoadedMediaMapFile),
      typeof(EventUnableToInsertMedium), typeof(EventLockVolumeFailed), typeof(EventMediumUnusableReadOnly),
      typeof(EventMediumUnprepared), typeof(EventMediumDetectionError), typeof(EventDrivePerformanceMaximumSpeeds),
      typeof(EventDrivePerformanceWriteSpeeds), typeof(EventDrivePerformanceSetReadSpeed),
      typeof(EventDrivePerformanceSetWriteSpeed), typeof(EventDrivePerformanceSetDefaultReadSpeed),
      typeof(EventDrivePerformanceSetDefaultWriteSpeed), typeof(EventUnableToSetMediumReadSpeed),
      typeof(EventUnableToSetMediumWriteSpeed), typeof(EventSpareAreaInfo), typeof(EventSpareAreaChange),
      typeof(EventReformatForDefectManagement), typeof(EventCloseTrackStarted), typeof(EventCloseTrackOk),
      typeof(EventCloseTrackFailed), typeof(EventBackgroundFormatStarted), typeof(EventBarcodePrefixChanged),
      typeof(EventCDRomInterfaceArrived), typeof(EventCDRomInterfaceRemoved), typeof(EventChangerMediaLocked),
      typeof(EventChangerMediaUnlocked), typeof(EventCloseSessionFailed), typeof(EventCloseSessionOk),
      typeof(EventCloseSessionStarted), typeof(EventCompressionChanged), typeof(EventDiskInterfaceArrived),
      typeof(EventDiskInterfaceRemoved), typeof(EventFormatFailed), typeof(EventFormatOk), typeof(EventFormatStarted),
      typeof(EventLicenseKeyChanged), typeof(EventMediaMoved), typeof(EventMediumVolumeIdChanged),
      typeof(EventTestMessage), typeof(EventUnableToCopyCurrentMediaMapToFile), typeof(EventUnableToCopyInternalMediaMapFile),
      typeof(EventUnableToExtendFileMedium), typeof(EventUnableToLoadMediaMapMediaLockedInChanger)
    };
  } // class DeviceEvent


  public abstract partial class BaseEventMediaDriveError
  {
    /// <summary>
    /// Event strings follow the fixed strings, so the first one has index FixedStringCount.
    /// </summary>
    internal unsafe override void Initialize(Notification* pNotification)
    {
      // The drive's error description is the event's first string.
      m_MediaDriveError = DriverNative.StringFromDeviceEventFixedBlock(pNotification, (uint)FixedStringCount);
    }
  }


  public sealed partial class EventMediaMoved
  {
    internal unsafe override void Initialize(Notification* pNotification)
    {
      // Data: the two medium ids, then type and number of the first and of the second new element.
      _MediaIds = new MediumId[] { new MediumId(pNotification->Data[0]), new MediumId(pNotification->Data[1]) };
      _ChangerElements = new ChangerElement[2];
      for (int n = 0; n < 2; ++n)
      {
        ChangerElement element = new ChangerElement();
        element.ElementType = (ChangerElementType)pNotification->Data[2 + 2 * n];
        element.ElementNumber = pNotification->Data[3 + 2 * n];
        _ChangerElements[n] = element;
      }
    }
  }


  public sealed partial class EventMediumVolumeIdChanged
  {
    internal unsafe override void Initialize(Notification* pNotification)
    {
      _MediumId = new MediumId(pNotification->Data[0]);
      // The barcode is the fixed string read in PreInitialize.
      _MediumBarcode = base.MediumBarcode;
    }
  }


  public partial class EventUnknownEvent
  {
    internal unsafe override void Initialize(Notification* pNotification)
    {
      List<Byte> fixedBlock = new List<Byte>();
      // All six Data values, 24 bytes in machine byte order, whatever the event type.
      for (int n = 0; n < 6; ++n)
        fixedBlock.AddRange(BitConverter.GetBytes(pNotification->Data[n]));
      m_FixedBlock = fixedBlock.AsReadOnly();
      List<String> strings = new List<String>();
      // Every string is kept, the fixed strings included.
      for (uint n = 0; n < pNotification->StringCount; ++n)
        strings.Add(DriverNative.StringFromDeviceEventFixedBlock(pNotification, n));
      m_UnicodeStrings = strings.AsReadOnly();
      // Notifications carry only UTF-16 strings, so this list is always empty.
      m_AnsiStrings = new List<String>().AsReadOnly();
    }
  }
} // namespace Firestreamer.Driver

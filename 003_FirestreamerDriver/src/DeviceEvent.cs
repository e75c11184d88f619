/*
 * Models device events as objects whose behaviour comes mostly from a class-level attribute. The
 * attribute carries an Id string, a severity and an event-log choice. The abstract DeviceEvent
 * base derives its severity, Windows event log id and entry type, icon and source label from that
 * attribute and its own fields. Most concrete event classes are empty and differ only in their
 * attribute. The Base* intermediates override Initialize to fill the format template held in Text
 * with fixed-block strings and/or the NT status text. Each instance takes a serial number from a
 * shared interlocked counter, and four icons are loaded once from resources for SeverityIcon.
 */
#pragma warning disable 1591
 
namespace Firestreamer.Driver
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Drawing;
  using System.Globalization;
  using System.Reflection;
  using System.Runtime;
  using System.Threading;
  using System.Windows.Forms;
 
  using CalnoVan;
 
 
  /// <summary>
  /// Read per event class; Inherited = false means a derived class does not pick up its base's Id
  /// or severity, so every concrete event needs its own attribute.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
  public sealed class DeviceEventAttribute : Attribute
  {
    /// <summary>
    /// Both enums start as Unspecified, which the DeviceEvent getters treat as "derive the value
    /// from the Id prefix" rather than as an explicit choice.
    /// </summary>
    public DeviceEventAttribute()
    {
      Severity = DeviceEventSeverity.Unspecified;
      WriteToEventLog = WriteToEventLog.Unspecified;
    }
 
    public String Id
    {
      get { return m_Id; }
      set { m_Id = value; }
    }
 
    public DeviceEventSeverity Severity
    {
      get { return m_Severity; }
      set { m_Severity = value; }
    }
 
    public WriteToEventLog WriteToEventLog
    {
      get { return m_WriteToEventLog; }
      set { m_WriteToEventLog = value; }
    }
 
    private String m_Id;
    private DeviceEventSeverity m_Severity;
    private WriteToEventLog m_WriteToEventLog;
  } // class DeviceEventAttribute
 
 
	public abstract partial class DeviceEvent
	{
    /// <summary>
    /// The timestamp is exposed boxed as a ValueType, so callers must unbox or cast it to the
    /// concrete type to use it.
    /// </summary>
    public System.ValueType TimestampUtc
    {
      get { return m_DateTime; }
    }
 
 
    /// <summary>
    /// An explicit Severity in the attribute wins; otherwise the first letter of Id decides.
    /// </summary>
    public DeviceEventSeverity Severity
    {
      get
      {
        DeviceEventAttribute attr = m_Attributes;
        if (attr.Severity != DeviceEventSeverity.Unspecified)
          return attr.Severity;
        String id = attr.Id ?? String.Empty;
        // Only 'M' and 'W' are recognised prefixes; any other letter, and an empty Id, fall
        // through to Error. For example "M012" gives Information, "W004" Warning, "E013" Error.
        return (id.Length > 0 ?(id[0] == 'M' ? DeviceEventSeverity.Information :
                            ((id[0] == 'W') ? DeviceEventSeverity.Warning :
                                              DeviceEventSeverity.Error)) :
            DeviceEventSeverity.Error);
      }
    }
 
    public Int64 SerialNumber
    {
      get { return m_SerialNumber; }
    }
 
    public Int64 DeviceSerialNumber
    {
      get { return m_DeviceSerialNumber; }
    }
 
    /// <summary>
    /// The same value the constructor stores in DeviceSerialNumber, so comparing against it tells
    /// whether a device serial number was ever supplied.
    /// </summary>
    public static Int64 InvalidSerialNumber
    {
      get { return Int64.MinValue; }
    }
 
    /// <summary>
    /// Decides whether the event goes to the Windows event log; an explicit Yes or No in the
    /// attribute overrides the severity-based default.
    /// </summary>
    public Boolean EventLog
    {
      get
      {
        DeviceEventAttribute attr = m_Attributes;
        if (attr.WriteToEventLog != WriteToEventLog.Unspecified)
          return attr.WriteToEventLog == WriteToEventLog.Yes;
        DeviceEventSeverity sev = Severity;
        // Error, Warning and Success are logged by default, so Information, Verbose, Internal and
        // NoEvent events stay out of the log unless the attribute says Yes.
        return (sev == DeviceEventSeverity.Error || sev == DeviceEventSeverity.Warning
               || sev == DeviceEventSeverity.Success);
      }
    }
 
    public Int32 InternalId
    {
      get { return (Int32)m_ulEventType; }
    }
 
    public Int32 DeviceId
    {
      get { return (Int32)m_ulDeviceId; }
    }
 
    public Int32 NTStatus
    {
      get { return m_ntStatus; }
    }
 
    public String Id
    {
      get
      {
        String id  = m_Attributes.Id;
        return (id ?? string.Empty);
      }
    }
 
    /// <summary>
    /// Microsoft's event log event id.
    /// </summary>
    public Int32 EventLogEventId
    {
      get
      {
        // The numeric part of Id after its letter is offset by severity: Warning adds 20000, the
        // informational group adds 10000, and everything else adds 30000. For example "W004" gives
        // 20004, "E013" gives 30013, and "M018" (Success) gives 10018.
        Int32 res;
        String id  = m_Attributes.Id;
        id = id ?? string.Empty;
        // With no Id the internal event type plus 100000 is used instead; Internal severity hits
        // the default branch, so event type 5 yields 130005.
        if (id.Length == 0)
        {
          // that's an internal event explicitly marked as "Internal" or "Verbose"
          // instead of "Error" or "Warning" and "Informational" resp.
          res = (Int32)m_ulEventType + 100000;
        }
        else if (!Int32.TryParse(id.Substring(1), out res))
          return 0;
        // A non-numeric suffix makes TryParse fail and the method returns 0 before reaching this
        // switch.
        DeviceEventSeverity sev = Severity;
        switch (sev)
        {
          case DeviceEventSeverity.Warning:
            return res + 20000;
          case DeviceEventSeverity.Information:
          case DeviceEventSeverity.Success:
          case DeviceEventSeverity.Verbose:
          case DeviceEventSeverity.NoEvent:
            return res + 10000;
          default:
            return res + 30000;
        } // switch (sev)
      } // get
    } // EventLogEventId
 
    /// <summary>
    /// Uses the same severity grouping as EventLogEventId, so a 2xxxx id always pairs with Warning
    /// and a 1xxxx id with Information.
    /// </summary>
    public EventLogEntryType EventLogEntryType
    {
      get
      {
        switch (Severity)
        {
          case DeviceEventSeverity.Warning:
            return EventLogEntryType.Warning;
          case DeviceEventSeverity.Information:
          case DeviceEventSeverity.Success:
          case DeviceEventSeverity.Verbose:
          case DeviceEventSeverity.NoEvent:
            return EventLogEntryType.Information;
          default:
            return EventLogEntryType.Error;
        }
      } // get
    } // EventLogEntryType
 
    public String Text
    {
      get { return m_Text; }
      protected set { m_Text = value; }
    }
 
    public String NTStatusText
    {
      get { return m_StatusText; }
    }
 
    /// <summary>
    /// Index of the first event-specific string in the notification's fixed block; the Base*
    /// classes read index 3 and, for a second string, index 4.
    /// </summary>
    public static Int32 FixedStringCount
    {
      get { return 3; }
    }
 
    [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
    public String MediumUri
    {
      get
      {
        return (m_MediumUri ?? string.Empty);
      } // get
    } // MediumUri property
 
    public String MediumBarcode
    {
      get
      {
        return (m_MediumBarcode ?? string.Empty);
      } // get
    } // MediumBarcode property
 
    /// <summary>
    /// Builds a short label from the device id: the upper 16 bits follow "L" and a non-zero lower
    /// 16 bits follows "T" as three digits. For example 0x00020005 gives "L2T005" and 0x00030000
    /// gives "L3"; an id of 0 gives an empty string.
    /// </summary>
    public String Source
    {
      get
      {
        String source = string.Empty;
        uint ulDeviceId = m_ulDeviceId;
        if (ulDeviceId != 0)
        {
          // A lower half of zero means the id names no drive, so the "T" part is left out.
          Int32 driveNo = (int)(ulDeviceId & 0xFFFF);
          if (driveNo == 0)
            source = String.Format(CultureInfo.InvariantCulture, "L{0:D1}", (Int32)ulDeviceId >> 16);
          else
            source = String.Format(CultureInfo.InvariantCulture, "L{0:D1}T{1:D3}", (Int32)ulDeviceId >> 16, driveNo);
        }
        return source;
      } // get
    } // Source
 
    /// <summary>
    /// The indices follow the order in which the static constructor adds the icons: 0 grey dot, 1
    /// green dot, 2 yellow triangle, 3 red cross.
    /// </summary>
    public Icon SeverityIcon
    {
      get
      {
        switch (Severity)
        {
          case DeviceEventSeverity.Success:
            return ms_EventSeverityIcons[1];
          case DeviceEventSeverity.Warning:
            return ms_EventSeverityIcons[2];
          case DeviceEventSeverity.Information:
          case DeviceEventSeverity.Verbose:
          case DeviceEventSeverity.NoEvent:
            return ms_EventSeverityIcons[0];
          default:
            return ms_EventSeverityIcons[3];
        }
      } // get
    } // SeverityIcon
 
    /// <summary>
    /// Same lower-16-bit extraction as Source; 0 means no drive is named.
    /// </summary>
    public int SourceTapeDriveNumber
    {
      get
      {
        return (Int32)(m_ulDeviceId & 0xFFFF);
      } // get
    } // SourceTapeDriveNumber
 
    /// <summary>
    /// Internal, so only this assembly can create events.
    /// </summary>
    internal DeviceEvent()
    {
      // Interlocked.Increment keeps serial numbers unique when events are built on several
      // threads. Because the counter starts at Int64.MinValue, the first event gets MinValue + 1
      // and no event gets InvalidSerialNumber until the counter wraps.
      m_SerialNumber = Interlocked.Increment(ref ms_SerialNumberCounter);
      // Starts as InvalidSerialNumber.
      m_DeviceSerialNumber = long.MinValue;
    } // constructor
 
    /// <summary>
    /// Runs once before the first use of DeviceEvent.
    /// </summary>
    static DeviceEvent()
    {
      ms_SerialNumberCounter = Int64.MinValue;
      ms_EventSeverityIcons = new List<Icon>();
      // The list's monitor is held while all four icons are added.
      Monitor.Enter(ms_EventSeverityIcons);
      try
      {
        // The add order must stay in step with the indices used by SeverityIcon.
        ms_EventSeverityIcons.Add((Icon)Controller.InvariantResources.GetObject("GreyDot-16x16", CultureInfo.InvariantCulture));
        ms_EventSeverityIcons.Add((Icon)Controller.InvariantResources.GetObject("GreenDot-16x16", CultureInfo.InvariantCulture));
        ms_EventSeverityIcons.Add((Icon)Controller.InvariantResources.GetObject("YellowTriangle-16x16", CultureInfo.InvariantCulture));
        ms_EventSeverityIcons.Add((Icon)Controller.InvariantResources.GetObject("RedCross-16x16", CultureInfo.InvariantCulture));
      }
      finally
      {
        Monitor.Exit(ms_EventSeverityIcons);
      }
    }
 
    /// <summary>
    /// Initializes the derived event using the source data block.
    /// </summary>
    /// <param name="pNotification">Pointer to the device notification.</param>
    internal unsafe virtual void Initialize(Notification* pNotification)
    {
    } // Initialize()
 
 
    /// <summary>
    /// Attribute of the concrete event class. Severity, EventLog, Id and EventLogEventId all read
    /// it without a null check.
    /// </summary>
    DeviceEventAttribute m_Attributes;
    String m_Text;
    System.ValueType m_DateTime;
    String m_StatusText;
    String m_MediumUri;
    String m_MediumBarcode;
    Int64 m_SerialNumber;
    Int64 m_DeviceSerialNumber;
    // thread safe:
    static Int64 ms_SerialNumberCounter;
    uint m_ulEventType;
    uint m_ulDeviceId;
    Int32 m_ntStatus;
 
    /// <summary>
    /// Shared by all events; indexed by position only.
    /// </summary>
    static List<Icon> ms_EventSeverityIcons;
	} // abstract class DeviceEvent
 
 
  /// <summary>
  /// DefaultMember("Item") names the List indexer as the default member for late-bound callers.
  /// </summary>
  [DefaultMember("Item")]
  public class DeviceEventCollection : List<DeviceEvent>
  {
  } // class DeviceEventCollection
 
 
  /// <summary>
  /// Template events with one argument: {0} in Text receives the fixed-block string at index
  /// FixedStringCount.
  /// </summary>
  public abstract class BaseDeviceEventString : DeviceEvent
  {
    internal unsafe override void Initialize(Notification* pNotification)
    {
      // The formatted result replaces the template in Text, so running Initialize a second time
      // would format already-formatted text.
      this.Text = String.Format(CultureInfo.CurrentCulture, Text, DriverNative.StringFromDeviceEventFixedBlock(pNotification, (uint)FixedStringCount));
    }
  } // class BaseDeviceEventString
 
  public abstract class BaseDeviceEventNTStatus : DeviceEvent
  {
    /// <summary>
    /// {0} receives NTStatusText; the notification pointer is not read.
    /// </summary>
    internal unsafe override void Initialize(Notification* pNotification)
    {
      this.Text = String.Format(CultureInfo.CurrentCulture, Text, NTStatusText);
    }
  } // class BaseDeviceEventNTStatus
 
  public abstract class BaseDeviceEventStringNTStatus : DeviceEvent
  {
    internal unsafe override void Initialize(Notification* pNotification)
    {
      // {0} is the first fixed-block string and {1} is the NT status text.
      this.Text = String.Format(CultureInfo.CurrentCulture, Text, DriverNative.StringFromDeviceEventFixedBlock(pNotification, (uint)FixedStringCount),
                                NTStatusText);
    }
  } // class BaseDeviceEventStringNTStatus
 
  public abstract class BaseDeviceEventString2NTStatus : DeviceEvent
  {
    internal unsafe override void Initialize(Notification* pNotification)
    {
      // {0} and {1} are the fixed-block strings at indices 3 and 4, and {2} is the NT status text.
      this.Text = String.Format(CultureInfo.CurrentCulture, Text,
                                DriverNative.StringFromDeviceEventFixedBlock(pNotification, (uint)FixedStringCount),
                                DriverNative.StringFromDeviceEventFixedBlock(pNotification, (uint)FixedStringCount+1),
                                NTStatusText);
    }
  } // class BaseDeviceEventString2NTStatus
 
 
  public abstract partial class BaseEventMediaDriveError : DeviceEvent
  {
    public String MediaDriveError
    {
      get { return this.m_MediaDriveError; }
    }
 
    String m_MediaDriveError;
  }
 
 
  /// <summary>
  /// Only an Id is given, so severity comes from its letter: W means Warning and is therefore
  /// written to the event log by default.
  /// </summary>
  [DeviceEventAttribute(Id="W002")]
  public sealed class EventUnexpectedLowerFilter : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E001")]
  public sealed class EventNotLicensed : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E004")]
  public sealed class EventNotEnoughMemory : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E005")]
  public sealed class EventUnexpectedHardwareError : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E006")]
  public sealed class EventHardwareTimeout : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E007")]
  public sealed class EventOperationCanceled : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E010")]
  public sealed class EventReadMediumError : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E008")]
  public sealed class EventReadInvalidFormat : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M012")]
  public sealed class EventEndOfTapeWhileWriting : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="W004")]
  public sealed class EventMediumWriteProtected : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E012")]
  public sealed class EventWriteMediumError : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E011")]
  public sealed class EventSeekMediumError : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M013")]
  public sealed class EventFormattingRequired : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E013")]
  public sealed class EventUnexpectedInternalError : DeviceEvent
  {
    /// <summary>
    /// Formats Text with the raw NT status code as {0}.
    /// </summary>
    internal override unsafe void Initialize(Notification* pNotification)
    {
      this.Text = String.Format(CultureInfo.CurrentCulture, Text, NTStatus);
    }
  }
 
 
  /// <summary>
  /// No Id, so Id returns an empty string and EventLogEventId takes the +100000 path. Internal
  /// severity also keeps these events out of the event log by default.
  /// </summary>
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Internal)]
  public sealed class EventMediumInfo : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Internal)]
  public sealed class EventMediumInfo2 : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Internal)]
  public sealed class EventScsiCompressionChanged : DeviceEvent
  {
  }
 
  [DeviceEventAttribute(Id="W005")]
  public sealed class EventCompressionUnavailable : BaseDeviceEventNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="M015")]
  public sealed class EventCompressionOn : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M016")]
  public sealed class EventCompressionOff : DeviceEvent
  {
  }
 
 
  /// <summary>
  /// The explicit Verbose severity overrides the Information that the "M" prefix would give, which
  /// keeps this event out of the event log by default.
  /// </summary>
  [DeviceEventAttribute(Id="M017", Severity=DeviceEventSeverity.Verbose)]
  public sealed class EventWrittenEndOfDataMark : DeviceEvent
  {
  }
 
 
	[DeviceEventAttribute(Id="W006")]
	public sealed class EventLocateRecoveryStarted : DeviceEvent
	{
	}
 
  public abstract class BaseEventDefectRecovery : DeviceEvent
  {
  }
 
	[DeviceEventAttribute(Id="W007")]
	public sealed class EventLocateRecoveryProgress : BaseEventDefectRecovery
	{
	}
 
	[DeviceEventAttribute(Id="M018", Severity=DeviceEventSeverity.Success)]
	public sealed class EventLocateRecoveryDone : BaseEventDefectRecovery
	{
	}
 
 
  [DeviceEventAttribute(Id="E003")]
  public sealed class EventCannotWriteAtArbitraryLocation : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M019", Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventWriteAtArbitraryLocation : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M008", Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventNoMediumReported : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M005", Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventMediumChangeReported : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M006", Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventMediumPresentReported : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E014")]
  public sealed class EventDecompressionFailed : DeviceEvent
  {
  }
 
 
  public abstract class BaseEventMediaDriveScsiError : BaseEventMediaDriveError
  {
    /// <summary>
    /// {0} in Text receives MediaDriveError.
    /// </summary>
    internal unsafe override void Initialize(Notification* pNotification)
    {
      // Runs the inherited Initialize first, then formats Text.
      base.Initialize(pNotification);
      this.Text = String.Format(CultureInfo.CurrentCulture, Text, MediaDriveError);
    }
  } // class BaseEventMediaDriveScsiError
 
 
  [DeviceEventAttribute(Id="E002")]
  public sealed class EventMediaDriveError : BaseEventMediaDriveScsiError
  {
  }
 
 
  [DeviceEventAttribute(Id="W003")]
  public sealed class EventCheckWriteVerify : DeviceEvent
  {
  }
 
  [DeviceEventAttribute(Id="E015")]
  public sealed class EventInvalidMediumUri : BaseDeviceEventStringNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="E016")]
  public sealed class EventUnableToOpenMedium : BaseDeviceEventStringNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="M020", Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventSyncWriteCacheStarted : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M021", Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventSyncWriteCacheOk : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E017")]
  public sealed class EventSyncWriteCacheFailed : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E018")]
  public sealed class EventCryptoFailed : BaseDeviceEventNTStatus
  {
  }
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Internal)]
  public sealed class EventMediumUpdated : DeviceEvent
  {
  }
 
  [DeviceEventAttribute(Id="E019")]
  public sealed class EventUnableToParseMediaMap : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E020")]
  public sealed class EventUnableToAccessMediaMapFile : BaseDeviceEventStringNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="E021")]
  public sealed class EventUnableToLoadMediaMapFile : BaseDeviceEventStringNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="E022")]
  public sealed class EventUnableToUpdateInternalMediaMapFile : BaseDeviceEventStringNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="E023")]
  public sealed class EventUnableToLoadMediaMapMediaLockedInTapeDrives : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="W008")]
  public sealed class EventNoSecurityClientContext : BaseDeviceEventString
  {
  }
 
 
  [DeviceEventAttribute(Id="E024")]
  public sealed class EventUnableToImpersonate : BaseDeviceEventStringNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="M022", Severity=DeviceEventSeverity.Success)]
  public sealed class EventLoadedMediaMapFile : BaseDeviceEventString
  {
  }
 
 
  [DeviceEventAttribute(Id="E025")]
  public sealed class EventUnableToInsertMedium : BaseDeviceEventStringNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="E026")]
  public sealed class EventLockVolumeFailed : BaseDeviceEventStringNTStatus
  {
  }
 
 
  [DeviceEventAttribute(Id="E027")]
  public sealed class EventMediumUnusableReadOnly : BaseDeviceEventString
  {
  }
 
 
  [DeviceEventAttribute(Id="E028")]
  public sealed class EventMediumUnprepared : BaseDeviceEventString
  {
  }
 
 
  [DeviceEventAttribute(Id="E029")]
  public sealed class EventMediumDetectionError : BaseDeviceEventStringNTStatus
  {
  }
 
 
  public abstract class BaseEventDrivePerformance : DeviceEvent
  {
    /// <summary>
    /// The argument counts tenths of the base speed, so the whole part is value / 10 and the
    /// remainder is the single decimal digit.
    /// </summary>
    protected static String FormatMediumSpeed(UInt32 ulSpeed)
    {
      UInt32 whole = ulSpeed / 10;
      UInt32 tenths = ulSpeed - whole * 10;
      // A zero tenths digit is dropped: 40 gives "4x", 45 gives "4.5x", and 0 gives "0x".
      return (tenths == 0 ? String.Format(CultureInfo.InvariantCulture, "{0}x", whole)
                          : String.Format(CultureInfo.InvariantCulture, "{0}.{1}x", whole, tenths));
    } // FormatMediumSpeed(speed)
  }
 
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventDrivePerformanceMaximumSpeeds : BaseEventDrivePerformance
  {
  }
 
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventDrivePerformanceWriteSpeeds : BaseEventDrivePerformance
  {
  }
 
 
  public abstract class BaseEventDrivePerformanceSetSpeed : BaseEventDrivePerformance
  {
  }
 
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventDrivePerformanceSetReadSpeed : BaseEventDrivePerformanceSetSpeed
  {
  }
 
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventDrivePerformanceSetWriteSpeed : BaseEventDrivePerformanceSetSpeed
  {
  }
 
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventDrivePerformanceSetDefaultReadSpeed : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Severity = DeviceEventSeverity.Verbose)]
  public sealed class EventDrivePerformanceSetDefaultWriteSpeed : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="W009")]
  public sealed class EventUnableToSetMediumReadSpeed : BaseEventMediaDriveScsiError
  {
  }
 
 
  [DeviceEventAttribute(Id="W010")]
  public sealed class EventUnableToSetMediumWriteSpeed : BaseEventMediaDriveScsiError
  {
  }
 
 
  [DeviceEventAttribute(Id="M023")]
  public class EventSpareAreaInfo : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="W011")]
  public class EventSpareAreaChange : DeviceEvent
  {
  }
 
  [DeviceEventAttribute(Id="M024")]
  public sealed class EventReformatForDefectManagement : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M025")]
  public sealed class EventCloseTrackStarted : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="M026")]
  public sealed class EventCloseTrackOk : DeviceEvent
  {
  }
 
 
  [DeviceEventAttribute(Id="E030")]
  public sealed class EventCloseTrackFailed : DeviceEvent
  {
  }
 
} // namespace Firestreamer.Driver
#pragma warning restore 1591

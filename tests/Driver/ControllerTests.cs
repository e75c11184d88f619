/*
 * Exercises the Controller against one DeviceFixture that the xUnit class fixture shares across
 * this class, so library contents and recorded events carry from one test to the next. Tests that
 * wait for events first take EventCount and match only events raised after it, so events from
 * earlier tests are skipped. Several tests load maps into library 1 or 2 and overwrite what
 * earlier tests left there. The registry test removes the key it writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using CalnoVan.Win32;
using Firestreamer.Driver;
using Microsoft.Win32;
using Xunit;

namespace Firestreamer.Tests.Driver
{
	/// <summary>
	/// The controller against the stand-in device (default configuration: 2 libraries, 2 drives, 10 slots).
	/// </summary>
	public class ControllerTests : IClassFixture<DeviceFixture>
	{
		/// <summary>
		/// xUnit creates the fixture once and passes the same instance to the constructor of each
		/// test.
		/// </summary>
		readonly DeviceFixture Device;
		Controller Controller { get { return Device.Controller; } }

		public ControllerTests(DeviceFixture device)
		{
			Device = device;
		}

		/// <summary>
		/// The three entries sit in slot 1, in drive 2, and in S* with barcode '-'. The load test
		/// shows the S* entry placed in slot 2.
		/// </summary>
		const string ThreeMedia = "S1|ABC001|file:///tmp/ABC001.img*NEW*100\r\nD2|ABC002|file:///tmp/ABC002.img*RO\r\nS*|-|drive:///dev/sda\r\n";

		[Fact]
		public void ConnectReadsConfigurationAndNames()
		{
			Assert.True(Controller.IsDeviceAccessible);
			ChangerConfiguration configuration = Controller.ChangerConfiguration;
			Assert.Equal(2, configuration.LibraryCount);
			Assert.Equal(2, configuration.GetTapeDriveCount(2));
			Assert.Equal(10, configuration.GetStorageSlotCount(1));
			Assert.Contains("L1CHGR" + configuration.BaseSerialNumber, Controller.GetLibraryName(2));
			Assert.Equal("L0TD01" + configuration.BaseSerialNumber, Controller.GetTapeDriveSerialNumber(1, 2));
			Assert.Equal("1.0.0", Controller.GetDriverVersion().ToString());
		}

		[Fact]
		public void LoadGivesCurrentMapWithIdsAndEvent()
		{
			// Taking the count first means only events from this load are matched.
			int before = Device.EventCount;
			string file = Device.WriteFile("three.txt", ThreeMedia);
			Controller.ChangerLoadMediaFromFile(1, file);
			MediaMapCollection current = Controller.ChangerGetCurrentMediaMapAsCollection(1);
			// Sorting by medium id gives load order, with sequence numbers 0 to 2, and shows the
			// S* line placed in S2.
			current.SortByMediumId();
			Assert.Equal(new[] { "S1", "D2", "S2" }, current.Select(e => ChangerMedia.ToMediaMapString(e.ChangerElement, false)).ToArray());
			Assert.Equal(new[] { 0, 1, 2 }, current.Select(e => e.MediumId.MediumSequenceNumber).ToArray());
			Assert.True(current[2].MediumId.Valid);
			Assert.Equal(3, Controller.ChangerGetInitialMediaMapAsCollection(1).Count);
			EventLoadedMediaMapFile loaded = Device.WaitForEvent<EventLoadedMediaMapFile>(before);
			Assert.Equal("M022", loaded.Id);
			Assert.Equal(1, loaded.SourceLibraryNumber);
			Assert.Contains(file, loaded.Text);
			Assert.Equal(DeviceEventSeverity.Success, loaded.Severity);
		}

		[Fact]
		public void UnloadEmptiesTheLibrary()
		{
			Controller.ChangerLoadMediaFromString(2, ThreeMedia);
			Controller.ChangerLoadMediaFromFile(2, String.Empty);
			Assert.Empty(Controller.ChangerGetCurrentMediaMapAsCollection(2));
		}

		[Fact]
		public void RefusedMapGivesStatusText()
		{
			int before = Device.EventCount;
			string file = Device.WriteFile("bad.txt", "S1|A1|file:///tmp/a.img\r\nS99|A2|file:///tmp/b.img\r\n");
			DeviceIOException ex = Assert.Throws<DeviceIOException>(() => Controller.ChangerLoadMediaFromFile(1, file));
			Assert.Equal((int)CustomNTStatus.StatusMediaMapInvalidChangerElementNumber, ex.NTStatus);
			// The message is the resource text for the status, and the refusal event carries the
			// same text as NTStatusText.
			Assert.Equal(Controller.Resources.GetString("StatusMediaMapInvalidChangerElementNumber"), ex.Message);
			EventUnableToLoadMediaMapFile refused = Device.WaitForEvent<EventUnableToLoadMediaMapFile>(before);
			Assert.Contains("line 2", refused.Text);
			Assert.Equal(ex.Message, refused.NTStatusText);
		}

		[Fact]
		public void EntriesAreValidatedAgainstTheConfiguration()
		{
			MediaMapEntry entry = new MediaMapEntry("D3|ABC001|file:///tmp/ABC001.img");
			// Validate returns an empty string when the entry fits library 1. D3 fails because
			// there are 2 drives, and D2 passes.
			Assert.NotEqual(String.Empty, entry.Validate(1, Controller.ChangerConfiguration));
			entry.ChangerElementNumber = 2;
			Assert.Equal(String.Empty, entry.Validate(1, Controller.ChangerConfiguration));
		}

		[Fact]
		public void SettingsRoundTripAndReportChanges()
		{
			int before = Device.EventCount;
			Controller.DataCompression = DataCompression.AlwaysOff;
			Assert.Equal(DataCompression.AlwaysOff, Controller.DataCompression);
			// Both waits start from the same count, so each finds its own event whatever the order
			// of the two.
			Device.WaitForEvent<EventCompressionChanged>(before);
			Controller.BarcodePrefix = new BarcodePrefix { Text = "XY" };
			BarcodePrefix prefix = Controller.BarcodePrefix;
			Assert.Equal("XY", prefix.Text);
			// MaximumLength is the prefix length plus the counter digits: for XY, 2 +
			// BarcodeCounterLength.
			Assert.Equal(2 + Controller.ChangerConfiguration.BarcodeCounterLength, prefix.MaximumLength);
			Assert.Equal(DeviceEventSeverity.Internal, Device.WaitForEvent<EventBarcodePrefixChanged>(before).Severity);
			// Setting the prefix "x-" is refused with StatusInvalidBarcodePrefix.
			DeviceIOException ex = Assert.Throws<DeviceIOException>(() => Controller.BarcodePrefix = new BarcodePrefix { Text = "x-" });
			Assert.Equal((int)CustomNTStatus.StatusInvalidBarcodePrefix, ex.NTStatus);
		}

		[Fact]
		public void CreatedFileMediaTakeTheNextBarcodes()
		{
			// CreateFileMedium returns a bare file name in the given folder, and its counter
			// advances with each call: NEW000001.img, then NEW000002.img.
			string first = Controller.CreateFileMedium(1, Device.Folder, "NEW");
			string second = Controller.CreateFileMedium(1, Device.Folder, "NEW");
			Assert.True(File.Exists(Path.Combine(Device.Folder, first)));
			Assert.Equal("NEW000001.img", first);
			Assert.Equal("NEW000002.img", second);
		}

		[Fact]
		public void DriveMediaCandidatesHaveTheirProperties()
		{
			// With no candidates, the loop body never runs and nothing is checked.
			foreach(DriveMediumInfo candidate in Controller.GetDriveMediaCandidates())
			{
				Assert.NotEqual(MediaDriveType.None, candidate.MediaDriveType);
				Assert.False(String.IsNullOrEmpty(candidate.DevicePath));
				Assert.False(String.IsNullOrEmpty(candidate.DeviceFriendlyName));
				Assert.NotEmpty(candidate.DeviceHardwareIds);
				Assert.True(candidate.Present);
				// AccessName is set exactly for the usable candidates.
				Assert.True(candidate.Usable == (candidate.AccessName != null));
			}
		}

		[Fact]
		public void CachedNotificationsIncludeEarlierEvents()
		{
			Controller.ChangerLoadMediaFromString(2, ThreeMedia);
			// The load's event is the newest cached notification, and it names library 2.
			DeviceEvent cached = Controller.GetCachedDeviceNotifications().Last();
			Assert.IsType<EventLoadedMediaMapFile>(cached);
			Assert.Equal(2, cached.SourceLibraryNumber);
		}

		[Fact]
		public void DiagnosticLoggingWritesTheTraceFile()
		{
			string trace = Path.Combine(Device.Folder, "trace.etl");
			Controller.StartDiagnosticLogging(trace);
			Assert.True(Controller.IsDiagnosticLogging);
			// A driver call made while logging is on must appear in the trace, which is checked
			// for "ioctl".
			Controller.GetLicenseKeyInfo();
			Controller.StopDiagnosticLogging();
			Assert.False(Controller.IsDiagnosticLogging);
			Assert.Contains("ioctl", File.ReadAllText(trace));
		}

		[Fact]
		public void LicenseKeyIsRefused()
		{
			// A malformed key is refused, and no license key info is reported afterwards.
			DeviceIOException ex = Assert.Throws<DeviceIOException>(() => Controller.SetLicenseKey("--- Firestreamer License Key ---\r\nAAAA\r\n--- End ---"));
			Assert.Equal((int)CustomNTStatus.StatusLicenseKeyInvalid, ex.NTStatus);
			Assert.Null(Controller.GetLicenseKeyInfo());
		}

		[Fact]
		public void DeviceSecurityDescriptorReadsBack()
		{
			CommonSecurityDescriptor descriptor = Controller.GetDeviceFileSecurityDescriptor(SecurityInformation.DaclSecurityInformation);
			// An allow entry for Users is added to the DACL read from the device. Writing it and
			// reading it back must give the same access SDDL.
			descriptor.DiscretionaryAcl.AddAccess(AccessControlType.Allow, new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
				0x120089, InheritanceFlags.None, PropagationFlags.None);
			Controller.SetDeviceFileSecurityDescriptor(descriptor);
			Assert.Equal(descriptor.GetSddlForm(AccessControlSections.Access),
				Controller.GetDeviceFileSecurityDescriptor(SecurityInformation.DaclSecurityInformation).GetSddlForm(AccessControlSections.Access));
		}

		[Fact]
		public void RegistryDescriptorKeepsTheDefaultEntries()
		{
			// The DACL grants Users generic read only. Reading it back must still list Users plus
			// every entry of the default descriptor.
			CommonSecurityDescriptor descriptor = new CommonSecurityDescriptor(false, false, "D:(A;;GR;;;BU)");
			try
			{
				Controller.DeviceRegistrySecurityDescriptor = descriptor;
				SecurityIdentifier[] sids = Controller.DeviceRegistrySecurityDescriptor.DiscretionaryAcl.Cast<CommonAce>().Select(a => a.SecurityIdentifier).ToArray();
				Assert.Contains(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), sids);
				foreach(CommonAce ace in Controller.DeviceDefaultSecurityDescriptor.DiscretionaryAcl)
					Assert.Contains(ace.SecurityIdentifier, sids);
			}
			finally
			{
				// The setter writes under this service key, and deleting it keeps the setting from
				// outlasting the test.
				Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Services\FirestreamerChanger", false);
			}
		}

		[Fact]
		public void MediaMovesAndVolumeIdsReachTheController()
		{
			Controller.ChangerLoadMediaFromString(1, ThreeMedia);
			int before = Device.EventCount;
			// After ThreeMedia is loaded, S1 and D2 are occupied. Once the move, the medium first
			// by id is in tape drive 2 and the second is in element 1.
			Assert.StartsWith("OK", Device.DeviceControl("move 1 S1 D2"));
			EventMediaMoved moved = Device.WaitForEvent<EventMediaMoved>(before);
			MediaMapCollection current = Controller.ChangerGetCurrentMediaMapAsCollection(1);
			current.SortByMediumId();
			Assert.Equal(current[0].MediumId, moved.Medium1Id);
			Assert.Equal(current[1].MediumId, moved.Medium2Id);
			Assert.Equal(ChangerElementType.TapeDrive, moved.Medium1Element.ElementType);
			Assert.Equal(2, moved.Medium1Element.ElementNumber);
			Assert.Equal(1, moved.Medium2Element.ElementNumber);
			// The volume id set on drive 2 is reported as the barcode of the medium now there.
			Assert.StartsWith("OK", Device.DeviceControl("volid 1 D2 VOL001"));
			EventMediumVolumeIdChanged volumeId = Device.WaitForEvent<EventMediumVolumeIdChanged>(before);
			Assert.Equal(current[0].MediumId, volumeId.MediumId);
			Assert.Equal("VOL001", volumeId.MediumBarcode);
		}

		[Fact]
		public void RemovalAndArrivalReconnect()
		{
			// Only state changes recorded from here are compared: leave should add false and
			// arrive should add true.
			int before = Device.StateChanges.Count;
			Assert.StartsWith("OK", Device.DeviceControl("leave"));
			// Polls up to 100 times at 50 ms, about 5 seconds, until the controller sees the
			// removal.
			for(int n = 0; n < 100 && Controller.IsDeviceAccessible; ++n)
				System.Threading.Thread.Sleep(50);
			Assert.False(Controller.IsDeviceAccessible);
			// While the device is gone, reading a setting throws DeviceIOException.
			Assert.Throws<DeviceIOException>(() => Controller.DataCompression);
			Assert.StartsWith("OK", Device.DeviceControl("arrive"));
			for(int n = 0; n < 100 && !Controller.IsDeviceAccessible; ++n)
				System.Threading.Thread.Sleep(50);
			Assert.True(Controller.IsDeviceAccessible);
			Assert.Equal(new[] { false, true }, Device.StateChanges.Skip(before).ToArray());
		}
	}
}

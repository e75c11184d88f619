/*
 * Checks that an event's severity, event-log id and log entry type follow from its event type, and
 * that ToString renders one line starting with the local timestamp, with the id and numbered
 * details.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Firestreamer.Driver;
using Xunit;

namespace Firestreamer.Tests.Driver
{
	public class DeviceEventTests
	{
		[Fact]
		public void SeverityAndEventLogIdFollowTheId()
		{
			DeviceEvent error = new EventUnableToAccessFirestreamer(new Exception("gone"));
			Assert.Equal(DeviceEventSeverity.Error, error.Severity);
			Assert.Equal(30803, error.EventLogEventId);
			Assert.True(error.EventLog);
			// An error event built from an exception keeps the exception's message in Text.
			Assert.Contains("gone", error.Text);
			DeviceEvent loaded = new EventFirestreamerDriverLoaded("1.0.0", "2.0.0");
			Assert.Equal(DeviceEventSeverity.Information, loaded.Severity);
			Assert.Equal(10801, loaded.EventLogEventId);
			Assert.Equal(EventLogEntryType.Information, loaded.EventLogEntryType);
			Assert.True(loaded.EventLog);
		}

		[Fact]
		public void ToStringIsOneLine()
		{
			DeviceEvent deviceEvent = new EventUnableToLoadMediaIntoLibraries(new ReadOnlyCollection<string>(new[] { "first", "second" }));
			string line = deviceEvent.ToString();
			Assert.DoesNotContain("\n", line);
			Assert.StartsWith(((DateTime)deviceEvent.TimestampUtc).ToLocalTime().ToString(), line);
			Assert.Contains("E804", line);
			// List items appear numbered from 1, so the second item reads "#2: second".
			Assert.Contains("#2: second", line);
		}
	}
}

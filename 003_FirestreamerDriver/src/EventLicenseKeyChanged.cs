// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares a sealed device event with no members, tagged with Internal severity and no id.
	/// </summary>
	[DeviceEvent(Severity = DeviceEventSeverity.Internal)]
	public sealed class EventLicenseKeyChanged : DeviceEvent
	{
	}
}

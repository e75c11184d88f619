// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// The M029 id reports that formatting began; it pairs with the formatting outcome events.
	/// </summary>
	[DeviceEvent(Id = "M029")]
	public sealed class EventFormatStarted : DeviceEvent
	{
	}
}

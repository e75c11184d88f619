// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// The E032 id reports a failed format; ids must stay unique.
	/// </summary>
	[DeviceEvent(Id = "E032")]
	public sealed class EventFormatFailed : DeviceEvent
	{
	}
}

// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// The M031 id reports a completed format; keep it distinct from M029 and M030.
	/// </summary>
	[DeviceEvent(Id = "M031")]
	public sealed class EventFormatOk : DeviceEvent
	{
	}
}

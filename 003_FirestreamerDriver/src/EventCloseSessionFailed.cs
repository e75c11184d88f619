// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares a sealed device event with no members of its own, tagged with id E031.
	/// </summary>
	[DeviceEvent(Id = "E031")]
	public sealed class EventCloseSessionFailed : DeviceEvent
	{
	}
}

// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares a sealed device event with no members of its own, tagged with id M027.
	/// </summary>
	[DeviceEvent(Id = "M027")]
	public sealed class EventCloseSessionStarted : DeviceEvent
	{
	}
}

// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares a sealed device event with no members of its own, tagged with id M037.
	/// </summary>
	[DeviceEvent(Id = "M037")]
	public sealed class EventChangerMediaLocked : DeviceEvent
	{
	}
}

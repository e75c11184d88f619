// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares a sealed device event with no members of its own, tagged with id M038.
	/// </summary>
	[DeviceEvent(Id = "M038")]
	public sealed class EventChangerMediaUnlocked : DeviceEvent
	{
	}
}

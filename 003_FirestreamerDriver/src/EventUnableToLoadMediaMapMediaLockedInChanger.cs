// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares a sealed device event with no members of its own, tagged with id E035.
	/// </summary>
	[DeviceEvent(Id = "E035")]
	public sealed class EventUnableToLoadMediaMapMediaLockedInChanger : DeviceEvent
	{
	}
}

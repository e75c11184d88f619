// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares a sealed device event with no members of its own, tagged with id M030.
	/// </summary>
	[DeviceEvent(Id = "M030")]
	public sealed class EventBackgroundFormatStarted : DeviceEvent
	{
	}
}

// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// The M028 id marks a session that closed without error; ids must stay unique.
	/// </summary>
	[DeviceEvent(Id = "M028")]
	public sealed class EventCloseSessionOk : DeviceEvent
	{
	}
}

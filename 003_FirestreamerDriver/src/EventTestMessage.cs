// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares event M036, which adds nothing to BaseDeviceEventString beyond its attribute.
	/// </summary>
	[DeviceEvent(Id = "M036")]
	public sealed class EventTestMessage : BaseDeviceEventString
	{
	}
}

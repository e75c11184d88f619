// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares event M033, which adds nothing to BaseDeviceEventString beyond its attribute.
	/// </summary>
	[DeviceEvent(Id = "M033")]
	public sealed class EventCDRomInterfaceRemoved : BaseDeviceEventString
	{
	}
}

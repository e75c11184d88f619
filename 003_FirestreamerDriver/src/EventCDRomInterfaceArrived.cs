// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares event M032, which adds nothing to BaseDeviceEventString beyond its attribute.
	/// </summary>
	[DeviceEvent(Id = "M032")]
	public sealed class EventCDRomInterfaceArrived : BaseDeviceEventString
	{
	}
}

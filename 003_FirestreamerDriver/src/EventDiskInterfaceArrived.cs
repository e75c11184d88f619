// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares event M034, which adds nothing to BaseDeviceEventString beyond its attribute.
	/// </summary>
	[DeviceEvent(Id = "M034")]
	public sealed class EventDiskInterfaceArrived : BaseDeviceEventString
	{
	}
}

// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares event M035, which adds nothing to BaseDeviceEventString beyond its attribute.
	/// </summary>
	[DeviceEvent(Id = "M035")]
	public sealed class EventDiskInterfaceRemoved : BaseDeviceEventString
	{
	}
	
}

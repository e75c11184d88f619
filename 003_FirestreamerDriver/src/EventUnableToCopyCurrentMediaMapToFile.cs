// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares event E034, which adds nothing to BaseDeviceEventStringNTStatus beyond its
	/// attribute.
	/// </summary>
	[DeviceEvent(Id = "E034")]
	public sealed class EventUnableToCopyCurrentMediaMapToFile : BaseDeviceEventStringNTStatus
	{
	}
	
}

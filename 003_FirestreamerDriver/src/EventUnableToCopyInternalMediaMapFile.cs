// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares event E033, which adds nothing to BaseDeviceEventString2NTStatus beyond its
	/// attribute.
	/// </summary>
	[DeviceEvent(Id = "E033")]
	public sealed class EventUnableToCopyInternalMediaMapFile : BaseDeviceEventString2NTStatus
	{
	}
}

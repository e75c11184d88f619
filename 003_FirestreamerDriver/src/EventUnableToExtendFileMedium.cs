// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Declares event W012, which adds nothing to BaseDeviceEventNTStatus beyond its attribute.
	/// </summary>
	[DeviceEvent(Id = "W012")]
	public sealed class EventUnableToExtendFileMedium : BaseDeviceEventNTStatus
	{
	}
}

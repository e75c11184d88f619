using System;

namespace Firestreamer.Driver
{
	/// <summary>
	/// A source of device state changes and device events, with access to the controller behind it.
	/// </summary>
	public interface IDeviceNotify
	{
		Controller GetController();
		bool IsDeviceAccessible { get; }
		ChangerConfiguration ChangerConfiguration { get; }
		event EventHandler<DeviceStateChangedEventArgs> DeviceStateChanged;
		event EventHandler<DeviceEventReceivedEventArgs> DeviceEventReceived;
	}
}

/*
 * Base for user controls that react to device notifications. On load it subscribes its two virtual
 * handlers to IDeviceNotify's events, and on disposal it unsubscribes them, so subclasses only
 * override the handlers.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using CalnoVan;
using Firestreamer.Driver;

namespace Firestreamer.Controls
{
	/// <summary>
	/// Base class for user controls that receive device notifications.
	/// </summary>
	public class ControlBase : UserControl
	{
		/////////////
		// Methods //
		/////////////

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// IDeviceNotify must be assigned before the control loads. A null value means no
			// subscription, and a value assigned later is never subscribed.
			if (IDeviceNotify != null)
			{
				IDeviceNotify.DeviceStateChanged += DeviceStateChanged;
				IDeviceNotify.DeviceEventReceived += DeviceEventReceived;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribing uses the current IDeviceNotify, so it should not be replaced after
			// load.
			if (disposing && IDeviceNotify != null)
			{
				IDeviceNotify.DeviceStateChanged -= DeviceStateChanged;
				IDeviceNotify.DeviceEventReceived -= DeviceEventReceived;
			}
			base.Dispose(disposing);
		}

		protected virtual void DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
		{
		}

		protected virtual void DeviceEventReceived(object sender, DeviceEventReceivedEventArgs e)
		{
		}

		/// <summary>
		/// Gets the <see cref="ResourceManager"/> from <see cref="Resources"/>.
		/// </summary>
		public static ResourceManager ResourceManager
		{
			get { return Resources.ResourceManager; }
		}

		///////////////
		// Variables //
		///////////////

		private IDeviceNotify _IDeviceNotify;

		//////////////
		// Property //
		//////////////

		public IDeviceNotify IDeviceNotify
		{
			get { return _IDeviceNotify; }
			set { _IDeviceNotify = value; }
		}

	} // ControlBase

} // Firestreamer.Controls

/*
 * Keeps a filtered, size-limited list of device events for a grid to bind to. The constructor
 * subscribes to the notifier's state and event notifications and loads the controller's cached
 * events, and each device arrival clears and reloads that list. Live events pass a severity filter
 * and a serial-number check before being added. Each item added through this source trims the
 * oldest items past MaxCachedEventsCount. Dispose removes both subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Firestreamer.Controls
{
	public class ActivityBindingSource : BindingSource
	{
		public int MaxCachedEventsCount
		{
			get { return _MaxCachedEventsCount; }
			set { _MaxCachedEventsCount = value; }
		}
		/// <summary>
		/// Upper bound enforced in OnListChanged; with 0, each add through this source empties the
		/// list again.
		/// </summary>
		private int _MaxCachedEventsCount = 10000;

		public bool Verbose
		{
			get { return _Verbose; }
			set { _Verbose = value; }
		}
		/// <summary>
		/// Only decides whether Verbose-severity events are accepted from now on; events already in
		/// the list are not re-filtered.
		/// </summary>
		private bool _Verbose = false;

		public Driver.IDeviceNotify IDeviceNotify
		{
			get { return _IDeviceNotify; }
		}
		private Driver.IDeviceNotify _IDeviceNotify = null;

		private Driver.DeviceEventCollection EventCollection = new Driver.DeviceEventCollection();

		private Timer TestTimer = null;

		public ActivityBindingSource(Driver.IDeviceNotify notifications)
		{
			if (notifications == null)
			{
				throw new ArgumentNullException("notifications");
			}
			this._IDeviceNotify = notifications;
			this._IDeviceNotify.DeviceStateChanged += this.DeviceStateChanged;
			this._IDeviceNotify.DeviceEventReceived += this.DeviceEventReceived;
			this.ClearAndReadCachedEvents();
			if (Driver.Controller.DevelopmentMode)
			{
				// Adds a test event each second through Add, which goes through the trim in
				// OnListChanged.
				this.TestTimer = new Timer();
				this.TestTimer.Interval = 1000;
				this.TestTimer.Tick += this.TestTimer_Tick;
				this.TestTimer.Start();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.TestTimer != null)
				{
					this.TestTimer.Stop();
					this.TestTimer.Dispose();
					this.TestTimer = null;
				}
				// Unsubscribing stops the notifier from calling into this source after disposal.
				this._IDeviceNotify.DeviceStateChanged -= this.DeviceStateChanged;
				this._IDeviceNotify.DeviceEventReceived -= this.DeviceEventReceived;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Binding to the bare type first detaches the source while the collection is cleared.
		/// Cached events are then added to the collection directly, and ResetBindings(false) tells
		/// bound controls to re-read the whole list.
		/// </summary>
		private void ClearAndReadCachedEvents()
		{
			this.DataSource = typeof(Driver.DeviceEventCollection);
			this.EventCollection.Clear();
			// Mono takes the item type of a list that has items from its first item; bound while
			// empty, the collection's item type is DeviceEvent, so any event can be added later.
			this.DataSource = this.EventCollection;
			if ((this.IDeviceNotify != null) && this.IDeviceNotify.IsDeviceAccessible)
			{
				try
				{
					Collection<Driver.DeviceEvent> deviceEvents = this.IDeviceNotify.GetController().GetCachedDeviceNotifications();
					foreach(Driver.DeviceEvent deviceEvent in deviceEvents)
					{
						if (this.ShouldDisplayEvent(deviceEvent))
						{
							this.EventCollection.Add(deviceEvent);
						}
					}
				}
				catch (Exception)
				{
					// Any failure while reading discards the partial load and leaves the list
					// empty.
					this.EventCollection.Clear();
				}
			}
			this.ResetBindings(false);
		}

		private void DeviceStateChanged(object sender, Driver.DeviceStateChangedEventArgs e)
		{
			if (e.DeviceArrived)
			{
				this.ClearAndReadCachedEvents();
			}
		}

		private void DeviceEventReceived(object sender, Driver.DeviceEventReceivedEventArgs e)
		{
			if (this.ShouldDisplayEvent(e.DeviceEvent))
			{
				bool addNewEvent = true;
				// Scans back to the newest item with a valid serial number and adds the event only
				// if its own serial is greater. Example: the last numbered item is 41, so an
				// incoming 42 is added and an incoming 41 or 40 is dropped. Events without a valid
				// serial are added, as are events when no item has one.
				if (e.DeviceEvent.DeviceSerialNumber != Driver.DeviceEvent.InvalidSerialNumber)
				{
					for (int i = this.EventCollection.Count - 1; i >= 0; i--)
					{
						long serialNumber = this.EventCollection[i].DeviceSerialNumber;
						if (serialNumber != Driver.DeviceEvent.InvalidSerialNumber)
						{
							if (serialNumber < e.DeviceEvent.DeviceSerialNumber)
							{
								break;
							}
							addNewEvent = false;
							break;
						}
					}
				}
				if (addNewEvent)
				{
					this.Add(e.DeviceEvent);
				}
			}
		}

		protected override void OnListChanged(ListChangedEventArgs e)
		{
			base.OnListChanged(e);
			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				// RemoveAt raises ItemDeleted rather than ItemAdded, so this loop does not
				// re-enter itself; index 0 holds the oldest event.
				while (this.Count > this.MaxCachedEventsCount)
				{
					this.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Severities not listed here are rejected.
		/// </summary>
		protected bool ShouldDisplayEvent(Driver.DeviceEvent deviceEvent)
		{
			switch (deviceEvent.Severity)
			{
			case Driver.DeviceEventSeverity.Information:
			case Driver.DeviceEventSeverity.Success:
			case Driver.DeviceEventSeverity.Warning:
			case Driver.DeviceEventSeverity.Error:
            case Driver.DeviceEventSeverity.Critical:
                return true;
			case Driver.DeviceEventSeverity.Verbose:
                return this.Verbose;
			}
			return false;
		} 

		void TestTimer_Tick(object sender, EventArgs e)
		{
			this.Add(new Driver.EventFirestreamerDriverUnloaded());
		}
	}
}

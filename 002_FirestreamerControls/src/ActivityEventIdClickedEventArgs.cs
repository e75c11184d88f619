/*
 * Carries the text of a clicked event Id cell, unchanged, to EventIdClicked subscribers.
 */
using System;

namespace Firestreamer.Controls
{
	public class ActivityEventIdClickedEventArgs : EventArgs
	{
		public string DeviceEventId
		{
			get { return this._DeviceEventId; }
		}
		private string _DeviceEventId;

		public ActivityEventIdClickedEventArgs(string deviceEventId)
		{
			this._DeviceEventId = deviceEventId;
		}
	}
}

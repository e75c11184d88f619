// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Internal event with no id; it exposes which medium had its Volume Id changed.
	/// </summary>
	[DeviceEvent(Severity = DeviceEventSeverity.Internal)]
	public sealed partial class EventMediumVolumeIdChanged : DeviceEvent
	{
		private MediumId _MediumId;
		/// <summary>
		/// This may hold no barcode when the medium lacks one.
		/// </summary>
		private string _MediumBarcode;
		
		/// <summary>
		/// Medium id whose Volume Id is being changed.
		/// </summary>
		public MediumId MediumId
		{
			get { return _MediumId; }
		}
		
		/// <summary>
		/// Medium barcode whose Volume Id is being changed, if any.
		/// </summary>
		public string MediumBarcode
		{
			get { return _MediumBarcode; }
		}
	}
}

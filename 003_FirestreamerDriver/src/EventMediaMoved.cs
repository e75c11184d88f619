// ReSharper disable InconsistentNaming

namespace Firestreamer.Driver
{
	/// <summary>
	/// Internal event for a move of two media; each array pairs index 0 with the source and index 1
	/// with the destination.
	/// </summary>
	[DeviceEvent(Severity = DeviceEventSeverity.Internal)]
	public sealed partial class EventMediaMoved : DeviceEvent
	{
		private MediumId[] _MediaIds;
		private ChangerElement[] _ChangerElements;
		
		/// <summary>
		/// Id of the source medium whose changer address has changed.
		/// </summary>
		public MediumId Medium1Id
		{
			// Index 0 is the source; this throws if the array holds fewer than one entry.
			get { return _MediaIds[0]; }
		}
		
		/// <summary>
		/// Id of the destination medium whose changer address has changed.
		/// </summary>
		public MediumId Medium2Id
		{
			// Index 1 is the destination; both arrays must hold at least two entries.
			get { return _MediaIds[1]; }
		}
		
		/// <summary>
		/// New changer address of the source medium.
		/// </summary>
		public ChangerElement Medium1Element
		{
			get { return _ChangerElements[0];}
		}
		
		/// <summary>
		/// New changer address of the destination medium.
		/// </summary>
		public ChangerElement Medium2Element
		{
			get { return _ChangerElements[1];}
		}
	}
}

namespace Firestreamer.MmcSnapIn
{
	/// <summary>
	/// Various types of resource image
	/// </summary>
	public enum ResourceImageType {
		/// <summary>
		/// None marks an alias member or a member with no image, and loads nothing.
		/// </summary>
		None = 0,
		ControllerInvariantResourcesIcon = 1,
		/// <summary>
		/// Loads the image from its own PNG resource, not from an icon.
		/// </summary>
		ControllerInvariantResourcesSeparatePng = 2
	}
}

namespace Firestreamer.MmcSnapIn
{
	/// <summary>
	/// Interface for objects which have a weight associated with them.  The
	/// weight is used for sorting.
	/// </summary>
	public interface INodeWeight
	{
		/// <summary>
		/// Gets the weight of the node.
		/// </summary>
		/// <value>The weight of the node.</value>
		/// <remarks>
		/// The weight is used in the <see cref="NodeWeightComparer"/> class to
		/// sort objects. It is used in lieu of explicit weights for objects to
		/// be automatically inserted into a NodeCollection before a certain
		/// point. If the object does not have an explicit weight, it will
		/// inherit the weight of the node it is positioned before in the collection.
		/// </remarks>
		int NodeWeight {get;}
	}
}

/*
 * Defines the Media scope node: its names, images, help topic and one form view pairing MediaView
 * with MediaViewControl. Its NodeWeight sets its place among the root's children.
 */
namespace Firestreamer.MmcSnapIn
{
	using System.Windows.Forms;
	using System.ComponentModel;

	using Microsoft.ManagementConsole;
	using Microsoft.ManagementConsole.Advanced;

	using CalnoVan;

	using Firestreamer.Controls;
	using Firestreamer.Driver;

	[NodeType("{E31855ED-A9CD-4738-9F22-A9FEAB1732CB}")]
	internal class MediaScopeNode : ScopeNode, INodeWeight
	{
		public MediaScopeNode()
			: base(true)
		{
			LanguageIndependentName = "Media";
			DisplayName = Resources.MediaScopeNodeName;

			ImageIndex = (int)ResourceImageIndex.MediaScopeNode;
			SelectedImageIndex = (int)ResourceImageIndex.MediaScopeNodeSelected;

			HelpTopic = HelpTopics.MediaScopeNode;

			FormViewDescription formViewDescription = new FormViewDescription();
			formViewDescription.DisplayName = Resources.MediaScopeNodeName;
			formViewDescription.ViewType = typeof(MediaView);
			formViewDescription.ControlType = typeof(MediaViewControl);
			ViewDescriptions.Add(formViewDescription);
			// The single form view, at index 0, is the default.
			ViewDescriptions.DefaultIndex = 0;
		}

		/// <summary>
		/// The weight is the ordering key used by AddChildNode. Nodes with lower weights sit above this
		/// one under the root.
		/// </summary>
		public int NodeWeight
		{
			get
			{
				return ScopeNodeWeight.Media;
			}
		}
	}
}

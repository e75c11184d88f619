/*
 * Defines the activity log node in the snap-in's scope tree. The constructor sets its invariant
 * and localized names, icons and help topic, and registers one form view that pairs ActivityView
 * with ActivityViewControl, while NodeWeight returns a fixed value from ScopeNodeWeight.
 */
using Microsoft.ManagementConsole;

namespace Firestreamer.MmcSnapIn {
    [NodeType("{3B19B2B0-E7EB-4E98-9D75-397023EB58D3}")]
    internal class ActivityScopeNode : ScopeNode, INodeWeight {
        public ActivityScopeNode()
            : base(true) {
            LanguageIndependentName = "Activity Log";
            DisplayName = Resources.ActivityScopeNodeName;
            ImageIndex = (int)ResourceImageIndex.ActivityScopeNode;
            SelectedImageIndex = (int)ResourceImageIndex.ActivityScopeNodeSelected;
            HelpTopic = HelpTopics.ActivityScopeNode;
            FormViewDescription viewDescription = new FormViewDescription {
                DisplayName = Resources.ActivityScopeNodeName,
                ViewType = typeof(ActivityView),
                ControlType = typeof(ActivityViewControl),
            };
            ViewDescriptions.Add(viewDescription);
            // There is only one view description, so index 0 makes it the view MMC opens when the
            // node is selected.
            ViewDescriptions.DefaultIndex = 0;
        }

        #region INodeWeight Members

        public int NodeWeight {
            get { return ScopeNodeWeight.Activity; }
        }

        #endregion

    }

}

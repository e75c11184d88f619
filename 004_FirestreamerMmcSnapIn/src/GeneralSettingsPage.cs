/*
 * Property page for the root node's general settings. It hosts a GeneralSettingsPageControl that
 * is built with a reference back to this page, through which the control can reach the root node
 * via ScopeNode.
 */
using System.Windows.Forms;

using Microsoft.ManagementConsole;

namespace Firestreamer.MmcSnapIn {
    public sealed class GeneralSettingsPage : PropertyPage {

        private GeneralSettingsPageControl PageControl;

        private RootScopeNode _ScopeNode;
        public RootScopeNode ScopeNode {
            get { return _ScopeNode; }
        }

        public GeneralSettingsPage(RootScopeNode scopeNode) {
            _ScopeNode = scopeNode;
            base.Title = Resources.GeneralSettingsPageTitle;
            base.HelpTopic = HelpTopics.GeneralSettingsPage;
            PageControl = new GeneralSettingsPageControl(this);
            Control = PageControl;
        }

        protected override void OnInitialize() {
            base.OnInitialize();
        }

        protected override bool OnApply() {
            // A page with no changes succeeds without calling the control, and OK follows the same
            // path through OnApply.
            return this.Dirty ? PageControl.Apply() : true;
        }

        protected override bool OnOK() {
            return this.OnApply();
        }

    }

}

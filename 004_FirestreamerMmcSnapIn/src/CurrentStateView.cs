using System.Windows.Forms;

using Firestreamer.Controls;

using Microsoft.ManagementConsole;

namespace Firestreamer.MmcSnapIn {
    /// <summary>Presents the current state of the libraries in the result pane. Derives from
    /// Microsoft.ManagementConsole.FormView.</summary>
    public class CurrentStateView : FormView {

        /// <summary>Retrieves the form view's user interface.</summary>
        private CurrentStateViewControl ViewControl;

        /// <summary>Constructor - set the description bar text.</summary>
        public CurrentStateView() {
            // Form view for the current state node; the control does the work.
            this.DescriptionBarText = Resources.CurrentStateViewDescription;
        }

        /// <summary>Set the designer generated user control to the form view.</summary>
        /// <param name="status">Passes progress information for asynchronous methods.</param>
        protected override void OnInitialize(AsyncStatus status) {
            base.OnInitialize(status);
            this.ViewControl = (CurrentStateViewControl)this.Control;
        }

        /// <summary>Execute any logic for bringing the form view into focus.</summary>
        protected override void OnShow() {
            base.OnShow();
            CurrentStateScopeNode scopeNode = this.ScopeNode as CurrentStateScopeNode;
            // Subscribes only while shown, so Refresh reaches only a visible view. OnHide must
            // remove the same handler, or the node keeps a hidden view alive and refreshes it.
            scopeNode.RefreshAction += CurrentStateScopeNode_RefreshAction;
        }

        /// <summary>Execute any logic for taking the form view out of focus.</summary>
        protected override void OnHide() {
            base.OnHide();
            CurrentStateScopeNode scopeNode = this.ScopeNode as CurrentStateScopeNode;
            scopeNode.RefreshAction -= CurrentStateScopeNode_RefreshAction;
        }

        private void CurrentStateScopeNode_RefreshAction(object sender, ActionEventArgs e) {
            this.ViewControl.RefreshView();
        }

    }



}

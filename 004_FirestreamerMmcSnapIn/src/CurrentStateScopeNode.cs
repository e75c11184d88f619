/*
 * Defines the current state node of the scope tree with one form view, CurrentStateView over
 * CurrentStateViewControl, and turns MMC's Refresh verb into a RefreshAction event.
 * CurrentStateView subscribes while it is shown and unsubscribes when hidden, so a refresh reaches
 * the view control only while the view is displayed.
 */
using System;
using System.Runtime.CompilerServices;

using Microsoft.ManagementConsole;

namespace Firestreamer.MmcSnapIn {
    [NodeType("{BA9359FA-7384-4D16-81C1-93557515CF86}")]
    internal class CurrentStateScopeNode : ScopeNode, INodeWeight {

        public CurrentStateScopeNode()
            : base(true) {
            LanguageIndependentName = "Current State";
            DisplayName = Resources.CurrentStateScopeNodeName;
            ImageIndex = (int)ResourceImageIndex.CurrentStateScopeNode;
            SelectedImageIndex = (int)ResourceImageIndex.CurrentStateScopeNodeSelected;
            HelpTopic = HelpTopics.CurrentStateScopeNode;
            // Enabling the Refresh verb is what makes MMC call OnRefresh below.
            this.EnabledStandardVerbs = StandardVerbs.Refresh;
            FormViewDescription viewDescription = new FormViewDescription {
                DisplayName = Resources.CurrentStateScopeNodeName,
                ViewType = typeof(CurrentStateView),
                ControlType = typeof(CurrentStateViewControl),
            };
            this.ViewDescriptions.Add(viewDescription);
            this.ViewDescriptions.DefaultIndex = 0;
        }

        #region INodeWeight Members

        public int NodeWeight {
            get { return ScopeNodeWeight.CurrentState; }
        }

        #endregion

        private EventHandler<ActionEventArgs> _RefreshAction;
        public event EventHandler<ActionEventArgs> RefreshAction {
            // Add and remove lock on the node instance, so subscriptions made from the view's show
            // and hide cannot interleave.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _RefreshAction += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _RefreshAction -= value; }
        }

        /// <summary>
        /// With no subscriber, a refresh does nothing. Otherwise each handler gets a null action
        /// together with MMC's status object.
        /// </summary>
        protected override void OnRefresh(AsyncStatus status) {
            if (_RefreshAction != null)
                _RefreshAction(this, new ActionEventArgs(null, status));
        }

    }


}

/*
 * Hosts an ActivityControl in an MMC form view and binds it to the snap-in's shared activity
 * binding source. It also keeps the view's Copy All and Copy Selected actions in step with what
 * the control can copy. Initialize must run before UpdateActions, because UpdateActions reaches
 * the actions pane through View. After that, the control's change events re-run UpdateActions, and
 * the two action handlers pass MMC's status object on to the control.
 */
using System.Windows.Forms;

using Firestreamer.Controls;

using Microsoft.ManagementConsole;

namespace Firestreamer.MmcSnapIn {

    public sealed class ActivityViewControl : UserControl, IFormViewControl {
        
        private ActivityView View;
        private System.ComponentModel.IContainer components;
        private ActivityControl ActivityControl;

        public ActivityViewControl() {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
        }

        void IFormViewControl.Initialize(FormView view) {
            this.View = (ActivityView)view;
            FirestreamerSnapIn snapIn = this.View.SnapIn as FirestreamerSnapIn;
            this.ActivityControl.ActivityBindingSource = snapIn.ActivityBindingSource;
        }

        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);
            this.UpdateActions();
        }

        private void ActivityControl_CanCopyAllChanged(object sender, System.EventArgs e) {
            this.UpdateActions();
        }

        private void ActivityControl_CanCopySelectedChanged(object sender, System.EventArgs e) {
            this.UpdateActions();
        }

        public bool CopyAllAction(SyncActionEventArgs e) {
            return this.ActivityControl.CopyAll(e.Status);
        }

        public bool CopySelectedAction(SyncActionEventArgs e) {
            return this.ActivityControl.CopySelected(e.Status);
        }

        /// <summary>
        /// Checks both flags on every call and adds or removes each action on its own, so a change
        /// event for either flag brings both actions back in line.
        /// </summary>
        private void UpdateActions() {
            if (this.ActivityControl.CanCopyAll)
                MmcUtl.AddActionsPaneItem(this.View.ActionsPaneItems, this.View.CopyAllAction);
            else
                MmcUtl.RemoveActionsPaneItem(this.View.ActionsPaneItems, this.View.CopyAllAction);

            if (this.ActivityControl.CanCopySelected)
                MmcUtl.AddActionsPaneItem(this.View.ActionsPaneItems, this.View.CopySelectedAction);
            else
                MmcUtl.RemoveActionsPaneItem(this.View.ActionsPaneItems, this.View.CopySelectedAction);
        }

        /// <summary>
        /// Opens the messages help topic at an anchor named by the event id. For example, an id of
        /// 42 gives HelpTopics.Messages followed by "#42".
        /// </summary>
        private void ActivityControl_EventIdClicked(object sender, ActivityEventIdClickedEventArgs e) {
            this.View.SnapIn.ShowHelpTopic(HelpTopics.Messages + "#" + e.DeviceEventId);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityViewControl));
            this.ActivityControl = new ActivityControl();
            this.SuspendLayout();
            // 
            // ActivityControl
            // 
            this.ActivityControl.ActivityBindingSource = null;
            resources.ApplyResources(this.ActivityControl, "ActivityControl");
            this.ActivityControl.Name = "ActivityControl";
            this.ActivityControl.CanCopySelectedChanged += this.ActivityControl_CanCopySelectedChanged;
            this.ActivityControl.EventIdClicked += this.ActivityControl_EventIdClicked;
            this.ActivityControl.CanCopyAllChanged += this.ActivityControl_CanCopyAllChanged;
            // 
            // ActivityViewControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.ActivityControl);
            this.MinimumSize = new System.Drawing.Size(110, 110);
            this.Name = "ActivityViewControl";
            this.ResumeLayout(false);
        }

    }

}

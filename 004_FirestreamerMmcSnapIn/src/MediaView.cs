/*
 * Offers three media commands in the media page's actions pane: loading a media map from a file,
 * unloading, and opening the media map editor. The constructor builds each Action once and hooks
 * its Triggered handler. OnInitialize then captures the hosting control and the snap-in's device
 * interface, which the handlers rely on. Load and unload both ask for confirmation, with No as the
 * default, then call the controller for the library the control currently shows, and any exception
 * becomes an error box. MediaViewControl decides when the actions appear in the pane, reading them
 * through the three read-only properties.
 */
using Microsoft.ManagementConsole;
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using Firestreamer.Driver;
using Firestreamer.Controls;
using CalnoVan;
using Controller = Firestreamer.Driver.Controller;
using Action = Microsoft.ManagementConsole.Action;

namespace Firestreamer.MmcSnapIn
{
    /// <summary>
    /// Form view for the media page; owns the three actions, whose order in the actions pane comes
    /// from their weight.
    /// </summary>
    public class MediaView : Microsoft.ManagementConsole.FormView
    {
        /// <summary>
        /// Set in OnInitialize; supplies the library number and the owner window for every dialog.
        /// </summary>
        private MediaViewControl ViewControl;
        /// <summary>
        /// The snap-in viewed as IDeviceNotify, or null if it does not implement it; every
        /// controller call goes through it.
        /// </summary>
        private IDeviceNotify IDeviceNotify;
        private Action _LoadFromFileAction;
        private Action _UnloadAction;
        private Action _EditAction;

        public Action LoadFromFileAction {get {return this._LoadFromFileAction;}}
        public Action UnloadAction {get {return this._UnloadAction;}}
        public Action EditAction {get {return this._EditAction;}}

        /// <summary>
        /// The weights MediaEdit, MediaLoadFromFile and MediaUnload place Edit, Load and Unload in
        /// that order when MmcUtl inserts them.
        /// </summary>
        public MediaView()
        {
            this.DescriptionBarText = Resources.MediaViewDescription;

            // Load from file
            this._LoadFromFileAction = new Action(
                Resources.MediaViewLoadFromFileActionName,
                Resources.MediaViewLoadFromFileActionDescription,
                (int) ResourceImageIndex.Open,
                ActionsPaneItemWeight.MediaLoadFromFile);

            this._LoadFromFileAction.Triggered += new Action.ActionEventHandler(this.LoadFromFileAction_Triggered);

            // Unload
            this._UnloadAction = new Action(
                Resources.MediaViewUnloadActionName,
                Resources.MediaViewUnloadActionDescription,
                (int) ResourceImageIndex.MediaUnload,
                ActionsPaneItemWeight.MediaUnload);

            this._UnloadAction.Triggered += new Action.ActionEventHandler(this.UnloadAction_Triggered);

            // Edit
            this._EditAction = new Action(
                Resources.MediaViewEditActionName,
                Resources.MediaViewEditActionDescription,
                (int) ResourceImageIndex.Edit,
                ActionsPaneItemWeight.MediaEdit);

            this._EditAction.Triggered += new Action.ActionEventHandler(this.EditAction_Triggered);
        }

        /// <summary>
        /// The handlers read ViewControl and IDeviceNotify without null checks, so both are
        /// captured here after the base initialization; Control is cast directly, so any other
        /// control type throws InvalidCastException.
        /// </summary>
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize (status);

            this.ViewControl = (MediaViewControl) this.Control;
            this.IDeviceNotify = this.SnapIn as IDeviceNotify;
        }

        private void LoadFromFileAction_Triggered(object sender, ActionEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Opens in the directory saved after the previous pick; RestoreDirectory puts the
            // process working directory back after the dialog closes.
            openFileDialog.InitialDirectory = RegistrySettings.MediaMapDirectory.StringValue;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = Controller.Resources.GetString("MediaMapFileFilter");
            openFileDialog.DefaultExt = Controller.InvariantResources.GetString("MediaMapFileExtension");
            openFileDialog.Title = string.Format(CultureInfo.CurrentCulture, Resources.MediaViewLoadFromFileOpenFileTitle, this.ViewControl.LibraryNumber);
            DialogResult openFileResult = openFileDialog.ShowDialog(this.ViewControl);
            // Cancelling or closing the dialog ends here with nothing saved or loaded.
            if (openFileResult != DialogResult.OK)
                return;

            // The trimmed path is used both for the saved directory and the controller call; the
            // directory is stored before confirmation, so it is kept even when the user then
            // answers No.
            string fileName = openFileDialog.FileName.Trim();
            // Remember the directory name for the next time
            RegistrySettings.MediaMapDirectory.StringValue = System.IO.Path.GetDirectoryName(fileName);

            // MessageBoxDefaultButton.Button2 makes No the default, so pressing Enter does not
            // load.
            DialogResult confirmResult = RtlReading.MessageBox(this.ViewControl, Controller.GetLoadActionConfirmationText(true, this.ViewControl.LibraryNumber),
                Controller.Resources.GetString("LoadMediaDialogTitle"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (confirmResult != DialogResult.Yes)
                return;

            // Any exception from the controller is caught below and reported with the file name,
            // library number and message; nothing is rethrown.
            try
            {
                this.IDeviceNotify.GetController().ChangerLoadMediaFromFile(this.ViewControl.LibraryNumber, fileName);
            }
            catch (Exception ex)
            {
                string error = string.Format(CultureInfo.CurrentCulture, Resources.UnableToLoadMediaFromFile,
                    fileName, this.ViewControl.LibraryNumber, ex.Message);
                RtlReading.MessageBox(this.ViewControl, error,
                    Controller.Resources.GetString("LoadMediaDialogTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UnloadAction_Triggered(object sender, ActionEventArgs e)
        {
            // Same confirmation text builder as loading, but with false as the first argument
            // where loading passes true; No is again the default.
            DialogResult confirmResult = RtlReading.MessageBox(this.ViewControl, Controller.GetLoadActionConfirmationText(false, this.ViewControl.LibraryNumber),
                Controller.Resources.GetString("UnloadMediaDialogTitle"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (confirmResult != DialogResult.Yes)
                return;

            try
            {
                // Unloading goes through the same controller call as loading, with an empty string
                // in place of a file path.
                this.IDeviceNotify.GetController().ChangerLoadMediaFromFile(this.ViewControl.LibraryNumber, string.Empty);
            }
            catch (Exception ex)
            {
                string error = string.Format(CultureInfo.CurrentCulture, Resources.UnableToUnloadMedia,
                    this.ViewControl.LibraryNumber, ex.Message);
                RtlReading.MessageBox(this.ViewControl, error,
                    Controller.Resources.GetString("UnloadMediaDialogTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void EditAction_Triggered(object sender, ActionEventArgs e)
        {
            // When this returns true the method stops before creating a second editor or wait
            // dialog.
            bool alreadyActivated = SingletonModelessForm.ActivateExistingInstance(typeof(MediaMapEditorForm));
            if (alreadyActivated)
                return;

            // The wait dialog is handed to the editor and lives as long as it: the Disposed
            // handler below disposes it when the editor is disposed.
            NWaitDialog waitDialog = new NWaitDialog();
            MediaMapEditorForm editorForm = new MediaMapEditorForm(this.ViewControl.LibraryNumber, this.IDeviceNotify, waitDialog);
            // Each help request from the editor or its two sub-forms opens its own help topic and
            // marks the event handled.
            editorForm.HelpRequested += delegate (object _sender, HelpEventArgs hlpevent)
            {
                this.SnapIn.ShowHelpTopic(HelpTopics.MediaMapEditorForm);
                hlpevent.Handled = true;
            };
            editorForm.CreateFileMediaHelpRequested += delegate (object _sender, HelpEventArgs hlpevent)
            {
                this.SnapIn.ShowHelpTopic(HelpTopics.CreateFileMediaForm);
                hlpevent.Handled = true;
            };
            editorForm.AddDriveMediaMediaHelpRequested += delegate(object _sender, HelpEventArgs hlpevent)
            {
                this.SnapIn.ShowHelpTopic(HelpTopics.AddDriveMediaForm);
                hlpevent.Handled = true;
            };
            editorForm.Disposed += delegate(object _sender, EventArgs _e)
            {
                waitDialog.Dispose();
            };
            this.SnapIn.Console.Show(editorForm);
        }
    }
}

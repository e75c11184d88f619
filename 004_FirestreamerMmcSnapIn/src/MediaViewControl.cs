/*
 * Shows the initial media map of the library chosen in the embedded library list and keeps the
 * media page's actions in step with that choice. Initialize wires the snap-in into this control
 * and the list; OnLoad then sets the actions and loads the map. A change of library re-evaluates
 * the actions and reloads the map only if the shown map belongs to another library. A device event
 * reporting a loaded media map file for the shown library also reloads it. Load failures appear as
 * an error icon next to the map label.
 */
using Microsoft.ManagementConsole;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Firestreamer.Driver;
using Controller = Firestreamer.Driver.Controller;
using Firestreamer.Controls;

namespace Firestreamer.MmcSnapIn
{
	public sealed class MediaViewControl : ControlBase, Microsoft.ManagementConsole.IFormViewControl
	{
        private MediaView View;
        /// <summary>
        /// Library whose map is shown, or 0 when none is loaded or the last load failed; compared
        /// against LibraryNumber to skip needless reloads.
        /// </summary>
        private int MediaMapLibraryNumber;

        public int LibraryNumber {get {return this.LibraryListControl.LibraryNumber;}}

		public MediaViewControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            this.Dock = DockStyle.Fill;
		}

        /// <summary>
        /// The view must be a MediaView or the cast throws; snapIn is null if the snap-in is not a
        /// FirestreamerSnapIn.
        /// </summary>
        void Microsoft.ManagementConsole.IFormViewControl.Initialize(Microsoft.ManagementConsole.FormView view)
        {
            this.View = (MediaView) view;

            FirestreamerSnapIn snapIn = this.View.SnapIn as FirestreamerSnapIn;
            this.IDeviceNotify = snapIn;
            this.LibraryListControl.IDeviceNotify = snapIn;
        }

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );
            // Both calls rely on View and IDeviceNotify having been set in Initialize.
            this.UpdateActions();
            this.UpdateMediaMap();
        }

        protected override void DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            base.DeviceStateChanged(sender, e);
        }

        protected override void DeviceEventReceived(object sender, DeviceEventReceivedEventArgs e)
        {
            base.DeviceEventReceived(sender, e);

            // Events for other libraries and other event types are ignored.
            if ((e.DeviceEvent is EventLoadedMediaMapFile) && (e.DeviceEvent.SourceLibraryNumber == this.LibraryNumber))
            {
                this.UpdateMediaMap();
            }
        }

        private void UpdateMediaMap()
        {
            // State is cleared first, so a library number of 0 or a failed load leaves an empty
            // map, and only a success records the library number.
            this.MediaMapControl.MediaMap = null;
            this.ErrorProvider.SetError(this.MediaMapLabel, string.Empty);
            this.MediaMapLibraryNumber = 0;

            int libraryNumber = this.LibraryNumber;
            if (libraryNumber > 0)
            {
                try
                {
                    MediaMapCollection currentMediaMap = this.IDeviceNotify.GetController().ChangerGetInitialMediaMapAsCollection(libraryNumber);
                    this.MediaMapControl.MediaMap = currentMediaMap;
                    this.MediaMapLibraryNumber = libraryNumber;
                }
                catch (Exception ex)
                {
                    // The error text includes both the message and the full exception string.
                    string error = string.Format(CultureInfo.CurrentCulture, Resources.UnableToObtainInitialMediaMap,
                        ex.Message, ex.ToString());
                    this.ErrorProvider.SetError(this.MediaMapLabel, error);
                }
            }
        }

        private void UpdateActions()
        {
            // Adding repeats on every library change; AddActionsPaneItem returns false for an item
            // already present, so actions are never doubled.
            if ((this.LibraryNumber > 0) || (Controller.DevelopmentMode))
            {
                MmcUtl.AddActionsPaneItem(this.View.ActionsPaneItems, this.View.LoadFromFileAction);
                MmcUtl.AddActionsPaneItem(this.View.ActionsPaneItems, this.View.UnloadAction);
                MmcUtl.AddActionsPaneItem(this.View.ActionsPaneItems, this.View.EditAction);
            }
            else
            {
                MmcUtl.RemoveActionsPaneItem(this.View.ActionsPaneItems, this.View.LoadFromFileAction);
                MmcUtl.RemoveActionsPaneItem(this.View.ActionsPaneItems, this.View.UnloadAction);
                MmcUtl.RemoveActionsPaneItem(this.View.ActionsPaneItems, this.View.EditAction);
            }
        }

        private void LibraryListControl_LibraryNumberChanged(object sender, EventArgs e)
        {
            this.UpdateActions();

            // Example: moving from library 2 to 3 reloads, since 2 differs from 3; after a failed
            // load the stored 0 differs from any selected library, so the next change retries.
            if (this.MediaMapLibraryNumber != this.LibraryNumber)
            {
                this.UpdateMediaMap();
            }
        }

        #region Designer Code
        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion
        private Firestreamer.Controls.MediaMapControl MediaMapControl;
        private System.Windows.Forms.Label MediaMapLabel;
        private System.Windows.Forms.ErrorProvider ErrorProvider;
        private Firestreamer.Controls.LibraryListControl LibraryListControl;
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaViewControl));
            this.MediaMapControl = new Firestreamer.Controls.MediaMapControl();
            this.MediaMapLabel = new System.Windows.Forms.Label();
            this.ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.LibraryListControl = new Firestreamer.Controls.LibraryListControl();
            ((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).BeginInit();
            this.SuspendLayout();
            //
            // MediaMapControl
            //
            resources.ApplyResources(this.MediaMapControl, "MediaMapControl");
            this.MediaMapControl.MediaMap = null;
            this.MediaMapControl.Name = "MediaMapControl";
            //
            // MediaMapLabel
            //
            resources.ApplyResources(this.MediaMapLabel, "MediaMapLabel");
            this.MediaMapLabel.Name = "MediaMapLabel";
            //
            // ErrorProvider
            //
            this.ErrorProvider.ContainerControl = this;
            //
            // LibraryListControl
            //
            this.LibraryListControl.IDeviceNotify = null;
            this.LibraryListControl.LibraryNumber = 0;
            resources.ApplyResources(this.LibraryListControl, "LibraryListControl");
            this.LibraryListControl.Name = "LibraryListControl";
            this.LibraryListControl.LibraryNumberChanged += new System.EventHandler<System.EventArgs>(this.LibraryListControl_LibraryNumberChanged);
            //
            // MediaViewControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.LibraryListControl);
            this.Controls.Add(this.MediaMapLabel);
            this.Controls.Add(this.MediaMapControl);
            this.MinimumSize = new System.Drawing.Size(110, 110);
            this.Name = "MediaViewControl";
            ((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
    }
}

/*
 * Shows the current media map of the library picked in LibraryListControl, keeps it up to date
 * from device events, and reports load failures through an error icon on the media map label. The
 * whole map is reloaded on load, on refresh, when a different library is picked, and when the
 * device reports a loaded media map file. Volume id events and media move events instead patch
 * single entries in place. Initialize must run first, because it gives both this control and the
 * library list the snap-in as their source of device notifications.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Brirerel;
using CalnoVan;

using Firestreamer.Controls;
using Firestreamer.Driver;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

namespace Firestreamer.MmcSnapIn {
    public sealed class CurrentStateViewControl : ControlBase, IFormViewControl {

        private CurrentStateView View;
        private IContainer components;
        private MediaMapControl MediaMapControl;
        private Label MediaMapLabel;
        private ErrorProvider ErrorProvider;
        private LibraryListControl LibraryListControl;
        private TabControl LibraryTabControl;
        private TabPage MediaTabPage;

        /// <summary>
        /// Comes from the library list. A value of zero or less means no library is selected, and
        /// UpdateMediaMap then has nothing to load.
        /// </summary>
        public int LibraryNumber {
            get { return this.LibraryListControl.LibraryNumber; }
        }

        public CurrentStateViewControl() {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
            // Under Mono the grid binds its columns once, when it first gets a binding context, and
            // only if a list is bound then (a list type yields no columns); in the tab page that
            // happens before OnLoad reads the map, so an empty map is bound until then.
            this.MediaMapControl.MediaMap = new MediaMapCollection();
        }

        void IFormViewControl.Initialize(FormView view) {
            this.View = (CurrentStateView)view;
            FirestreamerSnapIn snapIn = this.View.SnapIn as FirestreamerSnapIn;
            this.IDeviceNotify = snapIn;
            this.LibraryListControl.IDeviceNotify = snapIn;
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            this.UpdateActions();
            this.UpdateMediaMap();
        }

        protected override void DeviceStateChanged(object sender, DeviceStateChangedEventArgs e) {
            base.DeviceStateChanged(sender, e);
        }

        protected override void DeviceEventReceived(object sender, DeviceEventReceivedEventArgs e) {
            base.DeviceEventReceived(sender, e);
            // Ignores events from other libraries, because the grid holds only the selected
            // library's map.
            if (e.DeviceEvent.SourceLibraryNumber != this.LibraryNumber)
                return;
            EventLoadedMediaMapFile loadedMediaMap = e.DeviceEvent as EventLoadedMediaMapFile;
            if (loadedMediaMap != null) {
                this.UpdateMediaMap();
                return;
            }
            EventMediumVolumeIdChanged volumeIdChanged = e.DeviceEvent as EventMediumVolumeIdChanged;
            if (volumeIdChanged != null) {
                this.UpdateMediumBarcode(volumeIdChanged.MediumId, volumeIdChanged.MediumBarcode);
                return;
            }
            EventMediaMoved mediaMoved = e.DeviceEvent as EventMediaMoved;
            if (mediaMoved != null) {
                this.UpdateMediumChangerElement(mediaMoved.Medium1Id, mediaMoved.Medium1Element);
                // A move may involve a second medium, which is updated only when its id is valid.
                if (mediaMoved.Medium2Id.Valid)
                    this.UpdateMediumChangerElement(mediaMoved.Medium2Id, mediaMoved.Medium2Element);
            }
        }

        void UpdateMediumBarcode(MediumId mediumId, string barcode) {
            MediaMapEntry mapEntry = MediaMapControl.GetMediaMapEntry(mediumId);
            if (mapEntry != null) {
                mapEntry.MediumBarcode = barcode;
                // Redraws just this row. ResetItem is given the medium's sequence number as its
                // row position in the map, which UpdateMediaMap sorts by medium id.
                this.MediaMapControl.BindingSource.ResetItem(mapEntry.MediumId.MediumSequenceNumber);
            }
        }

        void UpdateMediumChangerElement(MediumId mediumId, ChangerElement element) {
            MediaMapEntry mapEntry = MediaMapControl.GetMediaMapEntry(mediumId);
            if (mapEntry != null) {
                mapEntry.ChangerElement = element;
                this.MediaMapControl.BindingSource.ResetItem(mapEntry.MediumId.MediumSequenceNumber);
            }
        }

        /// <summary>
        /// Library whose map is currently bound. Zero means none, either because no library is
        /// selected or because the last load failed, so the next selection change always tries
        /// again.
        /// </summary>
        int MediaMapLibraryNumber;

        void UpdateMediaMap() {
            // Clears the map, the error text and the bound library number first, so a failed or
            // skipped load leaves an empty grid rather than stale entries.
            this.MediaMapControl.MediaMap = null;
            this.ErrorProvider.SetError(MediaMapLabel, String.Empty);
            this.MediaMapLibraryNumber = 0;
            int libraryNumber = this.LibraryNumber;
            if (libraryNumber > 0) {
                try {
                    MediaMapCollection mediaMap = this.IDeviceNotify.GetController().ChangerGetCurrentMediaMapAsCollection(libraryNumber);
                    mediaMap.SortByMediumId();
                    this.MediaMapControl.MediaMap = mediaMap;
                    this.MediaMapLibraryNumber = libraryNumber;
                } catch (Exception ex) {
                    // The resource format receives both the short exception message and the full
                    // exception text.
                    string message = String.Format(
                        CultureInfo.CurrentCulture,
                        Resources.UnableToObtainCurrentMediaMap,
                        ex.Message, ex.ToString());
                    this.ErrorProvider.SetError(MediaMapLabel, message);
                }
            }
        }

        void UpdateActions() {
            if (this.LibraryNumber <= 0) {
                bool developmentMode = Controller.DevelopmentMode;
            }
        }

        private void LibraryListControl_LibraryNumberChanged(object sender, EventArgs e) {
            this.UpdateActions();
            // Skips the reload when the list raises its change event for the library already
            // shown.
            if (this.MediaMapLibraryNumber != this.LibraryNumber)
                UpdateMediaMap();
        }

        public void RefreshView() {
            this.UpdateMediaMap();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CurrentStateViewControl));
            this.MediaMapControl = new MediaMapControl();
            this.MediaMapLabel = new Label();
            this.ErrorProvider = new ErrorProvider(this.components);
            this.LibraryListControl = new LibraryListControl();
            this.LibraryTabControl = new TabControl();
            this.MediaTabPage = new TabPage();
            ((ISupportInitialize)this.ErrorProvider).BeginInit();
            this.LibraryTabControl.SuspendLayout();
            this.MediaTabPage.SuspendLayout();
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
            this.LibraryListControl.LibraryNumberChanged += this.LibraryListControl_LibraryNumberChanged;
            // 
            // LibraryTabControl
            // 
            resources.ApplyResources(this.LibraryTabControl, "LibraryTabControl");
            this.LibraryTabControl.Controls.Add(this.MediaTabPage);
            this.LibraryTabControl.Name = "LibraryTabControl";
            this.LibraryTabControl.SelectedIndex = 0;
            // 
            // MediaTabPage
            // 
            this.MediaTabPage.Controls.Add(this.MediaMapLabel);
            this.MediaTabPage.Controls.Add(this.MediaMapControl);
            resources.ApplyResources(this.MediaTabPage, "MediaTabPage");
            this.MediaTabPage.Name = "MediaTabPage";
            this.MediaTabPage.UseVisualStyleBackColor = true;
            // 
            // CurrentStateViewControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.LibraryTabControl);
            this.Controls.Add(this.LibraryListControl);
            this.MinimumSize = new System.Drawing.Size(110, 110);
            this.Name = "CurrentStateViewControl";
            ((ISupportInitialize)this.ErrorProvider).EndInit();
            this.LibraryTabControl.ResumeLayout(false);
            this.MediaTabPage.ResumeLayout(false);
            this.MediaTabPage.PerformLayout();
            this.ResumeLayout(false);
        }

    }

}

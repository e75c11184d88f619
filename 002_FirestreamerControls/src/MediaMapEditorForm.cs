/*
 * Edits a library's media map, a grid of entries that each bind a file or drive medium to a
 * changer element, and then loads that map into the library. The constructor wires MediaMapControl
 * to the device-notify object and library number, takes the slot and drive limits from the changer
 * configuration when the library number is positive, and sets up the file dialogs. OnLoad then
 * replaces the empty map with the initial map from the controller. Entries come from the grid,
 * existing or newly created file media, or drive media, and maps can be opened from and saved to
 * disk. MediaMapFile and the control's Dirty flag together drive the title, the Save item and the
 * discard and save prompts. Load Media sets DialogResult to OK and closes, and FormClosing then
 * runs LoadMedia, cancelling the close if it fails.
 */
namespace Firestreamer.Controls
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using CalnoVan;
	using Driver;

	/// <summary>
	/// Media Map (page format) Editor.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Initialize"), SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class design")]
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Internally generated directory operation.")]
	public class MediaMapEditorForm : SingletonModelessForm
	{
		/// <summary>
		/// Occurs when file medium needs to be created and the user presses the Help
		/// button in the CreateFileMedium dialog.
		/// </summary>
		/// <threadsafety static="false" instance="false" />
		public event HelpEventHandler CreateFileMediaHelpRequested;

		/// <summary>
		/// Occurs when drive medium needs to be added and the user presses the Help
		/// button in the AddDriveMedia dialog.
		/// </summary>
		/// <threadsafety static="false" instance="false" />
		public event HelpEventHandler AddDriveMediaMediaHelpRequested;

		/// <summary>
		/// Library being edited. Zero leaves the default limits below in place, and outside
		/// development mode it also makes ValidateMediaMap skip every check.
		/// </summary>
		private int LibraryNumber;

		/// <summary>
		/// Sum of the two limits; with the defaults below this is 5 + 2 = 7.
		/// </summary>
		protected int MaximumEntriesCount
		{
			get { return this.MaximumStorageSlotCount + this.MaximumTapeDriveCount; }
		}

		/// <summary>
		/// These defaults apply only when LibraryNumber is not positive; otherwise the constructor
		/// overwrites both from the changer configuration.
		/// </summary>
		private int MaximumStorageSlotCount = 5;
		private int MaximumTapeDriveCount = 2;

		/// <summary>
		/// Measures every grid row against the storage slot limit alone and clamps at zero. For
		/// example, a limit of 5 with 7 rows gives 5 - 7 = -2, which is returned as 0.
		/// </summary>
		private int AvailableEntriesCount
		{
			get
			{
				int availableEntriesCount = this.MaximumStorageSlotCount - this.MediaMapControl.BindingSource.Count;
				if (availableEntriesCount >= 0)
					return availableEntriesCount;
				return 0;
			}
		}

		/// <summary>
		/// Kept only so it can be passed on to CreateFileMediaForm.
		/// </summary>
		private IWaitDialog IWaitDialog;

		/// <summary>
		/// Creates a <see cref="MediaMapEditorForm" />.
		/// </summary>
		///
		/// <param name="libraryNumber">
		/// The library number, or 0 for dummy library.
		/// </param>
		///
		/// <param name="deviceNotify">
		/// The device notification implemementation object.
		/// </param>
		///
		/// <param name="waitDialog">
		/// Services the needs of a modal wait dialog.
		/// </param>
		///
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="deviceNotify" /> is <c>null</c> (C#)
		/// -or- Nothing in Visual Basic.
		/// </exception>
		///
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="waitDialog" /> is <c>null</c> (C#)
		/// -or- Nothing in Visual Basic.
		/// </exception>
		///
		/// <remarks>
		/// The <see cref="DeviceNotify.ChangerConfiguration" /> property will be
		/// called to determine the changer configuration when the library number is
		/// not zero.
		/// </remarks>
		///
		/// <threadsafety static="true" instance="false" />
		public MediaMapEditorForm(int libraryNumber, Driver.IDeviceNotify deviceNotify, CalnoVan.IWaitDialog waitDialog)
		{
			if (deviceNotify == null)
				throw new ArgumentNullException("deviceNotify");
			if (waitDialog == null)
				throw new ArgumentNullException("waitDialog");

			// Both arguments are checked before any control is built, so a null argument throws
			// before InitializeComponent runs.
			this.InitializeComponent();

			this.LibraryNumber = libraryNumber;
			// The control gets the device-notify object and library number before any map is
			// assigned to it.
			this.MediaMapControl.IDeviceNotify = deviceNotify;
			this.MediaMapControl.LibraryNumber = this.LibraryNumber;
			this.IWaitDialog = waitDialog;
			// Subscribed here so that every later change to the rows re-evaluates how many entries
			// can still be added.
			this.MediaMapControl.BindingSource.ListChanged += this.BindingSource_ListChanged;

			this.MediaMapLabel.Text = string.Format(CultureInfo.CurrentCulture, Resources.MediaMapEditorMediaMapLabel, this.LibraryNumber);

			// The changer configuration is queried only for a real library, matching the
			// constructor's documented contract.
			if (this.LibraryNumber > 0)
			{
				ChangerConfiguration cc = this.MediaMapControl.IDeviceNotify.ChangerConfiguration;
				this.MaximumStorageSlotCount = cc.GetStorageSlotCount(this.LibraryNumber);
				this.MaximumTapeDriveCount = cc.GetTapeDriveCount(this.LibraryNumber);
			}

			// Save starts disabled because no file is associated yet; MediaMapControl_DirtyChanged
			// enables it once the map is dirty and MediaMapFile is set.
			this.SaveToolStripMenuItem.Enabled = false;
			// Must follow InitializeComponent, which creates the edit items and sets their
			// MediaMapControl to null.
			this.InitializeEditMenuItems();

			// The filter text comes from the localized resources, while the default extension
			// comes from the invariant resources.
			this.FileOpenFileDialog.Filter = Controller.Resources.GetString("MediaMapFileFilter");
			this.FileOpenFileDialog.DefaultExt = Controller.InvariantResources.GetString("MediaMapFileExtension");

			this.FileSaveFileDialog.Filter = this.FileOpenFileDialog.Filter;
			this.FileSaveFileDialog.DefaultExt = this.FileOpenFileDialog.DefaultExt;

			this.FileMediaOpenFileDialog.Filter = Controller.Resources.GetString("FileMediaFileFilter");
			this.FileMediaOpenFileDialog.DefaultExt = Controller.InvariantResources.GetString("FileMediaFileExtension");

			// The form starts with an empty collection; OnLoad replaces it if the controller
			// supplies an initial map.
			this.MediaMapControl.MediaMap = new MediaMapCollection();

			this.ShowIcon = true;

			// Added on top of the DialogResult.Cancel that the designer sets on this button.
			this._CancelButton.Click += this.CloseFormOnButtonClick;
			this.SetFormTitle();
		}

		/// <summary>
		/// Raises the <see cref="Form.Load" /> eveent.
		/// </summary>
		///
		/// <param name="e">
		/// An <see cref="EventArgs" /> object that contains the event data.
		/// </param>
		///
		/// <threadsafety static="false" instance="false" />
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The grid gets focus first. If fetching the initial map fails, a message box appears
			// and the empty collection stays in place.
			this.MediaMapControl.DataGridView.Select();
			this.GetInitialMediaMap();
		}

		/// <summary>
		/// Builds the caption from the file name, or the initial-map text when no file is set, and
		/// adds "*" when the map is dirty. For example, C:\maps\a.map with unsaved edits shows as
		/// "a.map*" inside the title format.
		/// </summary>
		private void SetFormTitle()
		{
			string titleFileName;
			if (this.MediaMapFile == null)
				titleFileName = Resources.MediaMapEditorInitialMediaMap;
			else
				titleFileName = Path.GetFileName(this.MediaMapFile);

			if (this.MediaMapControl.Dirty)
				titleFileName += "*";

			this.Text = string.Format(CultureInfo.CurrentCulture, Resources.MediaMapEditorTitle, titleFileName);
		}

		/// <summary>
		/// Recomputes enablement for these change kinds and ignores the others. For example, with a
		/// limit of 5 and 5 rows, the available count is 0, so New Entry, the Media menu and new
		/// grid rows are all disabled.
		/// </summary>
		private void BindingSource_ListChanged(object sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.Reset:
				case ListChangedType.ItemAdded:
				case ListChangedType.ItemDeleted:
				case ListChangedType.ItemMoved:
				case ListChangedType.ItemChanged:
					bool enabled = this.AvailableEntriesCount > 0;
					this.NewEntryToolStripMenuItem.Enabled = enabled;
					this.MediaToolStripMenuItem.Enabled = enabled;
					this.MediaMapControl.AllowNewRows = enabled;
					break;
			}
		}

		/// <summary>
		/// Has three paths: a close not started by the user, a close without an OK result, and a
		/// close after Load Media (OK). Only the last one applies the map.
		/// </summary>
		private void MediaMapEditorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				// User clicked [X] or pressed Alt+F4 or Task Manager-Close:
				if (e.CloseReason != CloseReason.UserClosing && e.CloseReason != CloseReason.None)
				{
					// For these close reasons the pending cell edit is dropped and the close goes
					// ahead without any prompt.
					this.MediaMapControl.CancelEdit();
					return;
				}
				// There was an Exit but not from Save.
				if (this.DialogResult != DialogResult.OK)
				{
					// Exit, Cancel and the window's close box all arrive here. The pending edit is
					// cancelled before Dirty is checked.
					this.MediaMapControl.CancelEdit();
					// The file has unsaved data and any data has been entered into the
					// form:
					if (this.MediaMapControl.Dirty && this.MediaMapControl.BindingSource.Count > 0)
					{
						string message = Resources.MediaMapEditorConfirmDiscardOnCloseForm;
						DialogResult r = RtlReading.MessageBox(
							this,
							message,
							Resources.MediaMapEditorTitleNoFileName,
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button1);
						// Only an explicit No lets the form close; any other answer keeps it open.
						if (r != DialogResult.No)
							e.Cancel = true;
					}
					return;
				}
				// DialogResult is OK only after Load Media was pressed. The form closes only if
				// validation, the optional save, the confirmation and the load all succeed.
				if (!this.LoadMedia())
					e.Cancel = true;
				return;
			}
			finally
			{
				// Runs on every path. The map is detached only when the close is really going
				// ahead, so a cancelled close keeps the user's entries.
				if (!e.Cancel)
					this.MediaMapControl.MediaMap = null;
			}
		}

		private void OpenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// A cell edit that cannot be committed aborts the open, so the current data is not
			// replaced mid-edit.
			if (!this.MediaMapControl.EndEdit())
				return;

			// If the current form has data and is dirty, then confirm the request:
			string message;
			DialogResult r;
			// The prompt appears only when there are unsaved rows. Any answer except No keeps the
			// current map and stops the open.
			if (this.MediaMapControl.Dirty && this.MediaMapControl.BindingSource.Count > 0)
			{
				message = Resources.MediaMapEditorConfirmDiscardOnOpenFile;
				r = RtlReading.MessageBox(
					this,
					message,
					Resources.MediaMapEditorTitleNoFileName,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button1);
				if (r != DialogResult.No)
					return;
			}

			// Let the user pick a media map file to open:
			OpenFileDialog fd = this.FileOpenFileDialog;
			fd.FileName = string.Empty;
			fd.InitialDirectory = RegistrySettings.MediaMapDirectory.StringValue;
			r = fd.ShowDialog(this);
			if (r != DialogResult.OK)
				return;

			string fileName = fd.FileName.Trim();
			RegistrySettings.MediaMapDirectory.StringValue = Path.GetDirectoryName(fileName);
			MediaMapCollection mmc;
			try
			{
				// Parsing the file happens inside the collection constructor. On any exception the
				// error is shown and the current map and file name are left untouched.
				mmc = new MediaMapCollection(fileName);
			}
			catch (Exception ex)
			{
				string msg = string.Format(CultureInfo.CurrentCulture, Resources.MediaMapEditorUnableToOpenMediaMapFile, fileName, ex.Message);
				RtlReading.MessageBox(this, msg, Resources.MediaMapEditorTitleNoFileName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			this.MediaMapFile = fileName;
			this.MediaMapControl.MediaMap = mmc;
		}

		/// <summary>
		/// Does nothing when no file is associated or when validation is declined. Otherwise it
		/// writes back to MediaMapFile.
		/// </summary>
		private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!this.MediaMapControl.EndEdit())
				return;
			if (this.MediaMapFile == null)
				return;
			if (!this.ValidateMediaMap())
				return;

			// Save directly to file:
			this.SaveToFile(this.MediaMapFile);
		}

		/// <summary>
		/// Validates first, then suggests the current file name, or an empty name when none is set,
		/// as the target.
		/// </summary>
		private void SaveAsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!this.MediaMapControl.EndEdit())
				return;
			if (!this.ValidateMediaMap())
				return;

			// Let the user pick a media map file to save to:
			SaveFileDialog fd = this.FileSaveFileDialog;
			fd.FileName = this.MediaMapFile ?? string.Empty;
			fd.InitialDirectory = RegistrySettings.MediaMapDirectory.StringValue;
			DialogResult r = fd.ShowDialog(this);
			if (r != DialogResult.OK)
				return;

			string fileName = fd.FileName.Trim();
			RegistrySettings.MediaMapDirectory.StringValue = Path.GetDirectoryName(fileName);
			this.SaveToFile(fileName);
		}

		private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Setting Cancel makes FormClosing take the discard path instead of the load path.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <param name="fileName">
		/// The media map file name.
		/// </param>
		private bool SaveToFile(string fileName)
		{
			// Returns false after showing the error if Write throws. On success it records the new
			// file name and clears Dirty, which MediaMapControl_DirtyChanged uses to refresh the
			// title and the Save item.
			MediaMapCollection mmc = this.MediaMapControl.MediaMap;
			try
			{
				mmc.Write(fileName, false);
			}
			catch (Exception ex)
			{
				string msg = string.Format(CultureInfo.CurrentCulture, Resources.MediaMapEditorUnableToWriteMediaMapFile, fileName, ex.Message);
				RtlReading.MessageBox(this, msg, Resources.MediaMapEditorTitleNoFileName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			this.MediaMapFile = fileName;
			this.MediaMapControl.Dirty = false;
			return true;
		}

		private void NewEntryToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!this.MediaMapControl.EndEdit())
				return;
			// AddNew appends a row to the binding source, and the resulting ListChanged event
			// re-evaluates the remaining capacity.
			this.MediaMapControl.BindingSource.AddNew();
		}

		private void CutToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Each edit command is delegated to the grid control, which performs the cut, copy,
			// paste, delete or select-all.
			this.MediaMapControl.EditMenuCut();
		}
		private void CopyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MediaMapControl.EditMenuCopy();
		}
		private void PasteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MediaMapControl.EditMenuPaste();
		}
		private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MediaMapControl.EditMenuDelete();
		}
		private void SelectAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.MediaMapControl.EditMenuSelectAll();
		}

		/// <summary>
		/// While the drop-down is open, each item's enabled state reflects what the grid can
		/// currently do.
		/// </summary>
		private void EditToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			this.CutToolStripMenuItem.Enabled = this.MediaMapControl.EditMenuCanCut;
			this.CopyToolStripMenuItem.Enabled = this.MediaMapControl.EditMenuCanCopy;
			this.PasteToolStripMenuItem.Enabled = this.MediaMapControl.EditMenuCanPaste;
			this.DeleteToolStripMenuItem.Enabled = this.MediaMapControl.EditMenuCanDelete;
			this.SelectAllToolStripMenuItem.Enabled = this.MediaMapControl.EditMenuCanSelectAll;
		}

		/// <summary>
		/// Every item is enabled again when the menu closes, so the per-state enabling applies only
		/// while the drop-down is shown.
		/// </summary>
		private void EditToolStripMenuItem_DropDownClosed(object sender, EventArgs e)
		{
			this.CutToolStripMenuItem.Enabled = true;
			this.CopyToolStripMenuItem.Enabled = true;
			this.PasteToolStripMenuItem.Enabled = true;
			this.DeleteToolStripMenuItem.Enabled = true;
			this.SelectAllToolStripMenuItem.Enabled = true;
		}

		/// <summary>
		/// Links each edit item to the grid, replacing the null that the designer assigns.
		/// </summary>
		private void InitializeEditMenuItems()
		{
			this.CutToolStripMenuItem.MediaMapControl = this.MediaMapControl;
			this.CopyToolStripMenuItem.MediaMapControl = this.MediaMapControl;
			this.PasteToolStripMenuItem.MediaMapControl = this.MediaMapControl;
			this.DeleteToolStripMenuItem.MediaMapControl = this.MediaMapControl;
			this.SelectAllToolStripMenuItem.MediaMapControl = this.MediaMapControl;
		}

		private void NewFileMediaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!this.MediaMapControl.EndEdit())
				return;
			// Nothing happens when no storage slot is free. Otherwise the free count is passed to
			// the dialog as its capacity.
			if (this.AvailableEntriesCount == 0)
				return;
			using (CreateFileMediaForm createFileMediaForm = new CreateFileMediaForm(this.LibraryNumber, this.MediaMapControl.IDeviceNotify, this.IWaitDialog, this.AvailableEntriesCount))
			{
				// Using += with this form's event copies its current subscribers; handlers added
				// to CreateFileMediaHelpRequested later are not seen by this dialog instance.
				createFileMediaForm.HelpRequested += this.CreateFileMediaHelpRequested;
				// Each FileMediumCreated event raised while the dialog is open adds one row.
				createFileMediaForm.FileMediumCreated += this.createFileMediaForm_FileMediumCreated;
				createFileMediaForm.ShowDialog(this);
			}
		}

		private void createFileMediaForm_FileMediumCreated(object sender, FileMediumCreatedEventArgs e)
		{
			// The new row is an unnumbered storage-slot entry named by the file's full path; a
			// null ElementNumber counts as unassigned in ValidateMediaMap.
			MediaMapEntry mme = new MediaMapEntry();
			mme.ChangerElement.ElementType = ChangerElementType.StorageSlot;
			mme.ChangerElement.ElementNumber = null;
			mme.MediumUriType = MediumUriType.FileMedia;
			mme.MediumName = e.FullFileName;
			this.MediaMapControl.BindingSource.Add(mme);
		}

		private void ExistingFileMediaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!this.MediaMapControl.EndEdit())
				return;

			// Open the file dialog:
			OpenFileDialog fd = this.FileMediaOpenFileDialog;
			// The read-only checkbox is cleared on every open, and its final state applies to all
			// of the files chosen.
			fd.ReadOnlyChecked = false;
			fd.FileName = string.Empty;
			fd.InitialDirectory = RegistrySettings.FileMediaDirectory.StringValue;
			DialogResult r = fd.ShowDialog(this);
			if (r != DialogResult.OK)
				return;
			string[] fileNames = fd.FileNames;
			if (fileNames.Length == 0)
				return;

			// Save last directory:
			RegistrySettings.FileMediaDirectory.StringValue = Path.GetDirectoryName(fileNames[0]);

			// Try resolving the selected file names into something that will be more
			// handy to remember
			string path;
			MediaMapEntry mm;
			foreach (string fileName in fileNames)
			{
				// Create a new row:
				path = fileName.Trim();
				try
				{
					// Tries to turn the path into a network path. If that throws, the trimmed path
					// is kept as it is.
					path = Controller.ResolveNetworkPath(path);
				}
				catch (Exception)
				{
				}
				mm = new MediaMapEntry();
				mm.ChangerElementType = ChangerElementType.StorageSlot;
				mm.ChangerElementNumber = null;
				mm.MediumUriType = MediumUriType.FileMedia;
				mm.MediumName = path;
				mm.ReadOnlyMedium = fd.ReadOnlyChecked;
				this.MediaMapControl.BindingSource.Add(mm);
			}
		}

		private void DriveMediaToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!this.MediaMapControl.EndEdit())
				return;

			// Each drive medium the user confirms becomes a writable, unnumbered storage-slot row
			// named by its access name.
			using (AddDriveMediaForm adm = new AddDriveMediaForm(this.MediaMapControl.IDeviceNotify))
			{
				// As with the file-media dialog, only the subscribers present at this moment are
				// forwarded.
				adm.HelpRequested += this.AddDriveMediaMediaHelpRequested;
				if (adm.ShowDialog(this) != DialogResult.OK)
					return;
				foreach (DriveMediumInfo dmi in adm.DriveMediumInfoCollection)
				{
					MediaMapEntry mm = new MediaMapEntry();
					mm.ChangerElementType = ChangerElementType.StorageSlot;
					mm.ChangerElementNumber = null;
					mm.MediumUriType = MediumUriType.DriveMedia;
					mm.MediumName = dmi.AccessName;
					mm.ReadOnlyMedium = false;
					this.MediaMapControl.BindingSource.Add(mm);
				}
			}
		}

		/// <summary>
		/// Save is enabled only when the map is dirty and a file is associated; Save As stays
		/// available either way.
		/// </summary>
		private void MediaMapControl_DirtyChanged(object sender, EventArgs e)
		{
			bool dirty = this.MediaMapControl.Dirty;
			bool enabled = dirty && this.MediaMapFile != null;
			this.SaveToolStripMenuItem.Enabled = enabled;
			this.SetFormTitle();
		}

		/// <returns>
		/// Whether or not the media map is valid.
		/// </returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Internally generated dialog box.")]
		private bool ValidateMediaMap()
		{
			// A positive library uses the live configuration. Library 0 in development mode is
			// checked as library 1 against ChangerConfiguration.Dummy. In every other case
			// validation is skipped and true is returned.
			ChangerConfiguration cc = null;

			int libraryNumber = this.LibraryNumber;
			if (libraryNumber > 0)
				cc = this.MediaMapControl.IDeviceNotify.ChangerConfiguration;
			else if (Controller.DevelopmentMode)
			{
				// Picking an arbitrary number out of the blue here.
				libraryNumber = 1; 
				cc = ChangerConfiguration.Dummy;
			}
			else
				return true;

			MediaMapCollection mmc = this.MediaMapControl.MediaMap;

			// Storage and tape drive counts:
			int storageSlotCount = 0;
			int tapeDriveCount = 0;
			int rowErrorCount = 0;

			int unassignedChangerElementCount = 0;
			int assignedChangerElementCount = 0;
			int barcodeCount = 0;

			// 
			// Step 1: Collect information about the media map.
			//

			foreach (MediaMapEntry mme in mmc)
			{
				// Changer element slot count:
				switch (mme.ChangerElementType)
				{
					// Entries of any other element type are counted in neither total.
					case ChangerElementType.StorageSlot:
						storageSlotCount++;
						break;
					case ChangerElementType.TapeDrive:
						tapeDriveCount++;
						break;
				}

				// Check errors:
				if (!Strings.IsEmpty(mme.Validate(libraryNumber, cc)))
					rowErrorCount++;

				// Check numbering consistency:
				if (mme.ChangerElementNumber != null)
					assignedChangerElementCount++;
				else
					unassignedChangerElementCount++;

				// Barcode count:
				if (!Strings.IsEmpty(mme.MediumBarcode))
					barcodeCount++;
			}

			// 
			// Step 2. Produce warning and error messages based on that information.
			// 

			string line;

			StringBuilder sb = new StringBuilder();
			// The first four checks add error lines and the last three add warning lines. Each
			// message is formatted once with its counts and then wrapped in its prefix, followed
			// by a blank line.
			if (rowErrorCount > 0)
			{
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapRowErrors,
					rowErrorCount);
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapErrorPrefix,
					line);
				sb.AppendLine(line);
				sb.AppendLine();
			}
			// Compares the number of slot entries with the library's slot count. For example, 12
			// slot entries against 10 slots gives an error reporting 12 and 10.
			if (storageSlotCount > cc.GetStorageSlotCount(libraryNumber))
			{
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapTooManyStorageSlots,
					storageSlotCount,
					cc.GetStorageSlotCount(libraryNumber));
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapErrorPrefix,
					line);
				sb.AppendLine(line);
				sb.AppendLine();
			}
			if (tapeDriveCount > cc.GetTapeDriveCount(libraryNumber))
			{
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapTooManyTapeDrives,
					tapeDriveCount,
					cc.GetTapeDriveCount(libraryNumber));
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapErrorPrefix,
					line);
				sb.AppendLine(line);
				sb.AppendLine();
			}
			// Numbered and unnumbered entries must not be mixed. For example, 3 numbered and 2
			// unnumbered entries give an error reporting 2 and 3.
			if (unassignedChangerElementCount > 0 && assignedChangerElementCount > 0)
			{
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapMixedNumbering,
					unassignedChangerElementCount,
					assignedChangerElementCount);
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapErrorPrefix,
					line);
				sb.AppendLine(line);
				sb.AppendLine();
			}

			// Having any tape-drive entries produces only a warning.
			if (tapeDriveCount > 0)
			{
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapTapeDrivesNotRecommended,
					tapeDriveCount);
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapWarningPrefix,
					line);
				sb.AppendLine(line);
				sb.AppendLine();
			}

			// A library with more slot entries than slots counts as having zero free slots. For
			// example, 10 slots with 8 slot entries and 3 drive entries gives 2 free slots, which
			// is fewer than 3 and triggers the warning.
			int freeSlotCount = cc.GetStorageSlotCount(libraryNumber) - storageSlotCount;
			if (freeSlotCount < 0)
				freeSlotCount = 0;
			if (freeSlotCount < tapeDriveCount)
			{
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapFreeSlotCountLessThanDriveCount,
					freeSlotCount,
					tapeDriveCount);
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapWarningPrefix,
					line);
				sb.AppendLine(line);
				sb.AppendLine();
			}

			// Any entry with a barcode produces a warning that gives the number of such entries.
			if (barcodeCount > 0)
			{
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapBarcodesNotRecommended,
					barcodeCount);
				line = string.Format(
					CultureInfo.CurrentCulture,
					Resources.ValidateMediaMapWarningPrefix,
					line);
				sb.AppendLine(line);
				sb.AppendLine();
			}

			//
			// Step 3. Show message box with the warning/error messages.
			//

			string message = sb.ToString();
			// With no errors and no warnings, validation passes without showing any dialog.
			if (Strings.IsEmpty(message))
				return true;

			// The form title and the collected messages are shown with a leading line break, and
			// the caller continues only if the dialog returns OK.
			using (ValidateMediaMapForm v = new ValidateMediaMapForm(this.Text, "\r\n"+message))
			{
				return v.ShowDialog() == DialogResult.OK;
			}
		}

		private void GetInitialMediaMap()
		{
			try
			{
				// Asks the controller for this library's initial map. Failure is reported and the
				// current map is kept.
				MediaMapCollection mmc = this.MediaMapControl.IDeviceNotify.GetController().ChangerGetInitialMediaMapAsCollection(this.LibraryNumber);
				this.MediaMapControl.MediaMap = mmc;
			}
			catch (Exception ex)
			{
				string msg = string.Format(
					CultureInfo.CurrentCulture,
					Resources.MediaMapEditorUnableToGetInitialMediaMap,
					ex.Message);
				RtlReading.MessageBox(this, msg, Resources.MediaMapEditorTitleNoFileName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The name of the file currently being edited.
		/// </summary>
		/// <threadsafety static="true" instance="false" />
		private string MediaMapFile;

		private void LoadMediaButton_Click(object sender, EventArgs e)
		{
			// The loading itself happens in FormClosing through LoadMedia; this handler only marks
			// the result and closes.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Runs only from FormClosing with an OK result. Returning false cancels the close, so the
		/// user can correct the map and try again.
		/// </summary>
		private bool LoadMedia()
		{
			// Abort loading media if the form refuses to get ready to load the media.
			if (!this.MediaMapControl.EndEdit())
				return false;
			if (!this.ValidateMediaMap())
				return false;

			// If file is dirty and has a valid file name and the form has entries,
			// confirm a request to write to the file before loading media:
			DialogResult r;
			// Offers to save only when a file is associated, the map is dirty and it has rows. Any
			// answer except No saves, and a failed save aborts the load.
			if (this.MediaMapControl.Dirty && this.MediaMapFile != null && this.MediaMapControl.BindingSource.Count > 0)
			{
				string message = string.Format(CultureInfo.CurrentCulture, Resources.MediaMapEditorAskToSaveFileBeforeApply, Path.GetFileName(this.MediaMapFile));
				r = RtlReading.MessageBox(
					this,
					message,
					Resources.MediaMapEditorTitleNoFileName,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button1);
				if (r != DialogResult.No)
				{
					if (!this.SaveToFile(this.MediaMapFile))
						return false;
				}
			}

			// Allow the user to call off the action:
			r = RtlReading.MessageBox(
				this,
				Controller.GetLoadActionConfirmationText(true, this.LibraryNumber),
				Controller.Resources.GetString("LoadMediaDialogTitle"),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2);
			// This confirmation defaults to its second button, and only an explicit Yes goes on to
			// apply the map.
			if (r != DialogResult.Yes)
				return false;

			try
			{
				// Sends the whole collection to the controller for this library. Any exception is
				// reported and the load is treated as failed.
				this.MediaMapControl.IDeviceNotify.GetController().ChangerLoadMediaFromCollection(this.LibraryNumber, this.MediaMapControl.MediaMap);
			}
			catch (Exception ex)
			{
				// Tell the user why loading media from the media map failed.
				string msg = string.Format(CultureInfo.CurrentCulture, Resources.MediaMapEditorUnableToApplyMediaMap, this.LibraryNumber, ex.Message);
				RtlReading.MessageBox(
					this,
					msg,
					Controller.Resources.GetString("LoadMediaDialogTitle"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return false;
			}

			// After a successful load the file association is dropped and Dirty is cleared. The
			// close then proceeds and FormClosing detaches the map.
			this.MediaMapFile = null;
			this.MediaMapControl.Dirty = false;
			return true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; the rest is left to the base class.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private IContainer components;
		private MediaMapControl MediaMapControl;
		private MenuStrip MenuStrip;
		private ToolStripMenuItem FileToolStripMenuItem;
		private ToolStripMenuItem EditToolStripMenuItem;
		private ToolStripMenuItem MediaToolStripMenuItem;
		private ToolStripMenuItem OpenToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private MediaMapEditToolStripMenuItem CutToolStripMenuItem;
		private MediaMapEditToolStripMenuItem CopyToolStripMenuItem;
		private MediaMapEditToolStripMenuItem PasteToolStripMenuItem;
		private MediaMapEditToolStripMenuItem DeleteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private MediaMapEditToolStripMenuItem SelectAllToolStripMenuItem;
		private ToolStripMenuItem SaveToolStripMenuItem;
		private ToolStripMenuItem SaveAsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem ExitToolStripMenuItem;
		private ToolStripMenuItem NewFileMediaToolStripMenuItem;
		private ToolStripMenuItem ExistingFileMediaToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem DriveMediaToolStripMenuItem;
		private Label MediaMapLabel;
		private Button LoadMediaButton;
		private Button _CancelButton;
		private ToolStripMenuItem NewEntryToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator5;
		private OpenFileDialog FileOpenFileDialog;
		private SaveFileDialog FileSaveFileDialog;
		private OpenFileDialog FileMediaOpenFileDialog;

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MediaMapEditorForm));
			this.MenuStrip = new MenuStrip();
			this.FileToolStripMenuItem = new ToolStripMenuItem();
			this.OpenToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.SaveToolStripMenuItem = new ToolStripMenuItem();
			this.SaveAsToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.ExitToolStripMenuItem = new ToolStripMenuItem();
			this.EditToolStripMenuItem = new ToolStripMenuItem();
			this.NewEntryToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator5 = new ToolStripSeparator();
			this.CutToolStripMenuItem = new MediaMapEditToolStripMenuItem();
			this.CopyToolStripMenuItem = new MediaMapEditToolStripMenuItem();
			this.PasteToolStripMenuItem = new MediaMapEditToolStripMenuItem();
			this.DeleteToolStripMenuItem = new MediaMapEditToolStripMenuItem();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.SelectAllToolStripMenuItem = new MediaMapEditToolStripMenuItem();
			this.MediaToolStripMenuItem = new ToolStripMenuItem();
			this.NewFileMediaToolStripMenuItem = new ToolStripMenuItem();
			this.ExistingFileMediaToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator4 = new ToolStripSeparator();
			this.DriveMediaToolStripMenuItem = new ToolStripMenuItem();
			this.MediaMapLabel = new Label();
			this.LoadMediaButton = new Button();
			this._CancelButton = new Button();
			this.FileOpenFileDialog = new OpenFileDialog();
			this.FileSaveFileDialog = new SaveFileDialog();
			this.FileMediaOpenFileDialog = new OpenFileDialog();
			this.MediaMapControl = new MediaMapControl();
			this.MenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// MenuStrip
			// 
			this.MenuStrip.Items.AddRange(new ToolStripItem[] {
				this.FileToolStripMenuItem,
				this.EditToolStripMenuItem,
				this.MediaToolStripMenuItem});
			resources.ApplyResources(this.MenuStrip, "MenuStrip");
			this.MenuStrip.Name = "MenuStrip";
			// 
			// FileToolStripMenuItem
			// 
			this.FileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.OpenToolStripMenuItem,
				this.toolStripSeparator2,
				this.SaveToolStripMenuItem,
				this.SaveAsToolStripMenuItem,
				this.toolStripSeparator3,
				this.ExitToolStripMenuItem});
			this.FileToolStripMenuItem.Name = "FileToolStripMenuItem";
			resources.ApplyResources(this.FileToolStripMenuItem, "FileToolStripMenuItem");
			// 
			// OpenToolStripMenuItem
			// 
			this.OpenToolStripMenuItem.Name = "OpenToolStripMenuItem";
			resources.ApplyResources(this.OpenToolStripMenuItem, "OpenToolStripMenuItem");
			this.OpenToolStripMenuItem.Click += this.OpenToolStripMenuItem_Click;
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// SaveToolStripMenuItem
			// 
			this.SaveToolStripMenuItem.Name = "SaveToolStripMenuItem";
			resources.ApplyResources(this.SaveToolStripMenuItem, "SaveToolStripMenuItem");
			this.SaveToolStripMenuItem.Click += this.SaveToolStripMenuItem_Click;
			// 
			// SaveAsToolStripMenuItem
			// 
			this.SaveAsToolStripMenuItem.Name = "SaveAsToolStripMenuItem";
			resources.ApplyResources(this.SaveAsToolStripMenuItem, "SaveAsToolStripMenuItem");
			this.SaveAsToolStripMenuItem.Click += this.SaveAsToolStripMenuItem_Click;
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// ExitToolStripMenuItem
			// 
			this.ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
			resources.ApplyResources(this.ExitToolStripMenuItem, "ExitToolStripMenuItem");
			this.ExitToolStripMenuItem.Click += this.ExitToolStripMenuItem_Click;
			// 
			// EditToolStripMenuItem
			// 
			this.EditToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.NewEntryToolStripMenuItem,
				this.toolStripSeparator5,
				this.CutToolStripMenuItem,
				this.CopyToolStripMenuItem,
				this.PasteToolStripMenuItem,
				this.DeleteToolStripMenuItem,
				this.toolStripSeparator1,
				this.SelectAllToolStripMenuItem});
			this.EditToolStripMenuItem.Name = "EditToolStripMenuItem";
			resources.ApplyResources(this.EditToolStripMenuItem, "EditToolStripMenuItem");
			this.EditToolStripMenuItem.DropDownOpening += this.EditToolStripMenuItem_DropDownOpening;
			this.EditToolStripMenuItem.DropDownClosed += this.EditToolStripMenuItem_DropDownClosed;
			// 
			// NewEntryToolStripMenuItem
			// 
			this.NewEntryToolStripMenuItem.Name = "NewEntryToolStripMenuItem";
			resources.ApplyResources(this.NewEntryToolStripMenuItem, "NewEntryToolStripMenuItem");
			this.NewEntryToolStripMenuItem.Click += this.NewEntryToolStripMenuItem_Click;
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// CutToolStripMenuItem
			// 
			this.CutToolStripMenuItem.MediaMapControl = null;
			this.CutToolStripMenuItem.Name = "CutToolStripMenuItem";
			resources.ApplyResources(this.CutToolStripMenuItem, "CutToolStripMenuItem");
			this.CutToolStripMenuItem.Click += this.CutToolStripMenuItem_Click;
			// 
			// CopyToolStripMenuItem
			// 
			this.CopyToolStripMenuItem.MediaMapControl = null;
			this.CopyToolStripMenuItem.Name = "CopyToolStripMenuItem";
			resources.ApplyResources(this.CopyToolStripMenuItem, "CopyToolStripMenuItem");
			this.CopyToolStripMenuItem.Click += this.CopyToolStripMenuItem_Click;
			// 
			// PasteToolStripMenuItem
			// 
			this.PasteToolStripMenuItem.MediaMapControl = null;
			this.PasteToolStripMenuItem.Name = "PasteToolStripMenuItem";
			resources.ApplyResources(this.PasteToolStripMenuItem, "PasteToolStripMenuItem");
			this.PasteToolStripMenuItem.Click += this.PasteToolStripMenuItem_Click;
			// 
			// DeleteToolStripMenuItem
			// 
			this.DeleteToolStripMenuItem.MediaMapControl = null;
			this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
			resources.ApplyResources(this.DeleteToolStripMenuItem, "DeleteToolStripMenuItem");
			this.DeleteToolStripMenuItem.Click += this.DeleteToolStripMenuItem_Click;
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// SelectAllToolStripMenuItem
			// 
			this.SelectAllToolStripMenuItem.MediaMapControl = null;
			this.SelectAllToolStripMenuItem.Name = "SelectAllToolStripMenuItem";
			resources.ApplyResources(this.SelectAllToolStripMenuItem, "SelectAllToolStripMenuItem");
			this.SelectAllToolStripMenuItem.Click += this.SelectAllToolStripMenuItem_Click;
			// 
			// MediaToolStripMenuItem
			// 
			this.MediaToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.NewFileMediaToolStripMenuItem,
				this.ExistingFileMediaToolStripMenuItem,
				this.toolStripSeparator4,
				this.DriveMediaToolStripMenuItem});
			this.MediaToolStripMenuItem.Name = "MediaToolStripMenuItem";
			resources.ApplyResources(this.MediaToolStripMenuItem, "MediaToolStripMenuItem");
			// 
			// NewFileMediaToolStripMenuItem
			// 
			this.NewFileMediaToolStripMenuItem.Name = "NewFileMediaToolStripMenuItem";
			resources.ApplyResources(this.NewFileMediaToolStripMenuItem, "NewFileMediaToolStripMenuItem");
			this.NewFileMediaToolStripMenuItem.Click += this.NewFileMediaToolStripMenuItem_Click;
			// 
			// ExistingFileMediaToolStripMenuItem
			// 
			this.ExistingFileMediaToolStripMenuItem.Name = "ExistingFileMediaToolStripMenuItem";
			resources.ApplyResources(this.ExistingFileMediaToolStripMenuItem, "ExistingFileMediaToolStripMenuItem");
			this.ExistingFileMediaToolStripMenuItem.Click += this.ExistingFileMediaToolStripMenuItem_Click;
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// DriveMediaToolStripMenuItem
			// 
			this.DriveMediaToolStripMenuItem.Name = "DriveMediaToolStripMenuItem";
			resources.ApplyResources(this.DriveMediaToolStripMenuItem, "DriveMediaToolStripMenuItem");
			this.DriveMediaToolStripMenuItem.Click += this.DriveMediaToolStripMenuItem_Click;
			// 
			// MediaMapLabel
			// 
			resources.ApplyResources(this.MediaMapLabel, "MediaMapLabel");
			this.MediaMapLabel.Name = "MediaMapLabel";
			// 
			// LoadMediaButton
			// 
			resources.ApplyResources(this.LoadMediaButton, "LoadMediaButton");
			this.LoadMediaButton.Name = "LoadMediaButton";
			this.LoadMediaButton.UseVisualStyleBackColor = true;
			this.LoadMediaButton.Click += this.LoadMediaButton_Click;
			// 
			// _CancelButton
			// 
			resources.ApplyResources(this._CancelButton, "_CancelButton");
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.UseVisualStyleBackColor = true;
			// 
			// FileOpenFileDialog
			// 
			this.FileOpenFileDialog.RestoreDirectory = true;
			resources.ApplyResources(this.FileOpenFileDialog, "FileOpenFileDialog");
			// 
			// FileSaveFileDialog
			// 
			this.FileSaveFileDialog.RestoreDirectory = true;
			resources.ApplyResources(this.FileSaveFileDialog, "FileSaveFileDialog");
			// 
			// FileMediaOpenFileDialog
			// 
			this.FileMediaOpenFileDialog.Multiselect = true;
			this.FileMediaOpenFileDialog.RestoreDirectory = true;
			this.FileMediaOpenFileDialog.ShowReadOnly = true;
			resources.ApplyResources(this.FileMediaOpenFileDialog, "FileMediaOpenFileDialog");
			// 
			// MediaMapControl
			// 
			this.MediaMapControl.AllowNewRows = true;
			resources.ApplyResources(this.MediaMapControl, "MediaMapControl");
			this.MediaMapControl.Dirty = false;
			this.MediaMapControl.IDeviceNotify = null;
			this.MediaMapControl.LibraryNumber = 0;
			this.MediaMapControl.MediaMap = null;
			this.MediaMapControl.Name = "MediaMapControl";
			this.MediaMapControl.ReadOnly = false;
			this.MediaMapControl.DirtyChanged += this.MediaMapControl_DirtyChanged;
			// 
			// MediaMapEditorForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.Controls.Add(this.LoadMediaButton);
			this.Controls.Add(this.MediaMapControl);
			this.Controls.Add(this.MenuStrip);
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this.MediaMapLabel);
			this.MainMenuStrip = this.MenuStrip;
			this.Name = "MediaMapEditorForm";
			this.SizeGripStyle = SizeGripStyle.Show;
			this.FormClosing += this.MediaMapEditorForm_FormClosing;
			this.MenuStrip.ResumeLayout(false);
			this.MenuStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

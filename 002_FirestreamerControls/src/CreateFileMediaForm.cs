/*
 * Creates a chosen number of file media in a destination folder on a background worker while a
 * wait dialog is shown. The OK handler validates the folder and saves it to the registry.
 * CreateFileMedia then builds a CreateFileMediaWorkerStatus that the worker and the UI event
 * handlers share. DoWork asks the controller for one medium per pass, ProgressChanged raises
 * FileMediumCreated and advances the wait dialog, and RunWorkerCompleted ends the dialog. Once the
 * dialog returns, any error and, if media were made, a summary with up to three file names are
 * shown before the status object is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using CalnoVan;
using Firestreamer.Driver;

namespace Firestreamer.Controls
{
    public partial class CreateFileMediaForm : Form
    {
        private IDeviceNotify IDeviceNotify;
        private int LibraryNumber;
        public event EventHandler<FileMediumCreatedEventArgs> FileMediumCreated;
        private IWaitDialog WaitDialog;
        private CreateFileMediaWorkerStatus Status;

        public CreateFileMediaForm(int libraryNumber, IDeviceNotify deviceNotify, IWaitDialog waitDialog, int maxMediaCount)
        {
            InitializeComponent();

            IDeviceNotify = deviceNotify;
            LibraryNumber = libraryNumber;
            WaitDialog = waitDialog;

            Text = String.Format(CultureInfo.CurrentCulture, Resources.CreateFileMediaDialogTitleFormat, LibraryNumber);
            if (LibraryNumber > 0)
            {
                // A positive library number limits the count to that library's storage slots; the
                // cap below then applies in every case, e.g. 40 slots with maxMediaCount 25 gives
                // a maximum of 25.
                MediaCountUpDown.Maximum = deviceNotify.ChangerConfiguration.GetStorageSlotCount(LibraryNumber);
            }
            if (MediaCountUpDown.Maximum > maxMediaCount)
            {
                MediaCountUpDown.Maximum = maxMediaCount;
            }
            DestinationFolderTextBox.Text = RegistrySettings.FileMediaDirectory.StringValue;
            CreateBarcodeMask();
        }

        /// <summary>
        /// Builds the masked text box's mask: each prefix character is escaped with a backslash so
        /// it shows as a fixed literal, then '&gt;' uppercases what follows and one optional 'C' is
        /// added per free position. For example, "ABCTEST_" with maximum length 20 leaves 12 free
        /// positions, giving eight escaped literals followed by "&gt;CCCCCCCCCCCC".
        /// </summary>
        private void CreateBarcodeMask()
        {
            BarcodePrefix barcodePrefix = null;
            if (IDeviceNotify.IsDeviceAccessible)
            {
                barcodePrefix = IDeviceNotify.GetController().BarcodePrefix;
            }
            else if (Controller.DevelopmentMode)
            {
                barcodePrefix = new BarcodePrefix();
                barcodePrefix.MaximumLength = 20;
                barcodePrefix.Text = "ABCTEST_";
            }

            // With no prefix available, the box is disabled and keeps the designer's mask.
            if (barcodePrefix == null)
            {
                BarcodePrefixMaskedTextBox.Enabled = false;
            }
            else
            {
                StringBuilder mask = new StringBuilder();
                foreach (char ch in barcodePrefix.Text)
                {
                    mask.Append('\\');
                    mask.Append(ch);
                }
                int toFill = barcodePrefix.MaximumLength - barcodePrefix.Text.Length;
                // When the prefix already fills the maximum length, nothing can be typed, so the
                // box is disabled but still shows the prefix as literals.
                if (toFill <= 0)
                {
                    BarcodePrefixMaskedTextBox.Enabled = false;
                }
                else
                {
                    mask.Append('>');
                    mask.Append('C', toFill);
                }

                BarcodePrefixMaskedTextBox.Mask = mask.ToString();
            }
        }

        /// <summary>
        /// Returns true only if at least one medium was created, even when an exception stopped the
        /// run early; false keeps the form open for new settings.
        /// </summary>
        private bool CreateFileMedia()
        {
            Status = new CreateFileMediaWorkerStatus();
            try
            {
                // Inputs are copied into Status before the worker starts, so the worker thread
                // reads Status and never the controls.
                Status.FileMediaCount = (int)MediaCountUpDown.Value;
                Status.Folder = DestinationFolderTextBox.Text.Trim();
                Status.BarcodePrefix = BarcodePrefixMaskedTextBox.Text;
                Status.Worker.WorkerReportsProgress = true;
                Status.Worker.WorkerSupportsCancellation = true;
                Status.Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                Status.Worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
                Status.Worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                // The worker starts before the wait dialog is set up; worker_RunWorkerCompleted
                // calls CompleteDialog, and the results below are read once ShowDialog returns.
                Status.Worker.RunWorkerAsync();

                WaitDialog.CanCancel = true;
                WaitDialog.DisplayDelay = TimeSpan.FromSeconds(1);
                WaitDialog.MinimumDisplayTime = TimeSpan.FromSeconds(1);
                WaitDialog.StatusText = Resources.CreateFileMediaStatus;
                WaitDialog.Title = this.Text;
                WaitDialog.TotalWork = Status.FileMediaCount;
                WaitDialog.Cancel += new EventHandler(WaitDialog_Cancel);
                WaitDialog.ShowDialog(this);

                if (Status.Exception != null)
                {
                    string msg = String.Format(CultureInfo.CurrentCulture, Resources.UnableToCreateFileMedia, Status.Exception.Message);
                    RtlReading.MessageBox(this, msg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // CreatedFiles holds at most three names, so a note is appended when more were
                // made, e.g. 5 created gives three names plus the note.
                if (Status.CreatedCount > 0)
                {
                    if (Status.CreatedCount > Status.CreatedFiles.Count)
                    {
                        Status.CreatedFiles.Add(Resources.CreateFileMediaResultRemainingFilesNotShown);
                    }
                    string msg = String.Format(CultureInfo.CurrentCulture, Resources.CreateFileMediaResult, Status.Folder, Status.CreatedCount, Arrays.ToSimpleList("\r\n", CultureInfo.CurrentCulture, Status.CreatedFiles));
                    RtlReading.MessageBox(this, msg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                // Nulling Status keeps the form's Dispose from disposing it a second time.
                Status.Dispose();
                Status = null;
            }
        }

        void WaitDialog_Cancel(object sender, EventArgs e)
        {
            // Only requests cancellation; DoWork checks the flag before each medium, so a medium
            // already being created still finishes.
            Status.Worker.CancelAsync();
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WaitDialog.CompleteDialog();
        }

        /// <summary>
        /// The BackgroundWorker raises this through its synchronization context, so updating the
        /// wait dialog and the list here does not race with CreateFileMedia.
        /// </summary>
        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            FileMediumCreatedEventArgs createdArgs = (FileMediumCreatedEventArgs)e.UserState;
            if (FileMediumCreated != null)
            {
                FileMediumCreated(this, createdArgs);
            }
            // Progress is given in media counted, not in percent, to match TotalWork.
            WaitDialog.WorkProcessed = Status.CreatedCount;
            if (Status.CreatedFiles.Count < 3)
            {
                Status.CreatedFiles.Add(createdArgs.FileName);
            }
        }

        /// <summary>
        /// Loops until CreatedCount reaches FileMediaCount, with one controller call per medium.
        /// The count rises before each report, so PercentDone covers the medium just made. An
        /// exception ends the loop and is kept in Status.Exception for CreateFileMedia to show;
        /// media made before it stay counted.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                while (Status.CreatedCount < Status.FileMediaCount)
                {
                    if (Status.Worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    string fileName = IDeviceNotify.GetController().CreateFileMedium(LibraryNumber, Status.Folder, Status.BarcodePrefix);
                    Status.CreatedCount += 1;
                    FileMediumCreatedEventArgs created = new FileMediumCreatedEventArgs(fileName, Status.Folder);
                    Status.Worker.ReportProgress(Status.PercentDone, created);
                }
            }
            catch (Exception exc)
            {
                Status.Exception = exc;
                e.Cancel = true;
            }
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog.RootFolder = Environment.SpecialFolder.Desktop;
            FolderBrowserDialog.Description = Resources.CreateFileMediaBrowseFolderDialogDescription;
            // The browser starts at the folder currently typed in the text box.
            FolderBrowserDialog.SelectedPath = DestinationFolderTextBox.Text.Trim();
            DialogResult result = FolderBrowserDialog.ShowDialog(this);
            if (result != DialogResult.OK)
            {
                return;
            }
            DestinationFolderTextBox.Text = FolderBrowserDialog.SelectedPath;
            try
            {
                // Tries to replace the chosen path with its network form; if that throws, the
                // plain selected path is kept.
                DestinationFolderTextBox.Text = Controller.ResolveNetworkPath(DestinationFolderTextBox.Text);
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Shows the error on the label and cancels validation when the folder is invalid; with
        /// AutoValidate.EnableAllowFocusChange, focus can still leave the box, but ValidateChildren
        /// then returns false.
        /// </summary>
        private void DestinationFolderTextBox_Validating(object sender, CancelEventArgs e)
        {
            if (!DestinationFolderValid)
            {
                DestinationFolderErrorProvider.SetError(DestinationFolderLabel, Resources.CreateFileMediaValidationDestinationFolder);
                e.Cancel = true;
            }
        }

        private void DestinationFolderTextBox_Validated(object sender, EventArgs e)
        {
            // Clears the error
            DestinationFolderErrorProvider.SetError(DestinationFolderLabel, String.Empty);
        }

        /// <summary>
        /// False for an empty trimmed text, a path that is not rooted, a folder that does not
        /// exist, a path that PathIsRelative reports as relative, or any exception. On success it
        /// also rewrites the text box with the resolved network path, so the registry stores that
        /// form.
        /// </summary>
        private bool DestinationFolderValid
        {
            get
            {
                string destinationFolder = DestinationFolderTextBox.Text.Trim();
                if (Strings.IsEmpty(destinationFolder))
                {
                    return false;
                }

                try
                {
                    if (!System.IO.Path.IsPathRooted(destinationFolder)
                        || !System.IO.Directory.Exists(destinationFolder)
                        || Win32Api.PathIsRelative(destinationFolder))
                    {
                        return false;
                    }
                    DestinationFolderTextBox.Text = Controller.ResolveNetworkPath(destinationFolder);
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Clears an earlier error first, so a folder that now validates shows no stale
            // message.
            DestinationFolderErrorProvider.SetError(DestinationFolderLabel, String.Empty);

            if (!this.ValidateChildren())
            {
                return;
            }

            // Saves the destination folder -- since we validated it
            RegistrySettings.FileMediaDirectory.StringValue = DestinationFolderTextBox.Text;
            // Let the user continue changing settings
            if (!CreateFileMedia())
            {
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Covers a form disposed while a status object is still held.
            if (disposing && (Status != null))
            {
                Status.Dispose();
                Status = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// State shared by the UI thread and the worker thread for one run: the inputs, the created
    /// count, up to three file names and any exception that stopped the loop.
    /// </summary>
    internal sealed class CreateFileMediaWorkerStatus : IDisposable
    {
        private BackgroundWorker _Worker = new BackgroundWorker();
        private List<string> _CreatedFiles = new List<string>();
        private int _FileMediaCount;
        private int _CreatedCount;
        private string _Folder;
        private string _BarcodePrefix;
        private Exception _Exception;

        public int FileMediaCount
        {
            get { return _FileMediaCount; }
            set { _FileMediaCount = value; }
        }

        public int CreatedCount
        {
            get { return _CreatedCount; }
            set { _CreatedCount = value; }
        }

        public int PercentDone
        {
            // Integer percent that rounds down, e.g. 3 of 7 gives 300 / 7 = 42; FileMediaCount
            // comes from an up-down whose minimum is 1, so the divisor is not zero.
            get { return _CreatedCount * 100 / _FileMediaCount; }
        }

        public string Folder
        {
            get { return _Folder; }
            set { _Folder = value; }
        }

        public string BarcodePrefix
        {
            get { return _BarcodePrefix; }
            set { _BarcodePrefix = value; }
        }

        public Exception Exception
        {
            get { return _Exception; }
            set { _Exception = value; }
        }

        public BackgroundWorker Worker
        {
            get { return _Worker; }
        }

        public List<string> CreatedFiles
        {
            get { return _CreatedFiles; }
        }

        public void Dispose()
        {
            // The worker is disposed only once; later calls do nothing because _Worker is null.
            if (_Worker != null)
            {
                _Worker.Dispose();
                _Worker = null;
                GC.SuppressFinalize(this);
            }
        }
    }

    public class FileMediumCreatedEventArgs : EventArgs
    {
        private string _FileName;
        private string _FolderName;

        public string FileName
        {
            get { return _FileName; }
        }

        public string FolderName
        {
            get { return _FolderName; }
        }

        public string FullFileName
        {
            // Joins the folder and file name into one path with Strings.AppendFileName.
            get { return Strings.AppendFileName(_FolderName, _FileName); }
        }

        internal FileMediumCreatedEventArgs(string fileName, string folderName)
        {
            _FileName = fileName;
            _FolderName = folderName;
        }
    }
}

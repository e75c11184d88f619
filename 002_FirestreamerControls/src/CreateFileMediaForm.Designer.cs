namespace Firestreamer.Controls
{
    partial class CreateFileMediaForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateFileMediaForm));
            this.OKButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this.MediaCountLabel = new System.Windows.Forms.Label();
            this.MediaCountUpDown = new System.Windows.Forms.NumericUpDown();
            this.DestinationFolderLabel = new System.Windows.Forms.Label();
            this.DestinationFolderTextBox = new System.Windows.Forms.TextBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.FolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.DestinationFolderErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.BarcodePrefixLabel = new System.Windows.Forms.Label();
            this.BarcodePrefixMaskedTextBox = new BarcodePrefixMaskedTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.MediaCountUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DestinationFolderErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // _CancelButton
            // 
            resources.ApplyResources(this._CancelButton, "_CancelButton");
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // MediaCountLabel
            // 
            resources.ApplyResources(this.MediaCountLabel, "MediaCountLabel");
            this.MediaCountLabel.Name = "MediaCountLabel";
            // 
            // MediaCountUpDown
            // 
            resources.ApplyResources(this.MediaCountUpDown, "MediaCountUpDown");
            this.MediaCountUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MediaCountUpDown.Name = "MediaCountUpDown";
            this.MediaCountUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // DestinationFolderLabel
            // 
            resources.ApplyResources(this.DestinationFolderLabel, "DestinationFolderLabel");
            this.DestinationFolderLabel.Name = "DestinationFolderLabel";
            // 
            // DestinationFolderTextBox
            // 
            resources.ApplyResources(this.DestinationFolderTextBox, "DestinationFolderTextBox");
            this.DestinationFolderTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.DestinationFolderTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
            this.DestinationFolderTextBox.Name = "DestinationFolderTextBox";
            this.DestinationFolderTextBox.Validated += new System.EventHandler(this.DestinationFolderTextBox_Validated);
            this.DestinationFolderTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.DestinationFolderTextBox_Validating);
            // 
            // BrowseButton
            // 
            resources.ApplyResources(this.BrowseButton, "BrowseButton");
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.UseVisualStyleBackColor = true;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // DestinationFolderErrorProvider
            // 
            this.DestinationFolderErrorProvider.ContainerControl = this;
            // 
            // BarcodePrefixLabel
            // 
            resources.ApplyResources(this.BarcodePrefixLabel, "BarcodePrefixLabel");
            this.BarcodePrefixLabel.Name = "BarcodePrefixLabel";
            // 
            // BarcodePrefixMaskedTextBox
            // 
            resources.ApplyResources(this.BarcodePrefixMaskedTextBox, "BarcodePrefixMaskedTextBox");
            this.BarcodePrefixMaskedTextBox.Name = "BarcodePrefixMaskedTextBox";
            // 
            // CreateFileMediaForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this._CancelButton;
            this.Controls.Add(this.BarcodePrefixMaskedTextBox);
            this.Controls.Add(this.BarcodePrefixLabel);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.DestinationFolderTextBox);
            this.Controls.Add(this.DestinationFolderLabel);
            this.Controls.Add(this.MediaCountUpDown);
            this.Controls.Add(this.MediaCountLabel);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this.OKButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateFileMediaForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            ((System.ComponentModel.ISupportInitialize)(this.MediaCountUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DestinationFolderErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Label MediaCountLabel;
        private System.Windows.Forms.NumericUpDown MediaCountUpDown;
        private System.Windows.Forms.Label DestinationFolderLabel;
        private System.Windows.Forms.TextBox DestinationFolderTextBox;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.FolderBrowserDialog FolderBrowserDialog;
        private System.Windows.Forms.ErrorProvider DestinationFolderErrorProvider;
        private System.Windows.Forms.Label BarcodePrefixLabel;
        private BarcodePrefixMaskedTextBox BarcodePrefixMaskedTextBox;
    }
}

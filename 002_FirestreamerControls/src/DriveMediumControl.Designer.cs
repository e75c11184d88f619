using System.Windows.Forms;

namespace Firestreamer.Controls
{
	partial class DriveMediumControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DriveMediumControl));
			this.SelectedCheckBox = new CheckBox();
			this.NameTextBox = new TextBox();
			this.DriveLetterRadioButton = new RadioButton();
			this.InterfaceNameRadioButton = new RadioButton();
			this.VolumeNameRadioButton = new RadioButton();
			this.AccessByLabel = new Label();
			this.PropertiesLabel = new Label();
			this.PropertiesTextBox = new TextBox();
			this.ErrorProvider = new ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// SelectedCheckBox
			// 
			resources.ApplyResources(this.SelectedCheckBox, "SelectedCheckBox");
			this.SelectedCheckBox.Name = "SelectedCheckBox";
			this.SelectedCheckBox.UseVisualStyleBackColor = true;
			this.SelectedCheckBox.CheckedChanged += new System.EventHandler(this.SelectedCheckBox_CheckedChanged);
			// 
			// NameTextBox
			// 
			this.NameTextBox.BorderStyle = BorderStyle.None;
			resources.ApplyResources(this.NameTextBox, "NameTextBox");
			this.NameTextBox.Name = "NameTextBox";
			this.NameTextBox.ReadOnly = true;
			// 
			// DriveLetterRadioButton
			// 
			resources.ApplyResources(this.DriveLetterRadioButton, "DriveLetterRadioButton");
			this.DriveLetterRadioButton.Name = "DriveLetterRadioButton";
			this.DriveLetterRadioButton.TabStop = true;
			this.DriveLetterRadioButton.UseVisualStyleBackColor = true;
			// 
			// InterfaceNameRadioButton
			// 
			resources.ApplyResources(this.InterfaceNameRadioButton, "InterfaceNameRadioButton");
			this.InterfaceNameRadioButton.Name = "InterfaceNameRadioButton";
			this.InterfaceNameRadioButton.TabStop = true;
			this.InterfaceNameRadioButton.UseVisualStyleBackColor = true;
			// 
			// VolumeNameRadioButton
			// 
			resources.ApplyResources(this.VolumeNameRadioButton, "VolumeNameRadioButton");
			this.VolumeNameRadioButton.Name = "VolumeNameRadioButton";
			this.VolumeNameRadioButton.TabStop = true;
			this.VolumeNameRadioButton.UseVisualStyleBackColor = true;
			// 
			// AccessByLabel
			// 
			resources.ApplyResources(this.AccessByLabel, "AccessByLabel");
			this.AccessByLabel.Name = "AccessByLabel";
			// 
			// PropertiesLabel
			// 
			resources.ApplyResources(this.PropertiesLabel, "PropertiesLabel");
			this.PropertiesLabel.Name = "PropertiesLabel";
			// 
			// PropertiesTextBox
			// 
			resources.ApplyResources(this.PropertiesTextBox, "PropertiesTextBox");
			this.PropertiesTextBox.Name = "PropertiesTextBox";
			this.PropertiesTextBox.ReadOnly = true;
			// 
			// ErrorProvider
			// 
			this.ErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
			this.ErrorProvider.ContainerControl = this;
			// 
			// DriveMediumControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.PropertiesTextBox);
			this.Controls.Add(this.PropertiesLabel);
			this.Controls.Add(this.AccessByLabel);
			this.Controls.Add(this.VolumeNameRadioButton);
			this.Controls.Add(this.InterfaceNameRadioButton);
			this.Controls.Add(this.DriveLetterRadioButton);
			this.Controls.Add(this.NameTextBox);
			this.Controls.Add(this.SelectedCheckBox);
			this.MaximumSize = new System.Drawing.Size(352, 200);
			this.MinimumSize = new System.Drawing.Size(352, 200);
			this.Name = "DriveMediumControl";
			((System.ComponentModel.ISupportInitialize)(this.ErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private CheckBox SelectedCheckBox;
		private TextBox NameTextBox;
		private RadioButton DriveLetterRadioButton;
		private RadioButton InterfaceNameRadioButton;
		private RadioButton VolumeNameRadioButton;
		private Label AccessByLabel;
		private Label PropertiesLabel;
		private TextBox PropertiesTextBox;
		private ErrorProvider ErrorProvider;
	}
} // Firestreamer.Controls

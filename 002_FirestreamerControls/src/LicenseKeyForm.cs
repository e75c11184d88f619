using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using CalnoVan;
using Firestreamer.Driver;

namespace Firestreamer.Controls
{
	/// <summary>
	/// Lets the user paste or load a license key text and hands it to the device, which decides
	/// whether to accept it; the device's answer is shown on the form.
	/// </summary>
	public class LicenseKeyForm : SingletonModelessForm
	{
		private IDeviceNotify IDeviceNotify;

		public LicenseKeyForm(IDeviceNotify deviceNotify)
		{
			InitializeComponent();
			IDeviceNotify = deviceNotify;
			HintLabel.Text = Resources.EnterLicenseKeyHint;
			_CloseButton.Click += CloseFormOnButtonClick;
		}

		private void LoadButton_Click(object sender, EventArgs e)
		{
			if (KeyOpenFileDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			try
			{
				KeyTextBox.Text = File.ReadAllText(KeyOpenFileDialog.FileName);
				MessageLabel.Text = String.Empty;
			}
			catch (Exception ex)
			{
				MessageLabel.Text = ex.Message;
			}
		}

		private void InstallButton_Click(object sender, EventArgs e)
		{
			string licenseKey = KeyTextBox.Text.Trim();
			// The text is checked for the key's first and last lines before the device is asked.
			if (!Controller.LooksLikeLicenseKey(licenseKey))
			{
				MessageLabel.Text = Resources.LicenseKeyIsInvalid;
				return;
			}
			try
			{
				IDeviceNotify.GetController().SetLicenseKey(licenseKey);
			}
			catch (Exception ex)
			{
				// The device's refusal (or an unreachable device) keeps the form open with the reason.
				MessageLabel.Text = String.Format(CultureInfo.CurrentCulture, Resources.UnableToSetLicenseKey, ex.Message);
				return;
			}
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private IContainer components = null;
		private Label HintLabel;
		private TextBox KeyTextBox;
		private Label MessageLabel;
		private Button LoadButton;
		private Button InstallButton;
		private Button _CloseButton;
		private OpenFileDialog KeyOpenFileDialog;

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(LicenseKeyForm));
			this.HintLabel = new Label();
			this.KeyTextBox = new TextBox();
			this.MessageLabel = new Label();
			this.LoadButton = new Button();
			this.InstallButton = new Button();
			this._CloseButton = new Button();
			this.KeyOpenFileDialog = new OpenFileDialog();
			this.SuspendLayout();
			resources.ApplyResources(this.HintLabel, "HintLabel");
			this.HintLabel.Name = "HintLabel";
			resources.ApplyResources(this.KeyTextBox, "KeyTextBox");
			this.KeyTextBox.AcceptsReturn = true;
			this.KeyTextBox.Name = "KeyTextBox";
			resources.ApplyResources(this.MessageLabel, "MessageLabel");
			this.MessageLabel.ForeColor = System.Drawing.Color.DarkRed;
			this.MessageLabel.Name = "MessageLabel";
			resources.ApplyResources(this.LoadButton, "LoadButton");
			this.LoadButton.Name = "LoadButton";
			this.LoadButton.UseVisualStyleBackColor = true;
			this.LoadButton.Click += new EventHandler(this.LoadButton_Click);
			resources.ApplyResources(this.InstallButton, "InstallButton");
			this.InstallButton.Name = "InstallButton";
			this.InstallButton.UseVisualStyleBackColor = true;
			this.InstallButton.Click += new EventHandler(this.InstallButton_Click);
			resources.ApplyResources(this._CloseButton, "_CloseButton");
			this._CloseButton.DialogResult = DialogResult.Cancel;
			this._CloseButton.Name = "_CloseButton";
			this._CloseButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.KeyOpenFileDialog, "KeyOpenFileDialog");
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._CloseButton;
			this.Controls.Add(this.HintLabel);
			this.Controls.Add(this.KeyTextBox);
			this.Controls.Add(this.MessageLabel);
			this.Controls.Add(this.LoadButton);
			this.Controls.Add(this.InstallButton);
			this.Controls.Add(this._CloseButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseKeyForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

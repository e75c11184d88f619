/*
 * Shows the compression mode and barcode prefix on a settings page, reading both from the device
 * controller when loaded. Edits made while the page is initialized and not destroyed mark it
 * dirty. Apply validates, writes compression and then the prefix, and rereads both from the
 * controller; on failure it shows the error through the property sheet and returns false.
 */
namespace Firestreamer.MmcSnapIn
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;

	using Microsoft.ManagementConsole;
	using Microsoft.ManagementConsole.Advanced;

	using Firestreamer.Controls;
	using Firestreamer.Driver;

	public class GeneralSettingsPageControl : UserControl
	{
		private GeneralSettingsPage Page;

		private IDeviceNotify IDeviceNotify;

		private IContainer components;

		private Label CompressionLabel;

		private ComboBox CompressionComboBox;

		private ErrorProvider CompressionErrorProvider;

		private BindingSource CompressionItemCollectionBindingSource;

		private TextBox BarcodePrefixTextBox;

		private Label BarcodePrefixLabel;

		public GeneralSettingsPageControl(GeneralSettingsPage page)
		{
			InitializeComponent();

			Page = page;

			this.Dock = DockStyle.Fill;

			// The controller is fetched through this interface on every read and write rather than
			// kept here.
			IDeviceNotify = Page.ScopeNode.SnapIn as IDeviceNotify;

			CompressionItemCollectionBindingSource.DataSource =
				new CompressionItemCollection();

			BarcodeTextBoxHook.Attach(BarcodePrefixTextBox, false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			UpdateAllSettings();
		}

		public void UpdateAllSettings()
		{
			UpdateCompressionSettings();
			UpdateBarcodePrefixSettings();
		}

		public void ApplyAllSettings()
		{
			ApplyCompressionSettings();
			ApplyBarcodePrefixSettings();

			// Deleting media may have reset compression relative to the
			// underlying televes.ini setting.
			UpdateAllSettings();
		}

		private void UpdateCompressionSettings()
		{
			try
			{
				DataCompression dataCompression =
					IDeviceNotify.GetController().DataCompression;
				// Matched against each item's Value, as ValueMember is set to it.
				CompressionComboBox.SelectedValue = dataCompression;
			}
			catch (Exception)
			{
				// Leaves nothing selected, so the Validating handler rejects the page until an
				// item is chosen.
				CompressionComboBox.SelectedIndex = -1;
			}
		}

		private void ApplyCompressionSettings()
		{
			// Apply reaches this only after validation, so an item is selected.
			DataCompression dataCompression = (DataCompression)CompressionComboBox.SelectedValue;
			IDeviceNotify.GetController().DataCompression = dataCompression;
		}

		private void CompressionComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Page.Initialized && !Page.Destroyed)
			{
				Page.Dirty = true;
			}
		}

		private void CompressionComboBox_Validating(object sender, CancelEventArgs e)
		{
			if (CompressionComboBox.SelectedIndex < 0)
			{
				CompressionErrorProvider.SetError(CompressionComboBox,
					Resources.ValidationSelectAnItemFromList);
				e.Cancel = true;
			}
		}

		private void CompressionComboBox_Validated(object sender, EventArgs e)
		{
			CompressionErrorProvider.SetError(CompressionComboBox, string.Empty);
		}

		private void UpdateBarcodePrefixSettings()
		{
			try
			{
				BarcodePrefix barcodePrefix =
					IDeviceNotify.GetController().BarcodePrefix;
				BarcodePrefixTextBox.Text = barcodePrefix.Text;
				// The box allows only as many characters as the device's prefix accepts.
				BarcodePrefixTextBox.MaxLength = barcodePrefix.MaximumLength;
				BarcodePrefixTextBox.ReadOnly = false;
			}
			catch (Exception)
			{
				// The box is read-only until the prefix is read, so its empty text is never
				// applied over the device's prefix.
				BarcodePrefixTextBox.Text = string.Empty;
				BarcodePrefixTextBox.MaxLength = ChangerMedia.BarcodeMaximumLength;
				BarcodePrefixTextBox.ReadOnly = true;
			}
		}

		private void ApplyBarcodePrefixSettings()
		{
			// A prefix that could not be read is never written.
			if (BarcodePrefixTextBox.ReadOnly)
			{
				return;
			}
			BarcodePrefix barcodePrefix = new BarcodePrefix();
			barcodePrefix.Text = BarcodePrefixTextBox.Text;

			IDeviceNotify.GetController().BarcodePrefix = barcodePrefix;
		}

		private void BarcodePrefixTextBox_TextChanged(object sender, EventArgs e)
		{
			if (Page.Initialized && !Page.Destroyed)
			{
				Page.Dirty = true;
			}
		}

		/// <summary>
		/// Returns true only if validation passes and both settings apply (the barcode prefix only
		/// where it was read). On failure the error is
		/// shown, the fields are reloaded from the device, and the page stays open.
		/// </summary>
		public bool Apply()
		{
			// Runs the Validating handlers, so an empty compression choice cancels here and Apply
			// returns false.
			if (ValidateChildren())
			{
				try
				{
					ApplyAllSettings();
					return true;
				}
				catch (Exception err)
				{
					MessageBoxParameters parameters =
						new MessageBoxParameters();
					parameters.Caption = Resources.GeneralSettingsDialogTitle;
					parameters.Buttons = MessageBoxButtons.OK;
					parameters.Icon = MessageBoxIcon.Error;
					parameters.Text = string.Format(CultureInfo.CurrentCulture,
						Resources.UnableToApplyOneOrMoreSettings, err.Message);
					Page.ParentSheet.ShowDialog(parameters);

					// If compression was written but the prefix write threw, the reload shows the
					// new compression and the old prefix.
					UpdateAllSettings();
				}
			}

			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(GeneralSettingsPageControl));
			this.CompressionLabel = new Label();
			this.CompressionComboBox = new ComboBox();
			this.CompressionItemCollectionBindingSource = new BindingSource(this.components);
			this.CompressionErrorProvider = new ErrorProvider(this.components);
			this.BarcodePrefixLabel = new Label();
			this.BarcodePrefixTextBox = new TextBox();
			((ISupportInitialize)(this.CompressionItemCollectionBindingSource)).BeginInit();
			((ISupportInitialize)(this.CompressionErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// CompressionLabel
			// 
			resources.ApplyResources(this.CompressionLabel, "CompressionLabel");
			this.CompressionLabel.Name = "CompressionLabel";
			// 
			// CompressionComboBox
			// 
			this.CompressionComboBox.DataSource = this.CompressionItemCollectionBindingSource;
			this.CompressionComboBox.DisplayMember = "DisplayName";
			this.CompressionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.CompressionComboBox.FormattingEnabled = true;
			this.CompressionErrorProvider.SetIconPadding(this.CompressionComboBox, ((int)(resources.GetObject("CompressionComboBox.IconPadding"))));
			resources.ApplyResources(this.CompressionComboBox, "CompressionComboBox");
			this.CompressionComboBox.Name = "CompressionComboBox";
			this.CompressionComboBox.ValueMember = "Value";
			this.CompressionComboBox.Validating += new CancelEventHandler(this.CompressionComboBox_Validating);
			this.CompressionComboBox.SelectedIndexChanged += new EventHandler(this.CompressionComboBox_SelectedIndexChanged);
			this.CompressionComboBox.Validated += new EventHandler(this.CompressionComboBox_Validated);
			// 
			// CompressionItemCollectionBindingSource
			// 
			this.CompressionItemCollectionBindingSource.DataSource = typeof(CompressionItemCollection);
			// 
			// CompressionErrorProvider
			// 
			this.CompressionErrorProvider.ContainerControl = this;
			// 
			// BarcodePrefixLabel
			// 
			resources.ApplyResources(this.BarcodePrefixLabel, "BarcodePrefixLabel");
			this.BarcodePrefixLabel.Name = "BarcodePrefixLabel";
			// 
			// BarcodePrefixTextBox
			// 
			resources.ApplyResources(this.BarcodePrefixTextBox, "BarcodePrefixTextBox");
			this.BarcodePrefixTextBox.Name = "BarcodePrefixTextBox";
			this.BarcodePrefixTextBox.TextChanged += new EventHandler(this.BarcodePrefixTextBox_TextChanged);
			// 
			// GeneralSettingsPageControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.BarcodePrefixTextBox);
			this.Controls.Add(this.BarcodePrefixLabel);
			this.Controls.Add(this.CompressionLabel);
			this.Controls.Add(this.CompressionComboBox);
			this.Name = "GeneralSettingsPageControl";
			((ISupportInitialize)(this.CompressionItemCollectionBindingSource)).EndInit();
			((ISupportInitialize)(this.CompressionErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

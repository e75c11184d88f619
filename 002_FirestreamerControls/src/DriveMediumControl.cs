/*
 * Displays one drive medium candidate: its friendly name in bold, its properties, and any error as
 * an icon beside the access label. Three radio buttons offer how the medium is addressed: by
 * interface path, drive letter or volume name. Each radio button's Tag carries the name it stands
 * for, and AccessName returns the tag of the checked one. Ticking the checkbox raises
 * SelectedChanged so a host can react.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using CalnoVan;
using Firestreamer.Driver;

namespace Firestreamer.Controls
{
	public partial class DriveMediumControl : UserControl
	{
		public DriveMediumControl(DriveMediumInfo driveMediumInfo)
		{
			InitializeComponent();
			Font font = NameTextBox.Font;
			NameTextBox.Font = new Font(font, font.Style | FontStyle.Bold);

			// A null info, as passed by the parameterless constructor, is replaced by placeholder
			// values so the control still has content to display.
			if (driveMediumInfo == null)
			{
				driveMediumInfo = new DriveMediumInfo();
				driveMediumInfo.DeviceFriendlyName = "Friendly name";
				driveMediumInfo.DeviceDescription = "Description";
				driveMediumInfo.DeviceHardwareIds.Add("Hardware ID");
				driveMediumInfo.DeviceLocationInformation = "Location Information";
				driveMediumInfo.DeviceManufacturer = "Manufacturer";
				driveMediumInfo.DevicePath = @"DevicePath";
				driveMediumInfo.Error = @"Error";
				driveMediumInfo.VolumeSymbolicLinks.Add(@"A:");
				driveMediumInfo.VolumeSymbolicLinks.Add(@"\??\Volume");
			}

			_DriveMediumInfo = driveMediumInfo;
			UpdateContent();
		}

		public DriveMediumControl()
			: this(null)
		{
		}

		private void SelectedCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Fires for any change of the checkbox, including one made through the Selected
			// setter.
			if (SelectedChanged != null) { SelectedChanged(this, EventArgs.Empty); }
		}

		public void UpdateContent()
		{
			NameTextBox.Text = DriveMediumInfo.DeviceFriendlyName;
			PropertiesTextBox.Text = DriveMediumInfo.GetProperties();

			// An empty error string clears the icon; otherwise the icon sits left of AccessByLabel
			// with 10 pixels of padding.
			if (Strings.IsEmpty(DriveMediumInfo.Error))
			{
				ErrorProvider.SetError(AccessByLabel, String.Empty);
			}
			else
			{
				ErrorProvider.SetIconAlignment(AccessByLabel, ErrorIconAlignment.MiddleLeft);
				ErrorProvider.SetIconPadding(AccessByLabel, 10);
				ErrorProvider.SetError(AccessByLabel, DriveMediumInfo.Error);
			}

			InterfaceNameRadioButton.Text = String.Format(CultureInfo.CurrentCulture, Resources.DriveMediumUseInterfaceName, Strings.LeftEllipsis(DriveMediumInfo.DevicePath, 30));
			InterfaceNameRadioButton.Tag = DriveMediumInfo.DevicePath;
			string text = DriveMediumInfo.DriveLetter;
			// With no drive letter the button is disabled, and its Tag holds the unavailable text
			// instead of a name.
			if (Strings.IsEmpty(text))
			{
				text = Resources.DriveMediumUseUnavailable;
				DriveLetterRadioButton.Enabled = false;
			}
			else
			{
				DriveLetterRadioButton.Enabled = true;
			}
			DriveLetterRadioButton.Text = String.Format(CultureInfo.CurrentCulture, Resources.DriveMediumUseDriveLetter, text);
			DriveLetterRadioButton.Tag = text;
			text = DriveMediumInfo.VolumeName;
			if (Strings.IsEmpty(text))
			{
				text = Resources.DriveMediumUseUnavailable;
				VolumeNameRadioButton.Enabled = false;
			}
			else
			{
				VolumeNameRadioButton.Enabled = true;
			}
			VolumeNameRadioButton.Text = String.Format(CultureInfo.CurrentCulture, Resources.DriveMediumUseVolumeName, Strings.LeftEllipsis(text, 30));
			VolumeNameRadioButton.Tag = text;
			// The radio group is reached through DriveLetterRadioButton, the same anchor that
			// AccessName uses.
			UIUtl.CheckFirstAvailableRadioButton(DriveLetterRadioButton);
		}

		///////////////
		// Variables //
		///////////////

		private DriveMediumInfo _DriveMediumInfo;

		//////////////
		// Property //
		//////////////

		public DriveMediumInfo DriveMediumInfo
		{
			get { return _DriveMediumInfo; }
		}

		/// <summary>
		/// Gets or sets whether this checkbox control is selected.
		/// </summary>
		public bool Selected
		{
			get
			{
				return SelectedCheckBox.Checked;
			}
			set
			{
				SelectedCheckBox.Checked = value;
			}
		}

		public string AccessName
		{
			get
			{
				RadioButton radioButton = UIUtl.GetFirstCheckedRadioButton(DriveLetterRadioButton);
				if (radioButton == null)
				{
					// No checked button gives a null access name.
					return null;
				}
				return radioButton.Tag as string;
			}
		}

		// DriveMediumControl events
		public event EventHandler SelectedChanged;
	}
} // Firestreamer.Controls

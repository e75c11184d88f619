/*
 * Shows a dialog that lists drive media candidates from the device controller and lets the user
 * pick some of them. On load, the result collection is emptied, the table is rebuilt, and the OK
 * button's state is set. The rebuilt table holds one DriveMediumControl per candidate, or only the
 * no-media label. Each control's SelectedChanged keeps the OK button in step. Clicking OK refills
 * DriveMediumInfoCollection from the selected controls, and the caller reads it after the dialog
 * closes with DialogResult.OK.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using CalnoVan;
using Firestreamer.Driver;

namespace Firestreamer.Controls
{
	public partial class AddDriveMediaForm : Form
	{
		public AddDriveMediaForm(IDeviceNotify deviceNotify)
		{
			InitializeComponent();
			IDeviceNotify = deviceNotify;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			DriveMediumInfoCollection.Clear();
			ComposeDriveMediaList();
			CheckEnableOkButton();
		}

		/// <summary>
		/// Updates the UI to include drive media that's available for retrieval by the dirver interface.
		/// </summary>
		private void ComposeDriveMediaList()
		{
			System.Collections.Generic.List<DriveMediumInfo> list = null;
			try
			{
				// Any exception is shown to the user in an error message box and leaves list null;
				// the dialog still goes on loading.
				list = IDeviceNotify.GetController().GetDriveMediaCandidates();
			}
			catch (Exception ex)
			{
				string text = String.Format(CultureInfo.CurrentCulture, Resources.UnableToObtainDriveMediaList, ex.Message);
				RtlReading.MessageBox(this, text, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// Remove the dummy drive medium if no drive medium was found
			if (Arrays.IsEmpty(list))
			{
				TableLayoutPanel.Controls.RemoveAt(1); // RemoveAt 1 is the drive medium
				DummyDriveMediumControl.Dispose();
				// Row 1 held the dummy control, so one row remains, holding only the no-media
				// label.
				TableLayoutPanel.RowCount = 1;
				return;
			}

			// Must remove all controls before changing the RowCount!
			TableLayoutPanel.Controls.Clear();
			// The label and the dummy are both disposed because neither is shown once real
			// candidates exist.
			NoMediaLabel.Dispose();
			DummyDriveMediumControl.Dispose();
			TableLayoutPanel.RowCount = 0;

			foreach (DriveMediumInfo driveMediumInfo in list)
			{
				DriveMediumControl control = new DriveMediumControl(driveMediumInfo);
				TableLayoutPanel.Controls.Add(control);
				// Each control reports its checkbox changes so the OK button is re-evaluated.
				control.SelectedChanged += DriveMediumControl_SelectedChanged;
			}
		}

		private void DriveMediumControl_SelectedChanged(object sender, EventArgs e)
		{
			CheckEnableOkButton();
		}

		private void CheckEnableOkButton()
		{
			// OK is enabled as soon as one selected DriveMediumControl is found; controls of other
			// types, such as the no-media label, are skipped.
			foreach (Control control in TableLayoutPanel.Controls)
			{
				DriveMediumControl driveMediumControl = control as DriveMediumControl;
				if (driveMediumControl != null && driveMediumControl.Selected)
				{
					OKButton.Enabled = true;
					return;
				}
			}
			OKButton.Enabled = false;
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			DriveMediumInfoCollection.Clear();
			foreach (DriveMediumControl driveMediumControl in TableLayoutPanel.Controls)
			{
				if (driveMediumControl.Selected)
				{
					// The chosen access name is written back into the control's DriveMediumInfo
					// before that object is collected. It is the checked radio button's tag, or
					// null.
					driveMediumControl.DriveMediumInfo.AccessName = driveMediumControl.AccessName;
					DriveMediumInfoCollection.Add(driveMediumControl.DriveMediumInfo);
				}
			}
		}

		///////////////
		// Variables //
		///////////////

		private Collection<DriveMediumInfo> _DriveMediumInfoCollection = new Collection<DriveMediumInfo>();
		private IDeviceNotify IDeviceNotify;

		//////////////
		// Property //
		//////////////

		public Collection<DriveMediumInfo> DriveMediumInfoCollection
		{
			get { return _DriveMediumInfoCollection; }
		}
	}

} // Firestreamer.Controls

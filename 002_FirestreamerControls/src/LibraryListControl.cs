using System;
using System.Windows.Forms;
using CalnoVan;
using Firestreamer.Driver;

namespace Firestreamer.Controls
{
	public partial class LibraryListControl : ControlBase
	{
		public LibraryListControl()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UpdateLibraryList();
		}

		//////////////
		// Property //
		//////////////

		/// <summary>
		/// Gets or sets the logical number of the selected library, where the value 0 means non selected.
		/// </summary>
		public int LibraryNumber
		{
			get
			{
				// Library numbers start at 1 and combo indexes at 0: index 2 gives library 3, and
				// no selection (-1) gives 0.
				int result = LibraryComboBox.SelectedIndex;
				if (result >= 0)
				{
					return result + 1;
				}
				return 0;
			}
			set
			{
				// Any value of 0 or less clears the selection; a value beyond the item count makes
				// ComboBox throw ArgumentOutOfRangeException.
				LibraryComboBox.SelectedIndex = value <= 0 ? -1 : value - 1;
			}
		}

		// LibraryListControl events
		public event EventHandler<EventArgs> LibraryNumberChanged;

		// IDeviceNotify events
		protected override void DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
		{
			base.DeviceStateChanged(sender, e);
			UpdateLibraryList();
		}

		/// <summary>
		/// Updates the library list and selects the first library, if any.
		/// </summary>
		protected void UpdateLibraryList()
		{
			ComboBox comboBox = LibraryComboBox;
			// If a library was selected, clearing it raises LibraryNumberChanged with 0 before the
			// items are rebuilt.
			comboBox.SelectedIndex = -1;
			comboBox.Items.Clear();

			if (IDeviceNotify != null && IDeviceNotify.IsDeviceAccessible)
			{
				// GetLibraryName is called once per library, numbered from 1 through LibraryCount.
				for (int libraryNumber = 1; libraryNumber <= IDeviceNotify.ChangerConfiguration.LibraryCount; libraryNumber++)
				{
					string name = IDeviceNotify.GetController().GetLibraryName(libraryNumber);
					comboBox.Items.Add(name);
				}
				if (comboBox.Items.Count > 0)
				{
					// Selecting the first item raises LibraryNumberChanged with 1.
					comboBox.SelectedIndex = 0;
				}
			}
		}

		private void LibraryComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (LibraryNumberChanged != null) { LibraryNumberChanged(this, EventArgs.Empty); }
		}

	} // LibraryListControl

} // Firestreamer.Controls

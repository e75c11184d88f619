using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Firestreamer.Controls;
using Firestreamer.Driver;
using Firestreamer.Tests.Driver;
using Firestreamer.Tests.SnapIn;
using Xunit;

namespace Firestreamer.Tests.Controls
{
	/// <summary>
	/// The controls of the snap-in's views (media map grid, library list, activity log, licence) and the licence key
	/// form, set up as the snap-in and the media map editor set them up, over the stand-in device (library 1: 10
	/// storage slots, 2 tape drives) as their IDeviceNotify.
	/// </summary>
	public class ControlsTests
	{
		/// <summary>Shows the control in a form, as its view or dialog does.</summary>
		static Form Show(Control control)
		{
			Form form = new Form { Width = 900, Height = 400 };
			control.Dock = DockStyle.Fill;
			form.Controls.Add(control);
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>Types the text into the cell and leaves it, as the user does.</summary>
		static string Enter(DataGridView grid, int row, string column, string text)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			string shown = grid.EditingControl.Text;
			grid.CurrentCell = grid.Rows[row].Cells["MediumNameColumn"];
			return shown;
		}

		[Fact]
		public void ReadOnlyGridShowsTheInitialMap()
		{
			using(DeviceFixture device = new DeviceFixture())
			{
				device.Controller.ChangerLoadMediaFromString(1, "S1|ABC001|file:///tmp/ABC001.img*NEW*100\r\nD2|ABC002|file:///tmp/ABC002.img*RO\r\n");
				// As the Media view: the library's initial map, read when the view loads.
				MediaMapControl control = new MediaMapControl { MediaMap = device.Controller.ChangerGetInitialMediaMapAsCollection(1) };
				using(Show(control))
				{
					DataGridView grid = control.DataGridView;
					Assert.True(grid.ReadOnly);
					Assert.False(control.BindingNavigator.AddNewItem.Available);
					Assert.Equal(new[] { "ElementTypeColumn", "ElementNumberColumn", "MediumUriTypeColumn", "MediumNameColumn", "DisplayMaximumSizeColumn", "ReadOnlyMediumColumn", "BarcodeColumn", "AutoCreatedMediumColumn" },
						grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.Name));
					Assert.Equal(new[] { "1", "/tmp/ABC001.img", "100 MB", "ABC001" }, new[] { "ElementNumberColumn", "MediumNameColumn", "DisplayMaximumSizeColumn", "BarcodeColumn" }
						.Select(c => (string)grid.Rows[0].Cells[c].FormattedValue));
					Assert.Equal(new object[] { true, false, false, true }, new[] { 0, 1 }.SelectMany(r => new[] { "AutoCreatedMediumColumn", "ReadOnlyMediumColumn" }
						.Select(c => grid.Rows[r].Cells[c].Value)));
				}
			}
		}

		[Fact]
		public void EditModeChecksEachRowAgainstTheLibrary()
		{
			using(DeviceFixture device = new DeviceFixture())
			{
				// As the media map editor: its device and library, an empty map until it has read one.
				MediaMapControl control = new MediaMapControl { IDeviceNotify = device.Controller, LibraryNumber = 1, ReadOnly = false };
				control.MediaMap = new MediaMapCollection();
				using(Show(control))
				{
					control.MediaMap = new MediaMapCollection(new StringReader("S1||file:///tmp/A.img\r\nS11||file:///tmp/B.img\r\n"));
					DataGridView grid = control.DataGridView;
					Assert.Equal(new[] { "", "The storage slot number must be between 1 and 10." }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.ErrorText.Trim()));

					Enter(grid, 1, "ElementNumberColumn", "3");
					Assert.Equal(3, control.MediaMap[1].ChangerElementNumber);
					Assert.Equal("", grid.Rows[1].ErrorText);

					// A new row has no medium name yet.
					control.BindingNavigator.AddNewItem.PerformClick();
					Assert.StartsWith("A file medium name must be a full path", grid.Rows[2].ErrorText);

					// Barcodes are typed in capitals, without other characters; a lone "-" forces an empty barcode.
					Assert.Equal("ABC1", Enter(grid, 0, "BarcodeColumn", "ab-c 1"));
					Assert.Equal("ABC1", control.MediaMap[0].MediumBarcode);
					Assert.Equal("-", Enter(grid, 0, "BarcodeColumn", "-x1"));
				}
			}
		}

		[Fact]
		public void LibraryListFollowsTheDevice()
		{
			using(SnapInHost host = new SnapInHost())
			{
				// As the Media view: the snap-in, which hands on the device's notifications on its thread.
				LibraryListControl control = new LibraryListControl { IDeviceNotify = host.SnapIn };
				List<int> changes = new List<int>();
				control.LibraryNumberChanged += (s, e) => changes.Add(control.LibraryNumber);
				using(Show(control))
				{
					ComboBox libraries = SnapInHost.Find<ComboBox>(control, "LibraryComboBox");
					Assert.Equal(new[] { host.SnapIn.Controller.GetLibraryName(1), host.SnapIn.Controller.GetLibraryName(2) }, libraries.Items.Cast<string>());
					libraries.SelectedIndex = 1;
					Assert.Equal(new[] { 1, 2 }, changes);

					host.DeviceControl("leave");
					host.WaitFor(() => libraries.Items.Count == 0);
					Assert.Equal(0, control.LibraryNumber);
					host.DeviceControl("arrive");
					host.WaitFor(() => libraries.Items.Count == 2);
					Assert.Equal(new[] { 1, 2, 0, 1 }, changes);
				}
			}
		}

		/// <summary>A device that has logged a map loaded (M022), then two maps that could not be read (E020).</summary>
		static DeviceFixture DeviceWithEvents()
		{
			DeviceFixture device = new DeviceFixture();
			device.Controller.ChangerLoadMediaFromString(1, "S1||file:///tmp/A.img");
			for(int n = 0; n < 2; n++)
				Assert.ThrowsAny<Exception>(() => device.Controller.ChangerLoadMediaFromFile(1, "/nonexistent/map.txt"));
			// Their notifications have all come: the snap-in reads the cache and takes notifications on one thread.
			device.WaitForEvent<EventUnableToAccessMediaMapFile>(2);
			return device;
		}

		/// <summary>A click as the control reports it to itself.</summary>
		static void Click(object control, Type type, string method, EventArgs e)
		{
			type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
		}

		static ToolStripMenuItem Item(DataGridView grid, string name)
		{
			return (ToolStripMenuItem)grid.ContextMenuStrip.Items[name];
		}

		[Fact]
		public void ActivityLogShowsCachedEventsWithIconsLinksAndCopies()
		{
			using(DeviceFixture device = DeviceWithEvents())
			using(ActivityBindingSource events = new ActivityBindingSource(device.Controller))
			using(Form form = Show(new ActivityControl { ActivityBindingSource = events }))
			{
				DataGridView grid = SnapInHost.Find<DataGridView>(form, "ActivityGridView");
				Assert.Equal(new[] { "M022", "E020", "E020" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["IdColumn"].FormattedValue));
				Color success = ((Bitmap)grid.Rows[0].Cells["SeverityColumn"].FormattedValue).GetPixel(8, 8);
				Color error = ((Bitmap)grid.Rows[1].Cells["SeverityColumn"].FormattedValue).GetPixel(8, 3);
				Assert.True(success.G > success.R && error.R > error.G, success + " " + error);

				// With no one to show help topics, the id link opens the event's help page (there is no browser here:
				// the failed start is traced with its URI).
				string trace = SnapInHost.Trace(() => Click(grid, typeof(DataGridView), "OnCellContentClick", new DataGridViewCellEventArgs(grid.Columns["IdColumn"].Index, 1)));
				Assert.Contains("/help/messages.htm?lang=" + CultureInfo.CurrentCulture.Name + "#E020", trace);

				// Rows selected bottom first are copied in the grid's order.
				grid.ClearSelection();
				grid.Rows[2].Selected = true;
				grid.Rows[0].Selected = true;
				grid.ContextMenuStrip.Show(grid, 10, 10);
				Assert.True(Item(grid, "CopyAllMenuItem").Enabled && Item(grid, "CopySelectedMenuItem").Enabled);
				Assert.False(Item(grid, "VerboseMenuItem").Available || Item(grid, "DiagnosticMenuItem").Available);
				Item(grid, "CopySelectedMenuItem").PerformClick();
				grid.ContextMenuStrip.Close();
				Assert.Equal(events[0] + Environment.NewLine + events[2] + Environment.NewLine, Clipboard.GetText());
				Item(grid, "CopyAllMenuItem").PerformClick();
				Assert.Equal(string.Concat(events.Cast<DeviceEvent>().Select(e => e + Environment.NewLine)), Clipboard.GetText());
			}
		}

		[Fact]
		public void VerboseAndDiagnosticLoggingMenuItems()
		{
			using(DeviceFixture device = new DeviceFixture())
			using(ActivityBindingSource events = new ActivityBindingSource(device.Controller))
			using(Form form = Show(new ActivityControl { ActivityBindingSource = events }))
			{
				DataGridView grid = SnapInHost.Find<DataGridView>(form, "ActivityGridView");
				Item(grid, "VerboseMenuItem").PerformClick();
				Assert.True(events.Verbose);

				string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Firestreamer.etl");
				bool existed = File.Exists(log);
				List<string> messages = new List<string>();
				try
				{
					Modal.Click("OK", messages);
					Item(grid, "DiagnosticMenuItem").PerformClick();
					Assert.True(device.Controller.IsDiagnosticLogging);
					Assert.Equal("Diagnostic logging has started. The log is written to " + log + ".", messages.Single());

					// While logging, the menu offers the item, checked, to stop it.
					grid.ContextMenuStrip.Show(grid, 10, 10);
					Assert.True(Item(grid, "DiagnosticMenuItem").Available && Item(grid, "DiagnosticMenuItem").Checked);
					Item(grid, "DiagnosticMenuItem").PerformClick();
					grid.ContextMenuStrip.Close();
					Assert.False(device.Controller.IsDiagnosticLogging);
					Assert.Contains("session stopped", File.ReadAllText(log));
				}
				finally
				{
					if(device.Controller.IsDiagnosticLogging)
						device.Controller.StopDiagnosticLogging();
					if(!existed)
						File.Delete(log);
				}
			}
		}

		[Fact]
		public void LiveEventsAreListedUpToTheCapButNotInternalOnes()
		{
			using(DeviceFixture device = DeviceWithEvents())
			using(ActivityBindingSource events = new ActivityBindingSource(device.Controller) { MaxCachedEventsCount = 3 })
			{
				object[] cached = events.Cast<object>().ToArray();
				// A backup application moves a medium (an internal event), then a map cannot be read.
				device.DeviceControl("move 1 S1 D1");
				Assert.ThrowsAny<Exception>(() => device.Controller.ChangerLoadMediaFromFile(1, "/nonexistent/map.txt"));
				DeviceEvent live = device.WaitForEvent<EventUnableToAccessMediaMapFile>(0, e => e.DeviceSerialNumber > ((DeviceEvent)cached[2]).DeviceSerialNumber);
				// Added on the device's thread, then the oldest is dropped.
				for(int n = 0; n < 100 && events.IndexOf(live) != 2; n++)
					Thread.Sleep(50);
				Assert.Equal(new[] { cached[1], cached[2], live }, events.Cast<object>());
				lock(device.Events)
					Assert.Single(device.Events.OfType<EventMediaMoved>());
			}
		}

		[Fact]
		public void LicenceControlShowsNotLicensedAndOpensThePurchasePage()
		{
			using(DeviceFixture device = new DeviceFixture())
			{
				LicenseControl control = new LicenseControl { IDeviceNotify = device.Controller };
				using(Show(control))
				{
					TextBox text = SnapInHost.Find<TextBox>(control, "LicenseTextBox");
					Assert.Equal("Not licensed", text.Text);
					Assert.True(text.Font.Bold);
					LinkLabel link = SnapInHost.Find<LinkLabel>(control, "PurchaseLinkLabel");
					string trace = SnapInHost.Trace(() => Click(link, typeof(LinkLabel), "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0])));
					Assert.Contains(device.Controller.GetPurchaseUri().ToString(), trace);
				}
			}
		}

		[Fact]
		public void LicenceKeyFormShowsWhyTheKeyIsNotInstalled()
		{
			using(DeviceFixture device = new DeviceFixture())
			using(LicenseKeyForm form = new LicenseKeyForm(device.Controller))
			{
				form.Show();
				TextBox key = SnapInHost.Find<TextBox>(form, "KeyTextBox");
				Label message = SnapInHost.Find<Label>(form, "MessageLabel");
				Button install = SnapInHost.Find<Button>(form, "InstallButton");

				// The key's first and last lines, in this order, make a key text; anything else is not sent.
				key.Text = "--- End ---\r\n--- Firestreamer License Key ---";
				install.PerformClick();
				Assert.StartsWith("The text is not a license key.", message.Text);

				Modal.File(device.WriteFile("key.txt", "--- Firestreamer License Key ---\r\nAAAA-BBBB\r\n--- End ---\r\n"));
				SnapInHost.Find<Button>(form, "LoadButton").PerformClick();
				Assert.Contains("AAAA-BBBB", key.Text);
				install.PerformClick();
				Assert.StartsWith("Unable to install the license key.", message.Text);
				Assert.EndsWith(device.Controller.GetNTStatusText((int)CustomNTStatus.StatusLicenseKeyInvalid), message.Text);
				Assert.True(form.Visible);
				Assert.Null(device.Controller.GetLicenseKeyInfo());
				form.Close();
			}
		}

		[Fact]
		public void KeyBoxScrollsAsTypedWhileTheDeviceIsConnected()
		{
			using(DeviceFixture device = new DeviceFixture())
			using(LicenseKeyForm form = new LicenseKeyForm(device.Controller))
			{
				form.Show();
				TextBox key = SnapInHost.Find<TextBox>(form, "KeyTextBox");
				key.Focus();
				// Each character past the box's width scrolls it sideways; a scroll that waits for its X event, which the
				// notification window's thread took, never returns.
				for(int i = 0; i < 150; ++i)
				{
					key.AppendText(((char)('A' + i % 26)).ToString());
					Application.DoEvents();
					Thread.Sleep(10);
				}
				Assert.Equal(150, key.TextLength);
				int before = device.EventCount;
				device.Controller.ChangerLoadMediaFromString(1, "");
				device.WaitForEvent<DeviceEvent>(before);
				form.Close();
			}
		}
	}
}

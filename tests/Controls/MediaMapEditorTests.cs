/*
 * Drives the media map editor form through its menus, buttons and grid as a user would, and checks
 * the entries it shows, the files it writes and the map the device ends up holding. The nested
 * Editor builds the form on library 1 of a DeviceFixture and points both remembered file-dialog
 * folders at the fixture's folder. It puts those folders back when it is disposed. A modal dialog
 * is answered by queuing an answer through Modal before the action that opens it, because that
 * action blocks until the dialog closes. Every test creates its own Editor in a using block, so
 * device state, files and the folder settings do not carry over to the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Firestreamer.Controls;
using Firestreamer.Driver;
using Firestreamer.MmcSnapIn;
using Firestreamer.Tests.Driver;
using Firestreamer.Tests.SnapIn;
using Xunit;

namespace Firestreamer.Tests.Controls
{
	/// <summary>
	/// All tests share the clipboard and the application's list of open forms, so a queued answer
	/// must be for the form that opens next.
	/// </summary>
	public class MediaMapEditorTests
	{
		/// <summary>
		/// The media map editor as the Media node's Edit action makes and shows it (with an NWaitDialog), on library 1
		/// of a fresh stand-in device (10 storage slots, 2 tape drives), its controller as the IDeviceNotify.
		/// </summary>
		sealed class Editor : IDisposable
		{
			/// <summary>
			/// This field is initialised before the constructor body runs, so the device exists
			/// when the initial map is loaded and the form reads library 1 from its controller.
			/// </summary>
			public readonly DeviceFixture Device = new DeviceFixture();
			public readonly MediaMapEditorForm Form;
			public readonly MediaMapControl Map;
			/// <summary>
			/// These values are read at construction, before the constructor overwrites both
			/// settings, so Dispose can restore the values in place before the test.
			/// </summary>
			readonly string[] Directories = { RegistrySettings.MediaMapDirectory.StringValue, RegistrySettings.FileMediaDirectory.StringValue };

			public Editor(string initialMap = "")
			{
				// The file dialogs open in the folders they remember: this device's, where the tests name files (short names
				// keep Mono's text boxes from scrolling; Mono's dialog refuses a remembered folder that is gone).
				RegistrySettings.MediaMapDirectory.StringValue = RegistrySettings.FileMediaDirectory.StringValue = Device.Folder;
				// The map is in the device before the form is built, so the form's first read of
				// library 1 sees it, and DeviceMap can later be compared against this text.
				Device.Controller.ChangerLoadMediaFromString(1, initialMap);
				NWaitDialog waitDialog = new NWaitDialog();
				Form = new MediaMapEditorForm(1, Device.Controller, waitDialog);
				// The wait dialog lives as long as the form: it is disposed when the form is,
				// whether through Dispose below or earlier.
				Form.Disposed += delegate { waitDialog.Dispose(); };
				// Show returns at once, unlike ShowDialog, so the test thread keeps driving the
				// form, and the dialogs the form opens are answered through Modal's timer.
				Form.Show();
				Map = SnapInHost.Find<MediaMapControl>(Form, "MediaMapControl");
			}

			/// <summary>Answers the dialog that the action opens, and disposes it afterwards.</summary>
			public static void Dialog(Action open, Action<Form> answer)
			{
				// The answer runs inside open, while the dialog is modal, so the form it receives
				// is kept here and disposed only after open has returned.
				Form dialog = null;
				// This must be queued before open, because open blocks until the dialog closes and
				// Modal answers from that dialog's message loop.
				Modal.Answer(form => answer(dialog = form));
				open();
				dialog.Dispose();
			}

			public ToolStripItem Item(string name)
			{
				// Searches each top-level menu's direct drop-down items, plus the menu itself, for
				// the given name with the ToolStripMenuItem suffix. For example, Item("Open")
				// finds OpenToolStripMenuItem. Single throws when no item or more than one item
				// matches, and deeper submenus are not searched.
				return Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripItem>().Concat(new[] { m }))
					.Single(i => i.Name == name + "ToolStripMenuItem");
			}

			public void Menu(string name)
			{
				// PerformClick runs the handler at once, so an answer for any dialog it opens must
				// already be queued.
				Item(name).PerformClick();
			}

			/// <summary>Opens a map file with this text through File, Open; returns the file.</summary>
			public string Open(string text, string name = "map.txt")
			{
				string file = Path.Combine(Device.Folder, name);
				File.WriteAllText(file, text);
				// Only the bare name is typed, and it resolves against the folder the dialog
				// shows, which the constructor set to Device.Folder, where the file was just
				// written.
				Modal.File(name);
				Menu("Open");
				return file;
			}

			public void Click(string button)
			{
				SnapInHost.Find<Button>(Form, button).PerformClick();
				// DoEvents processes pending messages, such as a close or hide that the click
				// started, before the caller checks the form.
				Application.DoEvents();
			}

			/// <summary>Selects the rows as a click on their headers does.</summary>
			public void SelectRows(params int[] rows)
			{
				// Setting CurrentCell selects that cell as a side effect, and ClearSelection drops
				// it so that only the listed rows remain selected. At least one row must be given,
				// because rows[0] is read.
				Map.DataGridView.CurrentCell = Map.DataGridView.Rows[rows[0]].Cells[0];
				Map.DataGridView.ClearSelection();
				foreach(int row in rows)
					Map.DataGridView.Rows[row].Selected = true;
			}

			public string[] Entries
			{
				// Each entry of the editor's map is rendered as the line ToMediaMapString(false)
				// gives, the same form A and B use.
				get { return Map.MediaMap.Select(e => e.ToMediaMapString(false)).ToArray(); }
			}

			public string[] DeviceMap
			{
				// This reads the device's own initial map for library 1, not the editor's copy, so
				// tests can tell whether Load Media reached the device.
				get { return Device.Controller.ChangerGetInitialMediaMapAsCollection(1).Select(e => e.ToMediaMapString(false)).ToArray(); }
			}

			public void Dispose()
			{
				// Dirty is cleared so that Close does not stop on the unsaved-changes question
				// shown in ClosingWithChangesAsksBeforeDiscarding, which no queued answer would
				// handle. A form the test already closed skips this step.
				if(!Form.IsDisposed)
				{
					Map.Dirty = false;
					Form.Close();
				}
				// Disposing the form also disposes the wait dialog through the Disposed handler.
				// The device goes next, since the form used its controller, and the two folder
				// settings are restored last.
				Form.Dispose();
				Device.Dispose();
				RegistrySettings.MediaMapDirectory.StringValue = Directories[0];
				RegistrySettings.FileMediaDirectory.StringValue = Directories[1];
			}
		}

		/// <summary>
		/// A and B are two storage-slot entries written exactly as ToMediaMapString(false) prints
		/// them, so Entries and DeviceMap compare to them directly.
		/// </summary>
		const string A = "S1||file:///tmp/A.img", B = "S2||file:///tmp/B.img";
		/// <summary>
		/// Lines end in CRLF. Lines and File.ReadAllLines strip the line ends before comparing.
		/// </summary>
		static readonly string TwoMedia = A + "\r\n" + B + "\r\n";

		[Fact]
		public void OpenSaveAndSaveAsMapFiles()
		{
			using(Editor editor = new Editor())
			{
				// two.txt is written to the fixture folder and opened, and copy is the path that
				// Save As is expected to write.
				string file = editor.Open(TwoMedia, "two.txt"), copy = Path.Combine(editor.Device.Folder, "copy.txt");
				Assert.Equal(new[] { A, B }, editor.Entries);
				Assert.StartsWith("two.txt - ", editor.Form.Text);

				editor.SelectRows(0);
				editor.Menu("Delete");
				// The first word of the title is the file name, which gains a trailing asterisk
				// once the delete makes the map dirty, for example "two.txt*".
				Assert.EndsWith("*", editor.Form.Text.Split(' ')[0]);
				// Opening another file asks first; Yes keeps the changed map.
				Modal.Click("Yes");
				editor.Menu("Open");
				Assert.Equal(new[] { B }, editor.Entries);
				editor.Menu("Save");
				// Save writes back to the opened file without a dialog, and only the remaining
				// entry is written.
				Assert.Equal(new[] { B }, File.ReadAllLines(file));

				// The name is queued before SaveAs because the menu blocks on the save dialog.
				Modal.File("copy.txt");
				editor.Menu("SaveAs");
				Assert.Equal(new[] { B }, File.ReadAllLines(copy));
				Assert.StartsWith("copy.txt - ", editor.Form.Text);
			}
		}

		[Fact]
		public void NewEntryCopiesTheCurrentRowsTypes()
		{
			// D1 puts the entry in tape drive 1 and *100 gives it a 100-megabyte maximum size. The
			// new entry takes both values from the current row but not its name.
			using(Editor editor = new Editor("D1||file:///tmp/A.img*100"))
			{
				editor.Menu("NewEntry");
				// Count includes the added row, so 2 means one entry was added to the one that was
				// loaded.
				Assert.Equal(2, editor.Map.BindingSource.Count);
				MediaMapEntry entry = editor.Map.MediaMap[1];
				Assert.Equal(ChangerElementType.TapeDrive, entry.ChangerElementType);
				Assert.Equal(100, entry.MediumMaximumSizeMegabytes);
				Assert.Equal("", entry.MediumName);
			}
		}

		[Fact]
		public void SelectAllCopyCutPasteAndDelete()
		{
			using(Editor editor = new Editor(TwoMedia))
			{
				editor.Menu("SelectAll");
				Assert.True(editor.Map.DataGridView.AreAllCellsSelected(false));
				editor.Menu("Copy");
				// The clipboard holds one map line per selected entry. Lines drops the line ends
				// and any empty lines.
				Assert.Equal(new[] { A, B }, Lines(Clipboard.GetText()));
				// Cut leaves the clipboard as Copy did, empties the map and marks it dirty.
				editor.Menu("Cut");
				Assert.Empty(editor.Entries);
				Assert.True(editor.Map.Dirty);
				Assert.Equal(new[] { A, B }, Lines(Clipboard.GetText()));

				// With the map empty, Paste adds both entries back in their clipboard order.
				editor.Menu("Paste");
				Assert.Equal(new[] { A, B }, editor.Entries);

				editor.SelectRows(1);
				editor.Menu("Delete");
				Assert.Equal(new[] { A }, editor.Entries);
			}
		}

		[Fact]
		public void NewFileMediaAreCreatedWithBarcodesFromThePrefix()
		{
			using(Editor editor = new Editor())
			{
				// The device prefix is FS. The dialog's box is then typed as FSx, and the files
				// come out upper-cased as FSX with a six-digit counter.
				editor.Device.Controller.BarcodePrefix = new BarcodePrefix { Text = "FS" };
				string folder = editor.Device.Folder;
				List<string> messages = new List<string>();
				// The menu blocks while the dialog is open, so all typing and the OK click happen
				// inside the answer.
				Editor.Dialog(() => editor.Menu("NewFileMedia"), form =>
				{
					SnapInHost.Find<NumericUpDown>(form, "MediaCountUpDown").Value = 2;
					SnapInHost.Find<TextBox>(form, "DestinationFolderTextBox").Text = folder;
					SnapInHost.Find<MaskedTextBox>(form, "BarcodePrefixMaskedTextBox").Text = "FSx";
					// This is queued before OK, because the click starts creating the files and
					// the message box that ends that work must find an answer waiting.
					ClickPastWaitDialog("OK", messages);
					SnapInHost.Find<Button>(form, "OKButton").PerformClick();
				});
				// For a count of 2, the names are the prefix plus counter plus .img in the chosen
				// folder: FSX000001.img, then FSX000002.img.
				string[] files = { Path.Combine(folder, "FSX000001.img"), Path.Combine(folder, "FSX000002.img") };
				Assert.True(files.All(File.Exists));
				Assert.Equal(files, editor.Map.MediaMap.Select(e => e.MediumName).ToArray());
				// Both created entries are typed as file media and carry no element number.
				Assert.True(editor.Map.MediaMap.All(e => e.MediumUriType == MediumUriType.FileMedia && e.ChangerElementNumber == null));
				// Exactly one message is recorded, and it names the last file created.
				Assert.Contains("FSX000002.img", messages.Single());
			}
		}

		/// <summary>Clicks the button of the next message box, after the wait dialog if the work takes long enough to show it.</summary>
		static void ClickPastWaitDialog(string button, List<string> messages)
		{
			// A form with a ProgressBar is the wait dialog, so a fresh Click is queued. Its
			// snapshot of open forms includes the wait dialog, so that Click answers the message
			// box that opens after it. Otherwise the form is the message box itself, and its text
			// is recorded. In either branch, one message is added. Here the button text must match
			// exactly, with no ampersands removed.
			Modal.Answer(form =>
			{
				if(Modal.All(form).OfType<ProgressBar>().Any())
					Modal.Click(button, messages);
				else
				{
					messages.Add(Modal.Message(form));
					Modal.All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
				}
			});
		}

		[Fact]
		public void ExistingFileMediaAreAdded()
		{
			using(Editor editor = new Editor())
			{
				// An empty file is enough, because only the entry's full path and its type are
				// checked.
				string file = Path.Combine(editor.Device.Folder, "old.img");
				File.WriteAllText(file, "");
				// The answer is queued for the open dialog that the menu shows.
				Modal.File("old.img");
				editor.Menu("ExistingFileMedia");
				MediaMapEntry entry = editor.Map.MediaMap.Single();
				Assert.Equal(file, entry.MediumName);
				Assert.Equal(MediumUriType.FileMedia, entry.MediumUriType);
			}
		}

		[Fact]
		public void DriveMediaAreAddedFromTheCandidates()
		{
			using(Editor editor = new Editor())
			{
				string accessName = null;
				Editor.Dialog(() => editor.Menu("DriveMedia"), form =>
				{
					// The first candidate listed is chosen. First throws if the dialog lists no
					// candidates.
					DriveMediumControl drive = Modal.All(form).OfType<DriveMediumControl>().First();
					SnapInHost.Find<CheckBox>(drive, "SelectedCheckBox").Checked = true;
					// AccessName is read inside the answer, while the control still exists, so the
					// entry can be checked against it after the dialog is gone.
					accessName = drive.AccessName;
					SnapInHost.Find<Button>(form, "OKButton").PerformClick();
				});
				MediaMapEntry entry = editor.Map.MediaMap.Single();
				Assert.Equal(MediumUriType.DriveMedia, entry.MediumUriType);
				Assert.Equal(accessName, entry.MediumName);
			}
		}

		[Fact]
		public void LoadMediaAsksAndLoadsTheMapIntoTheLibrary()
		{
			using(Editor editor = new Editor(TwoMedia))
			{
				editor.SelectRows(0);
				editor.Menu("Delete");
				// No declines the question the Load click asks. The form stays open and the device
				// keeps both entries.
				Modal.Click("No");
				editor.Click("LoadMediaButton");
				Assert.True(editor.Form.Visible);
				Assert.Equal(new[] { A, B }, editor.DeviceMap);

				List<string> messages = new List<string>();
				Modal.Click("Yes", messages);
				editor.Click("LoadMediaButton");
				// A confirmed load closes the editor, and the form may be either disposed or only
				// hidden.
				Assert.True(editor.Form.IsDisposed || !editor.Form.Visible);
				Assert.Equal(new[] { B }, editor.DeviceMap);
				// The single message recorded for the confirmation names library 1.
				Assert.Contains("1", messages.Single());
			}
		}

		[Fact]
		public void LoadOfAChangedFileOffersToSaveItFirst()
		{
			using(Editor editor = new Editor())
			{
				string file = editor.Open(TwoMedia);
				editor.SelectRows(0);
				editor.Menu("Delete");
				List<string> messages = new List<string>();
				// The Load click asks two questions. The outer answer handles the first one, and
				// before clicking Yes on it, it queues a Yes for the second, which records that
				// question's text. The recorded text is the load confirmation, so the first
				// question is the one whose Yes writes the changed map to the file.
				Modal.Answer(form =>
				{
					Modal.Click("Yes", messages);
					// Ampersands are removed as in Modal.Click, so a mnemonic on Yes still
					// matches.
					Modal.All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick();
				});
				editor.Click("LoadMediaButton");
				Assert.Equal(new[] { B }, File.ReadAllLines(file));
				Assert.Equal(new[] { B }, editor.DeviceMap);
				Assert.Contains("Load this media map into library 1?", messages.Single());
			}
		}

		[Fact]
		public void NewMediaStopAtTheFreeStorageSlots()
		{
			using(Editor editor = new Editor(String.Concat(Enumerable.Range(1, 9).Select(n => "S" + n + "||file:///tmp/" + n + ".img\r\n"))))
			{
				decimal maximum = 0;
				Editor.Dialog(() => editor.Menu("NewFileMedia"), form =>
				{
					maximum = SnapInHost.Find<NumericUpDown>(form, "MediaCountUpDown").Maximum;
					SnapInHost.Find<Button>(form, "_CancelButton").PerformClick();
				});
				// The count box cannot go above the one free slot.
				Assert.Equal(1, maximum);

				// One new entry fills the last slot, giving 9 + 1 = 10 rows. After that, the grid
				// offers no new row, and both the Media menu and New Entry are disabled.
				editor.Menu("NewEntry");
				Assert.Equal(10, editor.Map.BindingSource.Count);
				Assert.False(editor.Map.BindingSource.AllowNew);
				Assert.False(editor.Item("Media").Enabled || editor.Item("NewEntry").Enabled);
			}
		}

		/// <summary>Clicks Load Media and answers ValidateMediaMapForm with the button; returns its message.</summary>
		static string LoadAndAnswerValidation(Editor editor, string button, List<string> confirmations = null)
		{
			// The error text is read before the button is clicked, while the validation form is
			// still open.
			string text = null;
			Editor.Dialog(() => editor.Click("LoadMediaButton"), form =>
			{
				text = SnapInHost.Find<TextBox>(form, "ErrorTextBox").Text;
				// When confirmations is given, a No is queued for the load question that OK leads
				// to, and its text is recorded, so the device map stays as it was.
				if(confirmations != null)
					Modal.Click("No", confirmations);
				SnapInHost.Find<Button>(form, button).PerformClick();
			});
			return text;
		}

		[Fact]
		public void ValidationProblemsStopTheLoadUnlessConfirmed()
		{
			using(Editor editor = new Editor())
			{
				// D3 names a third tape drive in a library with two, so exactly one entry has an
				// error.
				editor.Open("D1||file:///tmp/A.img\r\nD3||file:///tmp/C.img\r\n");
				Assert.Contains("Error: Entries with errors: 1.", LoadAndAnswerValidation(editor, "_CancelButton"));
				Assert.True(editor.Form.Visible);

				// OK goes ahead to the load confirmation.
				List<string> confirmations = new List<string>();
				LoadAndAnswerValidation(editor, "OKButton", confirmations);
				// OK led to exactly one load question, and the No answer kept the map out of the
				// device.
				Assert.Single(confirmations);
				Assert.True(editor.Form.Visible);
				Assert.Empty(editor.DeviceMap);
			}
		}

		[Fact]
		public void ValidationMessagesListErrorsBeforeWarnings()
		{
			using(Editor editor = new Editor())
			{
				// This map has eleven S* entries and one D* entry. Eleven slot entries exceed the
				// 10 slots, the drive entry draws a warning, and with every slot taken, 0 are left
				// free for that drive entry.
				editor.Open(String.Concat(Enumerable.Repeat("S*||file:///tmp/A.img\r\n", 11)) + "D*||file:///tmp/D.img\r\n");
				Assert.Equal(new[] {
					"Error: The media map has 11 storage slot entries, but the library has only 10 storage slots.",
					"Warning: Entries placed in tape drives: 1. Placing media in tape drives is not recommended.",
					"Warning: Free storage slots: 0, tape drive entries: 1. Without a free slot for each tape drive, media cannot be moved out of the drives." },
					Lines(LoadAndAnswerValidation(editor, "_CancelButton")));

				// Three D entries exceed the two drives. S* has no element number while the three
				// D entries do. AB1 is the only barcode.
				editor.Open("D1|AB1|file:///tmp/A.img\r\nD2||file:///tmp/B.img\r\nD1||file:///tmp/C.img\r\nS*||file:///tmp/D.img\r\n");
				Assert.Equal(new[] {
					"Error: The media map has 3 tape drive entries, but the library has only 2 tape drives.",
					"Error: Entries without an element number: 1, entries with one: 3. Number all entries or none.",
					"Warning: Entries placed in tape drives: 3. Placing media in tape drives is not recommended.",
					"Warning: Entries with a barcode: 1. Leaving barcodes empty is recommended; the library then assigns them from its barcode prefix." },
					Lines(LoadAndAnswerValidation(editor, "_CancelButton")));
			}
		}

		static string[] Lines(string text)
		{
			// Splits on both '\r' and '\n' and drops the empty pieces, so CRLF, LF and blank lines
			// all give the same list.
			return text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		[Fact]
		public void ClosingWithChangesAsksBeforeDiscarding()
		{
			using(Editor editor = new Editor(TwoMedia))
			{
				// A value typed into a cell is a change.
				DataGridView grid = editor.Map.DataGridView;
				// The barcode is typed through the grid's editing control and committed with
				// EndEdit, which returns true once the value is accepted.
				grid.CurrentCell = grid.Rows[1].Cells["BarcodeColumn"];
				grid.BeginEdit(true);
				grid.EditingControl.Text = "XY0001";
				Assert.True(grid.EndEdit());
				Assert.True(editor.Map.Dirty);

				editor.SelectRows(0);
				editor.Menu("Delete");
				List<string> messages = new List<string>();
				// Yes to the discard question leaves the editor open, and No closes it without
				// saving. Each answer is queued just before its own Cancel click.
				Modal.Click("Yes", messages);
				editor.Click("_CancelButton");
				Assert.True(editor.Form.Visible);
				Modal.Click("No", messages);
				editor.Click("_CancelButton");
				Assert.False(editor.Form.Visible);
				Assert.Equal(2, messages.Count(m => m.StartsWith("The media map has unsaved changes that will be lost if the editor closes.")));
				// Closing without saving leaves the device's map as it was loaded.
				Assert.Equal(new[] { A, B }, editor.DeviceMap);
			}
		}

		[Fact]
		public void PasteReplacesTheSelectedRowsWithMapTextOnly()
		{
			using(Editor editor = new Editor(TwoMedia))
			{
				// Text that is no media map pastes nothing and keeps the selected rows.
				Clipboard.SetText("S1|A|tape://x");
				editor.SelectRows(0);
				editor.Menu("Paste");
				Assert.Equal(new[] { A, B }, editor.Entries);
				// So does text whose first line parses and a later one does not.
				Clipboard.SetText("S3||file:///tmp/C.img\r\nS4|A|tape://x\r\n");
				editor.Menu("Paste");
				Assert.Equal(new[] { A, B }, editor.Entries);

				// Row 0 is still selected, so A is replaced by both pasted entries and B stays
				// after them. The *NEW suffix survives and makes its column visible.
				Clipboard.SetText("S3||file:///tmp/C.img*NEW\r\nS4||file:///tmp/D.img\r\n");
				editor.Menu("Paste");
				Assert.Equal(new[] { "S3||file:///tmp/C.img*NEW", "S4||file:///tmp/D.img", B }, editor.Entries);
				Assert.True(editor.Map.DataGridView.Columns["AutoCreatedMediumColumn"].Visible);
			}
		}

		[Fact]
		public void BarcodeBoxesKeepOnlyBarcodeCharacters()
		{
			using(Editor editor = new Editor(TwoMedia))
			{
				// The grid's barcode cell: upper case letters, digits and '_', or a lone '-' (no barcode).
				DataGridView grid = editor.Map.DataGridView;
				grid.CurrentCell = grid.Rows[0].Cells["BarcodeColumn"];
				grid.BeginEdit(true);
				TextBox box = (TextBox)grid.EditingControl;
				// "ab-1 _c" becomes "AB1_C": letters are upper-cased, the '-' and the space are
				// dropped, and the digit and '_' are kept.
				box.Text = "ab-1 _c";
				Assert.Equal("AB1_C", box.Text);
				// With other text present, only the lone '-' survives.
				box.Text = "-x";
				Assert.Equal("-", box.Text);
				grid.EndEdit();
				Assert.Equal("-", editor.Map.MediaMap[0].MediumBarcode);

				// The new file media's prefix box keeps the device's prefix and takes no '-'.
				editor.Device.Controller.BarcodePrefix = new BarcodePrefix { Text = "FS" };
				string prefix = null;
				Editor.Dialog(() => editor.Menu("NewFileMedia"), form =>
				{
					MaskedTextBox masked = SnapInHost.Find<MaskedTextBox>(form, "BarcodePrefixMaskedTextBox");
					// "FS-a_b" becomes "FSA_B": the '-' is dropped and the letters are
					// upper-cased.
					masked.Text = "FS-a_b";
					prefix = masked.Text;
					SnapInHost.Find<Button>(form, "_CancelButton").PerformClick();
				});
				Assert.Equal("FSA_B", prefix);
			}
		}
	}
}

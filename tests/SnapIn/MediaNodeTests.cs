/*
 * Tests the Media node. The combo box lists libraries, the view shows the initial map of the
 * selected library, and the Load from File, Unload Media and Edit Media Map actions change the
 * device's current map. Modal dialogs are answered through Modal before each action that opens
 * them.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Firestreamer.Controls;
using Firestreamer.Driver;
using Firestreamer.MmcSnapIn;
using Firestreamer.Tests.Controls;
using Xunit;

namespace Firestreamer.Tests.SnapIn
{
	/// <summary>
	/// The Media node: the library list, the selected library's initial media map and the Load, Unload and Edit actions.
	/// </summary>
	public class MediaNodeTests
	{
		/// <summary>
		/// Two entries, one in slot S1 and one in drive D2.
		/// </summary>
		const string Map = "S1|ABC001|file:///tmp/ABC001.img\r\nD2|ABC002|file:///tmp/ABC002.img\r\n";

		static string[] Barcodes(MediaMapCollection map)
		{
			return map.Select(entry => entry.MediumBarcode).ToArray();
		}

		static MediaMapCollection Shown(Control view)
		{
			return SnapInHost.Find<MediaMapControl>(view, "MediaMapControl").MediaMap;
		}

		[Fact]
		public void ShowsLibrariesAndInitialMapOfSelectedLibrary()
		{
			using(SnapInHost host = new SnapInHost())
			{
				// Only library 2 gets the map, so library 1, shown first, is empty.
				host.SnapIn.Controller.ChangerLoadMediaFromString(2, Map);
				MediaViewControl view = host.Select<MediaViewControl>("Media");
				ComboBox libraries = SnapInHost.Find<ComboBox>(view, "LibraryComboBox");
				Assert.Equal(new[] { host.SnapIn.Controller.GetLibraryName(1), host.SnapIn.Controller.GetLibraryName(2) }, libraries.Items.Cast<string>());
				Assert.Equal(1, view.LibraryNumber);
				Assert.Empty(Shown(view));

				// Index 1 is library 2, so its two barcodes appear.
				libraries.SelectedIndex = 1;
				Assert.Equal(new[] { "ABC001", "ABC002" }, Barcodes(Shown(view)));
			}
		}

		[Fact]
		public void LoadFromFileThenUnload()
		{
			using(SnapInHost host = new SnapInHost())
			{
				// The file lives in host.Folder, which is deleted when the host is disposed.
				string file = Path.Combine(host.Folder, "map.txt");
				File.WriteAllText(file, Map);
				MediaViewControl view = host.Select<MediaViewControl>("Media");

				// The file is chosen in the dialog, then the confirmation is answered with Yes.
				Modal.Answer(dialog =>
				{
					// Answers Yes to the confirmation that follows the file dialog.
					Modal.Click("Yes");
					// The editable (DropDown-style) combo box takes the file path before the
					// dialog is accepted.
					Modal.All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
					((Button)dialog.AcceptButton).PerformClick();
				});
				Assert.True(host.Console.ClickAction("Load from File..."));
				// The device's map is already loaded when the action returns. The view updates
				// later, so the test waits for it.
				Assert.Equal(new[] { "ABC001", "ABC002" }, Barcodes(host.SnapIn.Controller.ChangerGetCurrentMediaMapAsCollection(1)));
				host.WaitFor(() => Shown(view).Count == 2);

				// Yes confirms the unload.
				Modal.Click("Yes");
				Assert.True(host.Console.ClickAction("Unload Media"));
				Assert.Empty(host.SnapIn.Controller.ChangerGetCurrentMediaMapAsCollection(1));
				host.WaitFor(() => Shown(view).Count == 0);
			}
		}

		[Fact]
		public void EditOpensEditorThatLoadsIntoTheLibrary()
		{
			using(SnapInHost host = new SnapInHost())
			{
				// Slots without barcodes: the editor has no warning to show before loading.
				host.SnapIn.Controller.ChangerLoadMediaFromString(2, "S1||file:///tmp/1.img\r\nS2||file:///tmp/2.img\r\n");
				// Kept to show that loading from the editor gives the medium a new id.
				MediumId before = host.SnapIn.Controller.ChangerGetCurrentMediaMapAsCollection(2)[0].MediumId;
				SnapInHost.Find<ComboBox>(host.Select<MediaViewControl>("Media"), "LibraryComboBox").SelectedIndex = 1;
				Assert.True(host.Console.ClickAction("Edit Media Map..."));
				// Single also checks that just one editor is open.
				MediaMapEditorForm editor = Application.OpenForms.OfType<MediaMapEditorForm>().Single();
				Assert.Equal(2, SnapInHost.Find<MediaMapControl>(editor, "MediaMapControl").MediaMap.Count);

				Modal.Click("Yes");
				SnapInHost.Find<Button>(editor, "LoadMediaButton").PerformClick();
				// Loading closes and disposes the editor.
				Assert.True(editor.IsDisposed);
				MediaMapCollection loaded = host.SnapIn.Controller.ChangerGetCurrentMediaMapAsCollection(2);
				Assert.Equal(2, loaded.Count);
				Assert.NotEqual(before, loaded[0].MediumId);
			}
		}
	}
}

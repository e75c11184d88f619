/*
 * Tests the root node. Its status page shows versions and licence text, an error panel appears
 * when the device is absent, and its actions open support and licence forms. The property sheet
 * reads and writes compression and the barcode prefix, and a refused change is rolled back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Firestreamer.Controls;
using Firestreamer.Driver;
using Firestreamer.MmcSnapIn;
using Firestreamer.Tests.Controls;
using Xunit;

namespace Firestreamer.Tests.SnapIn
{
	/// <summary>
	/// The root node "Virtual Tape Library": its status page, actions and General Settings page.
	/// </summary>
	public class RootNodeTests
	{
		const string Root = "Virtual Tape Library";

		[Fact]
		public void StatusPageShowsVersionsAndLicence()
		{
			using(SnapInHost host = new SnapInHost())
			{
				RootViewControl view = host.Select<RootViewControl>(Root);
				Assert.False(SnapInHost.Find<Panel>(view, "ErrorPanel").Visible);
				Assert.Equal(host.SnapIn.Controller.InterfaceVersion.ToString(), SnapInHost.Find<Label>(view, "InterfaceVersion").Text);
				Assert.Equal("1.0.0", SnapInHost.Find<Label>(view, "DriverVersion").Text);
				TextBox licence = SnapInHost.Find<TextBox>(view, "LicenseTextBox");
				Assert.Equal("Not licensed", licence.Text);
				Assert.True(licence.Font.Bold);
			}
		}

		[Fact]
		public void AbsentDeviceShowsErrorPanelWhoseLinkOpensHelp()
		{
			// These settings make the device absent. Because settings are given, the host does not
			// wait for the device.
			using(SnapInHost host = new SnapInHost("Present=false\n"))
			{
				RootViewControl view = host.Select<RootViewControl>(Root);
				Assert.True(SnapInHost.Find<Panel>(view, "ErrorPanel").Visible);
				Assert.StartsWith(Controller.Resources.GetString("FirestreamerUnaccessible"), SnapInHost.Find<TextBox>(view, "ErrorTextBox").Text);
				Assert.Equal(Controller.Resources.GetString("UnableToRetrieveData"), SnapInHost.Find<Label>(view, "DriverVersion").Text);
				LinkLabel link = SnapInHost.Find<LinkLabel>(view, "HelpLinkLabel");
				// OnLinkClicked is protected, so reflection clicks the first link; the help topic
				// goes to standard output.
				string output = SnapInHost.Output(() => typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) }));
				Assert.Equal("HelpTopic: Firestreamer.chm::/ts-access.htm", output.Trim());
			}
		}

		[Fact]
		public void SupportOpensUriBuiltFromVersions()
		{
			using(SnapInHost host = new SnapInHost())
			{
				host.Select<RootViewControl>(Root);
				// There is no browser here: the failed start is traced with the URI it was given.
				string trace = SnapInHost.Trace(() => Assert.True(host.Console.ClickAction("Support")));
				Assert.Contains(host.SnapIn.Controller.GetSupportUri().ToString(), trace);
				Assert.Contains("support?version=1.0.0&", trace);
			}
		}

		[Fact]
		public void InstallKeyOpensOneLicenceKeyForm()
		{
			using(SnapInHost host = new SnapInHost())
			{
				host.Select<RootViewControl>(Root);
				Assert.True(host.Console.ClickAction("Install Key..."));
				// A second click does not open a second form, as Single checks.
				Assert.True(host.Console.ClickAction("Install Key..."));
				LicenseKeyForm form = Application.OpenForms.OfType<LicenseKeyForm>().Single();
				form.Close();
			}
		}

		[Fact]
		public void PropertiesReadAndWriteCompressionAndBarcodePrefix()
		{
			using(SnapInHost host = new SnapInHost())
			{
				// Set before the node is selected so the sheet starts from these values.
				host.SnapIn.Controller.DataCompression = DataCompression.AlwaysOff;
				host.SnapIn.Controller.BarcodePrefix = new BarcodePrefix { Text = "AB" };
				host.Select<RootViewControl>(Root);
				using(Form sheet = host.Console.ShowProperties())
				{
					ComboBox compression = SnapInHost.Find<ComboBox>(sheet, "CompressionComboBox");
					TextBox prefix = SnapInHost.Find<TextBox>(sheet, "BarcodePrefixTextBox");
					Button ok = Modal.All(sheet).OfType<Button>().First(b => b.Text == "OK");
					Button apply = Modal.All(sheet).OfType<Button>().First(b => b.Text == "Apply");
					Assert.Equal(DataCompression.AlwaysOff, compression.SelectedValue);
					Assert.Equal("AB", prefix.Text);

					// A prefix that leaves no room for the barcode counter is refused by the device.
					prefix.Text = new string('X', 31);
					host.WaitFor(() => apply.Enabled);
					List<string> messages = new List<string>();
					// Answers the error box and collects its text into messages.
					Modal.Click("OK", messages);
					apply.PerformClick();
					Assert.StartsWith("Unable to apply one or more settings: ", messages.Single());
					// After the refusal, the box shows the stored prefix "AB" again.
					Assert.Equal("AB", prefix.Text);

					compression.SelectedValue = DataCompression.AlwaysOn;
					// The lower-case prefix is stored in upper case, as "CD7".
					prefix.Text = "cd7";
					ok.PerformClick();
					// After OK the sheet is either disposed or hidden.
					Assert.True(sheet.IsDisposed || !sheet.Visible);
					Assert.Equal(DataCompression.AlwaysOn, host.SnapIn.Controller.DataCompression);
					Assert.Equal("CD7", host.SnapIn.Controller.BarcodePrefix.Text);
				}
			}
		}
	}
}

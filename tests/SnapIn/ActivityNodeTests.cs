/*
 * Tests the Activity node in a SnapInHost. Failed map loads make the device log events, which fill
 * the grid. The Copy All and Copy Selected actions put event text on the clipboard, and a click on
 * an Id cell writes a help topic.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Firestreamer.Driver;
using Firestreamer.MmcSnapIn;
using Xunit;

namespace Firestreamer.Tests.SnapIn
{
	/// <summary>
	/// The Activity node: the log of device events, its copy actions and its id links.
	/// </summary>
	public class ActivityNodeTests
	{
		/// <summary>A map file that cannot be read: the device logs an error event (E020).</summary>
		static void LoadMissingFile(SnapInHost host)
		{
			// Only some exception is required. The GUID makes sure the path cannot exist.
			Assert.ThrowsAny<Exception>(() => host.SnapIn.Controller.ChangerLoadMediaFromFile(1, "/nonexistent/" + Guid.NewGuid()));
		}

		[Fact]
		public void LogShowsCachedAndLiveEventsAndCopiesThem()
		{
			using(SnapInHost host = new SnapInHost())
			{
				LoadMissingFile(host);
				DataGridView grid = SnapInHost.Find<DataGridView>(host.Select<ActivityViewControl>("Activity"), "ActivityGridView");
				// The event logged before the node was opened is shown as soon as the node is
				// selected.
				Assert.Equal(1, grid.Rows.Count);

				LoadMissingFile(host);
				// The second event arrives while the view is open, so the message loop runs until
				// its row appears.
				host.WaitFor(() => grid.Rows.Count == 2);
				DeviceEvent first = (DeviceEvent)grid.Rows[0].DataBoundItem, second = (DeviceEvent)grid.Rows[1].DataBoundItem;
				Assert.Equal("E020", second.Id);
				Assert.True(second.DeviceSerialNumber > first.DeviceSerialNumber);

				Assert.True(host.Console.ClickAction("Copy All"));
				// Copy All writes each event's text and a newline, in grid order.
				Assert.Equal(first + Environment.NewLine + second + Environment.NewLine, Clipboard.GetText());

				grid.ClearSelection();
				// With only row 1 selected, Copy Selected copies just the second event.
				grid.Rows[1].Selected = true;
				Assert.True(host.Console.ClickAction("Copy Selected"));
				Assert.Equal(second + Environment.NewLine, Clipboard.GetText());
			}
		}

		[Fact]
		public void IdLinkOpensMessageHelpTopic()
		{
			using(SnapInHost host = new SnapInHost())
			{
				LoadMissingFile(host);
				DataGridView grid = SnapInHost.Find<DataGridView>(host.Select<ActivityViewControl>("Activity"), "ActivityGridView");
				int column = grid.Columns["IdColumn"].Index;
				// OnCellContentClick is protected, so reflection calls it to click the Id cell of
				// row 0. The console writes the help topic to standard output, which Output
				// captures.
				string output = SnapInHost.Output(() => typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(grid, new object[] { new DataGridViewCellEventArgs(column, 0) }));
				Assert.Equal("HelpTopic: Firestreamer.chm::/messages.htm#E020", output.Trim());
			}
		}
	}
}

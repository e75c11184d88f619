using System.Linq;
using Firestreamer.MmcSnapIn;
using Microsoft.ManagementConsole;
using Xunit;

namespace Firestreamer.Tests.SnapIn
{
	/// <summary>
	/// The scope nodes and actions that depend on the device, their order by weight and by tag.
	/// </summary>
	public class SnapInRuleTests
	{
		/// <summary>The root node's actions by name ("-" for a separator), as the console shows them.</summary>
		static string[] RootActions(SnapInHost host)
		{
			string[] names = { "Support", "Install Key...", "Permissions..." };
			return host.SnapIn.RootNode.ActionsPaneItems.Select(item => names.FirstOrDefault(name => host.Console.FindAction(name) == item) ?? "-").ToArray();
		}

		[Fact]
		public void DeviceNodesAndActionsGoAndComeWithTheDevice()
		{
			using(SnapInHost host = new SnapInHost())
			{
				string[] nodes = { "Media", "Current State", "Activity" };
				string[] actions = { "Support", "Install Key...", "-", "Permissions..." };
				ScopeNode root = host.SnapIn.RootNode;
				host.Select<RootViewControl>("Virtual Tape Library");
				Assert.Equal(nodes, root.Children.Select(node => node.DisplayName));
				Assert.Equal(actions, RootActions(host));

				host.DeviceControl("leave");
				host.WaitFor(() => !host.SnapIn.IsDeviceAccessible);
				Assert.Equal(new[] { "Activity" }, root.Children.Select(node => node.DisplayName));
				Assert.Equal(new[] { "Support" }, RootActions(host));

				// The nodes come back in the order of their weights, before the Activity node that stayed.
				host.DeviceControl("arrive");
				host.WaitFor(() => host.SnapIn.IsDeviceAccessible);
				Assert.Equal(nodes, root.Children.Select(node => node.DisplayName));
				Assert.Equal(actions, RootActions(host));
			}
		}

		[Fact]
		public void ActionsAreInsertedInTagOrderOnce()
		{
			MediaView view = new MediaView();
			ActionsPaneItemCollection items = view.ActionsPaneItems;
			Assert.True(MmcUtl.AddActionsPaneItem(items, view.UnloadAction));
			Assert.True(MmcUtl.AddActionsPaneItem(items, view.EditAction));
			Assert.True(MmcUtl.AddActionsPaneItem(items, view.LoadFromFileAction));
			Assert.False(MmcUtl.AddActionsPaneItem(items, view.EditAction));
			Assert.Equal(new ActionsPaneItem[] { view.EditAction, view.LoadFromFileAction, view.UnloadAction }, items);

			Assert.True(MmcUtl.RemoveActionsPaneItem(items, view.LoadFromFileAction));
			Assert.False(MmcUtl.RemoveActionsPaneItem(items, view.LoadFromFileAction));
			Assert.Equal(new ActionsPaneItem[] { view.EditAction, view.UnloadAction }, items);
		}
	}
}

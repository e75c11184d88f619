using System.Linq;
using Firestreamer.Controls;
using Firestreamer.Driver;
using Firestreamer.MmcSnapIn;
using Xunit;

namespace Firestreamer.Tests.SnapIn
{
	/// <summary>
	/// The Current State node: the current media map, kept up to date from the device's events, and Refresh.
	/// </summary>
	public class CurrentStateNodeTests
	{
		[Fact]
		public void CurrentMapFollowsLoadMoveVolumeIdAndRefresh()
		{
			using(SnapInHost host = new SnapInHost())
			{
				MediaMapControl map = SnapInHost.Find<MediaMapControl>(host.Select<CurrentStateViewControl>("Current State"), "MediaMapControl");
				Assert.Empty(map.MediaMap);

				// "S*" takes the first free slot after the slots named in the map, but keeps its id.
				host.SnapIn.Controller.ChangerLoadMediaFromString(1, "S*|ABC001|file:///tmp/1.img\r\nS1|ABC002|file:///tmp/2.img\r\nD1|ABC003|file:///tmp/3.img\r\n");
				host.WaitFor(() => map.MediaMap.Count == 3);
				Assert.Equal(new[] { 0, 1, 2 }, map.MediaMap.Select(e => e.MediumId.MediumSequenceNumber));
				Assert.Equal(new[] { "S2", "S1", "D1" }, map.MediaMap.Select(e => ChangerMedia.ToMediaMapString(e.ChangerElement, false)));

				// A backup application exchanges the media of S1 and D1, then writes a volume id.
				host.DeviceControl("move 1 S1 D1");
				host.WaitFor(() => ChangerMedia.ToMediaMapString(map.MediaMap[1].ChangerElement, false) == "D1");
				Assert.Equal("S1", ChangerMedia.ToMediaMapString(map.MediaMap[2].ChangerElement, false));
				host.DeviceControl("volid 1 D1 VOL001");
				host.WaitFor(() => map.MediaMap[1].MediumBarcode == "VOL001");

				map.MediaMap = new MediaMapCollection();
				host.Console.RefreshNode();
				Assert.Equal(new[] { "ABC001", "VOL001", "ABC003" }, map.MediaMap.Select(e => e.MediumBarcode));
			}
		}
	}
}

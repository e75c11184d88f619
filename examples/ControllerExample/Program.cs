using System;
using System.Threading;
using Firestreamer.Driver;

namespace ControllerExample
{
	/// <summary>
	/// Connects to the Firestreamer device, prints its configuration and the events it sends, loads
	/// the media map file named on the command line into library 1 and prints library 1's current map.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			if(args.Length != 1)
			{
				Console.Error.WriteLine("usage: ControllerExample <media map file>");
				return 2;
			}
			// Events arrive on the controller's notification thread; this one tells that the load was handled.
			ManualResetEvent loadReported = new ManualResetEvent(false);
			using(Controller controller = new Controller())
			{
				controller.DeviceEventReceived += delegate(object sender, DeviceEventReceivedEventArgs e)
				{
					Console.WriteLine("Event {0} {1}: {2}", e.DeviceEvent.Id, e.DeviceEvent.Source, e.DeviceEvent.Text);
					if(e.DeviceEvent is EventLoadedMediaMapFile || e.DeviceEvent is EventUnableToLoadMediaMapFile)
						loadReported.Set();
				};
				controller.ConnectWithTimeout(10);

				ChangerConfiguration configuration = controller.ChangerConfiguration;
				Console.WriteLine("Libraries: {0}", configuration.LibraryCount);
				for(int library = 1; library <= configuration.LibraryCount; ++library)
				{
					Console.WriteLine(controller.GetLibraryName(library));
					for(int drive = 1; drive <= configuration.GetTapeDriveCount(library); ++drive)
						Console.WriteLine("  tape drive {0}: {1}", drive, controller.GetTapeDriveSerialNumber(library, drive));
				}

				try
				{
					controller.ChangerLoadMediaFromFile(1, args[0]);
				}
				catch(DeviceIOException ex)
				{
					Console.WriteLine("The device refused the media map: {0}", ex.Message);
					loadReported.WaitOne(2000);
					return 1;
				}
				loadReported.WaitOne(2000);
				Console.WriteLine("Current media map of library 1:");
				Console.Write(controller.ChangerGetCurrentMediaMapAsString(1));
			}
			return 0;
		}
	}
}

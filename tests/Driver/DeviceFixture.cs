using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Firestreamer.Driver;

namespace Firestreamer.Tests.Driver
{
	/// <summary>
	/// A controller connected to a stand-in device in a fresh state folder, with the events it raised.
	/// </summary>
	public sealed class DeviceFixture : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "fs-driver-tests-" + Guid.NewGuid().ToString("N"));
		// Mono's WindowsFormsSynchronizationContext posts to the thread that first touched it: make that the test's thread
		// (as the console's window does), not the controller's notification thread, which ends with the controller.
		readonly bool UIThread = System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall;
		public readonly Controller Controller = new Controller();
		public readonly List<DeviceEvent> Events = new List<DeviceEvent>();
		public readonly List<bool> StateChanges = new List<bool>();

		public DeviceFixture()
		{
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("FIRESTREAMER_DEVICE_DIR", Folder);
			Controller.DeviceEventReceived += (s, e) => { lock(Events) Events.Add(e.DeviceEvent); };
			Controller.DeviceStateChanged += (s, e) => { lock(Events) StateChanges.Add(e.DeviceArrived); };
			Controller.ConnectWithTimeout(10);
		}

		public string WriteFile(string name, string text)
		{
			string file = Path.Combine(Folder, name);
			File.WriteAllText(file, text);
			return file;
		}

		/// <summary>
		/// Waits for the first event after the given count that matches.
		/// </summary>
		public T WaitForEvent<T>(int after, Func<T, bool> match = null) where T : DeviceEvent
		{
			for(int n = 0; n < 100; ++n)
			{
				lock(Events)
					for(int i = after; i < Events.Count; ++i)
						if(Events[i] is T && (match == null || match((T)Events[i])))
							return (T)Events[i];
				Thread.Sleep(50);
			}
			throw new TimeoutException("no " + typeof(T).Name);
		}

		public int EventCount { get { lock(Events) return Events.Count; } }

		/// <summary>
		/// Runs the stand-in device's request command (stubs/FirestreamerDevice/devicectl).
		/// </summary>
		public string DeviceControl(string arguments)
		{
			return DeviceControl(Folder, arguments, process => process.WaitForExit());
		}

		public static string DeviceControl(string folder, string arguments, Action<Process> waitForExit)
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while(!File.Exists(Path.Combine(dir, "stubs/FirestreamerDevice/devicectl")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(dir, "stubs/FirestreamerDevice/devicectl") + " " + arguments);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.EnvironmentVariables["FIRESTREAMER_DEVICE_DIR"] = folder;
			using(Process process = Process.Start(start))
			{
				waitForExit(process);
				return process.StandardOutput.ReadToEnd().Trim();
			}
		}

		public void Dispose()
		{
			Controller.Dispose();
			try { Directory.Delete(Folder, true); } catch(IOException) { }
		}
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Firestreamer.MmcSnapIn;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Host;

namespace Firestreamer.Tests.SnapIn
{
	/// <summary>
	/// The snap-in hosted by the stand-in console, as MmcConsole.exe starts it, on a stand-in device in a
	/// fresh state folder (settings written before the snap-in connects).
	/// </summary>
	public sealed class SnapInHost : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "fs-snapin-tests-" + Guid.NewGuid().ToString("N"));
		public readonly List<Exception> Errors = new List<Exception>();
		public readonly FirestreamerSnapIn SnapIn = new FirestreamerSnapIn();
		public readonly ConsoleForm Console;

		public SnapInHost(string settings = null)
		{
			Directory.CreateDirectory(Folder);
			if(settings != null)
				File.WriteAllText(Path.Combine(Folder, "settings"), settings);
			Environment.SetEnvironmentVariable("FIRESTREAMER_DEVICE_DIR", Folder);
			ConsoleForm.ErrorHandler = Errors.Add;
			Console = new ConsoleForm(SnapIn);
			Console.Show();
			if(settings == null)
				WaitFor(() => SnapIn.IsDeviceAccessible);
		}

		/// <summary>Runs the console's message loop until the condition holds (fails after 10 s).</summary>
		public void WaitFor(Func<bool> condition)
		{
			for(int n = 0; n < 500 && !condition(); n++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Application.DoEvents();
			if(!condition())
				throw new TimeoutException();
		}

		public T Select<T>(string node) where T : Control
		{
			if(!Console.SelectNode(node))
				throw new ArgumentException(node);
			Application.DoEvents();
			return (T)Console.CurrentView.Control;
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		/// <summary>What the action writes to standard output (the stand-in console writes help topics there).</summary>
		public static string Output(System.Action action)
		{
			TextWriter saved = System.Console.Out;
			StringWriter output = new StringWriter();
			System.Console.SetOut(output);
			try { action(); }
			finally { System.Console.SetOut(saved); }
			return output.ToString();
		}

		/// <summary>What the action traces (System.Diagnostics.Trace).</summary>
		public static string Trace(System.Action action)
		{
			StringWriter output = new StringWriter();
			TextWriterTraceListener listener = new TextWriterTraceListener(output);
			System.Diagnostics.Trace.Listeners.Add(listener);
			try { action(); }
			finally { System.Diagnostics.Trace.Listeners.Remove(listener); }
			return output.ToString();
		}

		/// <summary>Runs stubs/FirestreamerDevice/devicectl on this device.</summary>
		public string DeviceControl(string arguments)
		{
			// The device answers from its own thread; the console keeps pumping meanwhile.
			return Firestreamer.Tests.Driver.DeviceFixture.DeviceControl(Folder, arguments, process => WaitFor(() => process.HasExited));
		}

		public void Dispose()
		{
			Console.Close();
			Console.Dispose();
			ConsoleForm.ErrorHandler = null;
			try { Directory.Delete(Folder, true); } catch(IOException) { }
		}
	}
}

// Stand-in for the MMC 3.0 console program (mmc.exe): loads a snap-in assembly and hosts its SnapIn class.
// Usage: mono MmcConsole.exe [--select <node name>] [--close-after <ms>] <snap-in assembly path | {snap-in id}> [type name]
//        mono MmcConsole.exe --list
//        mono MmcConsole.exe --install|--uninstall <snap-in assembly path>   (runs its [RunInstaller(true)] installers;
//        Mono 6.8's installutil.exe registers, but its /uninstall calls Install)
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.Win32;

namespace Microsoft.ManagementConsole.Host
{
	/// <summary>
	/// Reads the command line, then lists the registered snap-ins, runs the [RunInstaller(true)]
	/// installers of an assembly, or loads a snap-in and shows it in a ConsoleForm until that
	/// window closes. A missing option value or a bad --close-after number clears the positional
	/// arguments, which ends in the usage text and exit code 2. An id starting with "{" or "FX:"
	/// that names no existing file is looked up among the "FX:" subkeys of SnapIn.SnapInsKeyName,
	/// first in HKEY_LOCAL_MACHINE and then in HKEY_CURRENT_USER. A failed lookup or load ends with
	/// exit code 1; --close-after closes the window after that many milliseconds and forces exit
	/// code 3 five seconds later if the process is still running.
	/// </summary>
	public static class Program
	{
		private const string Usage =
			"Usage: MmcConsole.exe [--select <node name>] [--close-after <ms>] <snap-in assembly path | {snap-in id}> [type name]\n" +
			"       MmcConsole.exe --list\n" +
			"       MmcConsole.exe --install|--uninstall <snap-in assembly path>";

		[STAThread]
		public static int Main(string[] args)
		{
			string select = null;
			int closeAfter = 0;
			List<string> positional = new List<string>();
			try
			{
				for (int i = 0; i < args.Length; i++)
				{
					switch (args[i])
					{
						case "--list":
							ListRegisteredSnapIns();
							return 0;
						case "--install":
						case "--uninstall":
							RunInstallers(args[i + 1], args[i] == "--install");
							return 0;
						case "--select":
							select = args[++i];
							break;
						case "--close-after":
							closeAfter = int.Parse(args[++i]);
							break;
						default:
							positional.Add(args[i]);
							break;
					}
				}
			}
			catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException)
			{
				positional.Clear();
			}
			if (positional.Count < 1 || positional.Count > 2)
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}

			string path = positional[0];
			string typeName = positional.Count > 1 ? positional[1] : null;
			if (!File.Exists(path) && (path.StartsWith("{") || path.StartsWith("FX:")))
			{
				if (!FindRegisteredSnapIn(path, out path, out typeName))
				{
					Console.Error.WriteLine("No snap-in is registered with the id " + positional[0] + ".");
					return 1;
				}
			}

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.ThreadException += (sender, e) => ConsoleForm.ReportError(null, e.Exception);

			int exitCode = 0;
			try
			{
				SnapIn snapIn = LoadSnapIn(path, typeName);
				using (ConsoleForm form = new ConsoleForm(snapIn))
				{
					if (select != null)
					{
						form.SelectNodeWhenPresent(select);
					}
					if (closeAfter > 0)
					{
						System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = closeAfter };
						timer.Tick += delegate { timer.Stop(); form.Close(); };
						timer.Start();
						// Should a modal window of the snap-in hold the close up, leave anyway.
						new Thread(() => { Thread.Sleep(closeAfter + 5000); Environment.Exit(3); }) { IsBackground = true }.Start();
					}
					Application.Run(form);
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex);
				exitCode = 1;
			}
			// As the console process does, end whatever threads the snap-in left behind.
			Environment.Exit(exitCode);
			return exitCode;
		}

		/// <summary>
		/// Loads the assembly (its dependencies are looked up beside it) and creates the class named,
		/// or else the one that carries SnapInSettings.
		/// </summary>
		public static SnapIn LoadSnapIn(string path, string typeName)
		{
			string fullPath = Path.GetFullPath(path);
			string folder = Path.GetDirectoryName(fullPath);
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			{
				string name = new AssemblyName(e.Name).Name;
				foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (loaded.GetName().Name == name)
					{
						return loaded;
					}
				}
				foreach (string extension in new string[] { ".dll", ".exe" })
				{
					string candidate = Path.Combine(folder, name + extension);
					if (File.Exists(candidate))
					{
						return Assembly.LoadFrom(candidate);
					}
				}
				return null;
			};

			Assembly assembly = Assembly.LoadFrom(fullPath);
			Type type = null;
			if (typeName != null)
			{
				type = assembly.GetType(typeName, true);
			}
			else
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					types = ex.Types;
				}
				foreach (Type candidate in types)
				{
					if (candidate != null && SnapIn.GetSettings(candidate) != null)
					{
						type = candidate;
						break;
					}
				}
				if (type == null)
				{
					throw new InvalidOperationException("No class with SnapInSettings in " + fullPath + ".");
				}
			}
			return (SnapIn)Activator.CreateInstance(type);
		}

		private static void RunInstallers(string path, bool install)
		{
			foreach (Type type in Assembly.LoadFrom(Path.GetFullPath(path)).GetTypes())
			{
				RunInstallerAttribute runInstaller = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
				if (runInstaller == null || !runInstaller.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
				{
					continue;
				}
				Installer installer = (Installer)Activator.CreateInstance(type);
				if (install)
				{
					installer.Install(new Hashtable());
				}
				else
				{
					installer.Uninstall(new Hashtable());
				}
			}
		}

		private static IEnumerable<RegistryKey> OpenRegistrations()
		{
			foreach (RegistryKey root in new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser })
			{
				using (RegistryKey snapIns = root.OpenSubKey(SnapIn.SnapInsKeyName))
				{
					if (snapIns == null)
					{
						continue;
					}
					foreach (string name in snapIns.GetSubKeyNames())
					{
						if (name.StartsWith("FX:", StringComparison.OrdinalIgnoreCase))
						{
							using (RegistryKey key = snapIns.OpenSubKey(name))
							{
								yield return key;
							}
						}
					}
				}
			}
		}

		private static void ListRegisteredSnapIns()
		{
			foreach (RegistryKey key in OpenRegistrations())
			{
				Console.WriteLine("{0}\t{1}\t{2}\t{3}", key.Name.Substring(key.Name.LastIndexOf('\\') + 4),
					key.GetValue("DisplayName"), key.GetValue("AssemblyPath"), key.GetValue("TypeName"));
			}
		}

		private static bool FindRegisteredSnapIn(string id, out string path, out string typeName)
		{
			if (id.StartsWith("FX:", StringComparison.OrdinalIgnoreCase))
			{
				id = id.Substring(3);
			}
			foreach (RegistryKey key in OpenRegistrations())
			{
				if (key.Name.EndsWith("FX:" + id, StringComparison.OrdinalIgnoreCase))
				{
					path = (string)key.GetValue("AssemblyPath");
					typeName = (string)key.GetValue("TypeName");
					return true;
				}
			}
			path = null;
			typeName = null;
			return false;
		}
	}
}

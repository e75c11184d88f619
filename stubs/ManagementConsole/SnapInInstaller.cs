// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): the installer that registers a snap-in.
// Registration here: key Software\Microsoft\MMC\SnapIns\FX:{guid} (HKLM, or HKCU if HKLM cannot be
// written) with values DisplayName, Description, TypeName and AssemblyPath; stubs/MmcConsole reads it.
using System;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using Microsoft.Win32;

namespace Microsoft.ManagementConsole
{
	/// <summary>
	/// Install registers each non-abstract SnapIn subclass in the installer's own assembly that
	/// carries SnapInSettings and skips all other types. Uninstall removes that snap-in's key from
	/// both hives, passing over a key that is missing or that may not be deleted.
	/// </summary>
	public class SnapInInstaller : Installer
	{
		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);

			Assembly assembly = GetType().Assembly;
			foreach (Type type in assembly.GetTypes())
			{
				SnapInSettingsAttribute settings = SnapIn.GetSettings(type);
				if (settings == null)
				{
					continue;
				}
				RegistryKey key;
				try
				{
					key = Registry.LocalMachine.CreateSubKey(SnapIn.SnapInsKeyName + @"\FX:" + settings.Guid);
				}
				catch (Exception ex) when (ex is UnauthorizedAccessException || ex is System.Security.SecurityException || ex is System.IO.IOException)
				{
					key = Registry.CurrentUser.CreateSubKey(SnapIn.SnapInsKeyName + @"\FX:" + settings.Guid);
				}
				using (key)
				{
					key.SetValue("DisplayName", settings.DisplayName ?? type.Name);
					key.SetValue("Description", settings.Description ?? string.Empty);
					key.SetValue("TypeName", type.FullName);
					key.SetValue("AssemblyPath", assembly.Location);
				}
				System.Console.Out.WriteLine("Registered snap-in " + settings.Guid + " (" + type.FullName + ")");
			}
		}

		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);

			foreach (Type type in GetType().Assembly.GetTypes())
			{
				SnapInSettingsAttribute settings = SnapIn.GetSettings(type);
				if (settings == null)
				{
					continue;
				}
				foreach (RegistryKey root in new RegistryKey[] { Registry.LocalMachine, Registry.CurrentUser })
				{
					try
					{
						root.DeleteSubKeyTree(SnapIn.SnapInsKeyName + @"\FX:" + settings.Guid, false);
					}
					catch (Exception ex) when (ex is UnauthorizedAccessException || ex is System.Security.SecurityException || ex is System.IO.IOException)
					{
					}
				}
				System.Console.Out.WriteLine("Unregistered snap-in " + settings.Guid);
			}
		}
	}
}

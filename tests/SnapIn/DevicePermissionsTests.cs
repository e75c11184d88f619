/*
 * Tests DevicePermissionsForm by calling its private editor handlers through reflection. Setting a
 * DACL must reach both the driver's registry value and the device file. Getting it afterwards must
 * return the same ACEs. The registry value is restored at the end.
 */
using System;
using System.Reflection;
using System.Security.AccessControl;
using Brirerel;
using CalnoVan;
using CalnoVan.Win32;
using Firestreamer.Driver;
using Firestreamer.MmcSnapIn;
using Microsoft.Win32;
using Xunit;

namespace Firestreamer.Tests.SnapIn
{
	public class DevicePermissionsTests
	{
		// The driver's key, as Controller.DeviceRegistrySecurityDescriptor keeps it.
		const string DriverKey = @"SYSTEM\CurrentControlSet\Services\FirestreamerChanger\Parameters";

		static void Raise(DevicePermissionsForm form, string handler, EventArgs e)
		{
			// The handlers are private instance methods taking (sender, e); the sender is passed
			// as null.
			typeof(DevicePermissionsForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, e });
		}

		[Fact]
		public void ConfirmedChangeReachesRegistryAndDevice()
		{
			// Saves the registry value so the finally block can restore it; it is null when the
			// value is absent.
			object saved = Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + DriverKey, "DeviceSecurity", null);
			try
			{
				using (SnapInHost host = new SnapInHost())
				using (DevicePermissionsForm form = new DevicePermissionsForm(host.SnapIn))
				{
					// The editor hands back the default entries plus standard use for interactive users.
					RawSecurityDescriptor edited = new RawSecurityDescriptor("D:(A;;FA;;;SY)(A;;FA;;;BA)(A;;0x1201bf;;;AU)(A;;0x1201bf;;;IU)");
					Raise(form, "editor_SetSecurity", new SISetSecurityEventArgs(SecurityInformation.DaclSecurityInformation, edited));
					DiscretionaryAcl expected = new CommonSecurityDescriptor(false, false, edited).DiscretionaryAcl;
					// The registry copy and the device copy must each hold exactly the edited
					// ACEs, compared without regard to order.
					Assert.True(Utl.DiscretionaryAclAcesEqual(expected, Controller.DeviceRegistrySecurityDescriptor.DiscretionaryAcl));
					Assert.True(Utl.DiscretionaryAclAcesEqual(expected,
						host.SnapIn.Controller.GetDeviceFileSecurityDescriptor(SecurityInformation.DaclSecurityInformation).DiscretionaryAcl));

					// The next opening reads it back (both copies agree, so no warning box).
					SIGetSecurityEventArgs read = new SIGetSecurityEventArgs(SecurityInformation.DaclSecurityInformation, false);
					Raise(form, "editor_GetSecurity", read);
					// The read-back descriptor is cast to CommonSecurityDescriptor to reach its
					// DACL.
					Assert.True(Utl.DiscretionaryAclAcesEqual(expected, ((CommonSecurityDescriptor)read.SecurityDescriptor).DiscretionaryAcl));
				}
			}
			finally
			{
				// CreateSubKey opens the key, or creates it. A value that did not exist before is
				// deleted, with false so a missing value does not throw.
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(DriverKey))
				{
					if (saved == null)
						key.DeleteValue("DeviceSecurity", false);
					else
						key.SetValue("DeviceSecurity", saved, RegistryValueKind.Binary);
				}
			}
		}
	}
}

/*
 * Checks that Utl.DiscretionaryAclAcesEqual ignores ACE order but not differing rights or a
 * missing ACE.
 */
using System.Security.AccessControl;
using CalnoVan;
using Xunit;

namespace Firestreamer.Tests.SnapIn
{
	public class DevicePermissionsRuleTests
	{
		static DiscretionaryAcl Dacl(string sddl)
		{
			// Builds a non-container, non-directory-object DACL from SDDL.
			return new CommonSecurityDescriptor(false, false, sddl).DiscretionaryAcl;
		}

		[Fact]
		public void RegistryAndDeviceAgreeOnSameEntriesInAnyOrder()
		{
			// The permissions editor warns when the registry and device copies disagree.
			DiscretionaryAcl registry = Dacl("D:(A;;FA;;;SY)(A;;0x1201bf;;;BU)");
			Assert.True(Utl.DiscretionaryAclAcesEqual(registry, Dacl("D:(A;;0x1201bf;;;BU)(A;;FA;;;SY)")));
			Assert.False(Utl.DiscretionaryAclAcesEqual(registry, Dacl("D:(A;;FA;;;SY)(A;;FA;;;BU)")));
			Assert.False(Utl.DiscretionaryAclAcesEqual(registry, Dacl("D:(A;;FA;;;SY)")));
		}
	}
}

/*
 * Checks how Utl.AccessControlSectionsFromSecurityInformation turns SecurityInformation flags into
 * AccessControlSections.
 */
using System.Security.AccessControl;
using CalnoVan;
using CalnoVan.Win32;
using Xunit;

namespace Firestreamer.Tests.CalnoVan
{
    public class AccessControlSectionsTests
    {
        [Fact]
        public void SecurityInformationMapsToSections()
        {
            // Label and the protection flags have no section; the four parts map one to one.
            Assert.Equal(AccessControlSections.Access,
                Utl.AccessControlSectionsFromSecurityInformation(SecurityInformation.DaclSecurityInformation | SecurityInformation.Label | SecurityInformation.ProtectedDacl));
            // AccessControlSections.All is Audit, Access, Owner and Group together, so naming all
            // four parts here must yield the whole set.
            Assert.Equal(AccessControlSections.All,
                Utl.AccessControlSectionsFromSecurityInformation(SecurityInformation.Owner | SecurityInformation.Group | SecurityInformation.DaclSecurityInformation | SecurityInformation.Sacl));
        }
    }
}

using System.Security.AccessControl;

using CalnoVan.Win32;

namespace CalnoVan
{
    public static partial class Utl
    {
        /// <summary>
        /// The managed sections that name the same parts of a descriptor as the Win32 flags.
        /// </summary>
        public static AccessControlSections AccessControlSectionsFromSecurityInformation(SecurityInformation securityInformation)
        {
            AccessControlSections sections = AccessControlSections.None;
            if ((securityInformation & SecurityInformation.Owner) != SecurityInformation.None)
                sections |= AccessControlSections.Owner;
            if ((securityInformation & SecurityInformation.Group) != SecurityInformation.None)
                sections |= AccessControlSections.Group;
            if ((securityInformation & SecurityInformation.DaclSecurityInformation) != SecurityInformation.None)
                sections |= AccessControlSections.Access;
            if ((securityInformation & SecurityInformation.Sacl) != SecurityInformation.None)
                sections |= AccessControlSections.Audit;
            return sections;
        }

        /// <summary>
        /// True when both lists hold the same entries, in any order.
        /// </summary>
        public static bool DiscretionaryAclAcesEqual(DiscretionaryAcl first, DiscretionaryAcl second)
        {
            if (first.Count != second.Count)
                return false;
            foreach (GenericAce ace in first)
            {
                bool found = false;
                foreach (GenericAce otherAce in second)
                {
                    if (ace.Equals(otherAce))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }
            return true;
        }
    }
}

using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.AccessControl;
using CalnoVan.Win32;

namespace CalnoVan
{
    public static partial class Utl
    {
        /// <summary>
        /// Describes an NTSTATUS code: the text of the Win32 error it maps to, followed by the code,
        /// or only the code when it maps to no Win32 error.
        /// </summary>
        public static string FormatNTStatus(int status)
        {
            int error = NativeMethods.RtlNtStatusToDosError(status);
            if (error == (int)WinError.MRMidNotFound)
                return String.Format(CultureInfo.CurrentCulture, "NTSTATUS 0x{0:X8}", status);
            return String.Format(CultureInfo.CurrentCulture, "{0} (NTSTATUS 0x{1:X8})", new Win32Exception(error).Message, status);
        }

        /// <summary>
        /// Adds the access-allowed and access-denied entries of source to destination (with their
        /// inheritance flags when destination is a container); other entries are skipped.
        /// </summary>
        public static void DiscretionaryAclCopyAccessAces(DiscretionaryAcl destination, DiscretionaryAcl source)
        {
            foreach (GenericAce ace in source)
            {
                QualifiedAce qualifiedAce = ace as QualifiedAce;
                if (qualifiedAce == null)
                    continue;
                AccessControlType type;
                if (qualifiedAce.AceQualifier == AceQualifier.AccessAllowed)
                    type = AccessControlType.Allow;
                else if (qualifiedAce.AceQualifier == AceQualifier.AccessDenied)
                    type = AccessControlType.Deny;
                else
                    continue;
                if (destination.IsContainer)
                {
                    destination.AddAccess(type, qualifiedAce.SecurityIdentifier, qualifiedAce.AccessMask,
                        qualifiedAce.InheritanceFlags, qualifiedAce.PropagationFlags);
                }
                else if ((qualifiedAce.PropagationFlags & PropagationFlags.InheritOnly) == 0)
                {
                    // An object that is not a container takes no inheritance flags, and an
                    // inherit-only entry does not apply to it.
                    destination.AddAccess(type, qualifiedAce.SecurityIdentifier, qualifiedAce.AccessMask,
                        InheritanceFlags.None, PropagationFlags.None);
                }
            }
        }
    }
}

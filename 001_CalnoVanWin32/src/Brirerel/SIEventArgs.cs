using System;
using System.Collections.ObjectModel;
using System.Security.AccessControl;

using CalnoVan.Win32;

namespace Brirerel
{
    public class SIGetAccessRightsEventArgs : EventArgs
    {
        private readonly Collection<SIAccess> m_Access = new Collection<SIAccess>();

        public Collection<SIAccess> Access { get { return m_Access; } }
        /// <summary>
        /// Index in Access of the right that new entries get.
        /// </summary>
        public int DefaultAccess { get; set; }
    }

    public class SIGetSecurityEventArgs : EventArgs
    {
        public SIGetSecurityEventArgs(SecurityInformation securityInformation, bool defaultSecurityDescriptor)
        {
            SecurityInformation = securityInformation;
            DefaultSecurityDescriptor = defaultSecurityDescriptor;
        }

        public SecurityInformation SecurityInformation { get; private set; }
        /// <summary>
        /// True when the editor asks for the default descriptor (its reset button).
        /// </summary>
        public bool DefaultSecurityDescriptor { get; private set; }
        public GenericSecurityDescriptor SecurityDescriptor { get; set; }
    }

    public class SISetSecurityEventArgs : EventArgs
    {
        public SISetSecurityEventArgs(SecurityInformation securityInformation, RawSecurityDescriptor securityDescriptor)
        {
            SecurityInformation = securityInformation;
            SecurityDescriptor = securityDescriptor;
        }

        /// <summary>
        /// The parts of SecurityDescriptor that the user changed.
        /// </summary>
        public SecurityInformation SecurityInformation { get; private set; }
        public RawSecurityDescriptor SecurityDescriptor { get; private set; }
    }

    public class SIMapGenericEventArgs : EventArgs
    {
        public SIMapGenericEventArgs(int accessMask)
        {
            AccessMask = accessMask;
        }

        /// <summary>
        /// The mask to map on input; the mapped mask, without generic bits, on output.
        /// </summary>
        public int AccessMask { get; set; }
    }

    public class SIPropertySheetPageCallbackEventArgs : EventArgs
    {
        public SIPropertySheetPageCallbackEventArgs(IntPtr hwnd, Pspcb message)
        {
            Hwnd = hwnd;
            Message = message;
        }

        /// <summary>
        /// The editor's page for Pspcb.SIInitDialog; zero for the other messages.
        /// </summary>
        public IntPtr Hwnd { get; private set; }
        public Pspcb Message { get; private set; }
    }
}

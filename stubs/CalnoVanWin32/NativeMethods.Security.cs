// Stands in for aclui.dll (EditSecurity), user32.dll (GetParent, SetActiveWindow, SetWindowTextW,
// SendMessageW), advapi32.dll (MapGenericMask, ConvertSecurityDescriptorToStringSecurityDescriptorW)
// and kernel32.dll (LocalFree) on this platform. The window calls work on WinForms handles; the
// access-control editor is the plain dialog in AclEditorForm.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows.Forms;

using Brirerel;

namespace CalnoVan.Win32
{
    internal static partial class NativeMethods
    {
        private const int GenericReadBit = unchecked((int)0x80000000);
        private const int GenericWriteBit = 0x40000000;
        private const int GenericExecuteBit = 0x20000000;
        private const int GenericAllBit = 0x10000000;
        private const int SelfRelative = 0x8000;

        /// <summary>
        /// Icons by the handles this stand-in has handed out or received, so that a handle given
        /// back (WM_SETICON with an old icon) finds the same icon again.
        /// </summary>
        private static readonly Dictionary<IntPtr, Icon> s_Icons = new Dictionary<IntPtr, Icon>();

        internal static bool EditSecurity(IntPtr hwndOwner, ISecurityInformation psi)
        {
            using (AclEditorForm editor = new AclEditorForm(psi))
            {
                if (editor.ReadObject())
                    editor.ShowDialog(Control.FromHandle(hwndOwner));
            }
            return true;
        }

        internal static IntPtr GetParent(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            // As in Windows, a top-level window's parent is its owner.
            Control parent = control.Parent;
            if (parent == null && control is Form)
                parent = ((Form)control).Owner;
            return parent == null ? IntPtr.Zero : parent.Handle;
        }

        internal static IntPtr SetActiveWindow(IntPtr hWnd)
        {
            Form active = Form.ActiveForm;
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return IntPtr.Zero;
            form.Activate();
            return active == null ? IntPtr.Zero : active.Handle;
        }

        internal static bool SetWindowText(IntPtr hWnd, string lpString)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            control.Text = lpString;
            return true;
        }

        /// <summary>
        /// Handles WM_GETICON and WM_SETICON on forms. A WinForms form has one icon for both
        /// sizes, so both read and replace Form.Icon.
        /// </summary>
        internal static IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return IntPtr.Zero;
            IntPtr oldIcon = IconHandle(form.Icon);
            switch ((WM)Msg)
            {
            case WM.GetIcon:
                return oldIcon;
            case WM.SetIcon:
                form.Icon = IconFromHandle(lParam);
                return oldIcon;
            default:
                throw new NotSupportedException("The stand-in handles only WM_GETICON and WM_SETICON.");
            }
        }

        private static IntPtr IconHandle(Icon icon)
        {
            if (icon == null)
                return IntPtr.Zero;
            lock (s_Icons)
                s_Icons[icon.Handle] = icon;
            return icon.Handle;
        }

        private static Icon IconFromHandle(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            Icon icon;
            lock (s_Icons)
            {
                if (!s_Icons.TryGetValue(handle, out icon))
                    s_Icons[handle] = icon = Icon.FromHandle(handle);
            }
            return icon;
        }

        internal static void MapGenericMask(ref int AccessMask, ref GenericMapping GenericMapping)
        {
            int mask = AccessMask;
            if ((mask & GenericReadBit) != 0)
                mask |= GenericMapping.GenericRead;
            if ((mask & GenericWriteBit) != 0)
                mask |= GenericMapping.GenericWrite;
            if ((mask & GenericExecuteBit) != 0)
                mask |= GenericMapping.GenericExecute;
            if ((mask & GenericAllBit) != 0)
                mask |= GenericMapping.GenericAll;
            AccessMask = mask & ~(GenericReadBit | GenericWriteBit | GenericExecuteBit | GenericAllBit);
        }

        internal static bool ConvertSecurityDescriptorToStringSecurityDescriptor(IntPtr SecurityDescriptor,
            int RequestedStringSDRevision, SecurityInformation SecurityInformation, out IntPtr StringSecurityDescriptor,
            IntPtr StringSecurityDescriptorLen)
        {
            string sddl = ReadSecurityDescriptor(SecurityDescriptor).GetSddlForm(
                Utl.AccessControlSectionsFromSecurityInformation(SecurityInformation));
            StringSecurityDescriptor = Marshal.StringToHGlobalUni(sddl);
            if (StringSecurityDescriptorLen != IntPtr.Zero)
                Marshal.WriteInt32(StringSecurityDescriptorLen, sddl.Length + 1);
            return true;
        }

        internal static IntPtr LocalFree(IntPtr hMem)
        {
            // Memory that the own code frees with LocalFree comes from AllocHGlobal here.
            Marshal.FreeHGlobal(hMem);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Reads a self-relative security descriptor (the layout every party here writes): its
        /// length is the end of the furthest of its owner, group and two ACLs.
        /// </summary>
        internal static RawSecurityDescriptor ReadSecurityDescriptor(IntPtr securityDescriptor)
        {
            if ((Marshal.ReadInt16(securityDescriptor, 2) & SelfRelative) == 0)
                throw new NotSupportedException("The stand-in reads only self-relative security descriptors.");
            int length = 20;
            for (int field = 4; field <= 16; field += 4)
            {
                int offset = Marshal.ReadInt32(securityDescriptor, field);
                if (offset == 0)
                    continue;
                // Owner and group are SIDs (8 bytes plus 4 per subauthority); the ACLs give their size.
                int size = field <= 8 ? 8 + 4 * Marshal.ReadByte(securityDescriptor, offset + 1)
                    : (ushort)Marshal.ReadInt16(securityDescriptor, offset + 2);
                length = Math.Max(length, offset + size);
            }
            byte[] binaryForm = new byte[length];
            Marshal.Copy(securityDescriptor, binaryForm, 0, length);
            return new RawSecurityDescriptor(binaryForm, 0);
        }
    }
}

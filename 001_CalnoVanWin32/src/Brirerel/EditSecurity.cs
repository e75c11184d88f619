/*
 * Wraps aclui's EditSecurity. Show passes this object to the native editor, which calls back
 * through ISecurityInformation while the modal dialog is open. Each callback raises the matching
 * event, so a caller supplies the rights list, the current descriptor and the generic mapping, and
 * receives the user's changes through SetSecurity. Strings and arrays handed to the editor are
 * allocated with AllocHGlobal, kept in m_NativeMemory and freed together when Show returns. The
 * descriptor returned from GetSecurity is not tracked, because the editor frees it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows.Forms;

using CalnoVan.Win32;

namespace Brirerel
{
    /// <summary>
    /// Shows the Windows access-control editor (aclui's EditSecurity) for one object and turns
    /// the editor's ISecurityInformation callbacks into events.
    /// </summary>
    public class EditSecurity : ISecurityInformation
    {
        /// <summary>
        /// SDDL_REVISION_1, the revision SetSecurity asks the conversion for.
        /// </summary>
        private const int SddlRevision1 = 1;

        private readonly SIObjectInfo m_ObjectInfo = new SIObjectInfo();
        /// <summary>
        /// Strings and arrays handed to the editor. They must stay valid until it closes.
        /// </summary>
        private readonly List<IntPtr> m_NativeMemory = new List<IntPtr>();

        public SIObjectInfo ObjectInfo { get { return m_ObjectInfo; } }

        public event EventHandler<SIGetAccessRightsEventArgs> GetAccessRights;
        public event EventHandler<SIGetSecurityEventArgs> GetSecurity;
        public event EventHandler<SISetSecurityEventArgs> SetSecurity;
        public event EventHandler<SIMapGenericEventArgs> MapGeneric;
        public event EventHandler<SIPropertySheetPageCallbackEventArgs> PropertySheetPageCallback;

        /// <summary>
        /// Shows the editor modally on owner and returns when it is closed.
        /// </summary>
        public void Show(IWin32Window owner)
        {
            try
            {
                // A null owner gives the editor no parent window. On failure, Win32Exception
                // without arguments takes the error left by EditSecurity, which is declared with
                // SetLastError.
                if (!NativeMethods.EditSecurity(owner == null ? IntPtr.Zero : owner.Handle, this))
                    throw new Win32Exception();
            }
            finally
            {
                // Runs even when the editor fails or a callback throws, so the names and SI_ACCESS
                // arrays from earlier callbacks are released only once the editor can no longer
                // read them. Clearing the list lets Show be called again.
                foreach (IntPtr memory in m_NativeMemory)
                    Marshal.FreeHGlobal(memory);
                m_NativeMemory.Clear();
            }
        }

        /// <summary>
        /// Memory allocated here lives until Show returns; the editor keeps reading the SI_ACCESS
        /// array after GetAccessRights has returned.
        /// </summary>
        private IntPtr AllocNative(int size)
        {
            IntPtr memory = Marshal.AllocHGlobal(size);
            m_NativeMemory.Add(memory);
            return memory;
        }

        /// <summary>
        /// Null text maps to a null pointer and allocates nothing.
        /// </summary>
        private IntPtr AllocNativeString(string text)
        {
            if (text == null)
                return IntPtr.Zero;
            IntPtr memory = Marshal.StringToHGlobalUni(text);
            m_NativeMemory.Add(memory);
            return memory;
        }

        void ISecurityInformation.GetObjectInformation(IntPtr objectInfo)
        {
            // Only Flags and ObjectName are filled; Instance, ServerName, PageTitle and ObjectType
            // stay zero. fDeleteOld is false because the target is the editor's record, which
            // holds nothing for this code to free.
            SI_OBJECT_INFO info = new SI_OBJECT_INFO();
            info.Flags = m_ObjectInfo.Flags;
            info.ObjectName = AllocNativeString(m_ObjectInfo.ObjectName);
            Marshal.StructureToPtr(info, objectInfo, false);
        }

        void ISecurityInformation.GetSecurity(SecurityInformation requestedInformation, out IntPtr securityDescriptor,
            bool defaultSecurityDescriptor)
        {
            SIGetSecurityEventArgs e = new SIGetSecurityEventArgs(requestedInformation, defaultSecurityDescriptor);
            EventHandler<SIGetSecurityEventArgs> handler = GetSecurity;
            if (handler != null)
                handler(this, e);
            // A handler must set SecurityDescriptor, since it is read here without a check. It is
            // copied to self-relative binary form and then into unmanaged memory.
            byte[] binaryForm = new byte[e.SecurityDescriptor.BinaryLength];
            e.SecurityDescriptor.GetBinaryForm(binaryForm, 0);
            // AllocHGlobal is LocalAlloc, which the editor's LocalFree expects.
            securityDescriptor = Marshal.AllocHGlobal(binaryForm.Length);
            Marshal.Copy(binaryForm, 0, securityDescriptor, binaryForm.Length);
        }

        void ISecurityInformation.SetSecurity(SecurityInformation securityInformation, IntPtr securityDescriptor)
        {
            // The editor may pass an absolute descriptor, so it is read through its SDDL form,
            // which works for both layouts.
            IntPtr sddl;
            if (!NativeMethods.ConvertSecurityDescriptorToStringSecurityDescriptor(securityDescriptor, SddlRevision1,
                    securityInformation, out sddl, IntPtr.Zero))
                throw new Win32Exception();
            RawSecurityDescriptor rawSecurityDescriptor;
            try
            {
                rawSecurityDescriptor = new RawSecurityDescriptor(Marshal.PtrToStringUni(sddl));
            }
            finally
            {
                // Freed even when the SDDL fails to parse, since the conversion allocated it.
                NativeMethods.LocalFree(sddl);
            }
            // Without a handler the changes are parsed and then dropped.
            EventHandler<SISetSecurityEventArgs> handler = SetSecurity;
            if (handler != null)
                handler(this, new SISetSecurityEventArgs(securityInformation, rawSecurityDescriptor));
        }

        void ISecurityInformation.GetAccessRights(IntPtr objectType, int flags, out IntPtr access, out int accessCount,
            out int defaultAccess)
        {
            SIGetAccessRightsEventArgs e = new SIGetAccessRightsEventArgs();
            EventHandler<SIGetAccessRightsEventArgs> handler = GetAccessRights;
            if (handler != null)
                handler(this, e);
            int size = Marshal.SizeOf(typeof(SI_ACCESS));
            // Room for at least one entry is allocated even for an empty list. On 64-bit,
            // SI_ACCESS takes 32 bytes (pointer, int plus padding, pointer, int plus padding), so
            // three rights need 96 bytes and entry 2 starts at access + 64.
            access = AllocNative(Math.Max(1, e.Access.Count) * size);
            for (int n = 0; n < e.Access.Count; ++n)
            {
                SI_ACCESS item = new SI_ACCESS();
                item.Mask = e.Access[n].AccessMask;
                item.Name = AllocNativeString(e.Access[n].Name);
                item.Flags = e.Access[n].Flags;
                // Each name pointer is tracked in m_NativeMemory, so it is not freed when the loop
                // ends.
                Marshal.StructureToPtr(item, new IntPtr(access.ToInt64() + n * size), false);
            }
            accessCount = e.Access.Count;
            // DefaultAccess is an index into the array just written; with no handler both it and
            // the count are 0.
            defaultAccess = e.DefaultAccess;
        }

        void ISecurityInformation.MapGeneric(IntPtr objectType, IntPtr aceFlags, ref int mask)
        {
            // Without a handler the mask comes back unchanged, generic bits included.
            SIMapGenericEventArgs e = new SIMapGenericEventArgs(mask);
            EventHandler<SIMapGenericEventArgs> handler = MapGeneric;
            if (handler != null)
                handler(this, e);
            mask = e.AccessMask;
        }

        void ISecurityInformation.GetInheritTypes(out IntPtr inheritTypes, out int inheritTypeCount)
        {
            // Asked only for containers; the objects edited here have no children.
            throw new NotImplementedException();
        }

        void ISecurityInformation.PropertySheetPageCallback(IntPtr hwnd, Pspcb message, int page)
        {
            // The page number is not forwarded; handlers see only the window and the message.
            EventHandler<SIPropertySheetPageCallbackEventArgs> handler = PropertySheetPageCallback;
            if (handler != null)
                handler(this, new SIPropertySheetPageCallbackEventArgs(hwnd, message));
        }
    }
}

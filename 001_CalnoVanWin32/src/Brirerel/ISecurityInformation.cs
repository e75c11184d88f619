using System;
using System.Runtime.InteropServices;

using CalnoVan.Win32;

namespace Brirerel
{
    /// <summary>
    /// The callback interface through which aclui's EditSecurity reads and writes the object's
    /// security. Field order and widths of the structures below must match the native records.
    /// </summary>
    [ComImport, Guid("965FC360-16FF-11d0-91CB-00AA00BBB723"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ISecurityInformation
    {
        /// <summary>Fills the caller's SI_OBJECT_INFO.</summary>
        void GetObjectInformation(IntPtr objectInfo);
        /// <summary>Returns a descriptor allocated with LocalAlloc; the caller frees it.</summary>
        void GetSecurity(SecurityInformation requestedInformation, out IntPtr securityDescriptor,
            [MarshalAs(UnmanagedType.Bool)] bool defaultSecurityDescriptor);
        void SetSecurity(SecurityInformation securityInformation, IntPtr securityDescriptor);
        /// <summary>Returns an SI_ACCESS array that stays owned by the callee.</summary>
        void GetAccessRights(IntPtr objectType, int flags, out IntPtr access, out int accessCount, out int defaultAccess);
        void MapGeneric(IntPtr objectType, IntPtr aceFlags, ref int mask);
        void GetInheritTypes(out IntPtr inheritTypes, out int inheritTypeCount);
        void PropertySheetPageCallback(IntPtr hwnd, Pspcb message, int page);
    }

    /// <summary>
    /// The native record behind SIObjectInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SI_OBJECT_INFO
    {
        public SIObjectInfoFlags Flags;
        public IntPtr Instance;
        public IntPtr ServerName;
        public IntPtr ObjectName;
        public IntPtr PageTitle;
        public Guid ObjectType;
    }

    /// <summary>
    /// The native record behind SIAccess.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SI_ACCESS
    {
        public IntPtr Guid;
        public int Mask;
        public IntPtr Name;
        public SIAccessFlags Flags;
    }
}

/*
 * Declares the imports for the access-control editor and its windows: showing the editor, finding
 * and retitling windows, converting a descriptor to SDDL text, mapping generic rights, and freeing
 * memory that the system allocated.
 */
using System;
using System.Runtime.InteropServices;

using Brirerel;

namespace CalnoVan.Win32
{
    internal static partial class NativeMethods
    {
        [DllImport("aclui.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool EditSecurity(IntPtr hwndOwner, ISecurityInformation psi);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr SetActiveWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SetWindowTextW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetWindowText(IntPtr hWnd, string lpString);

        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        internal static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Replaces the generic bits in AccessMask with the specific rights that the mapping names
        /// for them.
        /// </summary>
        [DllImport("advapi32.dll")]
        internal static extern void MapGenericMask(ref int AccessMask, ref GenericMapping GenericMapping);

        /// <summary>
        /// The string comes back allocated by the system and must be released with LocalFree.
        /// Passing IntPtr.Zero as the length pointer skips returning the length.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ConvertSecurityDescriptorToStringSecurityDescriptorW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ConvertSecurityDescriptorToStringSecurityDescriptor(IntPtr SecurityDescriptor,
            int RequestedStringSDRevision, SecurityInformation SecurityInformation, out IntPtr StringSecurityDescriptor,
            IntPtr StringSecurityDescriptorLen);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr LocalFree(IntPtr hMem);
    }
}

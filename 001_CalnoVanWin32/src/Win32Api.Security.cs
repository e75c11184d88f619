using System;

using Brirerel;
using CalnoVan.Win32;

namespace CalnoVan
{
    /// <summary>
    /// Window and access-mask calls used around the security editor.
    /// </summary>
    public static partial class Win32Api
    {
        public static IntPtr GetParent(IntPtr hwnd)
        {
            return NativeMethods.GetParent(hwnd);
        }

        /// <summary>
        /// Returns the window that was active before.
        /// </summary>
        public static IntPtr SetActiveWindow(IntPtr hwnd)
        {
            return NativeMethods.SetActiveWindow(hwnd);
        }

        public static bool SetWindowText(IntPtr hwnd, string text)
        {
            return NativeMethods.SetWindowText(hwnd, text);
        }

        public static IntPtr SendMessage(IntPtr hwnd, WM message, IntPtr wParam, IntPtr lParam)
        {
            return NativeMethods.SendMessage(hwnd, (int)message, wParam, lParam);
        }

        /// <summary>
        /// Replaces the generic bits of accessMask by the specific rights genericMapping gives them.
        /// </summary>
        public static int MapGenericMask(int accessMask, GenericMapping genericMapping)
        {
            NativeMethods.MapGenericMask(ref accessMask, ref genericMapping);
            return accessMask;
        }
    }
}

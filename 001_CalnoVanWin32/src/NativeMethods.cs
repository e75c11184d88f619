/*
 * Declares further user32, kernel32, shlwapi, mpr and ntdll imports: window ownership and focus,
 * system information, path tests, device names, byte-size formatting and network drive names. Only
 * the imports declared with SetLastError leave an error for GetLastWin32Error; the mpr functions
 * and RtlNtStatusToDosError return their result code directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CalnoVan.Win32
{
    /// <summary>
    /// The Windows API functions that CalnoVan calls. Win32Api wraps them for callers.
    /// </summary>
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Passed to GetWindow to get a window's owner rather than its parent.
        /// </summary>
        internal const int GW_OWNER = 4;

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("kernel32.dll")]
        internal static extern void GetSystemInfo(out _SystemInfo lpSystemInfo);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool PathIsRelative(string pszPath);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool PathIsUNC(string pszPath);

        /// <summary>
        /// Returns the number of characters stored, or 0 on failure; ucchMax is the buffer length
        /// in characters.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int QueryDosDevice(string lpDeviceName, [Out] char[] lpTargetPath, int ucchMax);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrFormatByteSizeW")]
        internal static extern IntPtr StrFormatByteSize(long qdw, [Out] StringBuilder pszBuf, int cchBuf);

        /// <summary>
        /// lpBufferSize is in bytes; when the buffer is too small it receives the size needed.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        internal static extern int WNetGetUniversalName(string lpLocalPath, WNetUniversalNameInfoLevel dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        internal static extern int WNetGetConnection(string lpLocalName, [Out] StringBuilder lpRemoteName, ref int lpnLength);

        [DllImport("ntdll.dll")]
        internal static extern int RtlNtStatusToDosError(int Status);

        /// <summary>The error code of the last call above that sets it (SetLastError = true).</summary>
        internal static int GetLastWin32Error()
        {
            // Must run before any other call that can overwrite the thread's last error.
            return Marshal.GetLastWin32Error();
        }
    }
}

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using CalnoVan.Win32;

namespace CalnoVan
{
    /// <summary>
    /// Managed wrappers of the Windows API: failures become Win32Exception.
    /// </summary>
    public static partial class Win32Api
    {
        /// <summary>
        /// The parent of a child window, else the owner of a top-level window; IntPtr.Zero when
        /// there is neither.
        /// </summary>
        public static IntPtr GetParentOrOwner(IntPtr hwnd)
        {
            IntPtr parent = NativeMethods.GetParent(hwnd);
            if (parent == IntPtr.Zero)
                parent = NativeMethods.GetWindow(hwnd, NativeMethods.GW_OWNER);
            return parent;
        }

        public static bool SetForegroundWindow(IntPtr hwnd)
        {
            return NativeMethods.SetForegroundWindow(hwnd);
        }

        public static SystemInfo GetSystemInfo()
        {
            _SystemInfo nativeInfo;
            NativeMethods.GetSystemInfo(out nativeInfo);
            return new SystemInfo(nativeInfo);
        }

        public static bool PathIsRelative(string path)
        {
            return NativeMethods.PathIsRelative(path);
        }

        public static bool PathIsUnc(string path)
        {
            return NativeMethods.PathIsUNC(path);
        }

        /// <summary>
        /// The first target of an MS-DOS device name such as "C:" (for example
        /// "\Device\HarddiskVolume1", or "\??\C:\dir" for a substituted drive).
        /// </summary>
        public static string QueryDosDevice(string deviceName)
        {
            char[] buffer = new char[260];
            while (true)
            {
                int count = NativeMethods.QueryDosDevice(deviceName, buffer, buffer.Length);
                if (count != 0)
                {
                    int end = Array.IndexOf(buffer, '\0', 0, count);
                    return new string(buffer, 0, end < 0 ? count : end);
                }
                int error = NativeMethods.GetLastWin32Error();
                if (error != (int)WinError.InsufficientBuffer)
                    throw new Win32Exception(error);
                buffer = new char[buffer.Length * 2];
            }
        }

        /// <summary>
        /// A byte count as Windows shows it: "532 bytes", "1.30 KB", "22.9 KB", "2.28 MB".
        /// </summary>
        public static string StrFormatByteSize(long size)
        {
            StringBuilder buffer = new StringBuilder(64);
            if (NativeMethods.StrFormatByteSize(size, buffer, buffer.Capacity) == IntPtr.Zero)
                throw new Win32Exception((int)WinError.InsufficientBuffer);
            return buffer.ToString();
        }

        /// <summary>
        /// The UNC name of a path on a network drive ("Z:\dir" becomes "\\server\share\dir").
        /// </summary>
        public static string WNetGetUniversalName(string localPath)
        {
            int size = 1024;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                int error = NativeMethods.WNetGetUniversalName(localPath, WNetUniversalNameInfoLevel.UniversalName, buffer, ref size);
                if (error == (int)WinError.MoreData)
                {
                    Marshal.FreeHGlobal(buffer);
                    buffer = IntPtr.Zero;
                    buffer = Marshal.AllocHGlobal(size);
                    error = NativeMethods.WNetGetUniversalName(localPath, WNetUniversalNameInfoLevel.UniversalName, buffer, ref size);
                }
                if (error != (int)WinError.Success)
                    throw new Win32Exception(error);
                // UNIVERSAL_NAME_INFO holds a pointer to the name, which lies in the same buffer.
                return Marshal.PtrToStringUni(Marshal.ReadIntPtr(buffer));
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// The remote name of a network drive such as "Z:", also when the drive is remembered
        /// but not connected now.
        /// </summary>
        public static string WNetGetConnection(string localName)
        {
            int length = 260;
            StringBuilder remoteName = new StringBuilder(length);
            int error = NativeMethods.WNetGetConnection(localName, remoteName, ref length);
            if (error == (int)WinError.MoreData)
            {
                remoteName = new StringBuilder(length);
                error = NativeMethods.WNetGetConnection(localName, remoteName, ref length);
            }
            if (error != (int)WinError.Success && error != (int)WinError.ConnectionUnavail)
                throw new Win32Exception(error);
            return remoteName.ToString();
        }
    }
}

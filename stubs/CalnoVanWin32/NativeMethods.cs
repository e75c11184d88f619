// Stands in for the Windows API (user32, kernel32, shlwapi, mpr, ntdll) behind CalnoVan.Win32.NativeMethods:
// the same class and members as 001_CalnoVanWin32/src/NativeMethods.cs, computing the results on this platform.
// Windows are WinForms controls found through Control.FromHandle (GetParent is in NativeMethods.Security.cs); drive letters, network connections and
// devices are read from /proc/mounts ("C:" is the file system mounted at "/").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace CalnoVan.Win32
{
    internal static partial class NativeMethods
    {
        internal const int GW_OWNER = 4;

        private const int ErrorFileNotFound = 2;
        private const int ErrorInvalidLevel = 124;
        private const int ErrorInvalidWindowHandle = 1400;

        [ThreadStatic]
        private static int s_LastError;

        internal static int GetLastWin32Error()
        {
            return s_LastError;
        }

        internal static IntPtr GetWindow(IntPtr hWnd, int uCmd)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
            {
                s_LastError = ErrorInvalidWindowHandle;
                return IntPtr.Zero;
            }
            if (uCmd != GW_OWNER)
            {
                s_LastError = (int)WinError.NotSupported;
                return IntPtr.Zero;
            }
            s_LastError = 0;
            Form form = control as Form;
            return form != null && form.Owner != null ? form.Owner.Handle : IntPtr.Zero;
        }

        internal static bool SetForegroundWindow(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            Form form = control == null ? null : control.FindForm();
            if (form == null)
                return false;
            form.Activate();
            return true;
        }

        internal static void GetSystemInfo(out _SystemInfo lpSystemInfo)
        {
            lpSystemInfo = new _SystemInfo();
            switch (RuntimeInformation.ProcessArchitecture)
            {
                case Architecture.X86: lpSystemInfo.ProcessorArchitecture = ProcessorArchitecture.Intel; break;
                case Architecture.X64: lpSystemInfo.ProcessorArchitecture = ProcessorArchitecture.Amd64; break;
                case Architecture.Arm: lpSystemInfo.ProcessorArchitecture = ProcessorArchitecture.Arm; break;
                case Architecture.Arm64: lpSystemInfo.ProcessorArchitecture = ProcessorArchitecture.Arm64; break;
            }
            lpSystemInfo.PageSize = Environment.SystemPageSize;
            lpSystemInfo.NumberOfProcessors = Environment.ProcessorCount;
            int maskBits = Math.Min(Environment.ProcessorCount, IntPtr.Size * 8);
            lpSystemInfo.ActiveProcessorMask = new IntPtr(maskBits >= 64 ? -1L : (1L << maskBits) - 1);
            lpSystemInfo.AllocationGranularity = 65536;
        }

        // As shlwapi: a path is absolute when it starts with a separator (rooted, UNC, or a Unix
        // path here) or with a drive letter and colon.
        internal static bool PathIsRelative(string pszPath)
        {
            if (String.IsNullOrEmpty(pszPath))
                return true;
            if (pszPath[0] == '\\' || pszPath[0] == '/')
                return false;
            return !(pszPath.Length >= 2 && pszPath[1] == ':');
        }

        // "\\server\share" and "\\?\UNC\server\share" are UNC; "\\?\C:\dir" is not.
        internal static bool PathIsUNC(string pszPath)
        {
            if (pszPath == null || !pszPath.StartsWith(@"\\", StringComparison.Ordinal))
                return false;
            if (pszPath.StartsWith(@"\\?\", StringComparison.Ordinal))
                return pszPath.StartsWith(@"\\?\UNC\", StringComparison.OrdinalIgnoreCase);
            return true;
        }

        // Only "C:" exists: it names the device mounted at "/", as "\Device\<name>".
        internal static int QueryDosDevice(string lpDeviceName, char[] lpTargetPath, int ucchMax)
        {
            Mount root = String.Equals(lpDeviceName, "C:", StringComparison.OrdinalIgnoreCase) ? FindMount("/") : null;
            if (root == null)
            {
                s_LastError = ErrorFileNotFound;
                return 0;
            }
            string device = root.Source.TrimEnd('/');
            string targets = @"\Device\" + device.Substring(device.LastIndexOf('/') + 1) + "\0\0";
            if (targets.Length > ucchMax)
            {
                s_LastError = (int)WinError.InsufficientBuffer;
                return 0;
            }
            targets.CopyTo(0, lpTargetPath, 0, targets.Length);
            s_LastError = 0;
            return targets.Length;
        }

        // As StrFormatByteSizeW: bytes below 1 KB, else three significant digits, truncated.
        internal static IntPtr StrFormatByteSize(long qdw, StringBuilder pszBuf, int cchBuf)
        {
            string text;
            if (qdw < 1024)
            {
                text = qdw.ToString(CultureInfo.CurrentCulture) + " bytes";
            }
            else
            {
                string[] units = { "KB", "MB", "GB", "TB", "PB", "EB" };
                decimal unitSize = 1024;
                int unit = 0;
                while ((decimal)qdw / unitSize >= 1000)
                {
                    unitSize *= 1024;
                    unit++;
                }
                decimal value = (decimal)qdw / unitSize;
                int decimals = value < 10 ? 2 : value < 100 ? 1 : 0;
                decimal scale = decimals == 2 ? 100 : decimals == 1 ? 10 : 1;
                value = Math.Floor(value * scale) / scale;
                text = value.ToString("F" + decimals, CultureInfo.CurrentCulture) + " " + units[unit];
            }
            if (text.Length >= cchBuf)
                return IntPtr.Zero;
            pszBuf.Length = 0;
            pszBuf.Append(text);
            return new IntPtr(1);
        }

        // A path on a network file system (cifs, nfs) gets its UNC name; any other path answers
        // "not connected", as Windows does for local drives.
        internal static int WNetGetUniversalName(string lpLocalPath, WNetUniversalNameInfoLevel dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize)
        {
            if (dwInfoLevel != WNetUniversalNameInfoLevel.UniversalName)
                return ErrorInvalidLevel;
            Mount mount = lpLocalPath == null ? null : FindMount(lpLocalPath);
            string remote = mount == null ? null : RemoteName(mount);
            if (remote == null)
                return (int)WinError.NotConnected;
            string name = remote + lpLocalPath.Substring(mount.MountPoint.TrimEnd('/').Length).Replace('/', '\\');
            int needed = IntPtr.Size + (name.Length + 1) * 2;
            if (lpBufferSize < needed)
            {
                lpBufferSize = needed;
                return (int)WinError.MoreData;
            }
            IntPtr text = lpBuffer + IntPtr.Size;
            Marshal.WriteIntPtr(lpBuffer, text);
            Marshal.Copy((name + "\0").ToCharArray(), 0, text, name.Length + 1);
            return 0;
        }

        // The local name of a connection is the mount point of a network file system.
        internal static int WNetGetConnection(string lpLocalName, StringBuilder lpRemoteName, ref int lpnLength)
        {
            Mount mount = lpLocalName == null ? null : FindMount(lpLocalName);
            string remote = mount != null && mount.MountPoint == lpLocalName ? RemoteName(mount) : null;
            if (remote == null)
                return (int)WinError.NotConnected;
            if (lpnLength < remote.Length + 1)
            {
                lpnLength = remote.Length + 1;
                return (int)WinError.MoreData;
            }
            lpRemoteName.Length = 0;
            lpRemoteName.Append(remote);
            return 0;
        }

        private static readonly Dictionary<uint, int> s_NtStatusToDosError = new Dictionary<uint, int>
        {
            { 0x00000103, 997 },  // STATUS_PENDING -> ERROR_IO_PENDING
            { 0x80000005, 234 },  // STATUS_BUFFER_OVERFLOW -> ERROR_MORE_DATA
            { 0x80000011, 170 },  // STATUS_DEVICE_BUSY -> ERROR_BUSY
            { 0x8000001E, 1100 }, // STATUS_END_OF_MEDIA
            { 0xC0000001, 31 },   // STATUS_UNSUCCESSFUL -> ERROR_GEN_FAILURE
            { 0xC0000002, 1 },    // STATUS_NOT_IMPLEMENTED -> ERROR_INVALID_FUNCTION
            { 0xC0000008, 6 },    // STATUS_INVALID_HANDLE
            { 0xC000000D, 87 },   // STATUS_INVALID_PARAMETER
            { 0xC000000F, 2 },    // STATUS_NO_SUCH_FILE -> ERROR_FILE_NOT_FOUND
            { 0xC0000010, 1 },    // STATUS_INVALID_DEVICE_REQUEST -> ERROR_INVALID_FUNCTION
            { 0xC0000011, 38 },   // STATUS_END_OF_FILE -> ERROR_HANDLE_EOF
            { 0xC0000017, 8 },    // STATUS_NO_MEMORY -> ERROR_NOT_ENOUGH_MEMORY
            { 0xC0000022, 5 },    // STATUS_ACCESS_DENIED
            { 0xC0000023, 122 },  // STATUS_BUFFER_TOO_SMALL -> ERROR_INSUFFICIENT_BUFFER
            { 0xC0000034, 2 },    // STATUS_OBJECT_NAME_NOT_FOUND -> ERROR_FILE_NOT_FOUND
            { 0xC0000035, 183 },  // STATUS_OBJECT_NAME_COLLISION -> ERROR_ALREADY_EXISTS
            { 0xC000003A, 3 },    // STATUS_OBJECT_PATH_NOT_FOUND
            { 0xC0000043, 32 },   // STATUS_SHARING_VIOLATION
            { 0xC000007F, 112 },  // STATUS_DISK_FULL
            { 0xC000009A, 1450 }, // STATUS_INSUFFICIENT_RESOURCES -> ERROR_NO_SYSTEM_RESOURCES
            { 0xC00000A3, 21 },   // STATUS_DEVICE_NOT_READY -> ERROR_NOT_READY
            { 0xC00000BB, 50 },   // STATUS_NOT_SUPPORTED
            { 0xC0000120, 995 },  // STATUS_CANCELLED -> ERROR_OPERATION_ABORTED
            { 0xC0000178, 1112 }, // STATUS_NO_MEDIA -> ERROR_NO_MEDIA_IN_DRIVE
            { 0xC0000185, 1117 }, // STATUS_IO_DEVICE_ERROR
            { 0xC0000225, 1168 }, // STATUS_NOT_FOUND
        };

        // As ntdll: codes of facility NTWIN32 carry the Win32 error in their low word; a code it
        // does not know (a customer code among them) gives ERROR_MR_MID_NOT_FOUND.
        internal static int RtlNtStatusToDosError(int Status)
        {
            uint code = unchecked((uint)Status);
            int error;
            if (code == 0)
                return 0;
            if ((code & 0x20000000) == 0 && ((code >> 16) & 0xFFF) == 7)
                return (int)(code & 0xFFFF);
            if (s_NtStatusToDosError.TryGetValue(code, out error))
                return error;
            return (int)WinError.MRMidNotFound;
        }

        private sealed class Mount
        {
            public string Source;
            public string MountPoint;
            public string FileSystem;
        }

        // The mount that holds the absolute Unix path (the last one mounted on the deepest
        // mount point), or null.
        private static Mount FindMount(string path)
        {
            string[] lines;
            try { lines = File.ReadAllLines("/proc/mounts"); }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
            Mount best = null;
            foreach (string line in lines)
            {
                string[] fields = line.Split(' ');
                if (fields.Length < 3)
                    continue;
                Mount mount = new Mount { Source = Unescape(fields[0]), MountPoint = Unescape(fields[1]), FileSystem = fields[2] };
                bool under = mount.MountPoint == "/" ? path.StartsWith("/", StringComparison.Ordinal)
                    : path == mount.MountPoint || path.StartsWith(mount.MountPoint + "/", StringComparison.Ordinal);
                if (under && (best == null || mount.MountPoint.Length >= best.MountPoint.Length))
                    best = mount;
            }
            return best;
        }

        // /proc/mounts writes spaces and the like as octal escapes ("\040").
        private static string Unescape(string field)
        {
            return Regex.Replace(field, @"\\([0-7]{3})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 8)).ToString());
        }

        // "//server/share" (cifs) and "server:/export" (nfs) become "\\server\share", "\\server\export".
        private static string RemoteName(Mount mount)
        {
            switch (mount.FileSystem)
            {
                case "cifs":
                case "smb3":
                case "smbfs":
                    return mount.Source.TrimEnd('/').Replace('/', '\\');
                case "nfs":
                case "nfs4":
                    int colon = mount.Source.IndexOf(':');
                    if (colon < 0)
                        return null;
                    return @"\\" + mount.Source.Substring(0, colon) + mount.Source.Substring(colon + 1).TrimEnd('/').Replace('/', '\\');
                default:
                    return null;
            }
        }
    }
}

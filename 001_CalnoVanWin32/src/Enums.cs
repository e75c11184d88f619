/*
 * Defines the numeric constants used for Win32 interop: combinable security-information flags, a
 * few window message numbers, name-info levels, icon size selectors, error codes, and the 16-bit
 * processor architecture values. Nothing here calls native code, so each value must equal the
 * number the native API expects.
 */
using System;

namespace CalnoVan.Win32
{
    /// <summary>
    /// Flags lets members be OR-ed together; Owner | DaclSecurityInformation gives 0x5, and
    /// ToString lists both names.
    /// </summary>
    [Flags()]
    public enum SecurityInformation
    {
        None = 0,
        Owner = 0x00000001,
        Group = 0x00000002,
        DaclSecurityInformation = 0x00000004,
        Sacl = 0x00000008,
        Label = 0x00000010,
        UnprotectedSacl = 0x10000000,
        UnprotectedDacl = 0x20000000,
        ProtectedSacl = 0x40000000,
        /// <summary>
        /// 0x80000000 is above int.MaxValue, so unchecked reinterprets the bits; the member is
        /// int.MinValue, negative, yet still sets only the top bit when combined.
        /// </summary>
        ProtectedDacl = unchecked((int)0x80000000)
    }

    public enum WM
    {
        Null = 0x0000,
        SetFocus = 0x0007,
        KillFocus = 0x0008,
        GetIcon = 0x007F,
        SetIcon = 0x0080,
        User = 0x0400
    }

    public enum WNetUniversalNameInfoLevel
    {
        None = 0x00000000,
        UniversalName = 0x00000001,
        RemoteName = 0x00000002
    }

    public enum Win32Define
    {
        IconSmall = 0,
        IconBig = 1,
        IconSmall2 = 2
    }

    public enum WinError
    {
        /// <summary>
        /// None and Success share 0, so either compares equal to a zero result, and turning 0 back
        /// into a name may give either one.
        /// </summary>
        None = 0,// 0x00000000
        Success = 0,// 0x00000000
        InvalidFunction = 1,// 0x00000001
        PathNotFound = 3,// 0x00000003
        AccessDenied = 5,// 0x00000005
        WriteProtect = 19,// 0x00000013
        Crc = 23,// 0x00000017
        NotSupported = 50,// 0x00000032
        InvalidParameter = 87,// 0x00000057
        BufferOverflow = 111,// 0x0000006F
        InsufficientBuffer = 122,// 0x0000007A
        MoreData = 234,// 0x000000EA
        NoMoreItems = 259,// 0x00000103
        MRMidNotFound = 317,// 0x0000013D
        IOPending = 997,// 0x000003E5
        EndOfMedia = 1100,// 0x0000044C
        FileMarkDetected = 1101,// 0x0000044D
        BeginningOfMedia = 1102,// 0x0000044E
        SetMarkDetected = 1103,// 0x0000044F
        NoDataDetected = 1104,// 0x00000450
        NoMediaInDrive = 1112,// 0x00000458
        ShutdownInProgress = 1115,// 0x0000045B
        IODevice = 1117,// 0x0000045D
        EndOfMediaOverflow = 1129,// 0x00000469
        DeviceReinitializationNeeded = 1164,// 0x0000048C
        ConnectionUnavail = 1201,// 0x000004B1
        AlreadyInitialized = 1247,// 0x000004DF
        NotConnected = 2250// 0x000008CA
    }

    /// <summary>
    /// SYSTEM_INFO.wProcessorArchitecture: 16 bits wide, as the native record is.
    /// </summary>
    public enum ProcessorArchitecture : ushort
    {
        Intel = 0,
        Arm = 5,
        Amd64 = 9,
        Arm64 = 12
    }
}

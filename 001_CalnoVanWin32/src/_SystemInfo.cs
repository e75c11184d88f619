/*
 * Mirrors the native SYSTEM_INFO record for marshaling; sequential layout keeps the declared field
 * order.
 */
using System;
using System.Runtime.InteropServices;

namespace CalnoVan.Win32
{

    [StructLayout(LayoutKind.Sequential)]
    internal struct _SystemInfo
    {
        public ProcessorArchitecture ProcessorArchitecture;
        /// <summary>
        /// Pads after the 16-bit architecture so PageSize starts four bytes in.
        /// </summary>
        public short Reserved;
        public int PageSize;
        public IntPtr MinimumApplicationAddress;
        public IntPtr MaximumApplicationAddress;
        public IntPtr ActiveProcessorMask;
        public int NumberOfProcessors;
        public int ProcessorType;
        public int AllocationGranularity;
        public short ProcessorLevel;
        public short ProcessorRevision;
    }

}

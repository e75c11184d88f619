using System;
using CalnoVan.Win32;

namespace CalnoVan
{
    /// <summary>
    /// The parts of the native SYSTEM_INFO record that callers read.
    /// </summary>
    public class SystemInfo
    {
        private readonly ProcessorArchitecture m_ProcessorArchitecture;
        private readonly int m_NumberOfProcessors;

        internal SystemInfo(_SystemInfo nativeInfo)
        {
            m_ProcessorArchitecture = nativeInfo.ProcessorArchitecture;
            m_NumberOfProcessors = nativeInfo.NumberOfProcessors;
        }

        public ProcessorArchitecture ProcessorArchitecture
        {
            get { return m_ProcessorArchitecture; }
        }

        public int NumberOfProcessors
        {
            get { return m_NumberOfProcessors; }
        }
    }

    /// <summary>
    /// The documented values of SYSTEM_INFO.wProcessorArchitecture.
    /// </summary>
    public enum Win32ProcessorArchitecture : ushort
    {
        PROCESSOR_ARCHITECTURE_IA64 = 6,
        PROCESSOR_ARCHITECTURE_AMD64 = 9
    }
}

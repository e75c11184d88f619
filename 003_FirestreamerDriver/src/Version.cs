using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Firestreamer.Driver
{
    /// <summary>
    /// Version information.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Guid("0275CB74-608A-4447-AFC0-52685E97BF3B")]
    [ProgId("Firestreamer.Version")]
    public sealed class Version
    {
        private short m_VersionMajor;
        private short m_VersionMinorHigh;
        private short m_VersionMinorLow;

        internal Version(short versionMajor, short versionMinorHigh, short versionMinorLow)
        {
            m_VersionMajor = versionMajor;
            m_VersionMinorHigh = versionMinorHigh;
            m_VersionMinorLow = versionMinorLow;
        }

        /// <summary>
        /// The major version.
        /// </summary>
        public short VersionMajor
        {
            get
            {
                return m_VersionMajor;
            }
        }

        /// <summary>
        /// The high 16 bits of the minor version code.
        /// </summary>
        public short VersionMinorHigh
        {
            get
            {
                return m_VersionMinorHigh;
            }
        }

        /// <summary>
        /// The low 16 bits of the minor version code.
        /// </summary>
        public short VersionMinorLow
        {
            get
            {
                return m_VersionMinorLow;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public sealed override string ToString()
        {
            // Invariant culture keeps the dotted form stable across locales, for example
            // "3.12.405", so it can be compared or logged without regional digit formatting.
            return String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", m_VersionMajor, m_VersionMinorHigh, m_VersionMinorLow);
        }
    }  
};

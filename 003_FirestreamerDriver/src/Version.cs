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
        /// <summary>
        /// The fields are never assigned in this class, so a new instance reports 0.0.0 unless they
        /// are set elsewhere in the class.
        /// </summary>
        private short m_usVerH;
        private short m_usVerL1;
        private short m_usVerL2;

        internal Version(short versionMajor, short versionMinorHigh, short versionMinorLow)
        {
            m_usVerH = versionMajor;
            m_usVerL1 = versionMinorHigh;
            m_usVerL2 = versionMinorLow;
        }

        /// <summary>
        /// The major version.
        /// </summary>
        public short VersionMajor
        {
            get
            {
                return m_usVerH;
            }
        }

        /// <summary>
        /// The high 16 bits of the minor version code.
        /// </summary>
        public short VersionMinorHigh
        {
            get
            {
                return m_usVerL1;
            }
        }

        /// <summary>
        /// The low 16 bits of the minor version code.
        /// </summary>
        public short VersionMinorLow
        {
            get
            {
                return m_usVerL2;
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
            return String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", m_usVerH, m_usVerL1, m_usVerL2);
        }
    }  
};

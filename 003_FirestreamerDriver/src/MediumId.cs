using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Firestreamer.Driver
{
    /// <summary>
    /// Identifies a medium.
    /// </summary>
    public struct MediumId : IComparable<MediumId>, IEquatable<MediumId>
    {
        /// <summary>
        /// Packs two values: the low 16 bits hold the sequence number, the high 16 bits decide
        /// validity.
        /// </summary>
        private int _MediumId;

        /// <summary>
        /// Initializes a new MediumId.
        /// </summary>
        /// <param name="mediumId">The medium identifier.</param>
        public MediumId(int mediumId)
        {
            _MediumId = mediumId;
        }

        /// <summary>
        /// Returns the medium sequence number portion of this medium identifier.
        /// </summary>
        public int MediumSequenceNumber
        {
            get
            {
                // Keeps the low 16 bits; for 0x00030007 this gives 7.
                return (_MediumId & 0xFFFF);
            }
        }

        /// <summary>
        /// Returns the serial number of the media map load that gave out this identifier (the high
        /// 16 bits).
        /// </summary>
        public int MediaMapSerialNumber
        {
            get
            {
                return _MediumId >> 16;
            }
        }

        /// <summary>
        /// Returns True if this medium identifier refers to a valid medium.
        /// </summary>
        public bool Valid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Valid only when the masked high part is positive: 0x00030007 is valid,
                // 0x00000007 is not, and any value with the top bit set gives a negative result
                // and counts as invalid.
                return (_MediumId & -0x10000) > 0;
            }
        }

        /// <summary>
        /// Compares this instance to a mediumId and returns an indication of their relative values.
        /// </summary>
        /// <param name="other">A mediumId to compare.</param>
        /// <returns>A signed number indicating the relative values of this instance and other.
        /// (Less than zero indicates this instance is less then other.
        /// Zero indicates this instance is equal to other.
        /// Greater than zero indicates this instance is greater than other.)</returns>
        public int CompareTo(MediumId other)
        {
            // Ordering uses the whole signed value, so ids with the top bit set sort before all
            // others.
            return _MediumId.CompareTo(other._MediumId);
        }

        /// <summary>
        /// Returns a Boolean value indicating whether this instance is equal to a specified medium identifier.
        /// </summary>
        /// <param name="obj">A medium identifier to compare with this instance.</param>
        /// <returns>New Boolean value indicating whether this value instance is equal to a specified medium identifier.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            // Anything that is not a MediumId, including null, is unequal.
            return (obj is MediumId) && Equals((MediumId)obj);
        }

        /// <summary>
        /// Returns a Boolean value indicating whether this instance is equal to a specified medium identifier.
        /// </summary>
        /// <param name="other">A medium identifier to compare with this instance.</param>
        /// <returns>New Boolean value indicating whether this value instance is equal to a specified medium identifier.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(MediumId other)
        {
            return _MediumId.Equals(other._MediumId);
        }

        /// <summary>
        /// Returns a hash code for this medium identifier.
        /// </summary>
        public override int GetHashCode()
        {
            // Equal ids share the same packed value, so they hash alike as Equals requires.
            return _MediumId.GetHashCode();
        }

        /// <summary>
        /// Tests whether two medium identifiers are equal.
        /// </summary>
        /// <param name="object1">The first mediumId.</param>
        /// <param name="object2">The second mediumId.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(MediumId object1, MediumId object2)
        {
            return object1._MediumId == object2._MediumId;
        }

        /// <summary>
        /// Tests whether object1 is not equal to object2.
        /// </summary>
        /// <param name="object1">The first mediumId.</param>
        /// <param name="object2">The second mediumId.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(MediumId object1, MediumId object2)
        {
            return object1._MediumId != object2._MediumId;
        }

        /// <summary>
        /// Tests whether object1 is less than object2.
        /// </summary>
        /// <param name="object1">The first mediumId.</param>
        /// <param name="object2">The second mediumId.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator <(MediumId object1, MediumId object2)
        {
            return object1._MediumId < object2._MediumId;
        }

        /// <summary>
        /// Tests whether object1 is greater than object2.
        /// </summary>
        /// <param name="object1">The first mediumId.</param>
        /// <param name="object2">The second mediumId.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator >(MediumId object1, MediumId object2)
        {
            return object1._MediumId > object2._MediumId;
        }

        /// <summary>
        /// Returns a string that represents this medium identifier.
        /// </summary>
        /// <returns>A string representing this medium identifier.</returns>
        public override string ToString()
        {
            // Hexadecimal without padding, so 0x00030007 prints as "30007".
            return _MediumId.ToString("X", CultureInfo.InvariantCulture);
        }
    };
};

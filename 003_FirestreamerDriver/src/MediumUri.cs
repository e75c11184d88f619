using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using CalnoVan;

namespace Firestreamer.Driver
{
    /// <summary>
    /// Describes a medium by its type, name and options, and converts it to a media map string.
    /// </summary>
    public class MediumUri
    {
        private MediumUriType _MediumUriType;
        private string _MediumName;
        private bool _ReadOnlyMedium;
        private bool _AutoCreatedMedium;
        private int? _MediumMaximumSizeMegabytes;

        /// <summary>
        /// Initializes a new instance of the MediumUri class.
        /// </summary>
        public MediumUri()
        {
            // Starts empty rather than null so ToMediaMapString can append the name without a
            // check.
            _MediumName = string.Empty;
            _MediumUriType = MediumUriType.None;
        }

        /// <summary>
        /// Gets or sets the media file's contained media type.
        /// Unchanging medium property.
        /// </summary>
        /// <value>The medium uri type.</value>
        public MediumUriType MediumUriType
        {
            get
            {
                return _MediumUriType;
            }
            set
            {
                _MediumUriType = value;
            }
        }

        /// <summary>
        /// Gets or sets the medium name.
        /// This value should not contain any path character.
        /// </summary>
        /// <value>The name of the medium.</value>
        public string MediumName
        {
            get
            {
                return _MediumName;
            }
            set
            {
                _MediumName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the medium is read-only.
        /// Unchanging medium property.
        /// </summary>
        /// <value><c>true</c> if [read only medium]; otherwise, <c>false</c>.</value>
        public bool ReadOnlyMedium
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _ReadOnlyMedium;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                _ReadOnlyMedium = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the media file corresponding to the medium
        /// does not exist and should be automatically created.
        /// Unchanging medium property.
        /// </summary>
        /// <value><c>true</c> if [auto created medium]; otherwise, <c>false</c>.</value>
        public bool AutoCreatedMedium
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _AutoCreatedMedium;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                _AutoCreatedMedium = value;
            }
        }

        /// <summary>
        /// Gets or sets the medium's maximum size in megabytes.
        /// Unchanging medium property.
        /// </summary>
        /// <value>The medium's maximum size in megabytes.</value>
        public int? MediumMaximumSizeMegabytes
        {
            get
            {
                return _MediumMaximumSizeMegabytes;
            }
            set
            {
                _MediumMaximumSizeMegabytes = value;
            }
        }

        /// <summary>
        /// Returns the media file name string corresponding to this object.
        /// </summary>
        /// <param name="defaultInvalidValues">If any of the medium uri paramters are invalid, then substitute default values.</param>
        /// <returns>A string that contains the media file name.</returns>
        public string ToMediaMapString([MarshalAs(UnmanagedType.U1)] bool defaultInvalidValues)
        {
            StringBuilder lMedia = new StringBuilder();

            // The type prefix comes first and the name follows directly.
            lMedia.Append(ChangerMedia.ToMediaMapString(_MediumUriType, defaultInvalidValues));

            lMedia.Append(_MediumName);

            if (_ReadOnlyMedium)
            {
                // Options follow the name, each after a '*', in a fixed order: RO, then NEW, then
                // size.
                lMedia.Append('*');
                lMedia.Append("RO");
            }

            if (_AutoCreatedMedium)
            {
                lMedia.Append('*');
                lMedia.Append("NEW");
            }

            // Sizes of zero or below are omitted, so a null or non-positive size adds nothing.
            if ((_MediumMaximumSizeMegabytes != null) && (((int)_MediumMaximumSizeMegabytes) > 0))
            {
                lMedia.Append('*');
                // Example: name "Tape1", read-only, size 500 gives the type prefix followed by
                // "Tape1*RO*500".
                lMedia.Append(_MediumMaximumSizeMegabytes.Value);
            }

            return lMedia.ToString();
        }

        /// <summary>
        /// Gets the drive letter from volume name.
        /// </summary>
        /// <param name="volumeName">Name of the volume.</param>
        /// <returns>The drive letter from volume name.</returns>
        /// <remarks>Returns null if the volume name does not match the form \DosDevices\X: </remarks>
        public static string GetDriveLetterFromVolumeName(string volumeName)
        {
            // A null argument throws here rather than returning null.
            if (volumeName.StartsWith(@"\DosDevices\", StringComparison.OrdinalIgnoreCase))
            {
                // Skips the 12 characters of \DosDevices\, so "\DosDevices\C:" leaves "C:".
                string driveLetter = volumeName.Substring(12);
                // Exactly two characters are required, so a longer path after the letter is
                // rejected.
                if ((driveLetter.Length == 2) && driveLetter.StartsWithDriveLetter())
                    return driveLetter;
            }
            return null;
        }
    };
};

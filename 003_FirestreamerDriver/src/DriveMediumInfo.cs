using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using CalnoVan;

namespace Firestreamer.Driver
{
    /// <summary>
    /// Information on a drive or medium device.
    /// </summary>
    public class DriveMediumInfo
    {
        private MediaDriveType m_MediaDriveType;
        private String m_DevicePath;
        private String m_DeviceDescription;
        private String m_DeviceFriendlyName;
        private String m_DeviceLocationInformation;
        private String m_DeviceManufacturer;
        /// <summary>
        /// Both collections are created in the constructor and only exposed through getters, so
        /// they are never null though their contents may change.
        /// </summary>
        private Collection<string> _DeviceHardwareIds;
        private Collection<string> _VolumeSymbolicLinks;
        private Boolean m_Present;
        private String m_Error;
        private String m_AccessName;

        /// <summary>
        /// Gets or sets the media drive type.
        /// </summary>
        /// <value>The media drive type.</value>
        public MediaDriveType MediaDriveType
        {
            get
            {
                return m_MediaDriveType;
            }
            set
            {
                m_MediaDriveType = value;
            }
        }

        /// <summary>
        /// Gets or sets the device path.
        /// </summary>
        /// <value>The device path.</value>
        public String DevicePath
        {
            get
            {
                return m_DevicePath;
            }
            set
            {
                m_DevicePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the device description.
        /// </summary>
        /// <value>The device description.</value>
        public String DeviceDescription
        {
            get
            {
                return m_DeviceDescription;
            }
            set
            {
                m_DeviceDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets the device friendly name.
        /// </summary>
        /// <value>The device friendly name.</value>
        public String DeviceFriendlyName
        {
            get
            {
                return m_DeviceFriendlyName;
            }
            set
            {
                m_DeviceFriendlyName = value;
            }
        }

        /// <summary>
        /// Gets or sets the device location information.
        /// </summary>
        /// <value>The device location information.</value>
        public String DeviceLocationInformation
        {
            get
            {
                return m_DeviceLocationInformation;
            }
            set
            {
                m_DeviceLocationInformation = value;
            }
        }

        /// <summary>
        /// Gets or sets the device manufacturer.
        /// </summary>
        /// <value>The device manufacturer.</value>
        public String DeviceManufacturer
        {
            get
            {
                return m_DeviceManufacturer;
            }
            set
            {
                m_DeviceManufacturer = value;
            }
        }

        /// <summary>
        /// Gets the device hardware ids.
        /// </summary>
        /// <value>The device hardware ids.</value>
        public Collection<string> DeviceHardwareIds
        {
            get
            {
                return _DeviceHardwareIds;
            }
        }

        /// <summary>
        /// Returns volume's symbolic link names assigned to the device.
        /// </summary>
        /// <value>For disk drives, the collection of links for the volumes in which the device resides. <para/>
        /// For DVD-ROM drives, the collection contains only one entry since DVD-ROM drives do not support multiple volumes. <para/>
        /// For tape drives, the collection will be empty.
        /// </value>
        public Collection<string> VolumeSymbolicLinks
        {
            get
            {
                return _VolumeSymbolicLinks;
            }
        }

        /// <summary>
        /// Gets or sets whether the device is present.
        /// </summary>
        /// <value>True if the device is present, False if the device is absent.</value>
        public bool Present
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_Present;
            }
            // U1 marshalling keeps the flag as a one-byte boolean over COM.
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_Present = value;
            }
        }

        /// <summary>
        /// Gets or sets the error description for an absent or unusable device.
        /// </summary>
        /// <value>If the device is present, <b>Null</b><para/>
        /// If the device is absent, the error description.</value>
        public String Error
        {
            get
            {
                return m_Error;
            }
            set
            {
                m_Error = value;
            }
        }

        /// <summary>
        /// Gets or sets the device-name under the 'Devices' folder in the object manager.
        /// </summary>
        /// <value>The device-name under the 'Devices' folder in the object manager.</value>
        /// <remarks>The device-name should be specified in a NT native system standard device-name format.<para/>
        /// Example: \\Device\\RdevTape3</remarks>
        public String AccessName
        {
            get
            {
                return m_AccessName;
            }
            set
            {
                m_AccessName = value;
            }
        }

        /// <summary>
        /// Returns True if the device is usable.
        /// </summary>
        /// <value>True if the device is usable.</value>
        /// <remarks>The device is usable if Error == Null</remarks>
        public bool Usable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Usability depends only on Error being null; Present is not consulted, so an
                // empty error string still marks the device unusable.
                return m_Error == null;
            }
        }

        /// <summary>
        /// Returns the first drive-letter which refers to the disk that is installed in the drive.
        /// </summary>
        /// <value>The drive letter followed by a colon for devices which are disk drives and where the drive is assigned a drive-letter. <para/>
        /// Null for devices which are not disk drives and thus have no volumes.</value>
        public string DriveLetter
        {
            get
            {
                // An empty list returns null without looping.
                if (!_VolumeSymbolicLinks.IsEmpty())
                {
                    // Returns the first link that parses as a drive letter, so the order of the
                    // collection decides which letter wins.
                    for (int i = 0; i < _VolumeSymbolicLinks.Count; i++)
                    {
                        string lDriveLetter = MediumUri.GetDriveLetterFromVolumeName(_VolumeSymbolicLinks[i]);
                        if (lDriveLetter != null)
                            return lDriveLetter;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the first volume symbolic link that is not a drive letter.
        /// </summary>
        /// <value>A volume name of the form \\DosDevices\\Volume{caa45e91-e31f-ccc6-acd8-4929fe10eeee}, or Null if there is none.</value>
        public string VolumeName
        {
            get
            {
                // Gives the complement of DriveLetter: the first link that is not of the
                // drive-letter form.
                if (!_VolumeSymbolicLinks.IsEmpty())
                {
                    for (int i = 0; i < _VolumeSymbolicLinks.Count; i++)
                    {
                        string volumeName = _VolumeSymbolicLinks[i];
                        string lDriveLetter = MediumUri.GetDriveLetterFromVolumeName(volumeName);
                        // The test is the drive-letter parse failing, so any link not of the form
                        // \DosDevices\X: qualifies, not only volume GUID names.
                        if (lDriveLetter == null)
                            return volumeName;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns a multi-line string containing information about the drive or medium.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public string GetProperties()
        {
            // Each line is appended only when its value is non-empty, so an unfilled device yields
            // an empty string.
            StringBuilder lText = new StringBuilder();

            if (!Strings.IsEmpty(m_DeviceFriendlyName))
                lText.AppendLine(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("DriveMediumInfoFriendlyName"), m_DeviceFriendlyName));

            if (!Strings.IsEmpty(m_DeviceDescription))
                lText.AppendLine(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("DriveMediumInfoDescription"), m_DeviceDescription));

            if (!Strings.IsEmpty(m_DeviceManufacturer))
                lText.AppendLine(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("DriveMediumInfoManufacturer"), m_DeviceManufacturer));

            if (!Strings.IsEmpty(m_DeviceLocationInformation))
                lText.AppendLine(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("DriveMediumInfoLocation"), m_DeviceLocationInformation));

            if (!Strings.IsEmpty(m_DevicePath))
                lText.AppendLine(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("DriveMediumInfoPath"), m_DevicePath));

            // Only the first hardware id is shown, even when several are present.
            if (!_DeviceHardwareIds.IsEmpty())
                lText.AppendLine(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("DriveMediumInfoHardwareId"), _DeviceHardwareIds[0]));

            if (!_VolumeSymbolicLinks.IsEmpty())
            {
                // Volumes go on their own indented lines; the delimiter is also prefixed so the
                // first volume starts a new line under the heading.
                string delimiter = "\r\n    ";
                lText.AppendLine(String.Format(CultureInfo.CurrentCulture, Controller.Resources.GetString("DriveMediumInfoVolumes"), delimiter + Arrays.ToSimpleListFormat(delimiter, CultureInfo.CurrentCulture, null, _VolumeSymbolicLinks)));
            }

            return lText.ToString();
        }

        /// <summary>
        /// Initalizes a new DriveMediumInfo.
        /// </summary>
        public DriveMediumInfo()
        {
            // Created here so the getters and the loops above never see null collections.
            _DeviceHardwareIds = new Collection<string>();
            _VolumeSymbolicLinks = new Collection<string>();
        }
    };
};

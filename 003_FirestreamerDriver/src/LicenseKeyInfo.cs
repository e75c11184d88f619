using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using CalnoVan;

namespace Firestreamer.Driver
{
    /// <summary>
    /// Stores parameters about the validity of a license key.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ProgId("Firestreamer.LicenseKeyInfo")]
    [Guid("B4EA77B3-D585-4BAF-A686-643ABD693C7B")]
    public class LicenseKeyInfo
    {
        /// <summary>
        /// Gets or sets the date when the license expires. This will be null if the license has no expiration date.
        /// </summary>
        /// <value>The date when the license expires.</value>
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets the user name of the license.
        /// </summary>
        /// <value>The user name of the license.</value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the company name of the license.
        /// </summary>
        /// <value>The company name of the license.</value>
        public string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets the type of the license.
        /// </summary>
        /// <value>The type of the license.</value>
        public string LicenseType { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the license.
        /// </summary>
        /// <value>The serial number of the license.</value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets details about the license.
        /// </summary>
        /// <value>Details about the license.</value>
        public string Details { get; set; }

        /// <summary>
        /// Returns a culture-specific string that represents the licence information.
        /// </summary>
        /// <param name="provider">The format provider (culture and/or alphabet) to use.</param>
        /// <returns>A string that represents the licence information that is valid for display.</returns>
        public string ToString(IFormatProvider provider)
        {
            // Only non-empty fields are listed, each formatted through a localised resource
            // template in the order shown.
            List<string> parts = new List<string>();

            if (!Strings.IsEmpty(UserName))
                parts.Add(String.Format(provider, Controller.Resources.GetString("LicenseKeyInfoUser"), UserName));

            if (!Strings.IsEmpty(CompanyName))
                parts.Add(String.Format(provider, Controller.Resources.GetString("LicenseKeyInfoCompany"), CompanyName));

            if (!Strings.IsEmpty(LicenseType))
                parts.Add(String.Format(provider, Controller.Resources.GetString("LicenseKeyInfoType"), LicenseType));

            if (!Strings.IsEmpty(SerialNumber))
                parts.Add(String.Format(provider, Controller.Resources.GetString("LicenseKeyInfoSerialNumber"), SerialNumber));

            // The expiry date is written in the long date pattern of the given provider, so its
            // text follows that culture.
            if (ExpiryDate != null)
                parts.Add(String.Format(provider, Controller.Resources.GetString("LicenseKeyInfoExpiryDate"), ((DateTime)ExpiryDate).ToString("D", provider)));

            if (!Strings.IsEmpty(Details))
                parts.Add(String.Format(provider, Controller.Resources.GetString("LicenseKeyInfoDetails"), Details));

            // Parts are joined with CRLF; empty or null parts are dropped, so a licence with no
            // fields yields an empty string.
            return parts.ListToString(provider, null, "\r\n", ListToStringOptions.IgnoreEmptyComponents | ListToStringOptions.SkipNullComponents);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Uses the current culture, so output differs between machines with different regional
            // settings.
            return ToString(CultureInfo.CurrentCulture);
        }
    }
};

/*
 * Shows the device's license key information in a read-only text box. It refreshes on load, on
 * every device state change, and on license-key-changed events. The purchase link asks the
 * controller for a URI and opens it in the default browser.
 */
using System;
using System.Globalization;
using System.Drawing;
using Firestreamer.Driver;
using CalnoVan;

namespace Firestreamer.Controls
{
	public partial class LicenseControl : ControlBase
	{
		public LicenseControl()
		{
			InitializeComponent();
		}

		//
		// Overrides
		//

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			UpdateLicenseKeyInfo();
		}

		protected override void DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
		{
			base.DeviceStateChanged(sender, e);
			UpdateLicenseKeyInfo();
		}

		protected override void DeviceEventReceived(object sender, DeviceEventReceivedEventArgs e)
		{
			base.DeviceEventReceived(sender, e);
			if (e.DeviceEvent is EventLicenseKeyChanged)
			{
				UpdateLicenseKeyInfo();
			}
		}

		private void UpdateLicenseKeyInfo()
		{
			bool gotData = false;
			LicenseKeyInfo licenseKeyInfo = null;
			if (IDeviceNotify != null && IDeviceNotify.IsDeviceAccessible)
			{
				// A DeviceIOException leaves gotData false, so the text becomes the controller's
				// unable-to-retrieve message; other exceptions are not caught here.
				try
				{
					licenseKeyInfo = IDeviceNotify.GetController().GetLicenseKeyInfo();
					gotData = true;
				}
				catch (DeviceIOException)
				{
				}
			}
			string newText;
			bool notLicensed = false;
			if (gotData)
			{
				if (licenseKeyInfo != null)
				{
					newText = licenseKeyInfo.ToString(CultureInfo.CurrentCulture);
				}
				else
				{
					newText = Resources.NotLicensed;
					notLicensed = true;
				}
			}
			else
			{
				newText = Firestreamer.Driver.Controller.Resources.GetString("UnableToRetrieveData");
			}
			LicenseTextBox.Text = newText;
			// The XOR is true only when the current boldness differs from the wanted one, for
			// example a bold font while a license was found. The font is changed only in that
			// case.
			if (LicenseTextBox.Font.Bold ^ notLicensed)
			{
				if (notLicensed)
				{
					Font font = LicenseTextBox.Font;
					LicenseTextBox.Font = new Font(font, font.Style | FontStyle.Bold);
				}
				else
				{
					LicenseTextBox.ResetFont();
				}
			}
		}

		private void PurchaseLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Uri uri = IDeviceNotify.GetController().GetPurchaseUri();
			Internet.OpenUriInDefaultBrowser(uri);
		}
	} // LicenseControl

} // Firestreamer.Controls

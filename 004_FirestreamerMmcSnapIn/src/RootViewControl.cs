/*
 * Shows the driver and interface versions, a license control, and an error panel that appears
 * while the device cannot be accessed. Initialize wires the snap-in into this control and the
 * license control. OnLoad sets the error icon and interface version, then refreshes the error
 * panel and driver version, and device state changes refresh these again. The error text and its
 * help topic are built together from the snap-in's stored access exception, and the help link
 * opens whichever topic was chosen last.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using Firestreamer.Driver;
using Firestreamer.Controls;
using Controller = Firestreamer.Driver.Controller;

namespace Firestreamer.MmcSnapIn
{
	public sealed class RootViewControl : ControlBase, Microsoft.ManagementConsole.IFormViewControl
	{
        private RootView View;
        /// <summary>
        /// Null until SetErrorMessage runs; the help link that opens it sits in the error panel,
        /// which is only made visible after SetErrorMessage.
        /// </summary>
        private string ErrorMessageHelpTopic;

        public RootViewControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            this.Dock = DockStyle.Fill;
		}

        void Microsoft.ManagementConsole.IFormViewControl.Initialize(Microsoft.ManagementConsole.FormView view)
        {
            this.View = (RootView) view;

            FirestreamerSnapIn snapIn = this.View.SnapIn as FirestreamerSnapIn;
            this.IDeviceNotify = snapIn;
            this.LicenseControl.IDeviceNotify = snapIn;
        }

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );

            // Resize Icon to 48x48
            using (Icon icon = new Icon(Controller.InvariantResources.GetObject("ErrorIcon") as Icon, new Size(48, 48)))
            {
                // ToBitmap makes a separate bitmap, so the resized icon can be disposed when the
                // using block ends while the picture box keeps the image.
                ErrorPictureBox.Image = icon.ToBitmap();
            }

            // Without a device interface the interface version label keeps its designer text.
            if (this.IDeviceNotify != null)
            {
                this.InterfaceVersion.Text = this.IDeviceNotify.GetController().InterfaceVersion.ToString();
            }
            this.UpdateChildControls();
        }

        protected override void DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            base.DeviceStateChanged(sender, e);

            this.UpdateChildControls();
        }

        protected override void DeviceEventReceived(object sender, DeviceEventReceivedEventArgs e)
        {
            base.DeviceEventReceived(sender, e);

            // This event only rewrites the message text; panel visibility changes only through
            // UpdateErrorPanel.
            if (e.DeviceEvent is EventUnableToAccessFirestreamer)
            {
                this.SetErrorMessage();
            }
        }

        private void UpdateErrorPanel()
        {
            // The panel is hidden only when a device interface exists and reports the device
            // accessible; otherwise the message is rebuilt before the panel is shown.
            if ((this.IDeviceNotify != null) && (this.IDeviceNotify.IsDeviceAccessible))
            {
                this.ErrorPanel.Visible = false;
            }
            else
            {
                this.SetErrorMessage();
                this.ErrorPanel.Visible = true;
            }
        }

        private void UpdateDriverVersion()
        {
            if ((this.IDeviceNotify != null) && (this.IDeviceNotify.IsDeviceAccessible))
            {
                // Any failure of the version query shows the same unavailable text as an
                // inaccessible device.
                try
                {
                    Firestreamer.Driver.Version version = this.IDeviceNotify.GetController().GetDriverVersion();
                    this.DriverVersion.Text = version.ToString();
                }
                catch (Exception)
                {
                    this.DriverVersion.Text = Controller.Resources.GetString("UnableToRetrieveData", CultureInfo.CurrentCulture);
                }
            }
            else
            {
                this.DriverVersion.Text = Controller.Resources.GetString("UnableToRetrieveData", CultureInfo.CurrentCulture);
            }
        }

        private void UpdateChildControls()
        {
            // Error panel first, then driver version; the two are independent, and each checks
            // accessibility itself.
            this.UpdateErrorPanel();
            this.UpdateDriverVersion();
        }

        private void SetErrorMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Controller.Resources.GetString("FirestreamerUnaccessible"));
            // Reset to the generic topic on every call, so a topic from an earlier access-denied
            // error does not linger.
            this.ErrorMessageHelpTopic = HelpTopics.DriverInaccessibleGeneric;

            FirestreamerSnapIn snapIn = View.SnapIn as FirestreamerSnapIn;
            Exception accessException = snapIn.DeviceAccessException;
            if (accessException != null)
            {
                sb.Append("\r\n\r\n");
                sb.Append(accessException.Message);

                string extraMessage = null;
                // GetBaseException follows InnerException to the innermost exception, so a
                // Win32Exception wrapped in other exceptions is still found.
                Exception baseException = accessException.GetBaseException();
                System.ComponentModel.Win32Exception win32ex = baseException as System.ComponentModel.Win32Exception;
                if (win32ex != null)
                {
                    const int ERROR_ACCESS_DENIED = 5;
                    // Example: an access exception whose innermost cause is a Win32Exception with
                    // code 5 gives the generic text, a blank line, the outer message, a blank line
                    // and the access-denied text, and switches to the access-denied topic; any
                    // other code stops after the outer message and keeps the generic topic.
                    if (win32ex.NativeErrorCode == ERROR_ACCESS_DENIED)
                    {
                        extraMessage = Resources.FirestreamerUnaccessibleAccessDenied;
                        this.ErrorMessageHelpTopic = HelpTopics.DriverInaccessibleAccessDenied;
                    }
                }

                if (extraMessage != null)
                {
                    sb.Append("\r\n\r\n");
                    sb.Append(extraMessage);
                }
            }

            this.ErrorTextBox.Text = sb.ToString();
        }

        private void HelpLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            this.View.SnapIn.ShowHelpTopic(this.ErrorMessageHelpTopic);
        }

        #region Designer Code
        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion
        private Firestreamer.Controls.LicenseControl LicenseControl;
        private System.Windows.Forms.Label InterfaceVersionLabel;
        private System.Windows.Forms.Label InterfaceVersion;
        private System.Windows.Forms.Label DriverVersion;
        private System.Windows.Forms.Label DriverVersionLabel;
        private System.Windows.Forms.Panel ErrorPanel;
        private System.Windows.Forms.TextBox ErrorTextBox;
        private System.Windows.Forms.Panel MainPanel;
        private System.Windows.Forms.PictureBox ErrorPictureBox;
        private System.Windows.Forms.LinkLabel HelpLinkLabel;
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RootViewControl));
            this.LicenseControl = new Firestreamer.Controls.LicenseControl();
            this.InterfaceVersionLabel = new System.Windows.Forms.Label();
            this.InterfaceVersion = new System.Windows.Forms.Label();
            this.DriverVersion = new System.Windows.Forms.Label();
            this.DriverVersionLabel = new System.Windows.Forms.Label();
            this.ErrorPanel = new System.Windows.Forms.Panel();
            this.HelpLinkLabel = new System.Windows.Forms.LinkLabel();
            this.ErrorPictureBox = new System.Windows.Forms.PictureBox();
            this.ErrorTextBox = new System.Windows.Forms.TextBox();
            this.MainPanel = new System.Windows.Forms.Panel();
            this.ErrorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ErrorPictureBox)).BeginInit();
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // LicenseControl
            //
            resources.ApplyResources(this.LicenseControl, "LicenseControl");
            this.LicenseControl.IDeviceNotify = null;
            this.LicenseControl.MaximumSize = new System.Drawing.Size(400, 230);
            this.LicenseControl.MinimumSize = new System.Drawing.Size(100, 100);
            this.LicenseControl.Name = "LicenseControl";
            //
            // InterfaceVersionLabel
            //
            resources.ApplyResources(this.InterfaceVersionLabel, "InterfaceVersionLabel");
            this.InterfaceVersionLabel.Name = "InterfaceVersionLabel";
            //
            // InterfaceVersion
            //
            resources.ApplyResources(this.InterfaceVersion, "InterfaceVersion");
            this.InterfaceVersion.Name = "InterfaceVersion";
            //
            // DriverVersion
            //
            resources.ApplyResources(this.DriverVersion, "DriverVersion");
            this.DriverVersion.Name = "DriverVersion";
            //
            // DriverVersionLabel
            //
            resources.ApplyResources(this.DriverVersionLabel, "DriverVersionLabel");
            this.DriverVersionLabel.Name = "DriverVersionLabel";
            //
            // ErrorPanel
            //
            this.ErrorPanel.BackColor = System.Drawing.SystemColors.Window;
            this.ErrorPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ErrorPanel.Controls.Add(this.HelpLinkLabel);
            this.ErrorPanel.Controls.Add(this.ErrorPictureBox);
            this.ErrorPanel.Controls.Add(this.ErrorTextBox);
            resources.ApplyResources(this.ErrorPanel, "ErrorPanel");
            this.ErrorPanel.Name = "ErrorPanel";
            //
            // HelpLinkLabel
            //
            resources.ApplyResources(this.HelpLinkLabel, "HelpLinkLabel");
            this.HelpLinkLabel.Name = "HelpLinkLabel";
            this.HelpLinkLabel.TabStop = true;
            this.HelpLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HelpLinkLabel_LinkClicked);
            //
            // ErrorPictureBox
            //
            resources.ApplyResources(this.ErrorPictureBox, "ErrorPictureBox");
            this.ErrorPictureBox.Name = "ErrorPictureBox";
            this.ErrorPictureBox.TabStop = false;
            //
            // ErrorTextBox
            //
            resources.ApplyResources(this.ErrorTextBox, "ErrorTextBox");
            this.ErrorTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.ErrorTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ErrorTextBox.MinimumSize = new System.Drawing.Size(50, 20);
            this.ErrorTextBox.Name = "ErrorTextBox";
            this.ErrorTextBox.ReadOnly = true;
            //
            // MainPanel
            //
            this.MainPanel.Controls.Add(this.InterfaceVersionLabel);
            this.MainPanel.Controls.Add(this.DriverVersion);
            this.MainPanel.Controls.Add(this.InterfaceVersion);
            this.MainPanel.Controls.Add(this.LicenseControl);
            this.MainPanel.Controls.Add(this.DriverVersionLabel);
            resources.ApplyResources(this.MainPanel, "MainPanel");
            this.MainPanel.Name = "MainPanel";
            //
            // RootViewControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.MainPanel);
            this.Controls.Add(this.ErrorPanel);
            this.Name = "RootViewControl";
            this.ErrorPanel.ResumeLayout(false);
            this.ErrorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ErrorPictureBox)).EndInit();
            this.MainPanel.ResumeLayout(false);
            this.MainPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}

namespace Firestreamer.Controls
{
	partial class LicenseControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseControl));
			this.PurchaseLinkLabel = new System.Windows.Forms.LinkLabel();
			this.LicenseTextBox = new System.Windows.Forms.TextBox();
			this.LicenseInfoLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// PurchaseLinkLabel
			// 
			resources.ApplyResources(this.PurchaseLinkLabel, "PurchaseLinkLabel");
			this.PurchaseLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.PurchaseLinkLabel.Name = "PurchaseLinkLabel";
			this.PurchaseLinkLabel.TabStop = true;
			this.PurchaseLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PurchaseLinkLabel_LinkClicked);
			// 
			// LicenseTextBox
			// 
			resources.ApplyResources(this.LicenseTextBox, "LicenseTextBox");
			this.LicenseTextBox.Name = "LicenseTextBox";
			this.LicenseTextBox.ReadOnly = true;
			// 
			// LicenseInfoLabel
			// 
			resources.ApplyResources(this.LicenseInfoLabel, "LicenseInfoLabel");
			this.LicenseInfoLabel.Name = "LicenseInfoLabel";
			// 
			// LicenseControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.LicenseInfoLabel);
			this.Controls.Add(this.LicenseTextBox);
			this.Controls.Add(this.PurchaseLinkLabel);
			this.Name = "LicenseControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TextBox LicenseTextBox;
		private System.Windows.Forms.LinkLabel PurchaseLinkLabel;
		private System.Windows.Forms.Label LicenseInfoLabel;
	}
} // Firestreamer.Controls

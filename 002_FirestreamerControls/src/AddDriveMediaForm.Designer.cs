using System.Windows.Forms;

namespace Firestreamer.Controls
{
	partial class AddDriveMediaForm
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddDriveMediaForm));
			this.TableLayoutPanel = new TableLayoutPanel();
			this.NoMediaLabel = new Label();
			this.DummyDriveMediumControl = new DriveMediumControl();
			this.ListLabel = new Label();
			this._CancelButton = new Button();
			this.OKButton = new Button();
			this.TableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// TableLayoutPanel
			// 
			resources.ApplyResources(this.TableLayoutPanel, "TableLayoutPanel");
			this.TableLayoutPanel.Controls.Add(this.NoMediaLabel, 0, 0);
			this.TableLayoutPanel.Controls.Add(this.DummyDriveMediumControl, 0, 1);
			this.TableLayoutPanel.Name = "TableLayoutPanel";
			// 
			// NoMediaLabel
			// 
			resources.ApplyResources(this.NoMediaLabel, "NoMediaLabel");
			this.NoMediaLabel.Name = "NoMediaLabel";
			// 
			// DummyDriveMediumControl
			// 
			resources.ApplyResources(this.DummyDriveMediumControl, "DummyDriveMediumControl");
			this.DummyDriveMediumControl.MaximumSize = new System.Drawing.Size(352, 200);
			this.DummyDriveMediumControl.MinimumSize = new System.Drawing.Size(352, 200);
			this.DummyDriveMediumControl.Name = "DummyDriveMediumControl";
			this.DummyDriveMediumControl.Selected = false;
			// 
			// ListLabel
			// 
			resources.ApplyResources(this.ListLabel, "ListLabel");
			this.ListLabel.Name = "ListLabel";
			// 
			// _CancelButton
			// 
			resources.ApplyResources(this._CancelButton, "_CancelButton");
			this._CancelButton.DialogResult = DialogResult.Cancel;
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.UseVisualStyleBackColor = true;
			// 
			// OKButton
			// 
			resources.ApplyResources(this.OKButton, "OKButton");
			this.OKButton.DialogResult = DialogResult.OK;
			this.OKButton.Name = "OKButton";
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// AddDriveMediaForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AcceptButton = this.OKButton;
			this.CancelButton = this._CancelButton;
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.ListLabel);
			this.Controls.Add(this.TableLayoutPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddDriveMediaForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Show;
			this.TableLayoutPanel.ResumeLayout(false);
			this.TableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private TableLayoutPanel TableLayoutPanel;
		private Label ListLabel;
		private Label NoMediaLabel;
		private Button _CancelButton;
		private Button OKButton;
		private DriveMediumControl DummyDriveMediumControl;
	}
} // Firestreamer.Controls

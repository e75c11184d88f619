using System.Windows.Forms;
using System.Drawing;

namespace Firestreamer.Controls
{
	partial class LibraryListControl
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
			this.LibraryComboBox = new ComboBox();
			this.LibraryLabel = new Label();
			this.SuspendLayout();
			// 
			// LibraryComboBox
			// 
			this.LibraryComboBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			this.LibraryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.LibraryComboBox.FormattingEnabled = true;
			this.LibraryComboBox.Location = new Point(3, 16);
			this.LibraryComboBox.Name = "LibraryComboBox";
			this.LibraryComboBox.Size = new Size(244, 21);
			this.LibraryComboBox.TabIndex = 1;
			this.LibraryComboBox.SelectedIndexChanged += new System.EventHandler(this.LibraryComboBox_SelectedIndexChanged);
			// 
			// LibraryLabel
			// 
			this.LibraryLabel.AutoSize = true;
			this.LibraryLabel.Location = new Point(0, 0);
			this.LibraryLabel.Name = "LibraryLabel";
			this.LibraryLabel.Size = new Size(41, 13);
			this.LibraryLabel.TabIndex = 0;
			this.LibraryLabel.Text = "&Library:";
			// 
			// LibraryListControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.LibraryComboBox);
			this.Controls.Add(this.LibraryLabel);
			this.Name = "LibraryListControl";
			this.Size = new Size(250, 41);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private ComboBox LibraryComboBox;
		private Label LibraryLabel;
	}
} // Firestreamer.Controls

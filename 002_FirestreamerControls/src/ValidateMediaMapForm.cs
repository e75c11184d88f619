/*
 * Shows an error dialog with the given title, the message in a read-only text box and a 32-pixel
 * system error icon; OK and Cancel close it with the matching dialog result.
 */
using System.Drawing;
using System.Windows.Forms;

using CalnoVan;

namespace Firestreamer.Controls
{
    public partial class ValidateMediaMapForm : Form
    {
        public ValidateMediaMapForm(string title, string message)
        {
            InitializeComponent();
            this.Text = title;
            ErrorTextBox.Text = Strings.SafeString(message);
            using (Icon icon = new Icon(SystemIcons.Error, 32, 32))
            {
                ErrorPictureBox.Image = icon.ToBitmap();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

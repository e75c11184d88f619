/*
 * Lets the cell editor of an attached MediaMapControl take over this menu item's shortcut. While
 * the control's current cell is in edit mode, the key is left unhandled, and a click becomes the
 * matching keystroke instead of raising Click, so the command works on the cell text.
 */
namespace Firestreamer.Controls
{
    using System;
    using System.Security.Permissions;
    using System.Windows.Forms;

    public class MediaMapEditToolStripMenuItem : ToolStripMenuItem
    {
        private MediaMapControl _MediaMapControl = null;

        public MediaMapControl MediaMapControl
        {
            get { return _MediaMapControl; }
            set { _MediaMapControl = value; }
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            if (keyData == this.ShortcutKeys
                && this.MediaMapControl != null
                && this.MediaMapControl.IsCurrentCellInEditMode)
            {
                // Returning false tells the menu the key was not handled, so it goes on to the
                // cell's editing control.
                return false;
            }

            return base.ProcessCmdKey(ref m, keyData);
        }

        protected override void OnClick(EventArgs e)
        {
            if (this.MediaMapControl != null && this.MediaMapControl.IsCurrentCellInEditMode)
            {
                string key = null;

                // SendKeys syntax uses ^ for Ctrl and {DEL} for Delete; shortcuts without a
                // mapping leave key null and send nothing.
                switch (this.ShortcutKeys)
                {
                    case Keys.Delete: key = "{DEL}"; break;

                    case Keys.C | Keys.Control: key = "^C"; break;
                    case Keys.V | Keys.Control: key = "^V"; break;
                    case Keys.X | Keys.Control: key = "^X"; break;
                    case Keys.A | Keys.Control: key = "^A"; break;
                    case Keys.B | Keys.Control: break;
                    case Keys.W | Keys.Control: break;
                }

                if (key != null)
                {
                    SendKeys.Send(key);
                }

                // Returning before base.OnClick stops Click from firing while a cell is being
                // edited, even when no key was sent.
                return;
            }

            base.OnClick(e);
        }
    }
}

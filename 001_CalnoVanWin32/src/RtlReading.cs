using System;
using System.Globalization;
using System.Windows.Forms;

namespace CalnoVan
{
    /// <summary>
    /// Message boxes that read right to left when their owner does.
    /// </summary>
    public static class RtlReading
    {
        public static DialogResult MessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult MessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            MessageBoxOptions options = 0;
            if (IsRightToLeft(owner))
                options = MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign;
            return System.Windows.Forms.MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, options);
        }

        private static bool IsRightToLeft(IWin32Window owner)
        {
            // Control.RightToLeft resolves Inherit through the parents; an owner that is not a
            // control follows the UI culture.
            Control control = owner as Control;
            if (control != null)
                return control.RightToLeft == RightToLeft.Yes;
            return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
        }
    }
}

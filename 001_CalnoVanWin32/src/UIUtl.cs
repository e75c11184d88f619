using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoVan
{
    public static class UIUtl
    {
        /// <summary>
        /// Centers the form over its owner (over the screen when it has none), keeping it within
        /// the screen's working area. Modeless forms need this: Show ignores CenterParent.
        /// </summary>
        public static void Center(Form form)
        {
            Rectangle area = form.Owner != null ? form.Owner.Bounds : Screen.FromControl(form).WorkingArea;
            Rectangle screen = Screen.FromRectangle(area).WorkingArea;
            int x = area.Left + (area.Width - form.Width) / 2;
            int y = area.Top + (area.Height - form.Height) / 2;
            x = Math.Max(screen.Left, Math.Min(x, screen.Right - form.Width));
            y = Math.Max(screen.Top, Math.Min(y, screen.Bottom - form.Height));
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(x, y);
        }

        /// <summary>
        /// Checks the first enabled radio button of the group, looking in tab order from the given
        /// button and wrapping round to the group's start.
        /// </summary>
        public static void CheckFirstAvailableRadioButton(RadioButton first)
        {
            foreach (RadioButton radioButton in GroupFrom(first))
            {
                if (radioButton.Enabled)
                {
                    radioButton.Checked = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first checked radio button of the group in tab order from the given button,
        /// or null when none is checked.
        /// </summary>
        public static RadioButton GetFirstCheckedRadioButton(RadioButton first)
        {
            foreach (RadioButton radioButton in GroupFrom(first))
            {
                if (radioButton.Checked)
                    return radioButton;
            }
            return null;
        }

        /// <summary>
        /// Makes a control take no room and, for a form, draw nothing, while it still exists as a
        /// window (a form stays an owner for dialogs and keeps its taskbar entry).
        /// </summary>
        public static void MakeControlInvisible(Control control)
        {
            control.MinimumSize = Size.Empty;
            control.Size = Size.Empty;
            Form form = control as Form;
            if (form != null)
                form.Opacity = 0;
        }

        // The radio buttons that share the given one's container, in tab order, starting with it.
        private static List<RadioButton> GroupFrom(RadioButton first)
        {
            List<RadioButton> group = new List<RadioButton>();
            if (first.Parent == null)
            {
                group.Add(first);
                return group;
            }
            foreach (Control control in first.Parent.Controls)
            {
                RadioButton radioButton = control as RadioButton;
                if (radioButton != null)
                    group.Add(radioButton);
            }
            // A stable sort: buttons with equal tab indexes keep their order in Controls.
            List<RadioButton> sorted = new List<RadioButton>(group);
            sorted.Sort(delegate (RadioButton a, RadioButton b)
            {
                int order = a.TabIndex.CompareTo(b.TabIndex);
                return order != 0 ? order : group.IndexOf(a).CompareTo(group.IndexOf(b));
            });
            int start = sorted.IndexOf(first);
            List<RadioButton> result = sorted.GetRange(start, sorted.Count - start);
            result.AddRange(sorted.GetRange(0, start));
            return result;
        }
    }
}

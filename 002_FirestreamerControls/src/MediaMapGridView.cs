/*
 * Changes two DataGridView behaviours for media map entries. Escape during a cell edit only
 * cancels that edit. Copying whole rows puts one text line per bound MediaMapEntry on the
 * clipboard, built by ToMediaMapString(true), in place of the grid's cell text.
 */
namespace Firestreamer.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections;

    using System.ComponentModel;
    using System.Security.Permissions;
    using System.Text;
    using System.Windows.Forms;
    using Firestreamer;
    
    using Firestreamer.Driver;

    public class MediaMapGridView : DataGridView
    {
        [UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape && this.IsCurrentCellInEditMode)
            {
                // Escape is consumed here, so it cancels the edit without reaching the base
                // dialog-key handling.
                this.ProcessEscapeKey(Keys.Escape);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Orders rows by ascending grid Index; for example, selected rows 5, 2, 7 become 2, 5, 7.
        /// </summary>
        private static Comparison<DataGridViewRow> CompareRowsByIndex = delegate(DataGridViewRow r1, DataGridViewRow r2) { return r1.Index.CompareTo(r2.Index); };

        public override DataObject GetClipboardContent()
        {
            // A partial cell selection with no full row selected keeps the default cell-based
            // copy.
            if (!this.AreAllCellsSelected(false) && this.SelectedRows.Count == 0)
                return base.GetClipboardContent();

            ICollection rows;
            if (this.AreAllCellsSelected(false))
                rows = this.Rows;
            else
            {
                // SelectedRows need not be in grid order, so the rows are copied to a list and
                // sorted before text is built.
                rows = this.SelectedRows;
                List<DataGridViewRow> sorted = new List<DataGridViewRow>(rows.Count);
                foreach (DataGridViewRow r in rows)
                    sorted.Add(r);

                // Sort the rows by their index...
                sorted.Sort(CompareRowsByIndex);
                rows = sorted;
            }

            StringBuilder textSb = new StringBuilder();
            foreach (object o in rows)
            {
                DataGridViewRow row = (DataGridViewRow) o;

                MediaMapEntry entry = row.DataBoundItem as MediaMapEntry;

                // Rows without a MediaMapEntry behind them add no line; if there are none, the
                // clipboard gets an empty string.
                if (entry != null)
                    textSb.AppendLine(entry.ToMediaMapString(true));
            }

            return new DataObject(textSb.ToString());
        }
    }
}

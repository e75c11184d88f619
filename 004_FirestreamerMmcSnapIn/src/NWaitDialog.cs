/*
 * Adapts the MMC WaitDialog to the IWaitDialog interface, so code that takes an IWaitDialog can
 * drive the console's wait dialog. Every interface member is implemented explicitly and forwards
 * unchanged to the matching base member; nothing is checked, converted or stored here. Because the
 * implementations are explicit, they are reached only through an IWaitDialog reference, while a
 * NWaitDialog reference uses the base members directly.
 */
using System;
using Microsoft.ManagementConsole.Advanced;
using System.Windows.Forms;
using CalnoVan;

namespace Firestreamer.MmcSnapIn
{
    public class NWaitDialog : WaitDialog, IWaitDialog
    {
        void IWaitDialog.CompleteDialog()
        {
            base.CompleteDialog();
        }

        void IWaitDialog.ShowDialog(IWin32Window owner)
        {
            base.ShowDialog(owner);
        }

        /// <summary>
        /// Progress values go to the base as given; no range check between processed and total
        /// happens here.
        /// </summary>
        void IWaitDialog.UpdateProgress(int processed, int total, string statusText)
        {
            base.UpdateProgress(processed, total, statusText);
        }

        bool IWaitDialog.CanCancel
        {
            get
            {
                return base.CanCancel;
            }
            set
            {
                base.CanCancel = value;
            }
        }

        TimeSpan IWaitDialog.DisplayDelay
        {
            get
            {
                return base.DisplayDelay;
            }
            set
            {
                base.DisplayDelay = value;
            }
        }

        TimeSpan IWaitDialog.MinimumDisplayTime
        {
            get
            {
                return base.MinimumDisplayTime;
            }
            set
            {
                base.MinimumDisplayTime = value;
            }
        }

        string IWaitDialog.StatusText
        {
            get
            {
                return base.StatusText;
            }
            set
            {
                base.StatusText = value;
            }
        }

        string IWaitDialog.Title
        {
            get
            {
                return base.Title;
            }
            set
            {
                base.Title = value;
            }
        }

        int IWaitDialog.TotalWork
        {
            get
            {
                return base.TotalWork;
            }
            set
            {
                base.TotalWork = value;
            }
        }

        int IWaitDialog.WorkProcessed
        {
            get
            {
                return base.WorkProcessed;
            }
            set
            {
                base.WorkProcessed = value;
            }
        }

        /// <summary>
        /// Handlers added through the interface are attached to the base Cancel event, so removing
        /// one must pass the same delegate.
        /// </summary>
        event EventHandler IWaitDialog.Cancel
        {
            add
            {
                base.Cancel += value;
            }
            remove
            {
                base.Cancel -= value;
            }
        }
    }
}

using System;
using System.Windows.Forms;

namespace CalnoVan
{
    /// <summary>
    /// A progress dialog shown while long work runs; the host supplies the implementation.
    /// </summary>
    public interface IWaitDialog
    {
        void CompleteDialog();
        void ShowDialog(IWin32Window owner);
        void UpdateProgress(int processed, int total, string statusText);
        bool CanCancel { get; set; }
        TimeSpan DisplayDelay { get; set; }
        TimeSpan MinimumDisplayTime { get; set; }
        string StatusText { get; set; }
        string Title { get; set; }
        int TotalWork { get; set; }
        int WorkProcessed { get; set; }
        event EventHandler Cancel;
    }
}

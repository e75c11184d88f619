// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): status objects handed to snap-in callbacks.
using System;

namespace Microsoft.ManagementConsole
{
	/// <summary>Status of an asynchronous callback; nothing of it is read by the callers.</summary>
	public class AsyncStatus
	{
		internal AsyncStatus()
		{
		}
	}

	/// <summary>
	/// Status of a synchronous action: the console shows Title and the reported progress, and
	/// signals cancellation when the user cancels.
	/// </summary>
	public class SyncStatus
	{
		private string m_Title;
		private bool m_CanCancel;

		/// <summary>Raised (for the console) when Title, CanCancel or the progress change.</summary>
		internal event EventHandler Changed;

		internal int WorkProcessed;
		internal int TotalWork;
		internal string StatusText;
		internal volatile bool CancelSignaled;

		internal SyncStatus()
		{
		}

		public string Title
		{
			get { return m_Title; }
			set
			{
				m_Title = value;
				OnChanged();
			}
		}

		public bool CanCancel
		{
			get { return m_CanCancel; }
			set
			{
				m_CanCancel = value;
				OnChanged();
			}
		}

		public bool IsCancelSignaled
		{
			get { return CancelSignaled; }
		}

		public void ReportProgress(int workProcessed, int totalWork, string statusText)
		{
			WorkProcessed = workProcessed;
			TotalWork = totalWork;
			StatusText = statusText;
			OnChanged();
		}

		private void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}
	}
}

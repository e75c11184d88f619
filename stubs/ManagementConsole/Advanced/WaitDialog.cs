// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): the console's progress dialog.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Advanced
{
	/// <summary>
	/// ShowDialog blocks (pumping messages, its owner disabled) until CompleteDialog is called; the
	/// window appears only after DisplayDelay and then stays at least MinimumDisplayTime. The
	/// progress members may be set from any thread.
	/// </summary>
	public class WaitDialog : Component
	{
		private volatile bool m_Completed;
		private volatile string m_StatusText = string.Empty;
		private volatile string m_Title = string.Empty;
		private volatile int m_TotalWork;
		private volatile int m_WorkProcessed;
		private volatile bool m_CanCancel;

		public event EventHandler Cancel;

		public bool CanCancel
		{
			get { return m_CanCancel; }
			set { m_CanCancel = value; }
		}

		public TimeSpan DisplayDelay { get; set; }

		public TimeSpan MinimumDisplayTime { get; set; }

		public string StatusText
		{
			get { return m_StatusText; }
			set { m_StatusText = value ?? string.Empty; }
		}

		public string Title
		{
			get { return m_Title; }
			set { m_Title = value ?? string.Empty; }
		}

		public int TotalWork
		{
			get { return m_TotalWork; }
			set { m_TotalWork = value; }
		}

		public int WorkProcessed
		{
			get { return m_WorkProcessed; }
			set { m_WorkProcessed = value; }
		}

		public void UpdateProgress(int workProcessed, int totalWork, string statusText)
		{
			m_TotalWork = totalWork;
			m_WorkProcessed = workProcessed;
			StatusText = statusText;
		}

		/// <summary>Ends ShowDialog; if it comes first, the next ShowDialog returns at once.</summary>
		public void CompleteDialog()
		{
			m_Completed = true;
		}

		public void ShowDialog(IWin32Window owner)
		{
			Control ownerControl = owner as Control;
			Form ownerForm = ownerControl == null ? null : ownerControl.FindForm();
			bool ownerEnabled = ownerForm != null && ownerForm.Enabled;
			Stopwatch clock = Stopwatch.StartNew();
			TimeSpan shownAt = TimeSpan.Zero;
			Form form = null;
			Label statusLabel = null;
			ProgressBar progressBar = null;
			Button cancelButton = null;
			bool cancelled = false;
			try
			{
				if (ownerForm != null)
				{
					ownerForm.Enabled = false;
				}
				while (!m_Completed || (form != null && clock.Elapsed - shownAt < MinimumDisplayTime))
				{
					if (form == null && !m_Completed && clock.Elapsed >= DisplayDelay)
					{
						form = new Form();
						form.FormBorderStyle = FormBorderStyle.FixedDialog;
						form.ControlBox = false;
						form.ShowInTaskbar = false;
						form.StartPosition = FormStartPosition.CenterParent;
						form.ClientSize = new Size(400, 120);
						statusLabel = new Label { Location = new Point(12, 12), Size = new Size(376, 36) };
						progressBar = new ProgressBar { Location = new Point(12, 52), Size = new Size(376, 22) };
						cancelButton = new Button { Text = "Cancel", Location = new Point(313, 84), Size = new Size(75, 28) };
						cancelButton.Click += delegate
						{
							cancelled = true;
							cancelButton.Enabled = false;
							if (Cancel != null)
							{
								Cancel(this, EventArgs.Empty);
							}
						};
						form.Controls.AddRange(new Control[] { statusLabel, progressBar, cancelButton });
						form.Show(owner);
						shownAt = clock.Elapsed;
					}
					if (form != null)
					{
						form.Text = m_Title;
						statusLabel.Text = m_StatusText;
						int total = m_TotalWork;
						progressBar.Maximum = Math.Max(total, 1);
						progressBar.Value = Math.Max(0, Math.Min(m_WorkProcessed, progressBar.Maximum));
						cancelButton.Enabled = m_CanCancel && !cancelled;
					}
					Application.DoEvents();
					Thread.Sleep(15);
				}
			}
			finally
			{
				m_Completed = false;
				if (form != null)
				{
					form.Close();
					form.Dispose();
				}
				if (ownerForm != null)
				{
					ownerForm.Enabled = ownerEnabled;
				}
			}
		}
	}
}

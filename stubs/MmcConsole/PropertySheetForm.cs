// Stand-in for the MMC 3.0 console program (mmc.exe): the property sheet window that holds a node's
// property pages, with OK, Cancel, Apply and Help.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace Microsoft.ManagementConsole.Host
{
	/// <summary>
	/// Shows one tab per property page, ties every page to one shared PropertySheet, and enables
	/// Apply while any page is dirty. After the window is first shown each page is initialized; a
	/// page that throws is reported but still counts as initialized. Apply and OK call only
	/// initialized pages, in order, and stop at the first that returns false or throws; closing
	/// marks every page destroyed.
	/// </summary>
	public class PropertySheetForm : Form
	{
		private readonly List<PropertyPage> m_Pages;
		private readonly NamespaceSnapInBase m_SnapIn;
		private readonly TabControl m_Tabs;
		private readonly Button m_ApplyButton;

		public PropertySheetForm(string title, List<PropertyPage> pages, NamespaceSnapInBase snapIn)
		{
			m_Pages = pages;
			m_SnapIn = snapIn;
			Text = title;
			ClientSize = new Size(470, 500);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			MaximizeBox = false;

			PropertySheet sheet = new PropertySheet();
			sheet.Window = this;
			m_Tabs = new TabControl { Dock = DockStyle.Fill };
			foreach (PropertyPage page in pages)
			{
				page.ParentSheet = sheet;
				page.DirtyChanged += (sender, e) => UpdateApply();
				TabPage tab = new TabPage(page.Title ?? string.Empty) { Tag = page };
				if (page.Control != null)
				{
					page.Control.Dock = DockStyle.Fill;
					tab.Controls.Add(page.Control);
				}
				m_Tabs.TabPages.Add(tab);
			}

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
			Button help = new Button { Text = "Help", Width = 80, Height = 28 };
			m_ApplyButton = new Button { Text = "Apply", Width = 80, Height = 28, Enabled = false };
			Button cancel = new Button { Text = "Cancel", Width = 80, Height = 28, DialogResult = DialogResult.Cancel };
			Button ok = new Button { Text = "OK", Width = 80, Height = 28 };
			help.Click += (sender, e) =>
			{
				PropertyPage page = (PropertyPage)m_Tabs.SelectedTab.Tag;
				if (!string.IsNullOrEmpty(page.HelpTopic))
				{
					m_SnapIn.ShowHelpTopic(page.HelpTopic);
				}
			};
			m_ApplyButton.Click += (sender, e) => Apply();
			cancel.Click += (sender, e) => Close();
			ok.Click += (sender, e) => OK();
			buttons.Controls.AddRange(new Control[] { help, m_ApplyButton, cancel, ok });
			AcceptButton = ok;
			CancelButton = cancel;

			Controls.Add(m_Tabs);
			Controls.Add(buttons);
		}

		/// <summary>Once shown (the page controls loaded), each page gets OnInitialize and counts as initialized.</summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			foreach (PropertyPage page in m_Pages)
			{
				try
				{
					page.DoInitialize();
				}
				catch (Exception ex)
				{
					ConsoleForm.ReportError(this, ex);
				}
				page.Initialized = true;
			}
			UpdateApply();
		}

		private void UpdateApply()
		{
			bool dirty = false;
			foreach (PropertyPage page in m_Pages)
			{
				dirty |= page.Dirty;
			}
			m_ApplyButton.Enabled = dirty;
		}

		/// <summary>Calls OnApply of every page; a page that returns false stops it. True if all applied.</summary>
		public bool Apply()
		{
			foreach (PropertyPage page in m_Pages)
			{
				if (!page.Initialized)
				{
					continue;
				}
				if (!Run(page, false))
				{
					return false;
				}
				page.Dirty = false;
			}
			return true;
		}

		/// <summary>Calls OnOK of every page and closes the sheet unless one returns false.</summary>
		public void OK()
		{
			foreach (PropertyPage page in m_Pages)
			{
				if (page.Initialized && !Run(page, true))
				{
					return;
				}
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private bool Run(PropertyPage page, bool ok)
		{
			try
			{
				return ok ? page.DoOK() : page.DoApply();
			}
			catch (Exception ex)
			{
				ConsoleForm.ReportError(this, ex);
				return false;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			foreach (PropertyPage page in m_Pages)
			{
				page.Destroyed = true;
			}
			base.OnFormClosed(e);
		}
	}
}

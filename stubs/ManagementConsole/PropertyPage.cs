// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): property pages and the sheet that holds them.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Advanced;

namespace Microsoft.ManagementConsole
{
	public class PropertyPage
	{
		private bool m_Dirty;

		/// <summary>Raised (for the console's sheet) when Dirty changes; it enables Apply.</summary>
		internal event EventHandler DirtyChanged;

		public Control Control { get; set; }

		public string Title { get; set; }

		public string HelpTopic { get; set; }

		/// <summary>True once the sheet has shown the page and called OnInitialize.</summary>
		public bool Initialized { get; internal set; }

		/// <summary>True once the sheet holding the page has closed.</summary>
		public bool Destroyed { get; internal set; }

		public PropertySheet ParentSheet { get; internal set; }

		public bool Dirty
		{
			get { return m_Dirty; }
			set
			{
				m_Dirty = value;
				if (DirtyChanged != null)
				{
					DirtyChanged(this, EventArgs.Empty);
				}
			}
		}

		protected virtual void OnInitialize()
		{
		}

		/// <summary>Returns false to keep the changes unapplied and the sheet open.</summary>
		protected virtual bool OnApply()
		{
			return true;
		}

		/// <summary>Returns false to keep the sheet open.</summary>
		protected virtual bool OnOK()
		{
			return true;
		}

		internal void DoInitialize()
		{
			OnInitialize();
		}

		internal bool DoApply()
		{
			return OnApply();
		}

		internal bool DoOK()
		{
			return OnOK();
		}
	}

	public class PropertyPageCollection
	{
		internal readonly List<PropertyPage> Items = new List<PropertyPage>();

		internal PropertyPageCollection()
		{
		}

		public void Add(PropertyPage page)
		{
			Items.Add(page);
		}
	}

	/// <summary>The sheet as its pages see it; the console's sheet window is its Window.</summary>
	public class PropertySheet
	{
		internal IWin32Window Window;

		internal PropertySheet()
		{
		}

		/// <summary>Shows a message box owned by the sheet.</summary>
		public DialogResult ShowDialog(MessageBoxParameters parameters)
		{
			return MessageBox.Show(Window, parameters.Text, parameters.Caption, parameters.Buttons,
				parameters.Icon, parameters.DefaultButton, parameters.Options);
		}
	}
}

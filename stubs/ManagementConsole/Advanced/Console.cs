// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): the console as a snap-in sees it.
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Advanced
{
	public class Console
	{
		/// <summary>Set by the console program: its main window, owner of the forms shown here.</summary>
		internal IWin32Window Owner;

		internal Console()
		{
		}

		/// <summary>Shows the form modelessly, owned by the console window.</summary>
		public void Show(Form form)
		{
			if (Owner != null)
			{
				form.Show(Owner);
			}
			else
			{
				form.Show();
			}
		}
	}
}

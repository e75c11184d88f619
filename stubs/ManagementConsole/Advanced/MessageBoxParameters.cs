// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): parameters of a console message box.
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Advanced
{
	public class MessageBoxParameters
	{
		public MessageBoxParameters()
		{
			Buttons = MessageBoxButtons.OK;
			Icon = MessageBoxIcon.None;
			DefaultButton = MessageBoxDefaultButton.Button1;
		}

		public string Text { get; set; }

		public string Caption { get; set; }

		public MessageBoxButtons Buttons { get; set; }

		public MessageBoxIcon Icon { get; set; }

		public MessageBoxDefaultButton DefaultButton { get; set; }

		public MessageBoxOptions Options { get; set; }
	}
}

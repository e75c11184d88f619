/*
 * A masked text box for barcode prefixes: unfilled positions show '.', which cannot be typed,
 * prompts hide on leave, and the mask culture is fixed.
 */
using System.Globalization;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Firestreamer.Controls
{
	public class BarcodePrefixMaskedTextBox : MaskedTextBox
	{
		public BarcodePrefixMaskedTextBox()
		{
			this.PromptChar = '.';
			this.AllowPromptAsInput = false;
			this.Culture = new CultureInfo("en-US");
			this.HidePromptOnLeave = true;
			BarcodeTextBoxHook.Attach(this, false);
		}
	}
}

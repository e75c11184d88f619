/*
 * Runs a text box's barcode through ChangerMedia.EnsureValidBarcode once when attached and again
 * on every text change. The forced-empty flag is fixed when the hook is attached.
 */
using System;
using System.Windows.Forms;
using Firestreamer.Driver;

namespace Firestreamer.Controls
{
	public class BarcodeTextBoxHook
	{
		public static void Attach(TextBoxBase textBox, bool allowForcedEmptyBarcode)
		{
			// The instance is not stored anywhere; the event delegates on the text box keep it
			// alive.
			new BarcodeTextBoxHook(textBox, allowForcedEmptyBarcode);
		}

		private BarcodeTextBoxHook(TextBoxBase textBox, bool allowForcedEmptyBarcode)
		{
			AllowForcedEmptyBarcode = allowForcedEmptyBarcode;
			textBox.TextChanged -= textBox_TextChanged;
			textBox.TextChanged += textBox_TextChanged;
            // A DataGridView editing control is detached again when it is hidden, which ends the
            // hook when cell editing stops.
            if (textBox is DataGridViewTextBoxEditingControl)
			{
				textBox.VisibleChanged -= textBox_VisibleChanged;
				textBox.VisibleChanged += textBox_VisibleChanged;
			}
			ChangerMedia.EnsureValidBarcode(textBox, AllowForcedEmptyBarcode);
		}

		private void textBox_VisibleChanged(object sender, EventArgs e)
		{
			TextBoxBase textBox = sender as TextBoxBase;
			if (!textBox.Visible)
			{
				textBox.TextChanged -= textBox_TextChanged;
				textBox.VisibleChanged -= textBox_VisibleChanged;
			}
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			ChangerMedia.EnsureValidBarcode((TextBoxBase)sender, AllowForcedEmptyBarcode);
		}

		private bool AllowForcedEmptyBarcode;

	} // BarcodeTextBoxHook

} // Firestreamer.Controls

/*
 * Tests Utl.FormatNTStatus, NRegistryValue's default-until-written behaviour and the radio-button
 * helpers of UIUtl.
 */
using System;
using System.Windows.Forms;
using CalnoVan;
using Microsoft.Win32;
using Xunit;

namespace Firestreamer.Tests.CalnoVan
{
    public class UtlTests
    {
        [Fact]
        public void FormatNTStatusNamesTheCode()
        {
            // STATUS_ACCESS_DENIED maps to a Win32 error; a customer code maps to none.
            string mapped = Utl.FormatNTStatus(unchecked((int)0xC0000022));
            Assert.EndsWith("(NTSTATUS 0xC0000022)", mapped);
            Assert.True(mapped.Length > "(NTSTATUS 0xC0000022)".Length);
            // With no Win32 mapping the text is only the code, without parentheses around it.
            Assert.Equal("NTSTATUS 0xE0010005", Utl.FormatNTStatus(unchecked((int)0xE0010005)));
        }

        [Fact]
        public void RegistryValueReadsDefaultUntilWritten()
        {
            // A fresh GUID in the subkey keeps each run from reading a value left by another.
            string subKey = @"Software\Firestreamer.Tests\" + Guid.NewGuid().ToString("N");
            NRegistryValue value = new NRegistryValue(new NRegistryKey("HKEY_CURRENT_USER", subKey), "Folder", RegistryValueKind.String, "default");
            try
            {
                Assert.Equal("default", value.StringValue);
                value.StringValue = "/tmp/maps";
                // A second NRegistryValue over the same key reads the written text, so the write
                // reached the registry, not only the first object.
                Assert.Equal("/tmp/maps", new NRegistryValue(new NRegistryKey("HKEY_CURRENT_USER", subKey), "Folder", RegistryValueKind.String, "default").StringValue);
            }
            finally
            {
                // Removes the whole test root; false means no exception if it is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Firestreamer.Tests", false);
            }
        }

        [Fact]
        public void FirstAvailableRadioButtonWrapsInTabOrder()
        {
            using (Panel panel = new Panel())
            {
                RadioButton a = new RadioButton { TabIndex = 0 }, b = new RadioButton { TabIndex = 1, Enabled = false }, c = new RadioButton { TabIndex = 2 };
                // Added out of tab order, so the outcome shows the search follows TabIndex: from
                // disabled b the next is c.
                panel.Controls.AddRange(new Control[] { c, a, b });
                UIUtl.CheckFirstAvailableRadioButton(b);
                Assert.True(c.Checked);
                Assert.Same(c, UIUtl.GetFirstCheckedRadioButton(a));
            }
        }
    }
}

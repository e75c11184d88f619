using System;
using System.Runtime.InteropServices;

namespace Firestreamer.Driver
{
    /// <summary>
    /// Stores information about a barcode prefix.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [Guid("DC2804FF-108A-4CDA-A3DA-C36ED8029CBE")]
    [ProgId("Firestreamer.BarcodePrefix")]
    public class BarcodePrefix
    {
        /// <summary>
        /// Gets or sets the maximum length of the barcode to which the prefix applies.
        /// </summary>
        /// <value>The maximum length of the barcodes to which the prefix applies.</value>
        public int MaximumLength { get; set; }

        /// <summary>
        /// Gets or sets the prefix of barcodes.
        /// </summary>
        /// <value>The prefix of barcodes.</value>
        public string Text { get; set; }
    }
};

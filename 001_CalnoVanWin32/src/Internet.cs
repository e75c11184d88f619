using System;
using System.ComponentModel;
using System.Diagnostics;

namespace CalnoVan
{
    public static class Internet
    {
        /// <summary>
        /// Opens the address with the program the system associates with it (the default
        /// browser). When no such program can be started the failure is traced and the caller
        /// carries on.
        /// </summary>
        public static void OpenUriInDefaultBrowser(Uri uri)
        {
            try
            {
                using (Process.Start(uri.ToString())) { }
            }
            catch (Win32Exception ex)
            {
                Trace.TraceError("Unable to open {0} in the default browser: {1}", uri, ex.Message);
            }
        }
    }
}

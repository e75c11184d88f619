/*
 * Form view for the root node; it only sets the description bar text, and OnInitialize adds
 * nothing to the base.
 */
using Microsoft.ManagementConsole;

namespace Firestreamer.MmcSnapIn
{
    public class RootView : Microsoft.ManagementConsole.FormView
    {
        public RootView()
        {
            this.DescriptionBarText = Resources.RootViewDescription;
        }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize (status);
        }
    }
}

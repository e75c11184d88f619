/*
 * Base scope node that receives device notifications through two virtual hooks, empty by default,
 * and holds a settable IDeviceNotify reference.
 */
using Microsoft.ManagementConsole;
using Firestreamer.Driver;

namespace Firestreamer.MmcSnapIn
{
    public class ScopeNodeBase : ScopeNode
    {
        private Firestreamer.Driver.IDeviceNotify _IDeviceNotify;

        public Firestreamer.Driver.IDeviceNotify IDeviceNotify {get {return this._IDeviceNotify;} set {this._IDeviceNotify = value;}}

        /// <summary>
        /// Overrides receive calls from DeviceNotifyScopeNodes; the base does nothing, so an
        /// override that skips calling base loses nothing.
        /// </summary>
        protected virtual void DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
        }

        protected virtual void DeviceEventReceived(object sender, DeviceEventReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Walks the tree depth-first, calling the node's hook before its children's; nodes that
        /// are not ScopeNodeBase get no call, but their children are still visited.
        /// </summary>
        public static void DeviceNotifyScopeNodes(ScopeNode parentScopeNode, object sender, DeviceStateChangedEventArgs e)
        {
            ScopeNodeBase thisScopeNode = parentScopeNode as ScopeNodeBase;
            if (thisScopeNode != null)
            {
                thisScopeNode.DeviceStateChanged(sender, e);
            }

            foreach (ScopeNode scopeNode in parentScopeNode.Children)
            {
                DeviceNotifyScopeNodes(scopeNode, sender, e);
            }
        }

        /// <summary>
        /// Same walk as the overload above, for device events instead of state changes.
        /// </summary>
        public static void DeviceNotifyScopeNodes(ScopeNode parentScopeNode, object sender, DeviceEventReceivedEventArgs e)
        {
            ScopeNodeBase thisScopeNode = parentScopeNode as ScopeNodeBase;
            if (thisScopeNode != null)
            {
                thisScopeNode.DeviceEventReceived(sender, e);
            }

            foreach (ScopeNode scopeNode in parentScopeNode.Children)
            {
                DeviceNotifyScopeNodes(scopeNode, sender, e);
            }
        }
    }
}

using System;

namespace Firestreamer.MmcSnapIn
{
    /// <summary>
    /// Helpers for adding and removing actions-pane items kept in weight order.
    /// </summary>
    public static class MmcUtl
    {
        /// <summary>
        /// Inserts the item before the first item with a higher weight, or at the end; returns false
        /// if the item is already present. Every item's Tag must be an int or the cast throws.
        /// </summary>
        public static bool AddActionsPaneItem(Microsoft.ManagementConsole.ActionsPaneItemCollection collection, Microsoft.ManagementConsole.ActionsPaneItem item)
        {
            int itemWeight = (int) item.Tag;
            int insertIndex = 0;
            for (;insertIndex < collection.Count;insertIndex++)
            {
                Microsoft.ManagementConsole.ActionsPaneItem itemAtInsertIndex = collection[insertIndex];
                if (object.ReferenceEquals(item, itemAtInsertIndex))
                    return false;

                int weightAtInsertIndex = (int) itemAtInsertIndex.Tag;
                if (weightAtInsertIndex > itemWeight)
                    break;
            }

            collection.Insert(insertIndex, item);
            return true;
        }

        public static bool RemoveActionsPaneItem(Microsoft.ManagementConsole.ActionsPaneItemCollection collection, Microsoft.ManagementConsole.ActionsPaneItem item)
        {
            return CalnoVan.Arrays.SafeRemoveReferenceEquals(collection, item);
        }

        /// <summary>
        /// Sets the status title from the scope node's display name and the action's display name.
        /// </summary>
        public static void SetActionStatusTitle(Microsoft.ManagementConsole.View view, Microsoft.ManagementConsole.SyncActionEventArgs e)
        {
            e.Status.Title = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.ActionStatusTitleFormat,
                view.ScopeNode.DisplayName, e.Action.DisplayName
            );
        }
    }
}

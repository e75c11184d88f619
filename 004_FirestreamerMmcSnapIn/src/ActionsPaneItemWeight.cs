/*
 * Integer constants that RootScopeNode passes as the last argument of each Action and as the
 * separator's Tag, in one group per node.
 */
namespace Firestreamer.MmcSnapIn
{
    public static class ActionsPaneItemWeight
    {
        public const int RootSupport = 800;
        public const int RootInstallKey = 1000;
        /// <summary>
        /// At 1150 this lies between RootInstallKey (1000) and RootPermissions (1200).
        /// </summary>
        public const int RootPermissionsSeparator = 1150;
        public const int RootPermissions = 1200;

        public const int MediaEdit = 800;
        public const int MediaLoadFromFile = 1000;
        public const int MediaUnload = 1200;

        public const int ActivityCopyAll = 800;
        public const int ActivityCopySelected = 1000;
    }
}

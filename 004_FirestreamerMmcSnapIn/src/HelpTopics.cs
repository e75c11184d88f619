/*
 * String constants naming help pages, each a compiled help file and a page path joined by "::/".
 * RootScopeNode sets RootScopeNode as its HelpTopic and, when the license form raises
 * HelpRequested, passes LicenseKeyForm to SnapIn.ShowHelpTopic and marks the event handled.
 */
namespace Firestreamer.MmcSnapIn
{
    public static class HelpTopics
    {
        public const string RootScopeNode = "Firestreamer.chm::/si-root.htm";
        public const string MediaScopeNode = "Firestreamer.chm::/si-media.htm";
        public const string CurrentStateScopeNode = "Firestreamer.chm::/si-current.htm";
        public const string ActivityScopeNode = "Firestreamer.chm::/si-activity.htm";

        public const string DriverInaccessibleGeneric = "Firestreamer.chm::/ts-access.htm";
        /// <summary>
        /// Holds the same page as PermissionsForm, so the access-denied case and the permissions
        /// form open one topic.
        /// </summary>
        public const string DriverInaccessibleAccessDenied = "Firestreamer.chm::/form-permissions.htm";

        public const string LicenseKeyForm = "Firestreamer.chm::/form-license.htm";
        public const string PermissionsForm = "Firestreamer.chm::/form-permissions.htm";
        public const string Messages = "Firestreamer.chm::/messages.htm";
        public const string GeneralSettingsPage = "Firestreamer.chm::/form-properties.htm";
        public const string MediaMapEditorForm = "Firestreamer.chm::/form-meditor.htm";
        public const string CreateFileMediaForm = "Firestreamer.chm::/form-fmedia.htm";
        public const string AddDriveMediaForm = "Firestreamer.chm::/form-dmedia.htm";
    }
}

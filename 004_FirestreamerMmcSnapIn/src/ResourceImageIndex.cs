/*
 * Gives names to indexes in the snap-in's image strip. A ResourceImageType attribute on each
 * member tells where its image comes from and under which resource name. Several members share a
 * value: RootScopeNode and RootScopeNodeSelected both equal 0, the same as Firestreamer, and
 * RootScopeNode casts members to int for its node images and Action image indexes.
 */
#region StyleCop
using Firestreamer.Driver;
using Firestreamer.MmcSnapIn;
#endregion


namespace Firestreamer.MmcSnapIn
{
    /// <summary>
    /// Enumerations representing the indexes of images in the image resource.
    /// </summary>
    /// <remarks>
    /// The indexes in this list should match the indexes defined in the
    /// <em>ResourceImageIndex</em> image strip in the image resource.
    /// </remarks>
    public enum ResourceImageIndex
    {
        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesIcon, "Fs3Icon")]
        Firestreamer = 0,
        /// <summary>
        /// Its type is None and its name is empty, so at index 0 only Firestreamer names a source
        /// image.
        /// </summary>
        [ResourceImageType(ResourceImageType.None, "")]
        RootScopeNode = 0,
        [ResourceImageType(ResourceImageType.None, "")]
        RootScopeNodeSelected = 0,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesIcon, "CopyIcon")]
        Copy = 1,
        /// <summary>
        /// Same value as Copy (1). With type None it names no image of its own.
        /// </summary>
        [ResourceImageType(ResourceImageType.None, "")]
        ActivityCopyAll = 1,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesIcon, "PasteIcon")] Paste = 2,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesIcon, "FolderOpen")] Open = 3,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesIcon, "FloppyDiskIcon")] Save = 4,

        /// <summary>
        /// SeparatePng entries pair a plain name with a _Hot name at consecutive indexes, 5 and 6
        /// here, with the second used for the selected state.
        /// </summary>
        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesSeparatePng,
                           "LogFile")] ActivityScopeNode = 5,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesSeparatePng,
                           "LogFile_Hot")] ActivityScopeNodeSelected = 6,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesIcon, "KeysIcon")] LicenseKey = 7,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesSeparatePng,
                           "InitialMediaMap")] MediaScopeNode = 8,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesSeparatePng,
                           "InitialMediaMap_Hot")] MediaScopeNodeSelected = 9,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesSeparatePng,
                           "CurrentMediaMap")] CurrentStateScopeNode = 10,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesSeparatePng,
                           "CurrentMediaMap_Hot")] CurrentStateScopeNodeSelected = 11,

        /// <summary>
        /// Uses the same KeysIcon name as LicenseKey at 7, but at its own index 12.
        /// </summary>
        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesIcon, "KeysIcon")] InstallKey = 12,

        [ResourceImageType(ResourceImageType.ControllerInvariantResourcesIcon, "UsersIcon")] Permissions = 13,

        /// <summary>
        /// Edit, Support, ActivityCopySelected and MediaUnload all share -1 and type None, outside
        /// the 0 to 13 range of the strip.
        /// </summary>
        [ResourceImageType(ResourceImageType.None, "")] Edit = -1,

        [ResourceImageType(ResourceImageType.None, "")] Support = -1,

        [ResourceImageType(ResourceImageType.None, "")] ActivityCopySelected = -1,

        [ResourceImageType(ResourceImageType.None, "")] MediaUnload = -1
    }
}

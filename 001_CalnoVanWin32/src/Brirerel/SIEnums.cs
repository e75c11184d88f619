using System;

namespace Brirerel
{
    /// <summary>
    /// SI_OBJECT_INFO flags: what the access-control editor shows and allows.
    /// </summary>
    [Flags()]
    public enum SIObjectInfoFlags
    {
        EditPerms = 0x00000000,
        Advanced = 0x00000010,
        Reset = 0x00000020,
        NoAclProtect = 0x00000200,
        NoTreeApply = 0x00000400,
        NoAdditionalPermission = 0x00200000
    }

    /// <summary>
    /// SI_ACCESS flags: on which pages of the editor an access right appears.
    /// </summary>
    [Flags()]
    public enum SIAccessFlags
    {
        Specific = 0x00010000,
        General = 0x00020000
    }

    /// <summary>
    /// Messages of ISecurityInformation::PropertySheetPageCallback (PSPCB_*).
    /// </summary>
    public enum Pspcb
    {
        AddRef = 0,
        Release = 1,
        Create = 2,
        SIInitDialog = 0x0401
    }
}

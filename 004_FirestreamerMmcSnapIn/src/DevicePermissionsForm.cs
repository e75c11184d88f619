/*
 * Opens the Windows security editor for the device driver's permissions from behind a borderless
 * form that is made invisible. When shown, the form builds an EditSecurity editor, wires its
 * callbacks and closes itself once that call returns. The callbacks offer two access levels and
 * read two descriptors, one stored in the registry and one reported live by the controller,
 * warning once per run if they differ. On save they write the new DACL to the registry and then to
 * the device. The page callback gives the editor's property sheet this form's title and icon, and
 * restores the sheet's icons on release.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;

using Brirerel;
using CalnoVan;
using CalnoVan.Win32;

using Firestreamer;
using Firestreamer.Controls;
using Firestreamer.Driver;

using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;

namespace Firestreamer.MmcSnapIn {
    public class DevicePermissionsForm : SingletonModelessForm {

        /// <summary>
        /// Device-specific access masks. GetAccessRights builds its two entries from them, and
        /// MapGeneric maps generic read, write, execute and all onto them.
        /// </summary>
        private const int DeviceRead = 0x00120089;
        private const int DeviceWrite = 0x00120116;
        private const int DeviceExecute = 0x001200A0;
        private const int DeviceFullControl = 0x001F01FF;

        /// <summary>
        /// Values passed as the wParam of the get-icon and set-icon messages to choose the small or
        /// the big window icon.
        /// </summary>
        private const int IconSmall = 0;
        private const int IconBig = 1;

        private IDeviceNotify IDeviceNotify;

        public DevicePermissionsForm(IDeviceNotify deviceNotify) {
            this.IDeviceNotify = deviceNotify;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Resources.PermissionsDialogTitle;
            this.Icon = (System.Drawing.Icon)Controller.InvariantResources.GetObject("UsersIcon", CultureInfo.InvariantCulture);
            this.ShowIcon = true;
            this.ShowInTaskbar = true;
            UIUtl.MakeControlInvisible(this);
        }

        protected override void OnShown(System.EventArgs e) {
            ShowSecurityEditor(this);
            this.Close();
        }

        void ShowSecurityEditor(IWin32Window owner) {
            // Resetting the flag makes this editor run compare the registry and live descriptors
            // again.
            this.InconsistencyChecked = false;
            EditSecurity editor = new EditSecurity();
            editor.ObjectInfo.Flags = SIObjectInfoFlags.EditPerms | SIObjectInfoFlags.Advanced |
                SIObjectInfoFlags.Reset | SIObjectInfoFlags.NoAclProtect | SIObjectInfoFlags.NoTreeApply |
                SIObjectInfoFlags.NoAdditionalPermission;
            editor.ObjectInfo.ObjectName = Resources.PermissionsObjectNameDriver;
            editor.GetAccessRights += this.editor_GetAccessRights;
            editor.GetSecurity += this.editor_GetSecurity;
            editor.SetSecurity += this.editor_SetSecurity;
            editor.MapGeneric += this.editor_MapGeneric;
            editor.PropertySheetPageCallback += this.editor_PropertySheetPageCallback;
            editor.Show(owner);
        }

        /// <summary>
        /// Handle of the editor's property sheet window while it is open, and zero otherwise.
        /// PropertySheetOldIcons keeps the sheet's original small icon at index 0 and its big icon
        /// at index 1, so they can be restored.
        /// </summary>
        IntPtr PropertySheet;
        IntPtr[] PropertySheetOldIcons = new IntPtr[2];

        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);
            // Passes activation on to the open property sheet, so activating this invisible form,
            // for example from its taskbar button, brings up the editor.
            if (!PropertySheet.IsNull()) {
                Win32Api.SetActiveWindow(PropertySheet);
            }
        }

        private void editor_GetAccessRights(object sender, SIGetAccessRightsEventArgs e) {
            SIAccess access;
            access = new SIAccess();
            access.Name = Resources.PermissionsFullControl;
            access.Flags = SIAccessFlags.General | SIAccessFlags.Specific;
            access.AccessMask = DeviceFullControl;
            e.Access.Add(access);
            access = new SIAccess();
            access.Name = Resources.PermissionsStandardUse;
            access.Flags = SIAccessFlags.General | SIAccessFlags.Specific;
            access.AccessMask = DeviceRead | DeviceWrite | DeviceExecute;
            // Set before the second Add, so DefaultAccess is 1, the index of the standard use
            // entry, which the editor takes as its default access.
            e.DefaultAccess = e.Access.Count;
            e.Access.Add(access);
        }

        bool InconsistencyChecked;

        private void editor_GetSecurity(object sender, SIGetSecurityEventArgs e) {
            // A request for the default descriptor gets the controller's default descriptor.
            // Otherwise the registry and live descriptors are each fetched, and a failure in
            // either fetch leaves that one null.
            if (e.DefaultSecurityDescriptor) {
                e.SecurityDescriptor = Controller.DeviceDefaultSecurityDescriptor;
            }
            else {
                System.Security.AccessControl.CommonSecurityDescriptor registrySD = null;
                try { registrySD = Controller.DeviceRegistrySecurityDescriptor; } catch { }
                System.Security.AccessControl.CommonSecurityDescriptor controllerSD = null;
                try {
                    controllerSD = this.IDeviceNotify.GetController().GetDeviceFileSecurityDescriptor(e.SecurityInformation);
                } catch { }
                if (registrySD == null && controllerSD == null) {
                    // If neither descriptor could be read, the request fails outside development
                    // mode. In development mode, the snap-in assembly file's own security
                    // descriptor is used instead, so the editor can still open.
                    if (!Controller.DevelopmentMode)
                        throw new COMException("Unable to obtain device secuirty descriptors.", unchecked((int)0x80004005));
                    System.Security.AccessControl.FileSecurity fileSecurity = System.IO.File.GetAccessControl(
                        this.GetType().Assembly.Location,
                        Utl.AccessControlSectionsFromSecurityInformation(e.SecurityInformation));
                    byte[] sdBytes = fileSecurity.GetSecurityDescriptorBinaryForm();
                    controllerSD = new System.Security.AccessControl.CommonSecurityDescriptor(false, false, sdBytes, 0);
                }
                // The registry descriptor is shown whenever it was read, and the live one only
                // when the registry read failed.
                e.SecurityDescriptor = registrySD ?? controllerSD;
                if (!this.InconsistencyChecked) {
                    this.InconsistencyChecked = true;
                    // Warns when either descriptor is missing, when either lacks a DACL, or when
                    // their ACEs differ. In the development fallback the registry copy is null, so
                    // the warning always appears there.
                    if (registrySD == null || controllerSD == null
                            || registrySD.DiscretionaryAcl == null || controllerSD.DiscretionaryAcl == null
                            || !Utl.DiscretionaryAclAcesEqual(registrySD.DiscretionaryAcl, controllerSD.DiscretionaryAcl)) {
                        MessageBoxParameters parameters = new MessageBoxParameters();
                        parameters.Caption = Resources.PermissionsDialogTitle;
                        parameters.Buttons = MessageBoxButtons.OK;
                        parameters.Icon = MessageBoxIcon.Exclamation;
                        parameters.Text = String.Format(
                            CultureInfo.CurrentCulture,
                            Resources.InconsistentPersistentAndCurrentPermissions);
                        RtlReading.MessageBox(this, parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon);
                    }
                }
            }
        }

        private void editor_SetSecurity(object sender, SISetSecurityEventArgs e) {
            // Only DACL changes are handled; a save that touches only other parts of the
            // descriptor is ignored.
            if ((e.SecurityInformation & SecurityInformation.DaclSecurityInformation) == SecurityInformation.None)
                return;
            System.Security.AccessControl.CommonSecurityDescriptor securityDescriptor =
                new System.Security.AccessControl.CommonSecurityDescriptor(false, false, e.SecurityDescriptor);
            try {
                // Writes to the registry first, and a failure there ends the save, so the device
                // is never given permissions that were not stored.
                Controller.DeviceRegistrySecurityDescriptor = securityDescriptor;
            } catch (Exception ex) {
                MessageBoxParameters parameters = new MessageBoxParameters();
                parameters.Caption = Resources.PermissionsDialogTitle;
                parameters.Buttons = MessageBoxButtons.OK;
                parameters.Icon = MessageBoxIcon.Hand;
                parameters.Text = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.UnableToWriteDevicePermissionsToRegistry,
                    ex.Message);
                RtlReading.MessageBox(this, parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon);
                return;
            }
            try {
                // If this step fails, the new permissions are stored in the registry but not
                // applied to the device, and the message uses a milder icon than the registry
                // failure.
                this.IDeviceNotify.GetController().SetDeviceFileSecurityDescriptor(securityDescriptor);
            } catch (Exception ex) {
                MessageBoxParameters parameters = new MessageBoxParameters();
                parameters.Caption = Resources.PermissionsDialogTitle;
                parameters.Buttons = MessageBoxButtons.OK;
                parameters.Icon = MessageBoxIcon.Exclamation;
                parameters.Text = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.UnableToSetCurrentDevicePermissions,
                    ex.Message);
                RtlReading.MessageBox(this, parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon);
            }
        }

        private void editor_MapGeneric(object sender, SIMapGenericEventArgs e) {
            GenericMapping genericMapping = new GenericMapping();
            genericMapping.GenericRead = DeviceRead;
            genericMapping.GenericWrite = DeviceWrite;
            genericMapping.GenericExecute = DeviceExecute;
            genericMapping.GenericAll = DeviceFullControl;
            // Replaces the generic bits in the requested mask with the device masks above; generic
            // all, for instance, becomes DeviceFullControl.
            e.AccessMask = Win32Api.MapGenericMask(e.AccessMask, genericMapping);
        }

        private void editor_PropertySheetPageCallback(object sender, SIPropertySheetPageCallbackEventArgs e) {
            switch (e.Message) {
            case Pspcb.SIInitDialog:
                // The init message arrives once for each page, so only the first one records the
                // sheet, which is the page's parent window, and changes its title and icons.
                if (PropertySheet.IsNull()) {
                    PropertySheet = Win32Api.GetParent(e.Hwnd);
                    Win32Api.SetWindowText(PropertySheet, this.Text);
                    // Setting the small icon returns the previous one. The big icon must be read
                    // with a separate get and is replaced only if the sheet had one, so the
                    // restore step never sets a big icon that was not there.
                    PropertySheetOldIcons[0] = Win32Api.SendMessage(PropertySheet, WM.SetIcon,
                        (IntPtr)IconSmall, this.Icon.Handle);
                    PropertySheetOldIcons[1] = Win32Api.SendMessage(PropertySheet, WM.GetIcon,
                        (IntPtr)IconBig, IntPtr.Zero);
                    if (!PropertySheetOldIcons[1].IsNull())
                        Win32Api.SendMessage(PropertySheet, WM.SetIcon, (IntPtr)IconBig, this.Icon.Handle);
                }
                break;
            case Pspcb.Release:
                if (!PropertySheet.IsNull()) {
                    Win32Api.SendMessage(PropertySheet, WM.SetIcon, (IntPtr)IconSmall, PropertySheetOldIcons[0]);
                    if (!PropertySheetOldIcons[1].IsNull())
                        Win32Api.SendMessage(PropertySheet, WM.SetIcon, (IntPtr)IconBig, PropertySheetOldIcons[1]);
                    // Clearing the handle stops OnActivated from targeting the closed sheet and
                    // lets the next editor run record its own.
                    PropertySheet = IntPtr.Zero;
                }
                break;
            }
        }

    }

}

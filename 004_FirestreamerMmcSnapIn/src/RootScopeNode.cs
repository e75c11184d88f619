using System;
using Microsoft.Win32;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using CalnoVan;
using CalnoVan.Monads;
using Firestreamer.Driver;
using Firestreamer.Controls;
using Action = Microsoft.ManagementConsole.Action;

namespace Firestreamer.MmcSnapIn
{
	/// <summary>
	/// Node which represents this snap-in in the tree view.
	/// </summary>
	[NodeType("{54C52CA8-50DD-455F-90E1-1BB63355C341}")]
	public class RootScopeNode: ScopeNodeBase
	{
		/// <summary>
		/// Every action, including Support, reads IDeviceNotify, so the node must be built with a
		/// device notifier before any action can be triggered.
		/// </summary>
		public RootScopeNode(IDeviceNotify deviceNotify)
        {
            base.IDeviceNotify = deviceNotify;
			// Initialize node properties.
            this.LanguageIndependentName = "Firestreamer";
            this.DisplayName = Resources.RootScopeNodeName;
			this.ImageIndex = (int) ResourceImageIndex.RootScopeNode;
			this.SelectedImageIndex = (int) ResourceImageIndex.RootScopeNode;
	        this.HelpTopic = HelpTopics.RootScopeNode;

            // This node enables only the Properties verb.
            this.EnabledStandardVerbs = Microsoft.ManagementConsole.StandardVerbs.Properties;


			// This node has a single Result pane view...
			FormViewDescription viewDescription = new FormViewDescription();
            viewDescription.DisplayName = Resources.RootScopeNodeName;
            viewDescription.ViewType = typeof(RootView);

            // ...defined by this Windows Form control.
            viewDescription.ControlType = typeof(RootViewControl);

			// Add Result pane view to node.
			this.ViewDescriptions.Add(viewDescription);

			// Set up which of the Result pane views is the default one
			// when a user clicks on this node.
			this.ViewDescriptions.DefaultIndex = 0;

			#region TaskPad view

            // ResourceImageIndex.Support is -1, an image index that gives the Support action no
            // icon.
            SupportAction = new Action(Resources.RootScopeSupportActionName,
                                       Resources.RootScopeSupportActionDescription,
                                       (int)ResourceImageIndex.Support,
                                       ActionsPaneItemWeight.RootSupport);
            SupportAction.Triggered +=
                new Action.ActionEventHandler(SupportAction_Triggered);

            InstallKeyAction = new Action(Resources.RootScopeInstallKeyActionName,
                                          Resources.RootScopeInstallKeyActionDescription,
                                          (int)ResourceImageIndex.InstallKey,
                                          ActionsPaneItemWeight.RootInstallKey);
            InstallKeyAction.Triggered +=
                new Action.ActionEventHandler(InstallKeyAction_Triggered);

            // The separator's Tag holds its weight, because an ActionSeparator has no weight
            // argument the way an Action does.
            PermissionsSeparator = new ActionSeparator();
            PermissionsSeparator.Tag = ActionsPaneItemWeight.RootPermissionsSeparator;

            PermissionsAction = new Action(Resources.RootScopePermissionsActionName,
                                          Resources.RootScopePermissionsActionDescription,
                                          (int)ResourceImageIndex.Permissions,
                                          ActionsPaneItemWeight.RootPermissions);
            PermissionsAction.Triggered +=
                new Action.ActionEventHandler(PermissionsAction_Triggered);

            // Support is added once and kept whatever the device state; the device-dependent
            // actions are added or removed only through UpdateActions.
            MmcUtl.AddActionsPaneItem(ActionsPaneItems, SupportAction);
            // The actions must all be built before this call, because UpdateActions adds or
            // removes them by reference.
            UpdateActions();
			#endregion
		}

        /// <summary>
        /// Adds the license and permissions actions when the device is accessible or development
        /// mode is on, and removes them otherwise. This runs on every state change, so adding and
        /// removing must cope with items already present or already absent.
        /// </summary>
        private void UpdateActions()
        {
            // A null notifier counts as an inaccessible device unless development mode is on.
            if ((IDeviceNotify != null && IDeviceNotify.IsDeviceAccessible) || Controller.DevelopmentMode)
            {
                MmcUtl.AddActionsPaneItem(ActionsPaneItems, InstallKeyAction);
                MmcUtl.AddActionsPaneItem(ActionsPaneItems, PermissionsSeparator);
                MmcUtl.AddActionsPaneItem(ActionsPaneItems, PermissionsAction);
            }
            else
            {
                MmcUtl.RemoveActionsPaneItem(ActionsPaneItems, InstallKeyAction);
                MmcUtl.RemoveActionsPaneItem(ActionsPaneItems, PermissionsSeparator);
                MmcUtl.RemoveActionsPaneItem(ActionsPaneItems, PermissionsAction);
            }
        }

        void SupportAction_Triggered(object sender, ActionEventArgs e)
		{
            // There is no null check here. The call relies on IDeviceNotify having been set in the
            // constructor.
            Uri supportUri = IDeviceNotify.GetController().GetSupportUri();
            Internet.OpenUriInDefaultBrowser(supportUri);
		}

        void InstallKeyAction_Triggered(object sender, ActionEventArgs e)
        {
            // We still don't have a good way to create modal dialogs in MMC snap-ins..
            // (Not forcing the user to interact with other MMC instances)

            if (false == SingletonModelessForm.ActivateExistingInstance(typeof(LicenseKeyForm)))
            {
                LicenseKeyForm licenseKeyForm = new LicenseKeyForm(IDeviceNotify);

                // F1 in the form opens the snap-in's license help topic. Setting Handled stops the
                // form from also doing its default help handling.
                licenseKeyForm.HelpRequested += (_sender, hlpevent) =>
                {
                    SnapIn.ShowHelpTopic(HelpTopics.LicenseKeyForm);
                    hlpevent.Handled = true;
                };

                // Shown modelessly through the console, so other MMC windows stay usable.
                SnapIn.Console.Show(licenseKeyForm);
            }
        }

        void PermissionsAction_Triggered(object sender, ActionEventArgs e)
        {
            // Same single-instance rule as the license form, applied to the permissions form.
            if (false == SingletonModelessForm.ActivateExistingInstance(typeof(DevicePermissionsForm)))
            {
                DevicePermissionsForm permissionsForm = new DevicePermissionsForm(IDeviceNotify);
                // We still don't have a good way to create modal dialogs in MMC snap-ins..
                // (Not forcing the user to interact with other MMC instances)
                SnapIn.Console.Show(permissionsForm);
            }
        }


        protected override void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
        {
            base.OnAddPropertyPages(propertyPageCollection);

            // The notifier comes from SnapIn here, not from the node's own IDeviceNotify. If
            // SnapIn does not implement IDeviceNotify, the cast gives null and the next line
            // throws.
            var deviceNotify = SnapIn as IDeviceNotify;

            // * Current User Can Access Device
            if (deviceNotify.IsDeviceAccessible || Controller.DevelopmentMode)
            // MMC Snap-Ins With Multiple Nodes Do Not Work Properly
            // With Windows Property Sheets, So Use MMC Property Pages Instead
            {
                // The settings page is offered only when the device can be reached, or in
                // development mode.
                propertyPageCollection.Add(new GeneralSettingsPage(this));
            }
        }

        protected override void DeviceStateChanged(object sender, DeviceStateChangedEventArgs e)
        {
            base.DeviceStateChanged(sender, e);

            // The actions pane is rebuilt after the base class has handled the state change.
            UpdateActions();
        }



        #region Fields

        /// <summary>
        /// The "Support" action in the actions view.
        /// </summary>
        private Action SupportAction;

        /// <summary>
        /// The "InstallKey" action in the actions view.
        /// </summary>
        private Action InstallKeyAction;

        private ActionSeparator PermissionsSeparator;

        /// <summary>
        /// The "Permissions" action in the actions view.
        /// </summary>
        private Action PermissionsAction;
        #endregion
    }
}

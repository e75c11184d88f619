namespace Firestreamer.MmcSnapIn
{
	using System.Windows.Forms;
	using Microsoft.ManagementConsole;
	using Microsoft.ManagementConsole.Advanced;

	using Firestreamer.Controls;

	public class ActivityView : FormView
	{
		private ActivityViewControl ViewControl;

		/// <summary>
		/// Both actions are told apart in OnSyncAction by reference, so these instances must be the
		/// ones added to the view.
		/// </summary>
		private SyncAction _CopyAllAction;

		private SyncAction _CopySelectedAction;

		public SyncAction CopyAllAction
		{
			get
			{
				return _CopyAllAction;
			}
		}

		public SyncAction CopySelectedAction
		{
			get
			{
				return _CopySelectedAction;
			}
		}

		public ActivityView()
		{
			DescriptionBarText = Resources.ActivityViewDescription;

			// Copy-all uses the Copy image and copy-selected uses -1, meaning no image. The last
			// arguments are their distinct tag values.
			_CopyAllAction = new SyncAction(
				ControlBase.ResourceManager.GetString("ActivityControlCopyAllActionName"),
				ControlBase.ResourceManager.GetString("ActivityControlCopyAllActionDescription"),
				(int)ResourceImageIndex.ActivityCopyAll,
				ActionsPaneItemWeight.ActivityCopyAll);

			_CopySelectedAction = new SyncAction(
				ControlBase.ResourceManager.GetString("ActivityControlCopySelectedActionName"),
				ControlBase.ResourceManager.GetString("ActivityControlCopySelectedActionDescription"),
				(int)ResourceImageIndex.ActivityCopySelected,
				ActionsPaneItemWeight.ActivityCopySelected);
		}

		protected override void OnInitialize(AsyncStatus status)
		{
			// When working with asynchronous methods always call the
			// base class method and specify the status parameter.
			base.OnInitialize(status);

			// Do asynchronous initialization here.
			ViewControl = (ActivityViewControl)Control;
		}

		/// <summary>
		/// Each copy action first sets the action status title through MmcUtl, then forwards to the
		/// control.
		/// </summary>
		protected override void OnSyncAction(SyncAction action, SyncStatus status)
		{
			// Pass the action and status information in an object
			SyncActionEventArgs syncActionEventArgs = new SyncActionEventArgs(action, status);

			// Check whether this action is the "copy all" action
			if (ReferenceEquals(action, CopyAllAction))
			{
				MmcUtl.SetActionStatusTitle(this, syncActionEventArgs);
				ViewControl.CopyAllAction(syncActionEventArgs);
			}
			// Check whether this action is the "copy selected" action
			else if (ReferenceEquals(action, CopySelectedAction))
			{
				MmcUtl.SetActionStatusTitle(this, syncActionEventArgs);
				ViewControl.CopySelectedAction(syncActionEventArgs);
			}
			else
			{
				// If there is another action defined, let the base form view handle the action.
				base.OnSyncAction(action, status);
			}
		}
	}
}

// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): actions pane items and their event arguments.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
	public abstract class ActionsPaneItem
	{
		public object Tag { get; set; }
	}

	/// <summary>
	/// Items of a node's or view's actions pane, in display order. Raises Changed (for the console)
	/// whenever an item is added or removed.
	/// </summary>
	public class ActionsPaneItemCollection : Collection<ActionsPaneItem>
	{
		internal event EventHandler Changed;

		internal ActionsPaneItemCollection()
		{
		}

		protected override void InsertItem(int index, ActionsPaneItem item)
		{
			base.InsertItem(index, item);
			OnChanged();
		}

		protected override void SetItem(int index, ActionsPaneItem item)
		{
			base.SetItem(index, item);
			OnChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			OnChanged();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			OnChanged();
		}

		private void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}
	}

	public class ActionSeparator : ActionsPaneItem
	{
	}

	/// <summary>An action whose Triggered event the console raises when it is clicked.</summary>
	public class Action : ActionsPaneItem
	{
		public delegate void ActionEventHandler(object sender, ActionEventArgs e);

		internal readonly string DisplayName;
		internal readonly string Description;
		internal readonly int ImageIndex;

		public event ActionEventHandler Triggered;

		public Action(string displayName, string description, int imageIndex, object tag)
		{
			DisplayName = displayName;
			Description = description;
			ImageIndex = imageIndex;
			Tag = tag;
		}

		internal void DoTriggered(AsyncStatus status)
		{
			if (Triggered != null)
			{
				Triggered(this, new ActionEventArgs(this, status));
			}
		}
	}

	/// <summary>An action the console hands to View.OnSyncAction with a SyncStatus.</summary>
	public class SyncAction : ActionsPaneItem
	{
		private readonly string m_DisplayName;
		internal readonly string Description;
		internal readonly int ImageIndex;

		public SyncAction(string displayName, string description, int imageIndex, object tag)
		{
			m_DisplayName = displayName;
			Description = description;
			ImageIndex = imageIndex;
			Tag = tag;
		}

		public string DisplayName
		{
			get { return m_DisplayName; }
		}
	}

	public class ActionEventArgs : EventArgs
	{
		internal readonly Action Action;
		internal readonly AsyncStatus Status;

		public ActionEventArgs(Action action, AsyncStatus status)
		{
			Action = action;
			Status = status;
		}
	}

	public class SyncActionEventArgs : EventArgs
	{
		private readonly SyncAction m_Action;
		private readonly SyncStatus m_Status;

		public SyncActionEventArgs(SyncAction action, SyncStatus status)
		{
			m_Action = action;
			m_Status = status;
		}

		public SyncAction Action
		{
			get { return m_Action; }
		}

		public SyncStatus Status
		{
			get { return m_Status; }
		}
	}
}

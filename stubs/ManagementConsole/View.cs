// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): result-pane views.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
	/// <summary>A view shown in the result pane for the selected scope node.</summary>
	public abstract class View
	{
		private readonly ActionsPaneItemCollection m_ActionsPaneItems = new ActionsPaneItemCollection();

		public ActionsPaneItemCollection ActionsPaneItems
		{
			get { return m_ActionsPaneItems; }
		}

		public NamespaceSnapInBase SnapIn
		{
			get { return ScopeNode == null ? null : ScopeNode.SnapIn; }
		}

		public ScopeNode ScopeNode { get; internal set; }

		public string DescriptionBarText { get; set; }

		protected virtual void OnInitialize(AsyncStatus status)
		{
		}

		protected virtual void OnShow()
		{
		}

		protected virtual void OnHide()
		{
		}

		protected virtual void OnSyncAction(SyncAction action, SyncStatus status)
		{
		}

		internal void DoInitialize(AsyncStatus status)
		{
			OnInitialize(status);
		}

		internal void DoShow()
		{
			OnShow();
		}

		internal void DoHide()
		{
			OnHide();
		}

		internal void DoSyncAction(SyncAction action, SyncStatus status)
		{
			OnSyncAction(action, status);
		}
	}

	/// <summary>A view whose content is a Windows Forms control (ControlType of its description).</summary>
	public class FormView : View
	{
		public Control Control { get; internal set; }
	}

	/// <summary>Implemented by the control of a FormView; called once the view is created.</summary>
	public interface IFormViewControl
	{
		void Initialize(FormView view);
	}

	public class FormViewDescription
	{
		public string DisplayName { get; set; }

		public Type ViewType { get; set; }

		public Type ControlType { get; set; }
	}

	public class ViewDescriptionCollection
	{
		internal readonly List<FormViewDescription> Items = new List<FormViewDescription>();

		public void Add(FormViewDescription viewDescription)
		{
			Items.Add(viewDescription);
		}

		public int DefaultIndex { get; set; }
	}
}

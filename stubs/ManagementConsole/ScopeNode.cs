// Stand-in for MMC 3.0 (Microsoft.ManagementConsole.dll): scope nodes of the console tree.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.ManagementConsole
{
	[Flags]
	public enum StandardVerbs
	{
		None = 0,
		Refresh = 0x1,
		Properties = 0x2,
	}

	public class ScopeNode
	{
		private readonly ScopeNodeCollection m_Children;
		private readonly ViewDescriptionCollection m_ViewDescriptions = new ViewDescriptionCollection();
		private readonly ActionsPaneItemCollection m_ActionsPaneItems = new ActionsPaneItemCollection();
		private NamespaceSnapInBase m_SnapIn;

		/// <summary>Only kept: the console's tree shows an expand sign only for nodes with children.</summary>
		internal readonly bool HideExpandIcon;

		public ScopeNode()
			: this(false)
		{
		}

		public ScopeNode(bool hideExpandIcon)
		{
			HideExpandIcon = hideExpandIcon;
			m_Children = new ScopeNodeCollection(this);
		}

		public ScopeNodeCollection Children
		{
			get { return m_Children; }
		}

		public string DisplayName { get; set; }

		public int ImageIndex { get; set; }

		public int SelectedImageIndex { get; set; }

		public string LanguageIndependentName { get; set; }

		public string HelpTopic { get; set; }

		public StandardVerbs EnabledStandardVerbs { get; set; }

		public ViewDescriptionCollection ViewDescriptions
		{
			get { return m_ViewDescriptions; }
		}

		public ActionsPaneItemCollection ActionsPaneItems
		{
			get { return m_ActionsPaneItems; }
		}

		/// <summary>Set once the node is in the tree of a snap-in (its RootNode or below).</summary>
		public NamespaceSnapInBase SnapIn
		{
			get { return m_SnapIn; }
		}

		protected virtual void OnRefresh(AsyncStatus status)
		{
		}

		protected virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection)
		{
		}

		internal void DoRefresh(AsyncStatus status)
		{
			OnRefresh(status);
		}

		internal void DoAddPropertyPages(PropertyPageCollection propertyPageCollection)
		{
			OnAddPropertyPages(propertyPageCollection);
		}

		internal void SetSnapIn(NamespaceSnapInBase snapIn)
		{
			m_SnapIn = snapIn;
			foreach (ScopeNode child in m_Children)
			{
				child.SetSnapIn(snapIn);
			}
		}
	}

	/// <summary>
	/// Children of a scope node. Raises Changed (for the console) whenever a node is added or removed.
	/// </summary>
	public class ScopeNodeCollection : Collection<ScopeNode>
	{
		private readonly ScopeNode m_Owner;

		internal event EventHandler Changed;

		internal ScopeNodeCollection(ScopeNode owner)
		{
			m_Owner = owner;
		}

		protected override void InsertItem(int index, ScopeNode item)
		{
			base.InsertItem(index, item);
			item.SetSnapIn(m_Owner.SnapIn);
			OnChanged();
		}

		protected override void SetItem(int index, ScopeNode item)
		{
			base.SetItem(index, item);
			item.SetSnapIn(m_Owner.SnapIn);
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
}

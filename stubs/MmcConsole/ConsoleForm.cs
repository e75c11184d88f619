// Stand-in for the MMC 3.0 console program (mmc.exe): its main window with the scope tree, the result
// pane showing the selected node's form view, the actions pane and a status bar for sync actions.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;

namespace Microsoft.ManagementConsole.Host
{
	/// <summary>
	/// Hosts one snap-in in a single window. The constructor makes this form the snap-in's Invoker
	/// and Console owner, runs the snap-in's OnInitialize and then builds the tree. Selecting a
	/// node shows its form view and rebuilds the actions pane. Change events from Children and
	/// ActionsPaneItems are brought back to this form through RunOnUIThread. In MMC, managed
	/// snap-in code runs on a thread of its own; here every snap-in callback runs on this form's UI
	/// thread, so a sync action blocks the window while it runs.
	/// </summary>
	public class ConsoleForm : Form
	{
		private readonly SnapIn m_SnapIn;
		private readonly SplitContainer m_Split;
		private readonly TreeView m_Tree;
		private readonly ImageList m_SmallImages = new ImageList();
		private readonly Label m_DescriptionBar;
		private readonly Panel m_ResultHost;
		private readonly FlowLayoutPanel m_ActionsPanel;
		private readonly ToolStripStatusLabel m_StatusLabel;
		private readonly ToolStripProgressBar m_StatusProgress;
		private readonly ToolStripButton m_CancelButton;
		private readonly ToolTip m_ToolTip = new ToolTip();

		private readonly Dictionary<ScopeNode, TreeNode> m_TreeNodes = new Dictionary<ScopeNode, TreeNode>();
		private readonly HashSet<ScopeNode> m_Watched = new HashSet<ScopeNode>();
		private readonly Dictionary<ScopeNode, FormView> m_Views = new Dictionary<ScopeNode, FormView>();
		private readonly Dictionary<ScopeNode, Form> m_Sheets = new Dictionary<ScopeNode, Form>();

		private ScopeNode m_CurrentNode;
		private FormView m_CurrentView;
		private SyncStatus m_RunningStatus;
		private string m_PendingSelect;

		/// <summary>Hosts the snap-in: runs its OnInitialize and shows its RootNode.</summary>
		public ConsoleForm(SnapIn snapIn)
		{
			m_SnapIn = snapIn;
			SnapInSettingsAttribute settings = SnapIn.GetSettings(snapIn.GetType());
			Text = "Console Root - " + (settings != null && settings.DisplayName != null ? settings.DisplayName : snapIn.GetType().Name);
			ClientSize = new Size(1000, 680);
			StartPosition = FormStartPosition.Manual;
			Location = new Point(0, 0);

			m_Split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
			m_Tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, ImageList = m_SmallImages };
			m_Tree.AfterSelect += (sender, e) => ShowNode(e.Node == null ? null : (ScopeNode)e.Node.Tag);
			m_Split.Panel1.Controls.Add(m_Tree);

			m_ResultHost = new Panel { Dock = DockStyle.Fill };
			m_DescriptionBar = new Label { Dock = DockStyle.Top, Height = 26, AutoEllipsis = true, TextAlign = ContentAlignment.MiddleLeft, BorderStyle = BorderStyle.FixedSingle };
			m_ActionsPanel = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 230, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, BorderStyle = BorderStyle.FixedSingle };
			m_Split.Panel2.Controls.Add(m_ResultHost);
			m_Split.Panel2.Controls.Add(m_DescriptionBar);
			m_Split.Panel2.Controls.Add(m_ActionsPanel);

			StatusStrip statusStrip = new StatusStrip();
			m_StatusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
			m_StatusProgress = new ToolStripProgressBar { Visible = false };
			m_CancelButton = new ToolStripButton("Cancel") { Visible = false };
			m_CancelButton.Click += delegate
			{
				if (m_RunningStatus != null)
				{
					m_RunningStatus.CancelSignaled = true;
				}
			};
			statusStrip.Items.AddRange(new ToolStripItem[] { m_StatusLabel, m_StatusProgress, m_CancelButton });

			Controls.Add(m_Split);
			Controls.Add(statusStrip);
			m_Split.SplitterDistance = 220;

			// The snap-in's BeginInvoke and Console.Show need this window's handle.
			CreateHandle();
			m_SnapIn.Invoker = this;
			m_SnapIn.Console.Owner = this;
			m_SnapIn.DoInitialize();
			m_SnapIn.RootNodeChanged += (sender, e) => RunOnUIThread(BuildTree);
			m_SmallImages.ColorDepth = ColorDepth.Depth32Bit;
			m_SmallImages.ImageSize = new Size(16, 16);
			foreach (Image image in m_SnapIn.SmallImages.Images)
			{
				m_SmallImages.Images.Add(image ?? new Bitmap(16, 16));
			}
			BuildTree();
		}

		public SnapIn SnapIn
		{
			get { return m_SnapIn; }
		}

		public ScopeNode CurrentNode
		{
			get { return m_CurrentNode; }
		}

		/// <summary>The form view shown in the result pane, or null.</summary>
		public FormView CurrentView
		{
			get { return m_CurrentView; }
		}

		/// <summary>When set (e.g. by a test), snap-in errors go to it instead of a message box.</summary>
		public static System.Action<Exception> ErrorHandler;

		/// <summary>Prints the exception to standard error and shows it, as the console does for snap-in errors.</summary>
		public static void ReportError(IWin32Window owner, Exception ex)
		{
			Console.Error.WriteLine("Snap-in error: " + ex);
			if (ErrorHandler != null)
			{
				ErrorHandler(ex);
				return;
			}
			MessageBox.Show(owner, ex.ToString(), "Snap-in error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void RunOnUIThread(MethodInvoker method)
		{
			if (InvokeRequired)
			{
				BeginInvoke(method);
			}
			else
			{
				method();
			}
		}

		#region Scope tree

		private void BuildTree()
		{
			// Within an update Mono's tree expands without scrolling its window, whose wait for the X server's
			// answer can hang while the snap-in's notification window thread reads the same X connection.
			m_Tree.BeginUpdate();
			m_Tree.Nodes.Clear();
			m_TreeNodes.Clear();
			if (m_SnapIn.RootNode != null)
			{
				TreeNode root = CreateTreeNode(m_SnapIn.RootNode);
				m_Tree.Nodes.Add(root);
				root.Expand();
				m_Tree.SelectedNode = root;
			}
			m_Tree.EndUpdate();
			TrySelectPending();
		}

		private TreeNode CreateTreeNode(ScopeNode scopeNode)
		{
			TreeNode treeNode = new TreeNode(scopeNode.DisplayName ?? scopeNode.LanguageIndependentName ?? string.Empty,
				ImageIndexFor(scopeNode.ImageIndex), ImageIndexFor(scopeNode.SelectedImageIndex));
			treeNode.Tag = scopeNode;
			m_TreeNodes[scopeNode] = treeNode;
			if (m_Watched.Add(scopeNode))
			{
				ScopeNode watched = scopeNode;
				scopeNode.Children.Changed += (sender, e) => RunOnUIThread(() => SyncChildren(watched));
			}
			foreach (ScopeNode child in scopeNode.Children)
			{
				treeNode.Nodes.Add(CreateTreeNode(child));
			}
			return treeNode;
		}

		private int ImageIndexFor(int index)
		{
			return index >= 0 && index < m_SmallImages.Images.Count ? index : -1;
		}

		/// <summary>Brings the tree nodes under the scope node in line with its Children (added, removed, moved).</summary>
		private void SyncChildren(ScopeNode scopeNode)
		{
			TreeNode treeNode;
			if (!m_TreeNodes.TryGetValue(scopeNode, out treeNode))
			{
				return;
			}
			m_Tree.BeginUpdate();
			try
			{
				List<ScopeNode> wanted = new List<ScopeNode>(scopeNode.Children);
				for (int i = treeNode.Nodes.Count - 1; i >= 0; i--)
				{
					ScopeNode child = (ScopeNode)treeNode.Nodes[i].Tag;
					if (!wanted.Contains(child))
					{
						Forget(treeNode.Nodes[i]);
						treeNode.Nodes.RemoveAt(i);
					}
				}
				for (int i = 0; i < wanted.Count; i++)
				{
					if (i < treeNode.Nodes.Count && treeNode.Nodes[i].Tag == wanted[i])
					{
						continue;
					}
					TreeNode existing;
					if (m_TreeNodes.TryGetValue(wanted[i], out existing) && existing.Parent == treeNode)
					{
						treeNode.Nodes.Remove(existing);
					}
					else
					{
						existing = CreateTreeNode(wanted[i]);
					}
					treeNode.Nodes.Insert(i, existing);
				}
				treeNode.Expand();
			}
			finally
			{
				m_Tree.EndUpdate();
			}
			if (m_CurrentNode != null && !m_TreeNodes.ContainsKey(m_CurrentNode))
			{
				m_Tree.SelectedNode = treeNode;
				ShowNode(scopeNode);
			}
			TrySelectPending();
		}

		private void Forget(TreeNode treeNode)
		{
			m_TreeNodes.Remove((ScopeNode)treeNode.Tag);
			foreach (TreeNode child in treeNode.Nodes)
			{
				Forget(child);
			}
		}

		/// <summary>Selects the node with this display name now, or as soon as it is added.</summary>
		public void SelectNodeWhenPresent(string displayName)
		{
			m_PendingSelect = displayName;
			TrySelectPending();
		}

		private void TrySelectPending()
		{
			if (m_PendingSelect != null && SelectNode(m_PendingSelect))
			{
				m_PendingSelect = null;
			}
		}

		/// <summary>Selects the node with this display name (as a click in the tree does); false if there is none.</summary>
		public bool SelectNode(string displayName)
		{
			foreach (KeyValuePair<ScopeNode, TreeNode> pair in m_TreeNodes)
			{
				if (pair.Key.DisplayName == displayName)
				{
					m_Tree.SelectedNode = pair.Value;
					ShowNode(pair.Key);
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Result pane

		private void ShowNode(ScopeNode scopeNode)
		{
			if (scopeNode == m_CurrentNode)
			{
				return;
			}
			HideCurrentView();
			m_CurrentNode = scopeNode;
			if (scopeNode == null)
			{
				return;
			}
			scopeNode.ActionsPaneItems.Changed += ActionsPaneItems_Changed;
			m_DescriptionBar.Text = string.Empty;
			try
			{
				FormView view = GetView(scopeNode);
				if (view != null)
				{
					m_CurrentView = view;
					view.ActionsPaneItems.Changed += ActionsPaneItems_Changed;
					m_DescriptionBar.Text = view.DescriptionBarText;
					view.Control.Visible = true;
					view.Control.BringToFront();
					view.DoShow();
				}
			}
			catch (Exception ex)
			{
				ReportError(this, ex);
			}
			RebuildActions();
		}

		private void HideCurrentView()
		{
			if (m_CurrentNode != null)
			{
				m_CurrentNode.ActionsPaneItems.Changed -= ActionsPaneItems_Changed;
			}
			if (m_CurrentView != null)
			{
				FormView view = m_CurrentView;
				m_CurrentView = null;
				view.ActionsPaneItems.Changed -= ActionsPaneItems_Changed;
				view.Control.Visible = false;
				try
				{
					view.DoHide();
				}
				catch (Exception ex)
				{
					ReportError(this, ex);
				}
			}
			m_CurrentNode = null;
		}

		/// <summary>
		/// The node's default view, created on its first selection and kept: ViewType and ControlType
		/// are created, IFormViewControl.Initialize and then the view's OnInitialize are called.
		/// </summary>
		private FormView GetView(ScopeNode scopeNode)
		{
			// Only the description at DefaultIndex is ever shown, and an index out of range falls
			// back to the first. For example, DefaultIndex 5 with two descriptions shows the
			// first. MMC also offers a node's other view descriptions for the user to choose from,
			// which this console does not.
			FormViewDescription description = null;
			List<FormViewDescription> descriptions = scopeNode.ViewDescriptions.Items;
			if (descriptions.Count > 0)
			{
				int index = scopeNode.ViewDescriptions.DefaultIndex;
				description = descriptions[index >= 0 && index < descriptions.Count ? index : 0];
			}

			FormView view;
			if (m_Views.TryGetValue(scopeNode, out view) || description == null)
			{
				return view;
			}
			view = (FormView)Activator.CreateInstance(description.ViewType);
			view.ScopeNode = scopeNode;
			Control control = (Control)Activator.CreateInstance(description.ControlType);
			control.Dock = DockStyle.Fill;
			view.Control = control;
			m_Views[scopeNode] = view;
			IFormViewControl formViewControl = control as IFormViewControl;
			if (formViewControl != null)
			{
				formViewControl.Initialize(view);
			}
			view.DoInitialize(new AsyncStatus());
			m_ResultHost.Controls.Add(control);
			return view;
		}

		#endregion

		#region Actions pane

		private void ActionsPaneItems_Changed(object sender, EventArgs e)
		{
			RunOnUIThread(RebuildActions);
		}

		private void RebuildActions()
		{
			m_ActionsPanel.SuspendLayout();
			// The clicked button may be among the old ones: dispose them once its Click is over.
			List<Control> old = new List<Control>(ControlsOf(m_ActionsPanel));
			m_ActionsPanel.Controls.Clear();
			BeginInvoke((MethodInvoker)delegate
			{
				foreach (Control control in old)
				{
					control.Dispose();
				}
			});
			if (m_CurrentNode != null)
			{
				// One section for the selected node: its items, its view's items, then the standard verbs.
				AddHeader(m_CurrentNode.DisplayName);
				foreach (ActionsPaneItem item in m_CurrentNode.ActionsPaneItems)
				{
					AddItem(item);
				}
				if (m_CurrentView != null)
				{
					foreach (ActionsPaneItem item in m_CurrentView.ActionsPaneItems)
					{
						AddItem(item);
					}
				}
				if ((m_CurrentNode.EnabledStandardVerbs & StandardVerbs.Refresh) != 0)
				{
					AddButton("Refresh", null, -1, (sender, e) => RefreshNode());
				}
				if ((m_CurrentNode.EnabledStandardVerbs & StandardVerbs.Properties) != 0)
				{
					AddButton("Properties", null, -1, (sender, e) => ShowProperties());
				}
			}
			m_ActionsPanel.ResumeLayout();
		}

		private static IEnumerable<Control> ControlsOf(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				yield return control;
			}
		}

		private void AddHeader(string text)
		{
			m_ActionsPanel.Controls.Add(new Label
			{
				Text = text,
				Width = 205,
				Height = 24,
				TextAlign = ContentAlignment.MiddleLeft,
				Font = new Font(Font, FontStyle.Bold),
				BackColor = SystemColors.ControlLight,
			});
		}

		private void AddItem(ActionsPaneItem item)
		{
			Action action = item as Action;
			SyncAction syncAction = item as SyncAction;
			if (action != null)
			{
				AddButton(action.DisplayName, action.Description, action.ImageIndex, (sender, e) => TriggerAction(action));
			}
			else if (syncAction != null)
			{
				AddButton(syncAction.DisplayName, syncAction.Description, syncAction.ImageIndex, (sender, e) => RunSyncAction(syncAction));
			}
			else
			{
				m_ActionsPanel.Controls.Add(new Label { Width = 205, Height = 2, BorderStyle = BorderStyle.Fixed3D, Margin = new Padding(3, 4, 3, 4) });
			}
		}

		private void AddButton(string text, string description, int imageIndex, EventHandler click)
		{
			Button button = new Button
			{
				Text = text,
				Width = 205,
				Height = 26,
				FlatStyle = FlatStyle.Flat,
				TextAlign = ContentAlignment.MiddleLeft,
				ImageAlign = ContentAlignment.MiddleLeft,
				TextImageRelation = TextImageRelation.ImageBeforeText,
			};
			button.FlatAppearance.BorderSize = 0;
			if (imageIndex >= 0 && imageIndex < m_SmallImages.Images.Count)
			{
				button.Image = m_SmallImages.Images[imageIndex];
			}
			if (!string.IsNullOrEmpty(description))
			{
				m_ToolTip.SetToolTip(button, description);
			}
			button.Click += click;
			m_ActionsPanel.Controls.Add(button);
		}

		/// <summary>Finds the action with this name among the shown node's and view's items; null if none.</summary>
		public ActionsPaneItem FindAction(string displayName)
		{
			List<ActionsPaneItem> items = new List<ActionsPaneItem>();
			if (m_CurrentNode != null)
			{
				items.AddRange(m_CurrentNode.ActionsPaneItems);
			}
			if (m_CurrentView != null)
			{
				items.AddRange(m_CurrentView.ActionsPaneItems);
			}
			foreach (ActionsPaneItem item in items)
			{
				if ((item is Action && ((Action)item).DisplayName == displayName) ||
					(item is SyncAction && ((SyncAction)item).DisplayName == displayName))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>Clicks the action with this name in the actions pane; false if the pane does not show it.</summary>
		public bool ClickAction(string displayName)
		{
			ActionsPaneItem item = FindAction(displayName);
			if (item is Action)
			{
				TriggerAction((Action)item);
				return true;
			}
			if (item is SyncAction)
			{
				RunSyncAction((SyncAction)item);
				return true;
			}
			return false;
		}

		private void TriggerAction(Action action)
		{
			try
			{
				action.DoTriggered(new AsyncStatus());
			}
			catch (Exception ex)
			{
				ReportError(this, ex);
			}
		}

		/// <summary>Hands the action to the shown view's OnSyncAction; the status bar shows its progress.</summary>
		private void RunSyncAction(SyncAction action)
		{
			if (m_CurrentView == null || m_RunningStatus != null)
			{
				return;
			}
			SyncStatus status = new SyncStatus();
			status.Changed += SyncStatus_Changed;
			m_RunningStatus = status;
			m_Split.Enabled = false;
			m_StatusLabel.Text = action.DisplayName;
			try
			{
				m_CurrentView.DoSyncAction(action, status);
			}
			catch (Exception ex)
			{
				ReportError(this, ex);
			}
			finally
			{
				m_RunningStatus = null;
				m_Split.Enabled = true;
				m_StatusProgress.Visible = false;
				m_CancelButton.Visible = false;
				m_StatusLabel.Text = (status.Title ?? action.DisplayName) + (status.IsCancelSignaled ? ": cancelled" : ": done");
			}
		}

		private void SyncStatus_Changed(object sender, EventArgs e)
		{
			SyncStatus status = (SyncStatus)sender;
			m_StatusLabel.Text = string.IsNullOrEmpty(status.StatusText) ? status.Title : status.Title + ": " + status.StatusText;
			if (status.TotalWork > 0)
			{
				m_StatusProgress.Visible = true;
				m_StatusProgress.Maximum = status.TotalWork;
				m_StatusProgress.Value = Math.Max(0, Math.Min(status.WorkProcessed, status.TotalWork));
			}
			m_CancelButton.Visible = status.CanCancel;
			// The action runs on this thread: let the status bar paint and its Cancel button be clicked.
			if (status.CanCancel)
			{
				Application.DoEvents();
			}
			else
			{
				Update();
			}
		}

		#endregion

		#region Standard verbs

		/// <summary>The Refresh verb: calls the shown node's OnRefresh.</summary>
		public void RefreshNode()
		{
			try
			{
				m_CurrentNode.DoRefresh(new AsyncStatus());
			}
			catch (Exception ex)
			{
				ReportError(this, ex);
			}
		}

		/// <summary>The Properties verb: shows the node's property pages in a sheet (modeless, one per node).</summary>
		public Form ShowProperties()
		{
			ScopeNode scopeNode = m_CurrentNode;
			Form sheet;
			if (m_Sheets.TryGetValue(scopeNode, out sheet))
			{
				sheet.Activate();
				return sheet;
			}
			PropertyPageCollection pages = new PropertyPageCollection();
			try
			{
				scopeNode.DoAddPropertyPages(pages);
			}
			catch (Exception ex)
			{
				ReportError(this, ex);
				return null;
			}
			if (pages.Items.Count == 0)
			{
				MessageBox.Show(this, "There are no properties to show for " + scopeNode.DisplayName + ".", Text);
				return null;
			}
			sheet = new PropertySheetForm(scopeNode.DisplayName + " Properties", pages.Items, m_SnapIn);
			m_Sheets[scopeNode] = sheet;
			sheet.FormClosed += (sender, e) => m_Sheets.Remove(scopeNode);
			sheet.Show(this);
			return sheet;
		}

		#endregion

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			HideCurrentView();
			try
			{
				m_SnapIn.DoShutdown(new AsyncStatus());
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Snap-in error: " + ex);
			}
			base.OnFormClosed(e);
		}
	}
}

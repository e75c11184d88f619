/*
 * Shows an ActivityBindingSource's events in a read-only, full-row-select grid, with a context
 * menu to copy all or selected events, toggle verbose events and start or stop diagnostic logging.
 * Assigning ActivityBindingSource binds the grid and follows the source's ListChanged to raise
 * CanCopyAllChanged, while grid selection changes raise CanCopySelectedChanged. CopyAll and
 * CopySelected expose the same clipboard path as the menu, with optional progress reporting.
 * Clicking an event Id raises EventIdClicked, or opens a help page when nothing subscribes. New
 * rows scroll into view when the row just before them was visible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using CalnoVan;
using Microsoft.ManagementConsole;

namespace Firestreamer.Controls
{
	public class ActivityControl : UserControl
	{
		public bool CanCopyAll
		{
			get { return this._CanCopyAll; }
		}
		public event EventHandler<EventArgs> CanCopyAllChanged;
		private bool _CanCopyAll = false;

		public bool CanCopySelected
		{
			get { return this._CanCopySelected; }
		}
		public event EventHandler<EventArgs> CanCopySelectedChanged;
		private bool _CanCopySelected = false;

		public event EventHandler<ActivityEventIdClickedEventArgs> EventIdClicked;

		public ActivityBindingSource ActivityBindingSource
		{
			get { return this._ActivityBindingSource; }
			set
			{
				// The previous source's ListChanged handler is detached, so it no longer holds this control.
				if (this._ActivityBindingSource != null)
				{
					this._ActivityBindingSource.ListChanged -= this.ActivityBindingSource_ListChanged;
				}
				this._ActivityBindingSource = value;
				if (this._ActivityBindingSource != null)
				{
					this._ActivityBindingSource.ListChanged += this.ActivityBindingSource_ListChanged;
					this.ActivityGridView.DataSource = this._ActivityBindingSource;
					this.CheckCanCopyAll();
				}
			}
		}
		private ActivityBindingSource _ActivityBindingSource = null;

		private IContainer components = null;
		private DataGridView ActivityGridView;
		private Label ActivityLabel;
		private BindingSource InternalBindingSource;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private ContextMenuStrip ActivityContextMenu;
		private ToolStripMenuItem VerboseMenuItem;
		private ToolStripSeparator DiagnosticSeparator;
		private ToolStripMenuItem DiagnosticMenuItem;
		private DataGridViewImageColumn SeverityColumn;
		private DataGridViewLinkColumn IdColumn;
		private DataGridViewTextBoxColumn SourceColumn;
		private DataGridViewTextBoxColumn EventColumn;
		private DataGridViewTextBoxColumn TimestampColumn;
		private DataGridViewTextBoxColumn MediumUriColumn;
		private DataGridViewTextBoxColumn MediumBarcodeColumn;
		private ToolStripSeparator VerboseSeparator;
		private ToolStripMenuItem CopyAllMenuItem;
		private ToolStripMenuItem CopySelectedMenuItem;

		public ActivityControl()
		{
			InitializeComponent();
			this.CopyAllMenuItem.Text = Resources.ActivityControlCopyAllActionName;
			this.CopyAllMenuItem.ToolTipText = Resources.ActivityControlCopyAllActionDescription;
			this.CopySelectedMenuItem.Text = Resources.ActivityControlCopySelectedActionName;
			this.CopySelectedMenuItem.ToolTipText = Resources.ActivityControlCopySelectedActionDescription;
		}

		private void ActivityBindingSource_ListChanged(object sender, ListChangedEventArgs e)
		{
			switch(e.ListChangedType)
			{
			case ListChangedType.Reset:
			case ListChangedType.ItemAdded:
			case ListChangedType.ItemDeleted:
				this.CheckCanCopyAll();
				break;
			}
		}

		/// <summary>
		/// Raises CanCopyAllChanged only when the state flips between empty and non-empty, not on
		/// every add.
		/// </summary>
		private void CheckCanCopyAll()
		{
			bool newCanCopyAll = this.ActivityBindingSource.Count > 0;
			if (this._CanCopyAll != newCanCopyAll)
			{
				this._CanCopyAll = newCanCopyAll;
				if (this.CanCopyAllChanged != null)
				{
					this.CanCopyAllChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// When the row just before the new ones is on screen, the view follows the end of the
		/// list: the first shown row becomes RowIndex - 1 + RowCount - DisplayedRowCount + 1.
		/// Example: rows 10-19 are shown (10 displayed) and one row is added at 20, giving 19 + (1
		/// - 10) + 1 = 11, so rows 11-20 show. Inserts at index 0, or a result below zero, leave
		/// the scroll alone.
		/// </summary>
		private void ActivityGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			int firstDisplayedScrollingRowIndex = e.RowIndex;
			if (firstDisplayedScrollingRowIndex > 0)
			{
				firstDisplayedScrollingRowIndex--;
				if (this.ActivityGridView.Rows[firstDisplayedScrollingRowIndex].Displayed)
				{
					firstDisplayedScrollingRowIndex += (e.RowCount - this.ActivityGridView.DisplayedRowCount(false)) + 1;
					if (firstDisplayedScrollingRowIndex >= 0)
					{
						this.ActivityGridView.FirstDisplayedScrollingRowIndex = firstDisplayedScrollingRowIndex;
					}
				}
			}
		}

		private void ActivityGridView_SelectionChanged(object sender, EventArgs e)
		{
			bool canCopySelectedState = this.ActivityGridView.SelectedRows.Count > 0;
			if (this._CanCopySelected != canCopySelectedState)
			{
				this._CanCopySelected = canCopySelectedState;
				if (this.CanCopySelectedChanged != null)
				{
					this.CanCopySelectedChanged(this, EventArgs.Empty);
				}
			}
		}

		private void ActivityGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// RowIndex -1 is the header row; DBNull or empty Id values raise nothing.
			if ((e.ColumnIndex == this.IdColumn.Index) && (e.RowIndex != -1))
			{
				object value = this.ActivityGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
				if (!(value is DBNull))
				{
					string id = value.ToString();
					if (!Strings.IsEmpty(id))
					{
						if (this.EventIdClicked != null)
						{
							ActivityEventIdClickedEventArgs args = new ActivityEventIdClickedEventArgs(id);
							this.EventIdClicked(this, args);
						}
						else
						{
							// With no EventIdClicked subscriber, the invariant help URL format
							// receives the Id as {0} and the current culture name as {1}.
							Uri uri = new Uri(string.Format(CultureInfo.InvariantCulture, Driver.Controller.InvariantResources.GetString("FirestreamerUrlEventHelp", CultureInfo.InvariantCulture), id, CultureInfo.CurrentCulture.Name));
							Internet.OpenUriInDefaultBrowser(uri);
						}
					}
				}
			}
		}

		private void ActivityGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// The severity icon is handed to the image column as a bitmap, which every grid
			// implementation paints (Mono's image cell cannot convert an Icon value).
			System.Drawing.Icon icon = e.Value as System.Drawing.Icon;
			if ((e.ColumnIndex == this.SeverityColumn.Index) && (icon != null))
			{
				System.Drawing.Bitmap bitmap;
				// Each Icon key is converted once, and its bitmap is reused on later repaints.
				if (!this.SeverityBitmaps.TryGetValue(icon, out bitmap))
				{
					bitmap = icon.ToBitmap();
					this.SeverityBitmaps[icon] = bitmap;
				}
				e.Value = bitmap;
				e.FormattingApplied = true;
			}
		}
		private Dictionary<System.Drawing.Icon, System.Drawing.Bitmap> SeverityBitmaps = new Dictionary<System.Drawing.Icon, System.Drawing.Bitmap>();

		/// <summary>
		/// The menu is suppressed without a source. The verbose toggle appears only when Ctrl is
		/// held while opening. The diagnostic item also appears whenever logging is already on, so
		/// a running trace can be stopped without Ctrl.
		/// </summary>
		private void ActivityContextMenu_Opening(object sender, CancelEventArgs e)
		{
			if (this.ActivityBindingSource == null)
			{
				e.Cancel = true;
			}
			else
			{
				this.CopyAllMenuItem.Enabled = this.CanCopyAll;
				this.CopySelectedMenuItem.Enabled = this.CanCopySelected;
				bool verbose = (Control.ModifierKeys & Keys.Control) != Keys.None;
				bool isDiagnosticLogging = this.ActivityBindingSource.IDeviceNotify.GetController().IsDiagnosticLogging;
				this.VerboseMenuItem.Checked = (this.ActivityBindingSource != null) ? this.ActivityBindingSource.Verbose : false;
				this.VerboseMenuItem.Visible = this.VerboseSeparator.Visible = verbose;
				this.DiagnosticMenuItem.Checked = isDiagnosticLogging;
				this.DiagnosticMenuItem.Visible = this.DiagnosticSeparator.Visible = verbose || isDiagnosticLogging;
			}
		}

		private void CopyAllMenuItem_Click(object sender, EventArgs e)
		{
			this.CopyToClipboard(false, null);
		}

		private void CopySelectedMenuItem_Click(object sender, EventArgs e)
		{
			this.CopyToClipboard(true, null);
		}

		private void VerboseMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			if (this.ActivityBindingSource != null)
			{
				this.ActivityBindingSource.Verbose = this.VerboseMenuItem.Checked;
			}
		}

		/// <summary>
		/// CheckOnClick flips Checked before Click is raised, so Checked is the state just chosen:
		/// cleared stops logging, and set starts a trace written to Firestreamer.etl in the user's
		/// Personal folder. If GetFolderPath itself throws, the error message shows an empty path.
		/// </summary>
		private void DiagnosticMenuItem_Click(object sender, EventArgs e)
		{
			if (this.ActivityBindingSource == null)
			{
				return;
			}
			if (!this.DiagnosticMenuItem.Checked)
			{
				this.ActivityBindingSource.IDeviceNotify.GetController().StopDiagnosticLogging();
			}
			else
			{
				string tracingSessionFile = string.Empty;

				try
				{
					tracingSessionFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					tracingSessionFile = System.IO.Path.Combine(tracingSessionFile, "Firestreamer.etl");

					this.ActivityBindingSource.IDeviceNotify.GetController().StartDiagnosticLogging(tracingSessionFile);
					string message = string.Format(CultureInfo.CurrentCulture, Resources.TracingStarted, tracingSessionFile);
					RtlReading.MessageBox(this, message, Resources.TracingMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				catch (Exception error)
				{
					string message = string.Format(CultureInfo.CurrentCulture, Resources.UnableToStartTracing, tracingSessionFile, error.Message);
					RtlReading.MessageBox(this, message, Resources.TracingMessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Returns false when there are no rows, when status signals cancellation, when the text is
		/// empty, or when the clipboard rejects the text. A selection covering every cell is
		/// treated as copy-all. Each row contributes its bound DeviceEvent's ToString() on its own
		/// line.
		/// </summary>
		private bool CopyToClipboard(bool copySelected, SyncStatus status)
		{
			if (status != null)
			{
				status.CanCancel = true;
			}
			if (copySelected && this.ActivityGridView.AreAllCellsSelected(false))
			{
				copySelected = false;
			}
			ICollection rowsToCopy;
			if (copySelected)
			{
				// SelectedRows need not be in grid order, so the rows are sorted by Index to copy
				// them top to bottom.
				DataGridViewSelectedRowCollection selected = this.ActivityGridView.SelectedRows;
				List<DataGridViewRow> ordered = new List<DataGridViewRow>(selected.Count);
				foreach (DataGridViewRow row in selected)
				{
					ordered.Add(row);
				}
				ordered.Sort((DataGridViewRow r1, DataGridViewRow r2) => { return r1.Index.CompareTo(r2.Index); });
				rowsToCopy = ordered;
			}
			else
			{
				rowsToCopy = this.ActivityGridView.Rows;
			}
			if (rowsToCopy.Count == 0)
			{
				return false;
			}
			if (status != null)
			{
				// Progress runs from 0 to the row count, one step per row; cancellation is checked
				// before each row.
				status.ReportProgress(0, rowsToCopy.Count, Resources.ActivityControlCopyActionStatusText);
			}
			StringBuilder clipboardString = new StringBuilder();
			{
				int rowCounter = 0;
				foreach (object rowObject in rowsToCopy)
				{
					if ((status != null) && status.IsCancelSignaled)
					{
						return false;
					}
					DataGridViewRow row = rowObject as DataGridViewRow;
					Driver.DeviceEvent deviceEvent = row.DataBoundItem as Driver.DeviceEvent;
					clipboardString.AppendLine(deviceEvent.ToString());
					if (status != null)
					{
						status.ReportProgress(++rowCounter, rowsToCopy.Count, Resources.ActivityControlCopyActionStatusText);
					}
				}
			}
			string clipboardText = clipboardString.ToString();
			if (Strings.IsEmpty(clipboardText))
			{
				return false;
			}
			try
			{
				Clipboard.SetText(clipboardText);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Public entry points that accept a SyncStatus, so a caller can show progress and cancel;
		/// the menu items pass null instead.
		/// </summary>
		public bool CopyAll(SyncStatus status)
		{
			return this.CopyToClipboard(false, status);
		}

		public bool CopySelected(SyncStatus status)
		{
			return this.CopyToClipboard(true, status);
		}

		/// <summary>
		/// Assigning null through the property detaches the ListChanged handler from the source.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			if (disposing)
			{
				this.ActivityBindingSource = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the grid, its seven bound columns and the context menu. Columns bind by property
		/// name to the event's properties, and automatic column generation is off. The grid's own
		/// clipboard copy is disabled, so copying goes through CopyToClipboard. The grid starts on
		/// an internal source typed to DeviceEventCollection until a real source is assigned
		/// through ActivityBindingSource.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ActivityControl));
			DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle eventCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle timestampCellStyle = new DataGridViewCellStyle();
			this.ActivityGridView = new DataGridView();
			this.SeverityColumn = new DataGridViewImageColumn();
			this.IdColumn = new DataGridViewLinkColumn();
			this.SourceColumn = new DataGridViewTextBoxColumn();
			this.EventColumn = new DataGridViewTextBoxColumn();
			this.TimestampColumn = new DataGridViewTextBoxColumn();
			this.MediumUriColumn = new DataGridViewTextBoxColumn();
			this.MediumBarcodeColumn = new DataGridViewTextBoxColumn();
			this.ActivityContextMenu = new ContextMenuStrip(this.components);
			this.CopyAllMenuItem = new ToolStripMenuItem();
			this.CopySelectedMenuItem = new ToolStripMenuItem();
			this.VerboseSeparator = new ToolStripSeparator();
			this.VerboseMenuItem = new ToolStripMenuItem();
			this.DiagnosticSeparator = new ToolStripSeparator();
			this.DiagnosticMenuItem = new ToolStripMenuItem();
			this.InternalBindingSource = new BindingSource(this.components);
			this.ActivityLabel = new Label();
			this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
			((ISupportInitialize)(this.ActivityGridView)).BeginInit();
			this.ActivityContextMenu.SuspendLayout();
			((ISupportInitialize)(this.InternalBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// ActivityGridView
			// 
			this.ActivityGridView.AllowUserToAddRows = false;
			this.ActivityGridView.AllowUserToDeleteRows = false;
			this.ActivityGridView.AllowUserToOrderColumns = true;
			resources.ApplyResources(this.ActivityGridView, "ActivityGridView");
			this.ActivityGridView.AutoGenerateColumns = false;
			this.ActivityGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
			this.ActivityGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.ActivityGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
			columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
			columnHeadersCellStyle.BackColor = System.Drawing.SystemColors.Control;
			columnHeadersCellStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			columnHeadersCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
			columnHeadersCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			columnHeadersCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			columnHeadersCellStyle.WrapMode = DataGridViewTriState.False;
			this.ActivityGridView.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
			this.ActivityGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.ActivityGridView.Columns.AddRange(new DataGridViewColumn[] {
				this.SeverityColumn,
				this.IdColumn,
				this.SourceColumn,
				this.EventColumn,
				this.TimestampColumn,
				this.MediumUriColumn,
				this.MediumBarcodeColumn});
			this.ActivityGridView.ContextMenuStrip = this.ActivityContextMenu;
			this.ActivityGridView.DataSource = this.InternalBindingSource;
			this.ActivityGridView.GridColor = System.Drawing.SystemColors.Control;
			this.ActivityGridView.Name = "ActivityGridView";
			this.ActivityGridView.ReadOnly = true;
			this.ActivityGridView.RowHeadersVisible = false;
			this.ActivityGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.ActivityGridView.StandardTab = true;
			this.ActivityGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.ActivityGridView_RowsAdded);
			this.ActivityGridView.SelectionChanged += new EventHandler(this.ActivityGridView_SelectionChanged);
			this.ActivityGridView.CellContentClick += new DataGridViewCellEventHandler(this.ActivityGridView_CellContentClick);
			this.ActivityGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(this.ActivityGridView_CellFormatting);
			// 
			// SeverityColumn
			// 
			this.SeverityColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
			this.SeverityColumn.DataPropertyName = "SeverityIcon";
			resources.ApplyResources(this.SeverityColumn, "SeverityColumn");
			this.SeverityColumn.Name = "SeverityColumn";
			this.SeverityColumn.ReadOnly = true;
			this.SeverityColumn.Resizable = DataGridViewTriState.False;
			// 
			// IdColumn
			// 
			this.IdColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			this.IdColumn.DataPropertyName = "Id";
			resources.ApplyResources(this.IdColumn, "IdColumn");
			this.IdColumn.Name = "IdColumn";
			this.IdColumn.ReadOnly = true;
			this.IdColumn.Resizable = DataGridViewTriState.False;
			this.IdColumn.TrackVisitedState = false;
			// 
			// SourceColumn
			// 
			this.SourceColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			this.SourceColumn.DataPropertyName = "Source";
			resources.ApplyResources(this.SourceColumn, "SourceColumn");
			this.SourceColumn.Name = "SourceColumn";
			this.SourceColumn.ReadOnly = true;
			this.SourceColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// EventColumn
			// 
			this.EventColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			this.EventColumn.DataPropertyName = "Text";
			eventCellStyle.WrapMode = DataGridViewTriState.True;
			this.EventColumn.DefaultCellStyle = eventCellStyle;
			resources.ApplyResources(this.EventColumn, "EventColumn");
			this.EventColumn.Name = "EventColumn";
			this.EventColumn.ReadOnly = true;
			this.EventColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// TimestampColumn
			// 
			this.TimestampColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			this.TimestampColumn.DataPropertyName = "TimestampUtc";
			timestampCellStyle.Format = "G";
			timestampCellStyle.NullValue = null;
			this.TimestampColumn.DefaultCellStyle = timestampCellStyle;
			resources.ApplyResources(this.TimestampColumn, "TimestampColumn");
			this.TimestampColumn.Name = "TimestampColumn";
			this.TimestampColumn.ReadOnly = true;
			this.TimestampColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// MediumUriColumn
			// 
			this.MediumUriColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			this.MediumUriColumn.DataPropertyName = "MediumUri";
			resources.ApplyResources(this.MediumUriColumn, "MediumUriColumn");
			this.MediumUriColumn.Name = "MediumUriColumn";
			this.MediumUriColumn.ReadOnly = true;
			this.MediumUriColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// MediumBarcodeColumn
			// 
			this.MediumBarcodeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			this.MediumBarcodeColumn.DataPropertyName = "MediumBarcode";
			resources.ApplyResources(this.MediumBarcodeColumn, "MediumBarcodeColumn");
			this.MediumBarcodeColumn.Name = "MediumBarcodeColumn";
			this.MediumBarcodeColumn.ReadOnly = true;
			this.MediumBarcodeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			// 
			// ActivityContextMenu
			// 
			this.ActivityContextMenu.Items.AddRange(new ToolStripItem[] {
				this.CopyAllMenuItem,
				this.CopySelectedMenuItem,
				this.VerboseSeparator,
				this.VerboseMenuItem,
				this.DiagnosticSeparator,
				this.DiagnosticMenuItem});
			this.ActivityContextMenu.Name = "ContextMenu";
			resources.ApplyResources(this.ActivityContextMenu, "ActivityContextMenu");
			this.ActivityContextMenu.Opening += new CancelEventHandler(this.ActivityContextMenu_Opening);
			// 
			// CopyAllMenuItem
			// 
			this.CopyAllMenuItem.AutoToolTip = true;
			this.CopyAllMenuItem.Name = "CopyAllMenuItem";
			resources.ApplyResources(this.CopyAllMenuItem, "CopyAllMenuItem");
			this.CopyAllMenuItem.Click += new EventHandler(this.CopyAllMenuItem_Click);
			// 
			// CopySelectedMenuItem
			// 
			this.CopySelectedMenuItem.AutoToolTip = true;
			this.CopySelectedMenuItem.Name = "CopySelectedMenuItem";
			resources.ApplyResources(this.CopySelectedMenuItem, "CopySelectedMenuItem");
			this.CopySelectedMenuItem.Click += new EventHandler(this.CopySelectedMenuItem_Click);
			// 
			// VerboseSeparator
			// 
			this.VerboseSeparator.Name = "VerboseSeparator";
			resources.ApplyResources(this.VerboseSeparator, "VerboseSeparator");
			// 
			// VerboseMenuItem
			// 
			this.VerboseMenuItem.AutoToolTip = true;
			this.VerboseMenuItem.CheckOnClick = true;
			this.VerboseMenuItem.Name = "VerboseMenuItem";
			resources.ApplyResources(this.VerboseMenuItem, "VerboseMenuItem");
			this.VerboseMenuItem.CheckedChanged += new EventHandler(this.VerboseMenuItem_CheckedChanged);
			// 
			// DiagnosticSeparator
			// 
			this.DiagnosticSeparator.Name = "DiagnosticSeparator";
			resources.ApplyResources(this.DiagnosticSeparator, "DiagnosticSeparator");
			// 
			// DiagnosticMenuItem
			// 
			this.DiagnosticMenuItem.AutoToolTip = true;
			this.DiagnosticMenuItem.CheckOnClick = true;
			this.DiagnosticMenuItem.Name = "DiagnosticMenuItem";
			resources.ApplyResources(this.DiagnosticMenuItem, "DiagnosticMenuItem");
			this.DiagnosticMenuItem.Click += new EventHandler(this.DiagnosticMenuItem_Click);
			// 
			// InternalBindingSource
			// 
			this.InternalBindingSource.DataSource = typeof(Driver.DeviceEventCollection);
			// 
			// ActivityLabel
			// 
			resources.ApplyResources(this.ActivityLabel, "ActivityLabel");
			this.ActivityLabel.Name = "ActivityLabel";
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.DataPropertyName = "TimestampUtc";
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			this.dataGridViewTextBoxColumn1.ReadOnly = true;
			// 
			// ActivityControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.ActivityLabel);
			this.Controls.Add(this.ActivityGridView);
			this.Name = "ActivityControl";
			((ISupportInitialize)(this.ActivityGridView)).EndInit();
			this.ActivityContextMenu.ResumeLayout(false);
			((ISupportInitialize)(this.InternalBindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
    }
}

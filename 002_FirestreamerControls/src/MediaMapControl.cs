/*
 * Shows a list of media map entries in an editable grid with a navigator toolbar; the grid and the
 * navigator both work through one shared BindingSource. A map assigned through MediaMap reaches
 * the grid through that binding source, and grid edits go back into the same list. List-change and
 * cell-change events keep a Dirty flag up to date. They also re-run per-row validation against the
 * changer configuration once a library number and an IDeviceNotify are set. Read-only mode swaps
 * the editable size column for a display column and hides the add and delete buttons, while the
 * edit-menu members cut, copy, paste, delete and select whole rows.
 */
namespace Firestreamer.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    
    using Firestreamer.Driver;
    
    public class MediaMapControl : UserControl
    {
        private IContainer components;
        /// <summary>
        /// The single list behind the grid and the navigator; the MediaMap property reads and
        /// replaces its DataSource.
        /// </summary>
        private BindingSource _BindingSource;
        /// <summary>
        /// Supplies the element-type dropdown; its DataSource is a type in InitializeComponent and
        /// becomes the item list in the constructor.
        /// </summary>
        private BindingSource ChangerElementTypeItemBindingSource;
        private BindingSource MediumUriTypeItemBindingSource;
        private BindingNavigator _BindingNavigator;
        private ToolStripButton BindingNavigatorAddNewItem;
        private ToolStripLabel bindingNavigatorCountItem;
        private ToolStripButton BindingNavigatorDeleteItem;
        private ToolStripButton bindingNavigatorMoveFirstItem;
        private ToolStripButton bindingNavigatorMovePreviousItem;
        private ToolStripSeparator bindingNavigatorSeparator;
        private ToolStripTextBox bindingNavigatorPositionItem;
        private ToolStripSeparator bindingNavigatorSeparator1;
        private ToolStripButton bindingNavigatorMoveNextItem;
        private ToolStripButton bindingNavigatorMoveLastItem;
        private ToolStripSeparator bindingNavigatorSeparator2;
        private MediaMapGridView _DataGridView;
        private DataGridViewComboBoxColumn ElementTypeColumn;
        private DataGridViewTextBoxColumn ElementNumberColumn;
        private DataGridViewComboBoxColumn MediumUriTypeColumn;
        private DataGridViewTextBoxColumn MediumNameColumn;
        /// <summary>
        /// Editable size column, shown only when the control is not read-only;
        /// DisplayMaximumSizeColumn takes its place in read-only mode.
        /// </summary>
        private DataGridViewTextBoxColumn MaximumSizeColumn;
        private DataGridViewTextBoxColumn DisplayMaximumSizeColumn;
        private DataGridViewCheckBoxColumn ReadOnlyMediumColumn;
        private DataGridViewTextBoxColumn BarcodeColumn;
        /// <summary>
        /// Shown only when the bound map, or a pasted set of entries, reports auto-created media.
        /// </summary>
        private DataGridViewCheckBoxColumn AutoCreatedMediumColumn;
        
        /// <summary>
        /// The control starts read-only, so a caller must set ReadOnly to false before rows can be
        /// edited, added or deleted.
        /// </summary>
        public MediaMapControl()
        {
            this.InitializeComponent();
            
            // Initialize columns:
            this.AutoCreatedMediumColumn.Visible = false;
            this.DisplayMaximumSizeColumn.Visible = false;
            
            // Initialize dropdown lists:
            this.ChangerElementTypeItemBindingSource.DataSource = ChangerElementTypeItem.DataSource;
            this.MediumUriTypeItemBindingSource.DataSource = MediumUriTypeItem.DataSource;
            
            // Initialize binding navigator:
            this._BindingNavigator.BindingSource = this._BindingSource;
            
            // Initialize input limits:
            // Note that this is not entirely reliable for multi-byte characters.
            this.MediumNameColumn.MaxInputLength = ChangerMedia.MediumUriMaximumLength;
            this.BarcodeColumn.MaxInputLength = ChangerMedia.BarcodeMaximumLength;
            
            // Initialize ReadOnly.  Do this last.
            this.ReadOnly = true;
        }
        
        /// <summary>
        /// The getter returns null while the binding source holds only the type placeholder.
        /// </summary>
        public MediaMapCollection MediaMap
        {
            get
            {
                return this._BindingSource.DataSource as MediaMapCollection;
            }
            set
            {
                if (value == null)
                {
                    // Binding to the type rather than to null leaves an empty list of
                    // MediaMapCollection, so the grid keeps its bound columns.
                    this._BindingSource.DataSource = typeof(MediaMapCollection);
                    this.AutoCreatedMediumColumn.Visible = false;
                }
                else
                {
                    this._BindingSource.DataSource = value;
                    this.AutoCreatedMediumColumn.Visible = value.AutoCreatedMediaPresent;
                }
            }
        }
        
        public BindingSource BindingSource
        {
            get
            {
                return this._BindingSource;
            }
        }
        
        public BindingNavigator BindingNavigator
        {
            get
            {
                return this._BindingNavigator;
            }
        }
        
        public MediaMapGridView DataGridView
        {
            get
            {
                return this._DataGridView;
            }
        }
        
        /// <summary>
        /// Reads the grid's own flag, so the grid is the single store of the read-only state.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this._DataGridView.ReadOnly;
            }
            set
            {
                // Freezing Dirty keeps list notifications caused by these grid and binding-source
                // changes from altering Dirty or raising DirtyChanged.
                this.DirtyFrozen = true;
                
                bool readOnly = value;
                this._DataGridView.ReadOnly = readOnly;
                this._DataGridView.AllowUserToDeleteRows = !readOnly;
                // New rows need both an editable control and AllowNewRows; AllowNewRows recomputes
                // the same expression.
                this._BindingSource.AllowNew = !readOnly && this._AllowNewRows;
                this.DisplayMaximumSizeColumn.Visible = readOnly;
                this.MaximumSizeColumn.Visible = !readOnly;
                this.BindingNavigatorAddNewItem.Visible = !readOnly;
                this.BindingNavigatorDeleteItem.Visible = !readOnly;
                
                this.DirtyFrozen = false;
            }
        }
        
        /// <summary>
        /// Kept separately because BindingSource.AllowNew is forced to false in read-only mode and
        /// would lose the caller's choice.
        /// </summary>
        private bool _AllowNewRows = true;
        
        public bool AllowNewRows
        {
            get
            {
                return this._AllowNewRows;
            }
            set
            {
                this.DirtyFrozen = true;
                this._AllowNewRows = value;
                this._BindingSource.AllowNew = !this.ReadOnly && this._AllowNewRows;
                this.DirtyFrozen = false;
            }
        }
        
        /// <summary>
        /// While true, assignments to Dirty are dropped, not deferred, and no DirtyChanged is
        /// raised.
        /// </summary>
        private bool DirtyFrozen = false;
        
        private bool _Dirty = false;
        
        public bool Dirty
        {
            get
            {
                return this._Dirty;
            }
            // DirtyChanged fires on every unfrozen assignment, even when the value does not
            // change.
            set
            {
                if (!this.DirtyFrozen)
                {
                    this._Dirty = value;
                    if (this.DirtyChanged != null)
                    {
                        this.DirtyChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        
        public event EventHandler<EventArgs> DirtyChanged;
        
        private IDeviceNotify _IDeviceNotify = null;
        
        public IDeviceNotify IDeviceNotify
        {
            get
            {
                return this._IDeviceNotify;
            }
            set
            {
                this._IDeviceNotify = value;
            }
        }
        
        /// <summary>
        /// Zero or less turns row validation off, as does a null IDeviceNotify.
        /// </summary>
        private int _LibraryNumber = 0;
        
        public int LibraryNumber
        {
            get
            {
                return this._LibraryNumber;
            }
            set
            {
                this._LibraryNumber = value;
            }
        }
        
        /// <summary>
        /// Item additions, deletions, moves and changes mark the map dirty, and a Reset marks it
        /// clean. Other change types, such as property descriptor changes, leave Dirty alone. This
        /// handler is subscribed before DataGridView_RowsChanged, so Dirty is updated before rows
        /// are revalidated.
        /// </summary>
        private void BindingSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                case ListChangedType.ItemMoved:
                case ListChangedType.ItemChanged:
                    this.Dirty = true;
                    break;
                case ListChangedType.Reset:
                    this.Dirty = false;
                    break;
            }
        }
        
        /// <summary>
        /// The sequence number is used as an index, and the entry found there must carry the same
        /// id. For example, a sequence number of 3 in a two-entry map returns null, as does an
        /// entry at index 3 whose MediumId differs.
        /// </summary>
        public MediaMapEntry GetMediaMapEntry(MediumId mediumId)
        {
            int mediumSequenceNumber = mediumId.MediumSequenceNumber;
            if (!mediumId.Valid || mediumSequenceNumber >= this.MediaMap.Count)
            {
                return null;
            }
            
            MediaMapEntry mediaMapEntry = this.MediaMap[mediumSequenceNumber];
            if (mediaMapEntry.MediumId != mediumId)
            {
                return null;
            }
            
            return mediaMapEntry;
        }
        
        /// <summary>
        /// Leaving the handler empty stops the grid from showing its default error dialog for
        /// values that fail to convert.
        /// </summary>
        private void DataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Do nothing.
        }
        
        /// <summary>
        /// A new row copies the element type, URI type and size of the current row, so adding
        /// several similar media needs fewer edits. With no current row it falls back to a storage
        /// slot, file media and no size limit. Per-medium fields always start blank.
        /// </summary>
        private void BindingSource_AddingNew(object sender, AddingNewEventArgs e)
        {
            MediaMapEntry mediaMapEntry = new MediaMapEntry();
            MediaMapEntry currentMediaMapEntry = this.BindingSource.Current as MediaMapEntry;
            if (currentMediaMapEntry != null)
            {
                mediaMapEntry.ChangerElementType = currentMediaMapEntry.ChangerElementType;
                mediaMapEntry.MediumUriType = currentMediaMapEntry.MediumUriType;
                mediaMapEntry.MediumMaximumSizeMegabytes = currentMediaMapEntry.MediumMaximumSizeMegabytes;
            }
            else
            {
                mediaMapEntry.ChangerElementType = ChangerElementType.StorageSlot;
                mediaMapEntry.MediumUriType = MediumUriType.FileMedia;
                mediaMapEntry.MediumMaximumSizeMegabytes = null;
            }
            mediaMapEntry.ChangerElementNumber = null;
            mediaMapEntry.MediumName = string.Empty;
            mediaMapEntry.MediumBarcode = string.Empty;
            mediaMapEntry.ReadOnlyMedium = false;
            mediaMapEntry.AutoCreatedMedium = false;
            e.NewObject = mediaMapEntry;
        }
        
        private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Validates each added row in turn; for example, RowIndex 5 with RowCount 2 validates
            // rows 5 and 6.
            for (int i = 0; i < e.RowCount; ++i)
            {
                this.ValidateRow(i+e.RowIndex);
            }
        }
        
        private void DataGridView_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            this.ValidateRow(e.RowIndex);
        }
        
        private void DataGridView_RowValidated(object sender, DataGridViewCellEventArgs e)
        {
            this.ValidateRow(e.RowIndex);
        }
        
        /// <summary>
        /// Mono's grid raises RowsAdded only for rows it adds itself, not for rows bound from the
        /// list, never raises RowValidated, and raises CellValidated before it stores the value.
        /// So every row is also checked after the list changed (the grid, through the binding
        /// source's currency manager, has taken the change first) and after a value was stored.
        /// </summary>
        private void DataGridView_RowsChanged(object sender, EventArgs e)
        {
            // Mono's binding source raises no ItemChanged when the grid stores a value, so a
            // stored value marks the map dirty here.
            DataGridViewCellEventArgs cellEventArgs = e as DataGridViewCellEventArgs;
            // Only CellValueChanged supplies cell arguments, and a negative RowIndex means a
            // header cell, which holds no entry value.
            if (cellEventArgs != null && cellEventArgs.RowIndex >= 0)
            {
                this.Dirty = true;
            }
            // Every row is revalidated on each change, so the work grows with the number of rows.
            for (int i = 0; i < this.DataGridView.Rows.Count; ++i)
            {
                this.ValidateRow(i);
            }
        }
        
        /// <summary>
        /// Does nothing until the control is editable, has a positive library number and has an
        /// IDeviceNotify. Otherwise the row's error text is replaced by the entry's own validation
        /// result, which also clears an earlier error once the entry passes.
        /// </summary>
        private void ValidateRow(int rowIndex)
        {
            if (this.ReadOnly || this.LibraryNumber <= 0 || this.IDeviceNotify == null)
            {
                return;
            }
            
            DataGridViewRow row = this.DataGridView.Rows[rowIndex];
            MediaMapEntry entry = (MediaMapEntry)row.DataBoundItem;
            row.ErrorText = entry.Validate(
                this.LibraryNumber,
                this.IDeviceNotify.ChangerConfiguration);
        }
        
        private void DataGridView_EditingControlShowing(
            object sender,
            DataGridViewEditingControlShowingEventArgs e)
        {
            // Only the barcode column gets the text-box hook; other columns keep the plain editing
            // control.
            if (this._DataGridView.CurrentCell.ColumnIndex == this.BarcodeColumn.Index)
            {
                TextBoxBase textBoxBase = e.Control as TextBoxBase;
                BarcodeTextBoxHook.Attach(textBoxBase, true);
            }
        }
        
        /// <summary>
        /// Cut removes what it copies, so it is offered exactly when delete is.
        /// </summary>
        public bool EditMenuCanCut
        {
            get
            {
                return this.EditMenuCanDelete;
            }
        }
        
        public void EditMenuCut()
        {
            // While a cell is being edited, these row commands do nothing.
            if (this.DataGridView.IsCurrentCellInEditMode || !this.EditMenuCanCut)
            {
                return;
            }
            
            this.EditMenuCopy();
            this.EditMenuDelete();
        }
        
        public bool EditMenuCanCopy
        {
            get
            {
                // While editing, copy needs selected text in the text box; otherwise any current
                // cell is enough.
                if (this.DataGridView.IsCurrentCellInEditMode)
                {
                    TextBoxBase textBoxBase = this.DataGridView.EditingControl as TextBoxBase;
                    return (textBoxBase != null && textBoxBase.SelectionLength > 0);
                }
                else
                {
                    return (this.DataGridView.CurrentCell != null);
                }
            }
        }
        
        public void EditMenuCopy()
        {
            if (this.DataGridView.IsCurrentCellInEditMode || !this.EditMenuCanCopy)
            {
                return;
            }
            
            // Clipboard failures are ignored, so a failed copy leaves the clipboard unchanged and
            // shows no error.
            try
            {
                DataObject dataObject = this.DataGridView.GetClipboardContent();
                Clipboard.SetDataObject(dataObject);
            }
            catch
            {
            }
        }
        
        public bool EditMenuCanPaste
        {
            get
            {
                try
                {
                    if (!Clipboard.ContainsText())
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
                
                // While editing, any text on the clipboard can be pasted into a text-box editor.
                if (this.DataGridView.IsCurrentCellInEditMode)
                {
                    TextBoxBase textBoxBase = this.DataGridView.EditingControl as TextBoxBase;
                    if (textBoxBase != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    string text;
                    StringReader stringReader;
                    MediaMapCollection mediaMapCollectionClipboard;
                    try
                    {
                        // The clipboard text is parsed in full each time the property is read, and
                        // paste is offered only if at least one entry parses without throwing.
                        text = Clipboard.GetText();
                        using (stringReader = new StringReader(text))
                        {
                            mediaMapCollectionClipboard = new MediaMapCollection();
                            mediaMapCollectionClipboard.Read(stringReader, true);
                            return mediaMapCollectionClipboard.Count > 0;
                        }
                    }
                    catch
                    {
                    }
                    
                    return false;
                }
            }
        }
        
        public void EditMenuPaste()
        {
            if (this.DataGridView.IsCurrentCellInEditMode)
            {
                return;
            }
            
            // Parsing into a separate collection first means the current map is untouched when the
            // clipboard text fails to parse or holds no entries.
            MediaMapCollection mediaMapCollectionClipboard = new MediaMapCollection();
            try
            {
                string text = Clipboard.GetText();
                using (StringReader stringReader = new StringReader(text))
                {
                    mediaMapCollectionClipboard.Read(stringReader, false);
                }
            }
            catch
            {
                // Entries read before a line that fails are not pasted either.
                return;
            }
            
            if (mediaMapCollectionClipboard.Count == 0)
            {
                return;
            }
            
            // Pasting replaces the selected rows. Delete moves the current cell to the first
            // deleted position, so pasted entries land where the selection was; with no selected
            // rows nothing is deleted.
            EditMenuDelete();
            
            // Entries are inserted from the current row downward. For example, with current row 2
            // and three entries, they take rows 2, 3 and 4, and the old row 2 moves to 5. With no
            // current cell they are appended.
            int currentRowIndex = this.DataGridView.CurrentCellAddress.Y;
            if (currentRowIndex < 0)
            {
                currentRowIndex = this.BindingSource.Count;
            }
            
            foreach (MediaMapEntry mediaMapEntry in mediaMapCollectionClipboard)
            {
                this.BindingSource.Insert(currentRowIndex++, mediaMapEntry);
            }
            
            if (mediaMapCollectionClipboard.AutoCreatedMediaPresent)
            {
                // The column is only ever shown here, never hidden, because the map may already
                // hold auto-created media.
                this.AutoCreatedMediumColumn.Visible = true;
            }
        }
        
        public bool EditMenuCanDelete
        {
            get
            {
                if (this.DataGridView.IsCurrentCellInEditMode)
                {
                    return this.EditMenuCanCopy;
                }
                else
                {
                    // Outside editing, only whole selected rows count; a selection of single cells
                    // cannot be deleted.
                    return (this.DataGridView.SelectedRows.Count > 0);
                }
            }
        }
        
        public void EditMenuDelete()
        {
            if (this.DataGridView.IsCurrentCellInEditMode || !this.EditMenuCanDelete)
            {
                return;
            }
            
            // If everything is selected, one Clear replaces the per-row removals. That raises a
            // Reset, which marks the map clean, so the map is marked dirty again afterwards.
            if (this.DataGridView.AreAllCellsSelected(false))
            {
                this.BindingSource.Clear();
                this.Dirty = true;
            }
            else
            {
                List<int> rowIndiciesToDelete = new List<int>();
                foreach (DataGridViewRow row in this.DataGridView.SelectedRows)
                {
                    rowIndiciesToDelete.Add(row.Index);
                }
                // Removing the highest index first keeps the lower indexes valid. For example,
                // selected rows 1, 4 and 2 are sorted to 4, 2, 1 and removed in that order.
                rowIndiciesToDelete.Sort(
                    delegate(int r1, int r2)
                    {
                        return r2.CompareTo(r1);
                    });
                // After the descending sort the last index is the smallest, so for the example
                // above row 1 becomes current again.
                int rowToSelect = rowIndiciesToDelete[rowIndiciesToDelete.Count - 1];
                foreach (int rowIndex in rowIndiciesToDelete)
                {
                    this.BindingSource.RemoveAt(rowIndex);
                }
                
                // When the deleted rows were at the end, selection moves to the new last row; an
                // emptied grid gives -1, and no current cell is set.
                if (rowToSelect >= this.DataGridView.Rows.Count)
                {
                    rowToSelect = this.DataGridView.Rows.Count - 1;
                }
                
                if (rowToSelect >= 0)
                {
                    this.DataGridView.CurrentCell = this.DataGridView.Rows[rowToSelect].Cells[0];
                }
            }
        }
        
        public bool EditMenuCanSelectAll
        {
            get
            {
                if (this.DataGridView.IsCurrentCellInEditMode)
                {
                    TextBoxBase textBoxBase = this.DataGridView.EditingControl as TextBoxBase;
                    return (
                        textBoxBase != null &&
                        textBoxBase.SelectionLength != textBoxBase.Text.Length);
                }
                else
                {
                    // Outside editing, select-all is offered whenever there is at least one row.
                    return (this.DataGridView.Rows.Count > 0);
                }
            }
        }
        
        public void EditMenuSelectAll()
        {
            if (this.DataGridView.IsCurrentCellInEditMode || !this.EditMenuCanSelectAll)
            {
                return;
            }
            
            this.DataGridView.SelectAll();
            // Mono's SelectAll selects only the cells in RowHeaderSelect mode, .NET's the rows, which Cut and Delete need.
            foreach (DataGridViewRow row in this.DataGridView.Rows)
            {
                row.Selected = true;
            }
        }
        
        public bool IsCurrentCellInEditMode
        {
            get
            {
                return this.DataGridView.IsCurrentCellInEditMode;
            }
        }
        
        public Control EditingControl
        {
            get
            {
                return this.DataGridView.EditingControl;
            }
        }
        
        /// <summary>
        /// Returns true when no edit is in progress, and otherwise whether the grid accepted the
        /// edit.
        /// </summary>
        public bool EndEdit()
        {
            return (!this.DataGridView.IsCurrentCellInEditMode || this.DataGridView.EndEdit());
        }
        
        public bool CancelEdit()
        {
            // Returns true when no edit is in progress, and otherwise whether the grid cancelled
            // the edit.
            return (!this.DataGridView.IsCurrentCellInEditMode || this.DataGridView.CancelEdit());
        }
        
        protected override void Dispose(bool disposing)
        {
            // Disposes the binding sources and navigator that were created with this container.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Builds the toolbar and grid and wires every event handler named above.
        /// AutoGenerateColumns is off, so only the listed columns appear, each bound by
        /// DataPropertyName to an entry property. AllowUserToAddRows is off, so new rows come only
        /// through the binding source's AddNew, which raises AddingNew. Both ListChanged handlers
        /// and CellValueChanged route into validation.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MediaMapControl));
            DataGridViewCellStyle columnHeadersCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle mediumNameCellStyle = new DataGridViewCellStyle();
            this._BindingSource = new BindingSource(this.components);
            this._BindingNavigator = new BindingNavigator(this.components);
            this.BindingNavigatorAddNewItem = new ToolStripButton();
            this.bindingNavigatorCountItem = new ToolStripLabel();
            this.BindingNavigatorDeleteItem = new ToolStripButton();
            this.bindingNavigatorMoveFirstItem = new ToolStripButton();
            this.bindingNavigatorMovePreviousItem = new ToolStripButton();
            this.bindingNavigatorSeparator = new ToolStripSeparator();
            this.bindingNavigatorPositionItem = new ToolStripTextBox();
            this.bindingNavigatorSeparator1 = new ToolStripSeparator();
            this.bindingNavigatorMoveNextItem = new ToolStripButton();
            this.bindingNavigatorMoveLastItem = new ToolStripButton();
            this.bindingNavigatorSeparator2 = new ToolStripSeparator();
            this._DataGridView = new MediaMapGridView();
            this.ElementTypeColumn = new DataGridViewComboBoxColumn();
            this.ChangerElementTypeItemBindingSource = new BindingSource(this.components);
            this.ElementNumberColumn = new DataGridViewTextBoxColumn();
            this.MediumUriTypeColumn = new DataGridViewComboBoxColumn();
            this.MediumUriTypeItemBindingSource = new BindingSource(this.components);
            this.MediumNameColumn = new DataGridViewTextBoxColumn();
            this.MaximumSizeColumn = new DataGridViewTextBoxColumn();
            this.DisplayMaximumSizeColumn = new DataGridViewTextBoxColumn();
            this.ReadOnlyMediumColumn = new DataGridViewCheckBoxColumn();
            this.BarcodeColumn = new DataGridViewTextBoxColumn();
            this.AutoCreatedMediumColumn = new DataGridViewCheckBoxColumn();
            ((ISupportInitialize)this._BindingSource).BeginInit();
            ((ISupportInitialize)this._BindingNavigator).BeginInit();
            this._BindingNavigator.SuspendLayout();
            ((ISupportInitialize)this._DataGridView).BeginInit();
            ((ISupportInitialize)this.ChangerElementTypeItemBindingSource).BeginInit();
            ((ISupportInitialize)this.MediumUriTypeItemBindingSource).BeginInit();
            this.SuspendLayout();
            // 
            // _BindingSource
            // 
            this._BindingSource.DataSource = typeof(MediaMapCollection);
            this._BindingSource.AddingNew += new AddingNewEventHandler(this.BindingSource_AddingNew);
            this._BindingSource.ListChanged += new ListChangedEventHandler(this.BindingSource_ListChanged);
            this._BindingSource.ListChanged += new ListChangedEventHandler(this.DataGridView_RowsChanged);
            // 
            // _BindingNavigator
            // 
            this._BindingNavigator.AddNewItem = this.BindingNavigatorAddNewItem;
            this._BindingNavigator.CountItem = this.bindingNavigatorCountItem;
            this._BindingNavigator.DeleteItem = this.BindingNavigatorDeleteItem;
            this._BindingNavigator.Items.AddRange(new ToolStripItem[] {
                this.bindingNavigatorMoveFirstItem,
                this.bindingNavigatorMovePreviousItem,
                this.bindingNavigatorSeparator,
                this.bindingNavigatorPositionItem,
                this.bindingNavigatorCountItem,
                this.bindingNavigatorSeparator1,
                this.bindingNavigatorMoveNextItem,
                this.bindingNavigatorMoveLastItem,
                this.bindingNavigatorSeparator2,
                this.BindingNavigatorAddNewItem,
                this.BindingNavigatorDeleteItem});
            resources.ApplyResources(this._BindingNavigator, "_BindingNavigator");
            this._BindingNavigator.MoveFirstItem = this.bindingNavigatorMoveFirstItem;
            this._BindingNavigator.MoveLastItem = this.bindingNavigatorMoveLastItem;
            this._BindingNavigator.MoveNextItem = this.bindingNavigatorMoveNextItem;
            this._BindingNavigator.MovePreviousItem = this.bindingNavigatorMovePreviousItem;
            this._BindingNavigator.Name = "_BindingNavigator";
            this._BindingNavigator.PositionItem = this.bindingNavigatorPositionItem;
            this._BindingNavigator.TabStop = true;
            // 
            // BindingNavigatorAddNewItem
            // 
            this.BindingNavigatorAddNewItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.BindingNavigatorAddNewItem, "BindingNavigatorAddNewItem");
            this.BindingNavigatorAddNewItem.Name = "BindingNavigatorAddNewItem";
            // 
            // bindingNavigatorCountItem
            // 
            this.bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
            resources.ApplyResources(this.bindingNavigatorCountItem, "bindingNavigatorCountItem");
            // 
            // BindingNavigatorDeleteItem
            // 
            this.BindingNavigatorDeleteItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.BindingNavigatorDeleteItem, "BindingNavigatorDeleteItem");
            this.BindingNavigatorDeleteItem.Name = "BindingNavigatorDeleteItem";
            // 
            // bindingNavigatorMoveFirstItem
            // 
            this.bindingNavigatorMoveFirstItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorMoveFirstItem, "bindingNavigatorMoveFirstItem");
            this.bindingNavigatorMoveFirstItem.Name = "bindingNavigatorMoveFirstItem";
            // 
            // bindingNavigatorMovePreviousItem
            // 
            this.bindingNavigatorMovePreviousItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorMovePreviousItem, "bindingNavigatorMovePreviousItem");
            this.bindingNavigatorMovePreviousItem.Name = "bindingNavigatorMovePreviousItem";
            // 
            // bindingNavigatorSeparator
            // 
            this.bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
            resources.ApplyResources(this.bindingNavigatorSeparator, "bindingNavigatorSeparator");
            // 
            // bindingNavigatorPositionItem
            // 
            resources.ApplyResources(this.bindingNavigatorPositionItem, "bindingNavigatorPositionItem");
            this.bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
            // 
            // bindingNavigatorSeparator1
            // 
            this.bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
            resources.ApplyResources(this.bindingNavigatorSeparator1, "bindingNavigatorSeparator1");
            // 
            // bindingNavigatorMoveNextItem
            // 
            this.bindingNavigatorMoveNextItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorMoveNextItem, "bindingNavigatorMoveNextItem");
            this.bindingNavigatorMoveNextItem.Name = "bindingNavigatorMoveNextItem";
            // 
            // bindingNavigatorMoveLastItem
            // 
            this.bindingNavigatorMoveLastItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bindingNavigatorMoveLastItem, "bindingNavigatorMoveLastItem");
            this.bindingNavigatorMoveLastItem.Name = "bindingNavigatorMoveLastItem";
            // 
            // bindingNavigatorSeparator2
            // 
            this.bindingNavigatorSeparator2.Name = "bindingNavigatorSeparator2";
            resources.ApplyResources(this.bindingNavigatorSeparator2, "bindingNavigatorSeparator2");
            // 
            // _DataGridView
            // 
            this._DataGridView.AllowUserToAddRows = false;
            this._DataGridView.AutoGenerateColumns = false;
            this._DataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
            this._DataGridView.BackgroundColor = SystemColors.Window;
            columnHeadersCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersCellStyle.BackColor = SystemColors.Control;
            columnHeadersCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            columnHeadersCellStyle.ForeColor = SystemColors.WindowText;
            columnHeadersCellStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersCellStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersCellStyle.WrapMode = DataGridViewTriState.True;
            this._DataGridView.ColumnHeadersDefaultCellStyle = columnHeadersCellStyle;
            this._DataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._DataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.ElementTypeColumn,
                this.ElementNumberColumn,
                this.MediumUriTypeColumn,
                this.MediumNameColumn,
                this.MaximumSizeColumn,
                this.DisplayMaximumSizeColumn,
                this.ReadOnlyMediumColumn,
                this.BarcodeColumn,
                this.AutoCreatedMediumColumn});
            this._DataGridView.DataSource = this._BindingSource;
            resources.ApplyResources(this._DataGridView, "_DataGridView");
            this._DataGridView.GridColor = SystemColors.Control;
            this._DataGridView.Name = "_DataGridView";
            this._DataGridView.CellValidated += new DataGridViewCellEventHandler(this.DataGridView_CellValidated);
            this._DataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
            this._DataGridView.RowValidated += new DataGridViewCellEventHandler(this.DataGridView_RowValidated);
            this._DataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.DataGridView_RowsChanged);
            this._DataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.DataGridView_EditingControlShowing);
            this._DataGridView.DataError += new DataGridViewDataErrorEventHandler(this.DataGridView_DataError);
            // 
            // ElementTypeColumn
            // 
            this.ElementTypeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.ElementTypeColumn.DataPropertyName = "ChangerElementType";
            this.ElementTypeColumn.DataSource = this.ChangerElementTypeItemBindingSource;
            this.ElementTypeColumn.DisplayMember = "DisplayName";
            this.ElementTypeColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            resources.ApplyResources(this.ElementTypeColumn, "ElementTypeColumn");
            this.ElementTypeColumn.Name = "ElementTypeColumn";
            this.ElementTypeColumn.ValueMember = "Value";
            // 
            // ChangerElementTypeItemBindingSource
            // 
            this.ChangerElementTypeItemBindingSource.DataSource = typeof(ChangerElementTypeItem);
            // 
            // ElementNumberColumn
            // 
            this.ElementNumberColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.ElementNumberColumn.DataPropertyName = "ChangerElementNumber";
            resources.ApplyResources(this.ElementNumberColumn, "ElementNumberColumn");
            this.ElementNumberColumn.MaxInputLength = 4;
            this.ElementNumberColumn.Name = "ElementNumberColumn";
            // 
            // MediumUriTypeColumn
            // 
            this.MediumUriTypeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.MediumUriTypeColumn.DataPropertyName = "MediumUriType";
            this.MediumUriTypeColumn.DataSource = this.MediumUriTypeItemBindingSource;
            this.MediumUriTypeColumn.DisplayMember = "DisplayName";
            this.MediumUriTypeColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            resources.ApplyResources(this.MediumUriTypeColumn, "MediumUriTypeColumn");
            this.MediumUriTypeColumn.Name = "MediumUriTypeColumn";
            this.MediumUriTypeColumn.ValueMember = "Value";
            // 
            // MediumUriTypeItemBindingSource
            // 
            this.MediumUriTypeItemBindingSource.DataSource = typeof(MediumUriTypeItem);
            // 
            // MediumNameColumn
            // 
            this.MediumNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.MediumNameColumn.DataPropertyName = "MediumName";
            mediumNameCellStyle.WrapMode = DataGridViewTriState.True;
            this.MediumNameColumn.DefaultCellStyle = mediumNameCellStyle;
            resources.ApplyResources(this.MediumNameColumn, "MediumNameColumn");
            this.MediumNameColumn.MaxInputLength = 1900;
            this.MediumNameColumn.Name = "MediumNameColumn";
            // 
            // MaximumSizeColumn
            // 
            this.MaximumSizeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.MaximumSizeColumn.DataPropertyName = "MediumMaximumSizeMegabytes";
            resources.ApplyResources(this.MaximumSizeColumn, "MaximumSizeColumn");
            this.MaximumSizeColumn.MaxInputLength = 7;
            this.MaximumSizeColumn.Name = "MaximumSizeColumn";
            this.MaximumSizeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // DisplayMaximumSizeColumn
            // 
            this.DisplayMaximumSizeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.DisplayMaximumSizeColumn.DataPropertyName = "DisplayMaximumSizeMegabytes";
            resources.ApplyResources(this.DisplayMaximumSizeColumn, "DisplayMaximumSizeColumn");
            this.DisplayMaximumSizeColumn.Name = "DisplayMaximumSizeColumn";
            this.DisplayMaximumSizeColumn.ReadOnly = true;
            // 
            // ReadOnlyMediumColumn
            // 
            this.ReadOnlyMediumColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.ReadOnlyMediumColumn.DataPropertyName = "ReadOnlyMedium";
            resources.ApplyResources(this.ReadOnlyMediumColumn, "ReadOnlyMediumColumn");
            this.ReadOnlyMediumColumn.Name = "ReadOnlyMediumColumn";
            // 
            // BarcodeColumn
            // 
            this.BarcodeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.BarcodeColumn.DataPropertyName = "MediumBarcode";
            resources.ApplyResources(this.BarcodeColumn, "BarcodeColumn");
            this.BarcodeColumn.MaxInputLength = 36;
            this.BarcodeColumn.Name = "BarcodeColumn";
            this.BarcodeColumn.Resizable = DataGridViewTriState.True;
            // 
            // AutoCreatedMediumColumn
            // 
            this.AutoCreatedMediumColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.AutoCreatedMediumColumn.DataPropertyName = "AutoCreatedMedium";
            resources.ApplyResources(this.AutoCreatedMediumColumn, "AutoCreatedMediumColumn");
            this.AutoCreatedMediumColumn.Name = "AutoCreatedMediumColumn";
            // 
            // MediaMapControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._DataGridView);
            this.Controls.Add(this._BindingNavigator);
            this.Name = "MediaMapControl";
            ((ISupportInitialize)this._BindingSource).EndInit();
            ((ISupportInitialize)this._BindingNavigator).EndInit();
            this._BindingNavigator.ResumeLayout(false);
            this._BindingNavigator.PerformLayout();
            ((ISupportInitialize)this._DataGridView).EndInit();
            ((ISupportInitialize)this.ChangerElementTypeItemBindingSource).EndInit();
            ((ISupportInitialize)this.MediumUriTypeItemBindingSource).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Shows each tag group of a TagGridModel as its own header-less DataGridView, stacked in a
 * one-column TableLayoutPanel under a checkbox that hides or shows it, below a single header grid
 * bound to the model's headerDataTable. The user resizes and sorts only the header grid. Its
 * column widths, sort order and column visibility are copied onto every group grid, matching
 * columns by index for widths and by name for sorting and visibility. setModel must run before the
 * model-driven members work; it subscribes to the model's events and rebuilds everything through
 * refreshGrids. Edits in the group grids go straight into the model's DataTables, after cell
 * validation has rejected bad dates, RFIDs and tag types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using GarlaFen;
using TagManager.Entities;

namespace TagManager.Controls
{
    /// <summary>
    /// Column widths are copied by position, so every group DataTable is expected to share
    /// headerDataTable's column order.
    /// </summary>
    public class TagGridControl : UserControl
    {
        /// <summary>
        /// Null until setModel runs; only updateColumnVisibilities checks for that, and the other
        /// model-driven methods use it directly.
        /// </summary>
        TagGridModel _tagGridModel;

        /// <summary>
        /// Pairs a group's show/hide checkbox with the grid that displays that group's rows.
        /// </summary>
        private class GroupTable
        {
            public string name;
            public CheckBox Checkbox;
            public DataGridView Table;
        }
        /// <summary>
        /// Keyed by group name; AddGroup uses Add and throws on a name already present, so addGroup
        /// checks ContainsKey first and refreshGrids clears the dictionary before refilling it.
        /// </summary>
        Dictionary<string, GroupTable> _groups = new Dictionary<string, GroupTable>();

        /// <summary>
        /// Keyed by headerDataTable column name rather than position, and rebuilt from the current
        /// header widths on every updateColumnWidths call.
        /// </summary>
        Dictionary<string, int> lastUserSetColumnWidths = new Dictionary<string, int>();
        // Needed to know what width to put header in after a reset.

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dataGridViewHeader;
        private System.Windows.Forms.TableLayoutPanel layout;

        public TagGridControl()
        {
            InitializeComponent();
            dataGridViewHeader.BackgroundColor = System.Drawing.Color.White;
            layout.AutoScroll = true;
            layout.ColumnCount = 0;

            // Any width change on the header, including one set in code, re-runs
            // updateColumnWidths so the group grids follow it.
            dataGridViewHeader.ColumnWidthChanged += (s, e) => updateColumnWidths();

            dataGridViewHeader.ColumnHeaderMouseClick += ColumnHeaderMouseClick;

            dataGridViewHeader.MultiSelect = false;
            dataGridViewHeader.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewHeader.RowHeadersVisible = false;

            // The settings object is shared, so this handler can fire before setModel has supplied
            // a model.
            Properties.Settings.Default.PropertyChanged += Setting_changed_handler;
        }

        /// <summary>
        /// Only settings that change whether the lookup or tag-type columns are shown trigger a
        /// visibility update; other property changes are ignored.
        /// </summary>
        void Setting_changed_handler(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Properties.Settings.Default.Display_AnimalKey_Column)
                || e.PropertyName == nameof(Properties.Settings.Default.Application_Region)
                || e.PropertyName == nameof(Properties.Settings.Default.show_fdxHdx_column))
            {
                updateColumnVisibilities();
            }
        }

        /// <summary>
        /// Wires the model's events to the matching refresh methods, binds the header, then builds
        /// the group grids last, once the header columns exist.
        /// </summary>
        public void setModel(TagGridModel model)
        {
            _tagGridModel = model;

            _tagGridModel.TagsChanged += (s, e) => refreshGrids();
            _tagGridModel.GroupAdded += (s, group) => addGroup(group);
            _tagGridModel.FieldRenamed += (s, e) => updateUserNames();
            _tagGridModel.HeaderReset += (s, e) => headerResetFixWidths();

            // Binding generates the header columns from the table, so the sort-mode loop below
            // must run after this line.
            dataGridViewHeader.DataSource = _tagGridModel.headerDataTable;
            // Mono makes the columns again when the window shows; the names and visibilities are
            // then set again.
            dataGridViewHeader.DataBindingComplete += (s, e) => { updateUserNames(); updateColumnVisibilities(); };

            foreach (DataGridViewColumn c in dataGridViewHeader.Columns)
            {
                c.SortMode = DataGridViewColumnSortMode.Automatic;
            }
            // Sorting happens only on the header; this handler replays it on every group grid.
            dataGridViewHeader.Sorted += (s, e) => updateSorting();

            refreshGrids();
        }

        /// <summary>
        /// Out-of-range indexes get 30 instead of throwing, e.g. -1, or 5 on a five-column header.
        /// </summary>
        public int getColumnWidth(int index)
        {
            if (index < 0 || index >= dataGridViewHeader.ColumnCount)
                return 30;

            return dataGridViewHeader.Columns[index].Width;
        }

        /// <summary>
        /// Applies the header's sorted column, matched by name, and its direction to every group
        /// grid. Any sort order other than Ascending, including None, is applied as Descending.
        /// </summary>
        private void updateSorting()
        {
            foreach (var kvp in _groups)
            {
                ListSortDirection dir = dataGridViewHeader.SortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                var column = kvp.Value.Table.Columns[dataGridViewHeader.SortedColumn.Name];
                kvp.Value.Table.Sort(column, dir);
            }     
        }

        private void removeColumn(int index)
        {
            foreach (var kvp in _groups)
            {
                kvp.Value.Table.Columns.RemoveAt(index);
            }
        }

        /// <summary>
        /// Handles the model's GroupAdded event: builds a grid for a group not yet shown, reading
        /// its table from _gridTableData, then copies the header widths and column visibilities so
        /// the new grid lines up.
        /// </summary>
        private void addGroup(string groupName)
        {
            Console.WriteLine(groupName + " added");

            if (!_groups.ContainsKey(groupName))
            {
                var data = _tagGridModel._gridTableData[groupName];
                AddGroup(groupName, data);
            }

            updateColumnWidths();
            updateColumnVisibilities();
        }

        /// <summary>
        /// Copies display names onto the header columns by position; GetColumnNames(false) must
        /// return at least one name per header column, or the indexing throws.
        /// </summary>
        void updateUserNames()
        {
            var names = _tagGridModel.GetColumnNames(false);
            for (var i = 0; i < dataGridViewHeader.Columns.Count; i++)
            {
                dataGridViewHeader.Columns[i].HeaderText = names[i];
            }
            // Mono does not repaint a header whose text is set.
            dataGridViewHeader.Invalidate();
        }

        /// <summary>
        /// After the model resets the header, restores each column that still exists to the width
        /// recorded under its name, then reapplies the display names.
        /// </summary>
        void headerResetFixWidths()
        {
            // Iterates a copy because setting Width fires ColumnWidthChanged, whose
            // updateColumnWidths clears and refills lastUserSetColumnWidths in the middle of the
            // loop.
            foreach (var kvp in new Dictionary<string, int>(lastUserSetColumnWidths))
            {
                if (dataGridViewHeader.Columns.Contains(kvp.Key))
                {
                    dataGridViewHeader.Columns[kvp.Key].Width = kvp.Value;
                }
            }

            updateUserNames();
        }

        /// <summary>
        /// Rebuilds every group grid from the model's tables; the new checkboxes start checked, so
        /// hidden groups reappear after a refresh.
        /// </summary>
        private void refreshGrids()
        {
            // Mono adds no header column for a field added to the bound table; binding again makes
            // it, and the widths recorded by name are put back.
            if (dataGridViewHeader.ColumnCount != _tagGridModel.headerDataTable.Columns.Count)
            {
                dataGridViewHeader.DataSource = null;
                dataGridViewHeader.DataSource = _tagGridModel.headerDataTable;
                headerResetFixWidths();
            }

            // Old grids are unbound, disposed and dropped from the dictionary here; UpdateGroups
            // removes them from the layout. Under Mono a removed grid still paints: one still bound
            // to a table that lost a column throws, and so does an unbound one scrolled sideways.
            foreach (var old in _groups.Values)
            {
                old.Table.DataSource = null;
                old.Table.Dispose();
            }
            _groups.Clear();

            foreach (var kvp in _tagGridModel._gridTableData)  // refresh grid.
            {
                string group = kvp.Key;
                var tagDataTable = kvp.Value;

                AddGroup(group, tagDataTable);
            }

            UpdateGroups();
            updateUserNames();
            // Widths and visibilities are applied after all groups exist, so every grid receives
            // them.
            updateColumnWidths();
            updateColumnVisibilities();
        }

        /// <summary>
        /// Creates the checkbox and grid for one group and binds the grid directly to tagsData, so
        /// accepted edits land in the model's table. Lays out all groups again on every call.
        /// </summary>
        public void AddGroup(string groupName, DataTable tagsData)
        {
            // Create group table
            var group_table = new GroupTable();

            // Create checkbox for showing/hiding group
            group_table.Checkbox = new CheckBox()
            {
                Text = groupName,
                Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top,
                AutoSize = true,
                BackColor = Color.FromArgb(250, 250, 250),
                Margin = new Padding(3, 0, 0, 0),
                Checked = true,
            };
            // Toggling the checkbox only hides the grid; its rows and selection remain.
            group_table.Checkbox.CheckStateChanged += (s, e) =>
            {
                group_table.Table.Visible = group_table.Checkbox.Checked;
            };

            // Create table for values
            group_table.Table = new DataGridView()
            {
                ColumnHeadersVisible = false,
                Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top,
                AutoSize = true,
                BackgroundColor = Color.White,
                Margin = new Padding(0),
                AllowUserToResizeColumns = false,
                AllowUserToResizeRows = false,
                MultiSelect = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                RowHeadersVisible = false,
                BorderStyle = BorderStyle.None,
                ReadOnly = false,
                // Tags are added with the Add tag button; a new-row line would leave rows of DBNull
                // cells (and under Mono hides the rows added below it).
                AllowUserToAddRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None

            };

            // Row height is fixed, and users cannot resize rows or columns in group grids; column
            // widths come only from the header.
            // 20, not 18: under Mono an 18-pixel first row is drawn without its text.
            group_table.Table.RowTemplate.Height = 20;

            //Assign source. With a binding context of its own the grid makes its columns at once
            // (Mono waits for a handle), so the widths and visibilities below find them.
            group_table.Table.BindingContext = new BindingContext();
            group_table.Table.DataSource = tagsData;
            // Mono makes the columns again when the grid shows; widths and visibilities then follow.
            group_table.Table.DataBindingComplete += (s, e) => { updateColumnWidths(); updateColumnVisibilities(); };

            _groups.Add(groupName, group_table);

            // Add context menu to each row so that single rows can be deleted.
            group_table.Table.MouseClick += CellMouseClick;
            group_table.Table.CellValidating += ValidateUserInput;

            // Values the bound column cannot accept are reverted without the default error dialog.
            group_table.Table.DataError += HandleDataErrorQuietly;

            group_table.Table.CellFormatting += dataGridView1_CellFormatting;

            // A second MouseClick handler: a click with any button clears the selections in the
            // other groups, while CellMouseClick handles only right clicks.
            group_table.Table.MouseClick += (s, e) => selectionChanged(group_table.Table);

            UpdateGroups();
        }

        /// <summary>
        /// Keeps row selection confined to one group grid at a time by clearing every grid other
        /// than the one clicked.
        /// </summary>
        void selectionChanged(DataGridView selectedDgv)
        {
            Console.WriteLine("Selection Changed");

            foreach (var kvp in _groups.Values)
            {
                var dgv = kvp.Table;

                if (selectedDgv != dgv)
                {
                    dgv.ClearSelection();  // Deselects when a selection in another datagrid occurs (eg changing what groups are highlighted)
                }
            }
        }


        /// <summary>
        /// Runs for every cell painted and reads the row's RFID cell by column name; rows whose
        /// RFID the model reports as duplicated are drawn in red, the others in the default colour.
        /// Rows with a null RFID value are skipped.
        /// </summary>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            var objc_value = grid.Rows[e.RowIndex].Cells[TagGridModel.RFID].Value;

            if (objc_value != null)
            {
                var rfid = objc_value.ToString();

                // Other rows go back to the default colour: after a row is deleted the grid's rows
                // hold other tags.
                grid.Rows[e.RowIndex].DefaultCellStyle.ForeColor = _tagGridModel.isTagDuplicate(rfid) ? Color.Red : Color.Empty;
            }
        }

        /// <summary>
        /// Cancelling and abandoning the edit restores the cell's previous value.
        /// </summary>
        void HandleDataErrorQuietly(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
            ((DataGridView)sender).CancelEdit();
        }

        /// <summary>
        /// Compares formatted text, so re-entering the same text is never checked. A changed date
        /// cell that DateTime.TryParse rejects, e.g. "abc", is reverted. RFID and tag-type cells
        /// are reverted when RFIDTag.FromString yields RFIDTag.Empty or TagTypeFromString yields
        /// eTagType.INVALID.
        /// </summary>
        void ValidateUserInput(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;

            string newValue = e.FormattedValue.ToString();
            string oldValue = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].FormattedValue.ToString();

            if (newValue != oldValue)  // If a change occurs
            {
                if (dgv.Columns[e.ColumnIndex].ValueType == typeof(DateTime) && !DateTime.TryParse(newValue, out DateTime d)) // If this is a date field and the new value isn't a date
                {
                    e.Cancel = true;
                    dgv.CancelEdit();
                    return;
                }

                // The column name is looked up in headerDataTable using the group grid's column
                // index, which relies on both having the same column order.
                if (_tagGridModel.headerDataTable.Columns[e.ColumnIndex].ColumnName == TagGridModel.RFID
                    && RFIDTag.FromString(newValue, true) == RFIDTag.Empty)  // If this is an RFID field and the new value is not an RFID
                {
                    e.Cancel = true;
                    dgv.CancelEdit();
                    return;
                }

                if (_tagGridModel.headerDataTable.Columns[e.ColumnIndex].ColumnName == TagGridModel.TagType 
                    && TagGridModel.TagTypeFromString(newValue) == eTagType.INVALID)  // If this is a TagType and not a TagType
                {
                    e.Cancel = true;
                    dgv.CancelEdit();
                    return;
                }
            }
        }

        /// <summary>
        /// Clears and rebuilds the whole layout: group n takes row 2n for its checkbox and row 2n+1
        /// for its grid, e.g. the second group uses rows 2 and 3.
        /// </summary>
        private void UpdateGroups()
        {
            layout.Controls.Clear();
            layout.RowStyles.Clear();
            layout.RowCount = 0;

            foreach (var kvp in _groups)
            {
                var group_table = kvp.Value;

                // Add checkbox
                int row = layout.RowCount;
                layout.RowCount++;
                layout.Controls.Add(group_table.Checkbox, 0, row);

                // Add table
                row = layout.RowCount;
                layout.RowCount++;
                layout.Controls.Add(group_table.Table, 0, row);

                // Keeps each grid's visibility in step with its checkbox after the rebuild.
                group_table.Table.Visible = group_table.Checkbox.Checked;
            }
        }

        /// <summary>
        /// Shows or hides the lookup and tag-type columns, found by name, in the same way on the
        /// header and every group grid; each group table must contain both columns.
        /// </summary>
        private void updateColumnVisibilities()
        {
            // Settings can change before setModel has been called.
            if (_tagGridModel == null)
                return;

            dataGridViewHeader.Columns[TagGridModel.Lookup].Visible = TagGridModel.LookUpColumnShown();  // For lookup
            dataGridViewHeader.Columns[TagGridModel.TagType].Visible = TagGridModel.HdxFdxColumnShown();  // For TagType

            foreach (var group in _groups.Values)
            {
                group.Table.Columns[TagGridModel.Lookup].Visible = TagGridModel.LookUpColumnShown();  // For lookup
                group.Table.Columns[TagGridModel.TagType].Visible = TagGridModel.HdxFdxColumnShown();  // For TagType
            }
        }

        /// <summary>
        /// Records each header column's width under the model's column name and copies it to the
        /// column at the same index in every group grid. Groups with fewer columns are skipped past
        /// their last one: with header widths 100 and 80, a one-column group gets only 100.
        /// </summary>
        private void updateColumnWidths()
        {
            // Cleared first so that names of removed columns don't linger.
            lastUserSetColumnWidths.Clear();

            var userset_columns = dataGridViewHeader.ColumnCount;
            var total_columns = _tagGridModel.headerDataTable.Columns.Count;

            for (var i = 0; i < userset_columns; i++)
            {
                // Note: columns may be added before the model adjust to be the same.

                var width = dataGridViewHeader.Columns[i].Width;
                lastUserSetColumnWidths.Add(_tagGridModel.headerDataTable.Columns[i].ColumnName, width);

                foreach (var kvp in _groups)
                {
                    if (i < kvp.Value.Table.ColumnCount)
                        kvp.Value.Table.Columns[i].Width = width;
                }
            }
        }

        /// <summary>
        /// Prompts for a name and passes it to AddTagsField only when the dialog returns OK;
        /// cancelling changes nothing.
        /// </summary>
        private void addNewTagColumn()
        {
            FrmInputBox n = new FrmInputBox(Resource_Labels.Tag_Grid, Resource_Labels.Enter_column_name_, null);
            if (n.ShowDialog() == DialogResult.OK)
            {
                _tagGridModel.AddTagsField(n.Response);
            }
        }

        private void renameTagColumn(int index)
        {
            FrmInputBox n = new FrmInputBox(Resource_Labels.Tag_Grid, Resource_Labels.Enter_column_name_, null);
            if (n.ShowDialog() == DialogResult.OK)
            {
                _tagGridModel.RenameTagsField(index, n.Response);
            }
        }

        /// <summary>
        /// Uses the same prompt; the entered text is passed, together with index, to FillAllFields.
        /// </summary>
        private void fillColumns(int index)
        {
            FrmInputBox n = new FrmInputBox(Resource_Labels.Tag_Grid, Resource_Labels.Enter_column_name_, null);
            if (n.ShowDialog() == DialogResult.OK)
            {
                _tagGridModel.FillAllFields(index, n.Response);
            }
        }

        /// <summary>
        /// Removes the clicked row through the model, by its position in the group's table (the
        /// grid may be sorted).
        /// </summary>
        private void deleteRow(DataGridView dgv, int row)
        {
            DataRow r = ((DataRowView)dgv.Rows[row].DataBoundItem).Row;
            foreach (var kvp in _groups)
            {
                if (kvp.Value.Table == dgv)
                {
                    // The model's TagsChanged rebuilds _groups, so the loop ends here.
                    _tagGridModel.delete_rows(kvp.Key, new int[] { r.Table.Rows.IndexOf(r) });
                    return;
                }
            }
        }

        /// <summary>
        /// Ticks every row of the given tables, the model's Select column.
        /// </summary>
        private void selectRows(IEnumerable<DataTable> tables)
        {
            foreach (DataTable table in tables)
            {
                foreach (DataRow r in table.Rows)
                {
                    r[TagGridModel.Select] = true;
                }
            }
            Refresh();
        }

        /// <summary>
        /// Prompts for the field whose latest stored value the Lookup column shows.
        /// </summary>
        private void replaceLookup()
        {
            FrmInputBox n = new FrmInputBox(Resource_Labels.Column_Lookup, Resource_Labels.Data_to_lookup_, null);
            if (n.ShowDialog() == DialogResult.OK)
            {
                _tagGridModel.SetLookupField(n.Response);
            }
        }

        /// <summary>
        /// Handles right clicks only and builds a fresh menu each time. Fill is offered for user
        /// fields and timestamp columns, Rename and Delete user field only for user fields. The
        /// index is captured, so each menu acts on the column that was clicked.
        /// </summary>
        private void ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenu m = new ContextMenu();
                MenuItem mi = new MenuItem("Add New...");
                mi.Click += (se, ev) => addNewTagColumn();
                m.MenuItems.Add(mi);

                mi = new MenuItem("Replace Lookup...");
                mi.Click += (se, ev) => replaceLookup();
                m.MenuItems.Add(mi);

                var index = e.ColumnIndex;
                if (_tagGridModel.IsUserField(index)
                    || _tagGridModel.IsTimestamp(index))
                {
                    mi = new MenuItem("Fill...");
                    mi.Click += (se, ev) => fillColumns(index);
                    m.MenuItems.Add(mi);
                }

                if (_tagGridModel.IsUserField(index))
                {
                    mi = new MenuItem("Rename");
                    mi.Click += (se, ev) => renameTagColumn(index);
                    m.MenuItems.Add(mi);

                    mi = new MenuItem("Delete user field");
                    mi.Click += (se, ev) => _tagGridModel.RemoveUserField(index);
                    m.MenuItems.Add(mi);
                }

                m.MenuItems.Add("-");

                mi = new MenuItem("Delete All");
                // Clears both the tags and the user fields.
                mi.Click += (se, ev) => _tagGridModel.ClearTagsGrid(true, true);
                m.MenuItems.Add(mi);

                // Cursor.Position is in screen coordinates, so it is converted to header client
                // coordinates for Show.
                m.Show(dataGridViewHeader, dataGridViewHeader.PointToClient(Cursor.Position));
            }
        }

        /// <summary>
        /// A right click on a data row opens the row menu; clicks below the last row hit-test to a
        /// negative RowIndex and are ignored.
        /// </summary>
        private void CellMouseClick(object sender, MouseEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;

            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            DataGridView.HitTestInfo htr = dgv.HitTest(e.X, e.Y);

            if (htr.RowIndex < 0)
            {
                return;
            }
            else
            {
                // "Right clicked a row."
                ContextMenu m = new ContextMenu();
                MenuItem mi = null;

                mi = new MenuItem("Delete row");
                mi.Click += (se, ev) => deleteRow(dgv, htr.RowIndex);
                m.MenuItems.Add(mi);

                mi = new MenuItem("Delete all");
                mi.Click += (se, ev) => _tagGridModel.ClearTagsGrid(true, true);
                m.MenuItems.Add(mi);

                m.MenuItems.Add("-");

                mi = new MenuItem("Select group");
                mi.Click += (se, ev) => selectRows(new DataTable[] { (DataTable)dgv.DataSource });
                m.MenuItems.Add(mi);

                mi = new MenuItem("Select all");
                mi.Click += (se, ev) => selectRows(_tagGridModel._gridTableData.Values);
                m.MenuItems.Add(mi);

                // Shown at the click point, which is already in this grid's client coordinates.
                m.Show(dgv, new Point(e.X, e.Y));
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewHeader = new System.Windows.Forms.DataGridView();
            this.layout = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHeader)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewHeader
            // 
            this.dataGridViewHeader.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.dataGridViewHeader.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewHeader.Margin = new System.Windows.Forms.Padding(2);
            this.dataGridViewHeader.Name = "dataGridViewHeader";
            this.dataGridViewHeader.RowTemplate.Height = 28;
            this.dataGridViewHeader.Size = new System.Drawing.Size(614, 20);
            this.dataGridViewHeader.TabIndex = 0;
            // 
            // layout
            // 
            this.layout.ColumnCount = 1;
            this.layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layout.Location = new System.Drawing.Point(0, 20);
            this.layout.Margin = new System.Windows.Forms.Padding(2);
            this.layout.Name = "layout";
            this.layout.RowCount = 1;
            this.layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.layout.Size = new System.Drawing.Size(614, 328);
            this.layout.TabIndex = 1;
            // 
            // TagGridControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layout);
            this.Controls.Add(this.dataGridViewHeader);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "TagGridControl";
            this.Size = new System.Drawing.Size(614, 348);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHeader)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion



    }
}

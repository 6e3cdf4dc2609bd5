/*
 * Shows RFID tag reads in a grid grouped by source, keeping a parallel store keyed by group name
 * whose lists match the visible rows. Columns 0 to 6 are fixed (group, 1-based index within the
 * group, tick box, RFID, lookup value, timestamp, FDX/HDX), and each column from 7 on maps to one
 * entry of the user field list and to the same position in every read's field data. Loading,
 * edits, deletes and menu actions change the store, then either add rows or rebuild every row from
 * it. A worker thread can fill lookup values from the database, and the grid is redrawn on the UI
 * thread once it finishes. Most changes raise TagsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using GarlaFen;
using System.Drawing;
using System.Data;
using System.Threading;
using TagManager.Entities;
using System.ComponentModel;

namespace TagManager
{
    public class ctrlTagGrid : GridEX, ITagGrid
    {
        public ctrlTagGrid()
        {
            InitializeComponent();
            // Edit mode is switched to EditOnEnter later, by LostFocus and by right-clicks that
            // open the menu.
            this.AutoEdit = false; // "true" would mess with the keydown handler which catches the delete key
            DelayEditionOnClick = true;
            CellSelectionMode = CellSelectionMode.SingleCell;
            SelectionMode = Janus.Windows.GridEX.SelectionMode.MultipleSelection;
            LostFocus += new EventHandler(ctrlTagGrid_LostFocus);
            // The settings object is shared across the application, so the handler is removed on
            // Disposed; otherwise the settings event would keep a reference to this control after
            // it is disposed.
            Properties.Settings.Default.PropertyChanged += Setting_changed_handler;
            Disposed += (s, e) => Properties.Settings.Default.PropertyChanged -= Setting_changed_handler;
        }

        /// <summary>
        /// A lookup by animal key needs both an open external database and a key name from it.
        /// </summary>
        private bool can_look_up()
        {
            return (ExternalDatabaseManager.Instance.CurrentDatabase != null && ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey != null);
        }

        private void update_FDX_HDX_column()
        {
            // Column 6 holds the "HDX"/"FDX" text written by add_row.
            RootTable.Columns[6].Visible = Properties.Settings.Default.show_fdxHdx_column;
        }

        private void update_NLIS_column()
        {
            // When an external database gives an animal key, it becomes the lookup field and
            // replaces any lookup chosen from the menu.
            if (can_look_up())
                LOOKUP_FIELD = ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey;
            // The lookup column is shown only when the display setting is on and the region is
            // Australia; otherwise it stays hidden even if a lookup field is set.
            RootTable.Columns[4].Visible = Properties.Settings.Default.Display_AnimalKey_Column && Properties.Settings.Default.Application_Region == Region_code.Australia;
            RootTable.Columns[4].Caption = LOOKUP_FIELD;
            // Blocks the calling thread until a running lookup fill ends; no new fill is started
            // here.
            wait_for_fill_lookup();
        }

        private void Setting_changed_handler(object sender, PropertyChangedEventArgs e)
        {
            // Only the three setting names checked here change the layout; other setting changes
            // are ignored.
            if (e.PropertyName == "show_fdxHdx_column")
            {
                update_FDX_HDX_column();
            }
            else if (e.PropertyName == "Display_AnimalKey_Column" || e.PropertyName == "Application_Region")
            {
                update_NLIS_column();
            }
        }

        /// <summary>
        /// Group name to reads, in row order; the "#" cell of each row is its 1-based position in
        /// this list, and row handlers depend on that to find the read behind a row.
        /// </summary>
        private Dictionary<string, List<GridTagRead>> grid_data = new Dictionary<string, List<GridTagRead>>();
        /// <summary>
        /// Names of the user columns; entry k belongs to grid column 7 + k and to FieldData[k] of
        /// every read. Names may be empty or repeated.
        /// </summary>
        private List<string> user_fields = new List<string>();
        /// <summary>
        /// Name of the database field shown in column 4; null means no lookup, and
        /// start_fill_lookup then does nothing.
        /// </summary>
        private string LOOKUP_FIELD = null;
        private MsgBoxProgress msg_box = null;

        /// <summary>
        /// Guards lookup_abort between the worker thread and the cancel handler of the busy box.
        /// </summary>
        private object lookup_thread_sync = new object();
        /// <summary>
        /// Set while a lookup fill runs, and set back to null by end_fill_lookup on the UI thread.
        /// </summary>
        private Thread lookup_thread = null;
        private bool lookup_abort = false;
        /// <summary>
        /// Snapshot of the reads taken when a fill starts, so the worker never walks grid_data
        /// while the UI changes it.
        /// </summary>
        private List<GridTagRead> lookup_reads = new List<GridTagRead>();

        /// <summary>
        /// Builds the fixed columns only when there is no table yet. Their order sets the indices
        /// used across the class (2 tick, 3 RFID, 4 lookup, 5 timestamp, 6 type, 7 and up user
        /// fields), so adding or moving a fixed column means changing every hard-coded index.
        /// </summary>
        public void initRootTable()
        {
            if (RootTable == null)
            {
                RootTable = new GridEXTable();

                // Hidden, but holds the group name that each row handler uses as the key into
                // grid_data.
                GridEXColumn gc= RootTable.Columns.Add("Group");
                gc.BoundMode = ColumnBoundMode.Bound;
                gc.Visible = false;

                // Read-only 1-based position of the read in its group list, rewritten on every
                // rebuild.
                gc = RootTable.Columns.Add("Index", ColumnType.Text);
                gc.BoundMode = ColumnBoundMode.Bound;
                gc.EditType = EditType.NoEdit;
                gc.Caption = "#";
                gc.Width = 50;

                gc = RootTable.Columns.Add("Select", ColumnType.Text);
                gc.BoundMode = ColumnBoundMode.Bound;
                gc.ColumnType = ColumnType.CheckBox;
                gc.EditType = EditType.CheckBox;
                gc.Caption = "";
                gc.Width = 20;

                gc = RootTable.Columns.Add("RFID", ColumnType.Text);
                gc.BoundMode = ColumnBoundMode.Bound;

                // Read-only; filled from GridTagRead.LookupValue and shown by update_NLIS_column
                // or set_lookup_column.
                gc = RootTable.Columns.Add("Lookup", ColumnType.Text);
                gc.BoundMode = ColumnBoundMode.Bound;
                gc.EditType = EditType.NoEdit;
                gc.Visible = false;

                

                gc = RootTable.Columns.Add("Timestamp", ColumnType.Text,EditType.EditBox);
                gc.BoundMode = ColumnBoundMode.Bound;
                gc.EditType = EditType.EditBox; //change to full edit as no item selection event is triggered otherwise
                gc = RootTable.Columns.Add("FDX/HDX", ColumnType.Text);
                gc.BoundMode = ColumnBoundMode.Bound;
            }
            



            // This code seems to keep its state, but only on the very first time a grid is opened, so it stays here

            RootTable.Columns[5].Key = Resource_Labels.Timestamp;
            // The key is set as well as the caption, so GetColumnNames reports the timestamp
            // column under the localized label.
            RootTable.Columns[5].Caption = Resource_Labels.Timestamp;

            update_FDX_HDX_column();

            update_NLIS_column();

            
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // this is a hack - the grid sometimes throws exceptions while drawing the group rows
            // catching the exceptions means that (most) tags can be displayed
            try { base.OnPaint(e); }
            catch (Exception ex) { System.Diagnostics.Debug.WriteLine(Resource_Labels.ctrlTagGrid_OnPaint_tag_grid_paint_ex__ + ex.Message); }
        }

        /// <summary>
        /// Losing focus puts the grid back into edit-on-Enter mode.
        /// </summary>
        void ctrlTagGrid_LostFocus(object sender, EventArgs e)
        {
            EditMode = Janus.Windows.GridEX.EditMode.EditOnEnter;
        }

        #region TagsChanged event
        public event EventHandler TagsChanged;
        /// <summary>
        /// Raised with this control as sender and empty arguments whenever tags, groups or user
        /// columns change.
        /// </summary>
        private void send_tags_changed()
        {
            if (TagsChanged != null)
                TagsChanged(this, new EventArgs());
        }
        #endregion
        #region public members

        /// <summary>
        /// With replace true, clears all tags and user columns first; otherwise the file is added
        /// as a new group, named file.Name-1, -2 and so on up to -99 if the name is already used.
        /// The first test ignores case, but the loop checks exact case, so "PEN" beside "pen" gets
        /// the loop's first free name. If all 99 are taken, the tags join the group named
        /// file.Name-99.
        /// </summary>
        public void LoadTags(TagGroup file, bool replace)
        {
            initRootTable();
            // just ignore out-of-bounds fields for now

            string group = file.Name;
            if (replace)
            {
                ClearTagsGrid(true, true);
            }
            else
            {
                CollapseGroups();
                if (grid_data.Keys.Contains(group, new StringNocaseCompare()))
                {
                    for (int count = 1; count < 100; count++)
                    {
                        group = file.Name + "-" + count;
                        if (!grid_data.Keys.Contains(group))
                            break;
                    }
                }
            }

            // detect duplicates
            List<long> tags_existing = null;
            // The known RFIDs are collected before this file's tags are added, so only tags
            // already in the grid count as duplicates; two reads of one tag within the same file
            // are not flagged.
            if (Properties.Settings.Default.Detect_Duplicate_Tags)
            {
                tags_existing = new List<long>();
                foreach (List<GridTagRead> gtr in grid_data.Values)
                    foreach (GridTagRead gt in gtr)
                        tags_existing.Add(gt.RFID);
            }

            // Maps each user field index to the file's field position, adding user columns for
            // names not yet present. With a repeated name the search carries on past the index
            // already taken: for a file with Weight, Weight and a grid with one Weight column at
            // index 0, the first maps 0 to 0 and the second adds a new column 1 that maps to 1.
            int fn_count = (file.FieldNames == null) ? 0 : file.FieldNames.Count;
            Dictionary<int, int> indices = new Dictionary<int, int>();
            for (int i = 0; i < fn_count; i++)
            {
                int userfield_index = get_userfield_index(file.FieldNames[i]);
                while (indices.ContainsKey(userfield_index))
                {
                    userfield_index = get_userfield_index(file.FieldNames[i], userfield_index+1);
                }
                indices.Add(userfield_index, i);
            }

            // One time for the whole load, so every read without a timestamp gets the same value.
            DateTime datetime = DateTime.Now;
            int duplicate_count = 0;
            foreach (TagRead t in file.Tags)
            {
                TagRead t_copy = TagRead.Copy(t);
                if (t_copy.Timestamp == null)
                    t_copy.Timestamp = datetime;
                
                // Field data is rebuilt in the grid's column order. Example: user fields [Weight,
                // Pen, Breed] and file fields [Breed, Weight] give indices {2:0, 0:1}, so data
                // ["Angus","450"] becomes ["450","","Angus"]. Positions the tag's data does not
                // reach are filled with "".
                t_copy.FieldData = new List<string>();
                for (int f = 0; f < user_fields.Count; f++)
                {
                    if (indices.ContainsKey(f) && indices[f] < t.FieldData.Count)
                        t_copy.FieldData.Add(t.FieldData[indices[f]]);
                    else
                        t_copy.FieldData.Add("");
                }

                // add_tag raises TagsChanged for each tag, apart from the one raised at the end of
                // this method.
                GridTagRead added = add_tag(group, t_copy);

                // Checked against the original read's RFID; the flag makes OnFormattingRow draw
                // the row in red.
                if (tags_existing != null && tags_existing.Contains(t.RFID))
                {
                    duplicate_count++;
                    added.Duplicate = true;
                }
            }
            // Drops user columns that have neither a heading nor data in any read, such as blank
            // columns added for unnamed file fields.
            RemoveEmptyColumns(false);
            for (int i = 7; i < RootTable.Columns.Count; i++)
                RootTable.Columns[i].AutoSize();
            // The RFID, timestamp and type columns are sized to content only when there is at
            // least one row.
            if (RowCount > 0)
            {
                RootTable.Columns[3].AutoSize();
                RootTable.Columns[5].AutoSize();
                RootTable.Columns[6].AutoSize();
            }


            if (duplicate_count > 0)
            {
                // be conservative about removing tags by default
                if (MessageBox.Show(this, string.Concat(duplicate_count,  Resource_Labels.ctrlTagGrid_LoadTags_MsgP1 +
                        Resource_Labels.ctrlTagGrid_LoadTags_MsgP2), Resource_Labels.Duplicate_Tags, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // Removes every read flagged as a duplicate, which are the newly loaded
                    // copies, then rebuilds the rows.
                    delete_duplicates();
                }
            }

            send_tags_changed();
            // Lookup values are filled in the background for every row, new and old, if a lookup
            // field is set.
            start_fill_lookup();
        }

        public void AddTag(string group, TagRead t)
        {
            add_tag(group, t);
        }

        /// <summary>
        /// Adds a ticked blank read with RFID 0 and the current time at the end of the group,
        /// creating the group if needed, and moves the cursor to its row so it can be typed in. No
        /// FDX/HDX value is passed.
        /// </summary>
        public void AddManualTag(string group)
        {
            List<GridTagRead> group_data = get_group_data(group);
            GridTagRead grd_tag = new GridTagRead()
            {
                Selected = true,
                RFID = 0,
                Timestamp = DateTime.Now,
                FieldData = new List<string>()
            };
            group_data.Add(grd_tag);
            GridEXRow row = AddItem(new object[] { group, group_data.Count, grd_tag.Selected, (RFIDTag)grd_tag.RFID, grd_tag.LookupValue, grd_tag.Timestamp });
            MoveTo(row);
            send_tags_changed();
        }

        /// <summary>
        /// Returns the new user field index, so the new grid column is that value plus 7. Reads are
        /// not padded here; add_row, OnCellEdited and fill_column deal with field data shorter than
        /// the column list.
        /// </summary>
        public int AddTagsField(string field_name)
        {
            user_fields.Add(field_name);
            RootTable.Columns.Add(field_name).AutoSizeMode = Janus.Windows.GridEX.ColumnAutoSizeMode.None;
            send_tags_changed();
            return user_fields.Count - 1;
        }

        /// <summary>
        /// index is a user field index, not a grid column index. Values out of range are ignored.
        /// Both key and caption change, so GetColumnNames returns the new name.
        /// </summary>
        public void RenameTagsField(int index, string field_name)
        {
            if (index >= user_fields.Count)
                return;
            user_fields.RemoveAt(index);
            user_fields.Insert(index, field_name);
            RootTable.Columns[index + 7].Key = field_name;
            RootTable.Columns[index + 7].Caption = field_name;
            send_tags_changed();
        }

        public void ClearTagsGrid(bool tags, bool userfields)
        {
            if (tags)
            {
                // Clears the visible rows and the store together so the row indices and grid_data
                // stay in step.
                ClearItems();
                grid_data.Clear();
            }
            if (userfields)
            {
                user_fields.Clear();
                // remove in reverse order to prevent errors
                for (int i = RootTable.Columns.Count - 1; i >= 7; i--)
                    RootTable.Columns.RemoveAt(i);
            }
            send_tags_changed();
        }

        /// <summary>
        /// Joins the group lists in the dictionary's enumeration order under new_name; the rebuild
        /// then numbers the reads 1..n. Duplicate and tick flags are kept.
        /// </summary>
        public void CombineTagGroups(string new_name)
        {
            List<GridTagRead> all_tags = new List<GridTagRead>();
            foreach (string key in grid_data.Keys)
                all_tags.AddRange(grid_data[key]);
            grid_data.Clear();
            grid_data[new_name] = all_tags;
            refresh_entire_grid();

            send_tags_changed();
        }

        /// <summary>
        /// A user column is kept if it has a non-empty heading (unless ignore_headings is true) or
        /// if any read has a non-empty value in it; the others are deleted from the last to the
        /// first, so earlier column indices stay valid during the loop.
        /// </summary>
        public void RemoveEmptyColumns(bool ignore_headings)
        {
            bool[] use_columns = new bool[user_fields.Count];
            use_columns.Initialize();
            if (!ignore_headings)
            {
                for (int i = 0; i < use_columns.Length; i++)
                    if (!string.IsNullOrEmpty(user_fields[i]))
                        use_columns[i] = true;
            }

            foreach (string key in grid_data.Keys)
            {
                foreach (GridTagRead t in grid_data[key])
                {
                    // short-circuit evaluation -> FAST!
                    bool all_rows_checked = true;
                    // all_rows_checked stays true only if every column was already marked kept
                    // before this read. The method then returns early with nothing deleted and no
                    // TagsChanged.
                    for (int i = 0; i < use_columns.Length; i++)
                    {
                        if (use_columns[i] == false)
                        {
                            all_rows_checked = false;
                            if (i < t.FieldData.Count && !string.IsNullOrEmpty(t.FieldData[i]))
                                use_columns[i] = true;
                        }
                    }

                    // we don't need to check any more
                    if (all_rows_checked)
                        return;
                }
            }

            for (int i = use_columns.Length - 1; i >= 0; i--)
            {
                if (use_columns[i] == false)
                {
                    // delete_column takes grid column indices, hence the offset of 7.
                    delete_column(7 + i);
                }
            }
            send_tags_changed();
        }
        #endregion

        #region public getters

        /// <summary>
        /// Finds the read behind each record row from its group and 1-based index and colours
        /// duplicates red. Group header rows and rows with no group value are skipped.
        /// </summary>
        protected override void OnFormattingRow(RowLoadEventArgs e)
        {
            base.OnFormattingRow(e);
            if (e.Row.RowType == RowType.Record)
            {
                string group = (string)e.Row.Cells[0].Value;
                if (group != null)
                {
                    int index = (int)e.Row.Cells[1].Value - 1;
                    if (grid_data[group][index].Duplicate)
                    {
                        e.Row.RowStyle = new GridEXFormatStyle() { ForeColor = System.Drawing.Color.Red };
                    }
                }
            }
        }

        /// <summary>
        /// Counts across all groups; with selected_only true only ticked reads count.
        /// </summary>
        public int TagCount(bool selected_only)
        {
            int count = 0;
            foreach (string key in grid_data.Keys)
            {
                if (selected_only)
                {
                    foreach (GridTagRead t in grid_data[key])
                        if (t.Selected)
                            count++;
                }
                else count += grid_data[key].Count;
            }
            return count;
        }

        public int GroupCount()
        {
            return grid_data.Count;
        }

        /// <summary>
        /// Gets the number of columns in the table.
        /// </summary>
        /// <returns>Integer count of columns</returns>
        public int ColumnCount()
        {
            // One less than the table's column count: with the seven fixed columns and two user
            // columns this returns 8.
            return RootTable.Columns.Count - 1;
        }

        /// <summary>
        /// Gets the number of user-specified fields (must be non-negative)
        /// </summary>
        /// <returns>Integer count of user fields</returns>
        public int UserFieldsCount()
        {
            return user_fields.AsEnumerable().Count();
        }

        /// <summary>
        /// Gets the names of the data columns
        /// </summary>
        /// <param name="user_field_only">Ignores read-only columns if true</param>
        /// <returns>List of column names</returns>
        public string[] GetColumnNames(bool user_field_only)
        {
            List<string> names = new List<string>();
            // Index 1 skips the hidden group column; with user_field_only the count starts at the
            // first user column, 7.
            int start_index = 1;
            if (user_field_only)
                start_index = 7;
            if (RootTable == null) return null;
            for (int i = start_index; i < RootTable.Columns.Count; i++)
            {
                names.Add(RootTable.Columns[i].Key);
            }

            return names.ToArray();
        }

        /// <summary>
        /// Flattens the per-group result of GetTagGroups into one group named after the workspace
        /// label. Field names come from the first group, since every group gets the same list; with
        /// no groups they are null.
        /// </summary>
        public TagGroup GetTags(bool ticked_only, bool[] columns, bool lookup)
        {
            IList<TagGroup> grouped_tags = GetTagGroups(ticked_only, columns, lookup);
            List<TagRead> all_tags = new List<TagRead>();

            for (int i = 0; i < grouped_tags.Count; i++)
                all_tags.AddRange(grouped_tags[i].Tags);

            return new TagGroup()
            {
                Name = Resource_Labels.Workspace,
                CreateDate = DateTime.Now,
                Tags = all_tags,
                TagCount = all_tags.Count,
                FieldNames = grouped_tags.Count > 0 ? grouped_tags[0].FieldNames : null
            };
        }

        /// <summary>
        /// Creates a data structure containg the data from the grid
        /// </summary>
        /// <param name="ticked_only">Specifies whether or not to include only selected tags. If false, the select data is ignored.</param>
        /// <param name="columns">Boolean array specifying whether or not to include a column. If null, all columns are included.</param>
        /// <param name="lookup">Specifies whether or not to include a column for the lookup data.</param>
        /// <returns>An array of TagGroup structures</returns>
        public TagGroup[] GetTagGroups(bool ticked_only, bool[] columns, bool lookup)
        {
            List<TagGroup> grouped_tags = new List<TagGroup>();

            // get field names
            List<string> field_names = new List<string>();
            // columns is indexed by user field, so its length must not be greater than the number
            // of user fields. Removing from the end keeps the indices still to be checked in
            // place: [true,false,true] over [A,B,C] gives [A,C].
            field_names.AddRange(GetColumnNames(true));
            if (columns != null)
            {
                for (int i = columns.Length - 1; i >= 0; i--)
                {
                    if (!columns[i])
                        field_names.RemoveAt(i);
                }
            }

            // The lookup name goes first, so its value is inserted at position 0 of each read's
            // data below.
            if (lookup)
                if (LOOKUP_FIELD != null)
                    field_names.Insert(0, LOOKUP_FIELD);

            foreach (string group_key in grid_data.Keys)
            {
                TagGroup grp = new TagGroup()
                {
                    Name = group_key,
                    CreateDate = DateTime.Now,
                    Tags = new List<TagRead>(),
                    FieldNames = field_names.ToArray()
                };
                foreach (GridTagRead t in grid_data[group_key])
                {
                    if (t.Selected || !ticked_only)
                    {
                        // A copy is exported, so removing and inserting fields does not change the
                        // reads in the grid.
                        TagRead tr = TagRead.Copy(t);

                        // remove unwanted columns
                        if (columns != null)
                        {
                            for (int i = columns.Length - 1; i >= 0; i--)
                                if (!columns[i] && i < tr.FieldData.Count)
                                    tr.FieldData.RemoveAt(i);
                        }
                        // add lookup value
                        if (lookup && LOOKUP_FIELD != null)
                        {
                            tr.FieldData.Insert(0, t.LookupValue);
                        }
                        // ensure count
                        while (tr.FieldData.Count < grp.FieldNames.Count)
                            tr.FieldData.Add("");

                        grp.Tags.Add(tr);
                    }
                }
                grp.TagCount = grp.Tags.Count;
                grouped_tags.Add(grp);
            }

            return grouped_tags.ToArray();
        }

        /// <summary>
        /// Gets a list of rows (sorted out by zero-based groups)
        /// </summary>
        /// <param name="ticked_only">Tag selected specifier</param>
        /// <returns>List of GridTagRead proerties</returns>
        public IList<ctrlTagGrid.GridTagRead> GetRows(bool ticked_only)
        {
            // The returned list is new, but its items are the stored reads themselves, so changes
            // to them show up in the grid after the next rebuild. The lookup worker depends on
            // this.
            List<GridTagRead> all_reads = new List<GridTagRead>();

            foreach (string key in grid_data.Keys)
            {
                foreach (GridTagRead tr in grid_data[key])
                {
                    if (tr.Selected || !ticked_only)
                        all_reads.Add(tr);
                }
            }

            return all_reads;
        }

        /// <summary>
        /// Gets the user-defined lookup value for the target RFID tag
        /// </summary>
        /// <param name="tag">RFID tag to look-up</param>
        /// <returns>User-defined lookup string</returns>
        public string GetLookupValue(TagRead tag)
        {
            // Reads the latest stored value of the lookup field for this RFID from the database.
            // This runs on the lookup worker thread.
            if (LOOKUP_FIELD != null)
            {
                return DatabaseManager.Instance.LatestFieldValue(tag.RFID, LOOKUP_FIELD);
            }
            else
                return string.Empty;
        }

        #endregion

        #region private methods
        /// <summary>
        /// Gets the column index of the corresponding user field. If it doesn't exist, it will be added to the table.
        /// </summary>
        /// <param name="field_name">field name to get the index of</param>
        /// <returns>column index</returns>
        private int get_userfield_index(string field_name, int after = 0)
        {
            // Searches only from after onwards, which lets LoadTags map repeated names to
            // different columns. When no match is found a new column is added and its index
            // returned.
            int index = user_fields.IndexOf(field_name,after);
            if (index >= 0)
                return index;
            // doesn't exist
            AddTagsField(field_name);
            return user_fields.Count - 1;
        }

        /// <summary>
        /// Retrieves the data structure for the given group. If the group doesn't exist, it will be created.
        /// </summary>
        /// <param name="group">Group name</param>
        /// <returns>Data structure of the group</returns>
        private List<GridTagRead> get_group_data(string group)
        {
            // Group names are compared here with exact case.
            if (grid_data.Keys.Contains(group))
            {
                return grid_data[group];
            }
            List<GridTagRead> groupdata = new List<GridTagRead>();
            grid_data[group] = groupdata;
            return groupdata;
        }

        /// <summary>
        /// Internal function, replaces all rows in the grid with the tags stored in the grid_data data structure.
        /// </summary>
        private void refresh_entire_grid()
        {
            // Rebuilds all rows from grid_data and renumbers each group from 1. Every delete, fill
            // and lookup update runs this to bring the "#" cells back in line with list positions.
            ClearItems();
            foreach (string group in grid_data.Keys)
            {
                int index = 1;
                foreach (GridTagRead t in grid_data[group])
                    add_row(group, index++, t);
            }
        }

        /// <summary>
        /// Appends a converted copy of the read to its group, adds unnamed user columns while the
        /// read has more field values than the table has columns, then adds the row with its
        /// 1-based position.
        /// </summary>
        private GridTagRead add_tag(string group, TagRead t)
        {
            GridTagRead t2 = GridTagRead.FromTagRead(t);
            List<GridTagRead> group_data = get_group_data(group);
            group_data.Add(t2);
            if (t.FieldData != null)
            {
                for (int i = 0; i < t.FieldData.Count; i++)
                {
                    // if there is a user field not defined in the table
                    if (RootTable.Columns.Count <= i + 7)
                    {
                        AddTagsField("");
                    }
                }
            }
            add_row(group, group_data.Count, t2);

            send_tags_changed();
            return t2;
        }

        private void add_row(string group, int index, GridTagRead t)
        {
            // Any tag type other than HDX or FDX shows as empty text.
            string convertedTagType = "";
            if (t.TagType == eTagType.eHDXTag)
            {
                convertedTagType = "HDX";
            }
            else if (t.TagType == eTagType.eFDXTag)
            {
                convertedTagType = "FDX";
            }
            // The RFID is formatted with the display format setting at the time the row is built;
            // the settings handler does not rebuild rows, so a format change is seen only after
            // the next rebuild.
            GridEXRow row = AddItem(new object[] { group, index, t.Selected, ((RFIDTag)t.RFID).ToString(Properties.Settings.Default.Tag_Display_Format), t.LookupValue, t.Timestamp , convertedTagType});
            // Field values are written within one begin/end edit on the row; values beyond the
            // user columns would fall outside the cells, which add_tag avoids by adding columns
            // first.
            row.BeginEdit();
            for (int i = 0; i < t.FieldData.Count; i++)
            {
                row.Cells[7 + i].Value = t.FieldData[i];
            }
            row.EndEdit();
        }

        /// <summary>
        /// Runs on the worker thread. The abort flag is checked under the lock before each read, so
        /// a cancel stops the loop between two database lookups, and values already fetched stay on
        /// their reads.
        /// </summary>
        private void fill_lookup_values()
        {
            for (int i = 0; i < lookup_reads.Count; i++)
            {
                lock (lookup_thread_sync)
                {
                    if (lookup_abort)
                        return;
                }
                GridTagRead read = lookup_reads[i];
                read.LookupValue = GetLookupValue(read);
            }
        }

        private void start_fill_lookup()
        {
            // Only one fill runs at a time; a request while a fill is running returns without
            // starting another, so that fill keeps the list and field it started with.
            if (LOOKUP_FIELD == null || (lookup_thread != null && lookup_thread.IsAlive))
                return;
            lookup_abort = false;
            show_busy_message(Resource_Labels.Loading_ + LOOKUP_FIELD+"...", true, false);
            // Snapshot of all reads, ticked or not, taken on the UI thread before the worker
            // starts.
            lookup_reads = new List<GridTagRead>(GetRows(false));
            // The worker does the lookups, then calls end_fill_lookup, which sends the UI part
            // back to the UI thread.
            lookup_thread = new Thread(() => { fill_lookup_values(); end_fill_lookup(); });
            lookup_thread.Start();
        }

        private void wait_for_fill_lookup()
        {
            // Join returns when the worker ends; the UI part of end_fill_lookup queued by
            // BeginInvoke runs later on the UI thread.
            if (lookup_thread == null || !lookup_thread.IsAlive)
                return;
            lookup_thread.Join();
        }

        private void end_fill_lookup()
        {
            // When called from the worker, this queues itself on the UI thread and returns, so the
            // worker thread can end without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(end_fill_lookup));
                return;
            }
            // After a cancel the grid is not rebuilt, so values already fetched show only at the
            // next rebuild.
            if (!lookup_abort)
            {
                refresh_entire_grid();
                RootTable.Columns[4].AutoSize();
            }
            close_busy_message();
            // Cleared here on the UI thread, which allows a new fill to start.
            lookup_thread = null;
        }

        void msg_box_CancelPressed(object sender, EventArgs e)
        {
            lock (lookup_thread_sync)
            {
                lookup_abort = true;
            }
        }

        /// <summary>
        /// indexes are grid row positions in ascending order. Every removal moves later reads of
        /// the same group down by one, while the row cells still show the old numbers, so the
        /// number removed so far from each group is taken off. Example: deleting rows #2 and #4 of
        /// one group removes list index 1, then 4-1-1 = 2, which held read #4.
        /// </summary>
        private void delete_rows(int[] indexes)
        {
            Dictionary<string, int> count = new Dictionary<string, int>();
            foreach (int i in indexes)
            {
                GridEXRow row = GetRow(i);
                if (row.RowType == RowType.Record)
                {
                    string group = row.Cells[0].Value.ToString();
                    int grid_index = (int)row.Cells[1].Value - 1;
                    int removed = 0;
                    if (count.ContainsKey(group))
                        removed = count[group];
                    grid_index -= removed;

                    grid_data[group].RemoveAt(grid_index);
                    count[group] = ++removed;
                }
            }

            // could be more efficient (probably not significant, though)
            refresh_entire_grid();
        }

        private void delete_duplicates()
        {
            foreach (string key in grid_data.Keys)
            {
                // Walks backwards so removals do not shift the items still to be checked.
                for (int i = grid_data[key].Count - 1; i >= 0; i--)
                {
                    if (grid_data[key][i].Duplicate)
                    {
                        grid_data[key].RemoveAt(i);
                    }
                }
            }
            refresh_entire_grid();
        }

        private void delete_group(string group)
        {
            // Removes the group with all its reads; other groups keep their order and numbering.
            grid_data.Remove(group);
            refresh_entire_grid();
        }

        /// <summary>
        /// Takes a grid column index; the fixed columns 0 to 6 cannot be removed. The field value
        /// at the same position is taken out of each read so that later columns stay lined up with
        /// their data.
        /// </summary>
        private void delete_column(int i)
        {
            if (i < 7)
                return;
            i -= 7;

            user_fields.RemoveAt(i);
            RootTable.Columns.RemoveAt(7 + i);

            foreach (string key in grid_data.Keys)
            {
                foreach (GridTagRead t in grid_data[key])
                {
                    if (t.FieldData.Count > i)
                        t.FieldData.RemoveAt(i);
                }
            }
            send_tags_changed();
        }

        /// <summary>
        /// i is a grid column index. For column 5 the text is parsed once; if it does not parse,
        /// every read's timestamp is set to null. For user columns, reads are padded with "" up to
        /// the column first. Other columns, such as 6, leave the data unchanged apart from the
        /// rebuild.
        /// </summary>
        private void fill_column(int i, string value)
        {
            DateTime? d = null;
            if (i == 5)
            {
                DateTime d2;
                if (DateTime.TryParse(value, out d2))
                    d = d2;
            }
            foreach (string key in grid_data.Keys)
            {
                foreach (GridTagRead t in grid_data[key])
                {
                    if (i >= 7)
                    {
                        int k = i - 7;
                        while (k >= t.FieldData.Count)
                        {
                            t.FieldData.Add("");
                        }
                        t.FieldData[k] = value;
                    }
                    else if (i == 5)
                    {
                        t.Timestamp = d;
                    }
                }
            }
            refresh_entire_grid();
        }

        /// <summary>
        /// The rebuild shows any lookup values already on the reads; new values show after the fill
        /// started by the caller ends.
        /// </summary>
        private void set_lookup_column(string lookup)
        {
            LOOKUP_FIELD = lookup;
            RootTable.Columns[4].Caption = LOOKUP_FIELD;
            RootTable.Columns[4].Visible = true;
            refresh_entire_grid();
        }
        #endregion

        #region GUI events

        /// <summary>
        /// Grid positions of the last multi-row selection. The list is replaced only when more than
        /// one item is selected and is emptied after a bulk toggle.
        /// </summary>
        private List<int> rows_selected = new List<int>();

        protected override void OnEditingCell(EditingCellEventArgs e)
        {
            base.OnEditingCell(e);

            // when checkbox (column 2) is about to be clicked: only if there are
            // multiple selected rows, set all rows to the opposite of the current row
            if (e.Column.Index != 2)
                return;
            // All rows of the multi-selection get the inverse of the current row's tick, so a mix
            // of ticked and unticked rows ends all set the same way. Group header rows in the
            // selection are skipped.
            if (rows_selected.Count > 1)
            {
                bool value = !(bool)GetRow().Cells[e.Column].Value;
                foreach (int index in rows_selected)
                {
                    GridEXRow row = GetRow(index);
                    if (row.RowType != RowType.Record)
                        continue;
                    string group = row.Cells[0].Value.ToString();
                    int group_index = Int32.Parse(row.Cells[1].Value.ToString());
                    GridTagRead read = grid_data[group][group_index - 1];
                    read.Selected = value;
                    row.BeginEdit();
                    row.Cells[2].Value = value;
                    row.EndEdit();
                }
                SelectedItems.Clear();
                rows_selected.Clear();
            }
        }

        /// <summary>
        /// Positions are stored before the base call raises SelectionChanged, so handlers see the
        /// list already updated.
        /// </summary>
        protected override void OnSelectionChanged(EventArgs e)
        {
            if (SelectedItems.Count > 1)
            {
                rows_selected.Clear();
                foreach (GridEXSelectedItem gsi in SelectedItems)
                    rows_selected.Add(gsi.Position);
            }
            base.OnSelectionChanged(e);
        }

        protected override void OnUpdatingCell(UpdatingCellEventArgs e)
        {
            base.OnUpdatingCell(e);
            switch (e.Column.Index)
            {
                // Checks the text when an edit is committed: input that parses to the empty tag is
                // rejected and the old cell value is put back; any other input is shown again in
                // the display format.
                case 3: //RFID
                    RFIDTag t = RFIDTag.FromString(e.Value.ToString(), RFIDTag.RFIDParseMode.AnyLengthRightAligned);
                    if ((long)t != (long)RFIDTag.Empty)
                    {
                        e.Value = t.ToString(Properties.Settings.Default.Tag_Display_Format);
                    }
                    else
                    {
                        e.Value = e.InitialValue;
                    }

                    break;
                // A value that DateTime cannot parse puts back the old cell value; a valid one is
                // stored in the current culture's default format.
                case 5: //timestamp
                    if (e.Value == null)
                        return;
                    try
                    {
                        DateTime time = DateTime.Parse(e.Value.ToString());
                        e.Value = time.ToString();
                    }
                    catch (FormatException)
                    {
                        e.Value = e.InitialValue;
                    }
                    break;

            }
        }

        /// <summary>
        /// Writes the committed cell value back to the read behind the current row, found from its
        /// group and 1-based index.
        /// </summary>
        protected override void OnCellEdited(ColumnActionEventArgs e)
        {
            base.OnCellEdited(e);

            // note: modifies the data based on the edited item
            GridEXRow row = GetRow();
            if (row == null)
                return;
            GridEXCell cell = row.Cells[e.Column.Index];
            string group = row.Cells[0].Value.ToString();
            int group_index = Int32.Parse(row.Cells[1].Value.ToString());
            GridTagRead read = grid_data[group][group_index - 1];

            switch (e.Column.Index)
            {
                case 2: // is the tag ticked?
                    read.Selected = (bool)cell.Value;
                    System.Diagnostics.Debug.WriteLine(group_index +Resource_Labels.ctrlTagGrid_OnCellEdited__tick_ + read.Selected.ToString());
                    break;
                case 3: // RFID column
                    // Parsed here in the full-tag mode, while OnUpdatingCell checked the input in
                    // the any-length mode.
                    read.RFID = (long)RFIDTag.FromString(cell.Value.ToString(), RFIDTag.RFIDParseMode.FullTagRightAligned);
                    System.Diagnostics.Debug.WriteLine(group_index + Resource_Labels.ctrlTagGrid_OnCellEdited__RFID_ + (RFIDTag)read.RFID);
                    break;
                case 5: // timestamp
                    // An empty cell clears the timestamp.
                    if (cell.Value == null || string.IsNullOrEmpty(cell.Value.ToString()))
                        read.Timestamp = null;
                    else
                        read.Timestamp = DateTime.Parse(cell.Value.ToString());
                    System.Diagnostics.Debug.WriteLine(group_index + Resource_Labels.ctrlTagGrid_OnCellEdited__timestamp_ + read.Timestamp);
                    break;
                default: // userdata
                    break;
            }

            if (e.Column.Index >= 7)
            {
                int userfield_index = e.Column.Index - 7;
                if (userfield_index < read.FieldData.Count)
                {
                    read.FieldData[userfield_index] = (cell.Value == null) ? "" : cell.Value.ToString();
                }
                else // matches up correctly on paper...
                {
                    // When the read has fewer values than the columns, a padded copy is made
                    // first. Example: with 3 user fields and FieldData ["a"], an edit in column 9
                    // (field 2) gives ["a","","value"].
                    List<string> fields = new List<string>();
                    fields.AddRange(read.FieldData);
                    while (fields.Count < user_fields.Count)
                        fields.Add("");
                    fields[userfield_index] = (cell.Value == null) ? "" : cell.Value.ToString();

                    read.FieldData = fields;
                }
            }
        }

        #endregion

        #region context menu
        private ContextMenuStrip menuTagColumnHeader;
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem menuColRename;
        private ToolStripMenuItem menuDelete;
        private ToolStripMenuItem menuColAdd;
        private ToolStripMenuItem menuFill;
        private ToolStripMenuItem menuSelectGroup;
        private ToolStripMenuItem menuSelectAll;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuDeleteAll;
        private ToolStripMenuItem menuColAddLookup;
        private ToolStripMenuItem menuColAddAnimalLookup;

        /// <summary>
        /// Builds the right-click menu for the grid. Item texts come from the resources, apart from
        /// the lookup item text set here; OnMouseClick later chooses which items are visible and
        /// changes the lookup texts.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlTagGrid));
            this.menuTagColumnHeader = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuColAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.menuColAddLookup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuColAddAnimalLookup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuColRename = new System.Windows.Forms.ToolStripMenuItem();
            this.menuFill = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuDeleteAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuSelectGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTagColumnHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // menuTagColumnHeader
            // 
            this.menuTagColumnHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuColAdd,
            this.menuColAddLookup,
            this.menuColAddAnimalLookup,
            this.menuColRename,
            this.menuFill,
            this.menuDelete,
            this.menuDeleteAll,
            this.toolStripSeparator1,
            this.menuSelectGroup,
            this.menuSelectAll});
            this.menuTagColumnHeader.Name = "menuTagColumnHeader";
            resources.ApplyResources(this.menuTagColumnHeader, "menuTagColumnHeader");
            // 
            // menuColAdd
            // 
            this.menuColAdd.Name = "menuColAdd";
            resources.ApplyResources(this.menuColAdd, "menuColAdd");
            this.menuColAdd.Click += new System.EventHandler(this.menuColAdd_Click);
            // 
            // menuColAddLookup
            // 
            this.menuColAddLookup.Name = "menuColAddLookup";
            resources.ApplyResources(this.menuColAddLookup, "menuColAddLookup");
            this.menuColAddLookup.Text = Resource_Labels.ctrlTagGrid_OnMouseClick_Add_Lookup___;
            this.menuColAddLookup.Click += new System.EventHandler(this.menuColAddLookup_Click);
            // 
            // menuColAddAnimalLookup
            // 
            this.menuColAddAnimalLookup.Name = "menuColAddAnimalLookup";
            resources.ApplyResources(this.menuColAddAnimalLookup, "menuColAddAnimalLookup");
            this.menuColAddAnimalLookup.Click += new System.EventHandler(this.menuColAddAnimalLookup_Click);
            // 
            // menuColRename
            // 
            this.menuColRename.Name = "menuColRename";
            resources.ApplyResources(this.menuColRename, "menuColRename");
            this.menuColRename.Click += new System.EventHandler(this.menuColRename_Click);
            // 
            // menuFill
            // 
            this.menuFill.Name = "menuFill";
            resources.ApplyResources(this.menuFill, "menuFill");
            this.menuFill.Click += new System.EventHandler(this.menuFill_Click);
            // 
            // menuDelete
            // 
            this.menuDelete.Name = "menuDelete";
            resources.ApplyResources(this.menuDelete, "menuDelete");
            this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
            // 
            // menuDeleteAll
            // 
            this.menuDeleteAll.Name = "menuDeleteAll";
            resources.ApplyResources(this.menuDeleteAll, "menuDeleteAll");
            this.menuDeleteAll.Click += new System.EventHandler(this.menuDeleteAll_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // menuSelectGroup
            // 
            this.menuSelectGroup.Name = "menuSelectGroup";
            resources.ApplyResources(this.menuSelectGroup, "menuSelectGroup");
            this.menuSelectGroup.Click += new System.EventHandler(this.menuSelectGroup_Click);
            // 
            // menuSelectAll
            // 
            this.menuSelectAll.Name = "menuSelectAll";
            resources.ApplyResources(this.menuSelectAll, "menuSelectAll");
            this.menuSelectAll.Click += new System.EventHandler(this.menuSelectAll_Click);
            this.menuTagColumnHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Where the last right-click landed: a column header, a record row or a group header row.
        /// </summary>
        private enum MenuMode { None, Column, Row, Group };
        private MenuMode menu_mode = MenuMode.None;

        // used for deleting columns, filling columns, set lookup column
        private int menu_col_index = -1;
        /// <summary>
        /// Grid row position of the last right-click, or negative when the click was not on a row;
        /// the group delete and select-group actions read it.
        /// </summary>
        private int menu_row_index = -1;

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                menu_mode = MenuMode.None;

                GridEXColumn col = ColumnFromPoint(e.X, e.Y);
                menu_col_index = col == null ? -1 : col.Index;

                // A negative row position is taken as a click on the column header area.
                int row_index = RowPositionFromPoint(e.X, e.Y);
                menu_row_index = row_index;
                if (row_index >= 0)
                {
                    switch (GetRow(row_index).RowType)
                    {
                        case RowType.Record: menu_mode = ctrlTagGrid.MenuMode.Row; break;
                        case RowType.GroupHeader: menu_mode = ctrlTagGrid.MenuMode.Group; break;
                        default: break;
                    }
                }
                else
                {
                    menu_mode = ctrlTagGrid.MenuMode.Column;
                }

                if (menu_mode != MenuMode.None)
                {
                    EditMode = EditMode.EditOnEnter;

                    // Only user columns (7 and up) can be renamed. Delete appears for groups,
                    // rows, user columns and the lookup column 4, and Fill appears for the
                    // timestamp column and later. Example: right-clicking the header of column 8
                    // shows add, lookup, rename, fill and delete, and hides both select items.
                    menuColRename.Visible = (menu_mode == MenuMode.Column) && (menu_col_index >= 7);
                    menuColAdd.Visible = (menu_mode == MenuMode.Column) && (menu_col_index >= 0);
                    menuColAddLookup.Visible = (menu_mode == MenuMode.Column) && (menu_col_index >= 0);
                    menuDelete.Visible = (menu_mode == MenuMode.Group || menu_mode == MenuMode.Row ||
                        (menu_mode == MenuMode.Column && (menu_col_index >= 7 || menu_col_index == 4)));
                    menuFill.Visible = (menu_mode == MenuMode.Column || menu_mode == MenuMode.Row) && (menu_col_index >= 5);
                    menuSelectAll.Visible = menu_mode == MenuMode.Row || menu_mode == MenuMode.Group;
                    menuSelectGroup.Visible = menu_mode == MenuMode.Row || menu_mode == MenuMode.Group;

                    if (LOOKUP_FIELD == null)
                        menuColAddLookup.Text = Resource_Labels.ctrlTagGrid_OnMouseClick_Add_Lookup___;
                    else
                        menuColAddLookup.Text = Resource_Labels.ctrlTagGrid_OnMouseClick_Replace_Lookup___;

                    // The animal key item needs an external database with an animal key and a
                    // column click, and is hidden when that key is already the lookup field.
                    if (menu_mode == MenuMode.Column && menu_col_index >= 0 && ExternalDatabaseManager.Instance.CurrentDatabase != null && ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey != null)
                    {
                        menuColAddAnimalLookup.Visible = (LOOKUP_FIELD != ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey);
                        if (LOOKUP_FIELD == null)
                            menuColAddAnimalLookup.Text = Resource_Labels.Add_ + ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey + " Lookup";
                        else
                            menuColAddAnimalLookup.Text = Resource_Labels.Replace_Lookup_with_ + ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey;
                    }
                    else
                    {
                        menuColAddAnimalLookup.Visible = false;
                    }

                    // The menu shows only for a column, record or group click; a right-click on
                    // other row types does nothing.
                    menuTagColumnHeader.Show(this, e.Location);
                }
            }
        }

        private void menuColRename_Click(object sender, EventArgs e)
        {
            FrmInputBox fib = new FrmInputBox(Resource_Labels.Column_Name, Resource_Labels.Enter_new_column_name_, null);
            if (fib.ShowDialog() == DialogResult.OK)
            {
                // Turns the grid column index into a user field index.
                RenameTagsField(menu_col_index - 7, fib.Response);
            }
        }

        private void menuDelete_Click(object sender, EventArgs e)
        {
            if (menu_mode == MenuMode.Column)
            {
                // Deleting the lookup column only hides it and clears the lookup field; values
                // already fetched stay on the reads.
                if (menu_col_index == 4)
                {
                    LOOKUP_FIELD = null;
                    RootTable.Columns[4].Visible = false;
                }
                else
                    delete_column(menu_col_index);
            }
            else if (menu_mode == MenuMode.Group)
            {
                // Acts on the row that was right-clicked.
                GridEXRow row = GetRow(menu_row_index);
                if (row.RowType == RowType.GroupHeader)
                    delete_group(row.GroupValue.ToString());
            }
            else if (menu_mode == MenuMode.Row)
            {
                // Deletes every selected record, not only the clicked row. Sorting puts the
                // positions in the ascending order that delete_rows needs.
                List<int> rows = new List<int>();
                foreach (GridEXSelectedItem gsi in SelectedItems)
                {
                    if (gsi.RowType == RowType.Record)
                        rows.Add(gsi.Position);
                }
                rows.Sort();
                delete_rows(rows.ToArray());
            }
        }

        private void menuDeleteAll_Click(object sender, EventArgs e)
        {
            ClearTagsGrid(true, true);
        }

        private void menuColAdd_Click(object sender, EventArgs e)
        {
            FrmInputBox fib = new FrmInputBox(Resource_Labels.Tag_Grid, Resource_Labels.Enter_column_name_, null);
            if (fib.ShowDialog() == DialogResult.OK)
            {
                AddTagsField(fib.Response);
            }
        }

        private void menuFill_Click(object sender, EventArgs e)
        {
            FrmInputBox fib = new FrmInputBox(Resource_Labels.Column_Fill, Resource_Labels.Enter_value_to_fill_with_, null);
            if (fib.ShowDialog() == DialogResult.OK)
            {
                // Uses the column clicked, even when the menu was opened from a row.
                fill_column(menu_col_index, fib.Response);
            }
        }

        private void menuSelectAll_Click(object sender, EventArgs e)
        {
            SelectedItems.Clear();
            // Selects every record row currently in the grid; group header rows are not added.
            for (int i = 0; i < RowCount; i++)
            {
                if (GetRow(i).RowType == RowType.Record)
                    SelectedItems.Add(i);
            }
        }

        /// <summary>
        /// Selects every record in the group of the right-clicked row.
        /// </summary>
        private void menuSelectGroup_Click(object sender, EventArgs e)
        {
            GridEXRow clicked = GetRow(menu_row_index);
            // A group header gives its group value, a record row gives its hidden group cell.
            object group = menu_mode == MenuMode.Group ? clicked.GroupValue : clicked.Cells[0].Value;
            if (group == null)
                return;
            SelectedItems.Clear();
            for (int i = 0; i < RowCount; i++)
            {
                GridEXRow row = GetRow(i);
                // Selects only records whose group text matches with exact case.
                if (row.RowType == RowType.Record && group.ToString() == (string)row.Cells[0].Value)
                    SelectedItems.Add(i);
            }
        }

        private void menuColAddLookup_Click(object sender, EventArgs e)
        {
            FrmInputBox fib = new FrmInputBox(Resource_Labels.Column_Lookup, Resource_Labels.Data_to_lookup_, null);
            if (fib.ShowDialog() != DialogResult.OK)
                return;
            // The name is used as typed as the field passed to the database lookup.
            set_lookup_column(fib.Response);
            start_fill_lookup();
        }

        private void menuColAddAnimalLookup_Click(object sender, EventArgs e)
        {
            if (ExternalDatabaseManager.Instance.CurrentDatabase != null && ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey != null)
            {
                set_lookup_column(ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey);
                start_fill_lookup();
            }
        }

        #endregion


        #region Busy Message

        private void show_busy_message(string message, bool waiting, bool cancel = false)
        {
            // A box that is missing or disposed is recreated and its cancel is wired to set the
            // lookup abort flag.
            if (msg_box == null || msg_box.IsDisposed)
            {
                msg_box = new MsgBoxProgress("Tag Workspace", "", true);
                msg_box.CancelPressed += new EventHandler(msg_box_CancelPressed);
            }
            msg_box.SetText(message);
            msg_box.SetMode(false, waiting);
            msg_box.Show();
        }

        private void close_busy_message()
        {
            msg_box.SetCloseTimer(1000);
        }
        #endregion

        /// <summary>
        /// A tag read with grid-only state: the tick box, the duplicate flag and the lookup value
        /// shown in column 4.
        /// </summary>
        public class GridTagRead : TagRead
        {
            public bool Selected { get; set; }
            public bool Duplicate { get; set; }
            public string LookupValue { get; set; }
            public GridTagRead()
            {
                this.Selected = true;
                this.Duplicate = false;
            }
            /// <summary>
            /// The field data is copied into a new list (empty when the source has none), so later
            /// edits and column removals do not change the source read. Tick and duplicate state
            /// start fresh, and LookupValue stays null until a fill runs.
            /// </summary>
            public static GridTagRead FromTagRead(TagRead t)
            {
                return new GridTagRead()
                {
                    RFID = t.RFID,
                    Timestamp = t.Timestamp,
                    FieldData = new List<string>(t.FieldData == null ? new string[0] : t.FieldData),
                    Selected = true,
                    Duplicate = false,
                    LookupValue = null,
                    TagType = t.TagType // same as RFID setting above
                };
            }
        }

        private class StringNocaseCompare : IEqualityComparer<string>
        {

            bool IEqualityComparer<string>.Equals(string x, string y)
            {
                // Compares while ignoring case, so "PEN" equals "pen"; a null matches only another
                // null.
                return String.Compare(x,y,true)==0;
            }

            int IEqualityComparer<string>.GetHashCode(string obj)
            {
                return obj.GetHashCode();
            }
        }

    }

}

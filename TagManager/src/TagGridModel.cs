/*
 * Holds the tag workspace as one DataTable per source group, each built from a shared column
 * template: six fixed columns followed by user fields. Loading matches a file's field headings to
 * existing user fields by name and adds any missing ones to the template and every group together.
 * It then copies each tag into its group and counts repeated RFIDs so duplicates can be flagged or
 * removed. Export methods walk the same tables back into TagGroup and TagRead objects, filtered by
 * tick state and a per-field selection. Settings changes and a background lookup thread share
 * lookup_field and the abort flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GarlaFen;
using TagManager.Entities;
using TagManager.Properties;
using TagRead = TagManager.Entities.TagRead;
using Settings = TagManager.Properties.Settings;

namespace TagManager
{
    /// <summary>
    /// Adds grid-only state to a tag read; a new instance starts ticked and not marked as a
    /// duplicate.
    /// </summary>
    public class GridTagRead : TagRead
    {
        public bool Selected { get; set; }
        public bool Duplicate { get; set; }
        public string LookupValue { get; set; }

        public GridTagRead()
        {
            Selected = true;
            Duplicate = false;
        }

        public static GridTagRead FromTagRead(TagRead t)
        {
            // FieldData is copied into a new list, so edits on the grid read leave the source read
            // unchanged; a null list becomes empty.
            return new GridTagRead { RFID = t.RFID, Timestamp = t.Timestamp, FieldData = new List<string>(t.FieldData ?? new string[] { }), Selected = true, Duplicate = false, LookupValue = null,
            TagType = t.TagType};
        }
    }

    /// <summary>
    /// headerDataTable is the schema template and holds no rows; every group table is a clone of
    /// it. AddTagsField and RemoveUserField change the template and every group table at the same
    /// position, so column indexes agree across them.
    /// </summary>
    public class TagGridModel : ITagGrid
    {
        private string lookup_field = null;

        private MsgBoxProgress msg_box = null;

        private System.Threading.Thread lookup_thread = null;

        private bool lookup_abort = false;

        private System.Windows.Forms.IWin32Window _parent;

        public class TagColumnHeaderItem
        {
            public string Name;
            public string DisplayName;
            public Type Type;

            public TagColumnHeaderItem(string name, string displayName, Type type)
            {
                this.Name = name;
                this.DisplayName = displayName;
                this.Type = type;
            }
        }

        /// <summary>
        /// Case-insensitive name comparison that LoadTags uses to detect a group name already
        /// taken.
        /// </summary>
        private class StringNocaseCompare : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return string.Compare(x, y, true) == 0;
            }

            public int GetHashCode(string obj)
            {
                return obj.GetHashCode();
            }
        }
        
        /// <summary>
        /// These strings are the DataColumn names of the fixed columns and serve as keys when
        /// reading and writing row cells.
        /// </summary>
        public static string Index = "Index";
        public static string Select = "Checked";
        public static string RFID = "RFID";
        public static string Lookup = "Lookup";
        public static string Timestamp = "Timestamp";
        public static string TagType = "TagType";

        /// <summary>
        /// Matches case-insensitively. Any other text returns INVALID, including the blank names
        /// TagTypeNameMap gives to BHDX, FDXB, IHDX and MANUAL, so those types come back as INVALID
        /// after a trip through the grid.
        /// </summary>
        public static GarlaFen.eTagType TagTypeFromString(string name)
        {
            if (name.ToUpper() == "FDX") return eTagType.FDX;
            if (name.ToUpper() == "HDX") return eTagType.HDX;
            if (name.ToUpper() == "HDXIND") return eTagType.HDXIND;
            return eTagType.INVALID;
        }

        private string fieldName(int fieldIndex)
        {
            return "F" + fieldIndex.ToString();
        }
        
        /// <summary>
        /// The order fixes each fixed column's cell index, 0 to 5, so the first user field sits at
        /// index 6; IsUserField, addTagToGroupTableView and GetColumnNames rely on this.
        /// </summary>
        private List<TagColumnHeaderItem> constantColumns = new List<TagColumnHeaderItem>(new TagColumnHeaderItem[] {
            new TagColumnHeaderItem(Index, "#", typeof(int)),
            new TagColumnHeaderItem(Select, " ", typeof(bool)),
            new TagColumnHeaderItem(RFID,"Tag",typeof(string)),
            new TagColumnHeaderItem(Lookup,"Lookup",typeof(string)),
            new TagColumnHeaderItem(Timestamp,"Timestamp",typeof(DateTime)),
            new TagColumnHeaderItem(TagType,"HDX/FDX",typeof(string))
        });

        public DataTable headerDataTable = new DataTable();
        /// <summary>
        /// User-field names in column order: position 0 here is table column 6. get_userfield_index
        /// searches this list, not the column captions.
        /// </summary>
        private List<string> _userFields = new List<string>();

        /// <summary>
        /// Maps group name to table. Dictionary enumeration order decides which copy of a duplicate
        /// delete_duplicates keeps.
        /// </summary>
        public Dictionary<string, DataTable> _gridTableData = new Dictionary<string, DataTable>();

        #region events

        public event EventHandler TagsChanged;
        public event System.EventHandler<string> GroupAdded;
        public event EventHandler FieldRenamed;

        public event EventHandler HeaderReset;

        #endregion

        /// <summary>
        /// Removes every column, user fields included, and rebuilds the fixed ones with their
        /// display captions before raising HeaderReset.
        /// </summary>
        private void resetHeaderTable()
        {
           
            headerDataTable.Columns.Clear();
 
            foreach (var c in constantColumns)
            {
                headerDataTable.Columns.Add(c.Name, c.Type).Caption = c.DisplayName;

            }
            
            if(HeaderReset != null)
            {
                HeaderReset(this, new EventArgs());
            }
        }
        
        

        public TagGridModel(IWin32Window parent)
        {
            _parent = parent;
            resetHeaderTable();
          
            // The lookup column state follows the display and region settings through
            // Setting_changed_handler.
            Settings.Default.PropertyChanged += Setting_changed_handler;
            update_NLIS_column();
        }

        /// <summary>
        /// index is a table column index, so any index from 6 up counts as a user field.
        /// </summary>
        public bool IsUserField(int index)
        {
            return index >= constantColumns.Count();
        }

        public bool IsTimestamp(int index)
        {
            return headerDataTable.Columns[index].ColumnName == Timestamp;
        }

        /// <summary>
        /// A manual tag has RFID 0 and no field values, so no fields are added and its user-field
        /// cells stay empty.
        /// </summary>
        public void AddManualTag(string group)
        {
            GridTagRead tag = new GridTagRead()
            {
                Selected = true,
                RFID = 0,
                Timestamp = DateTime.Now,
                FieldData = new List<string>()
            };
            addTag(group, tag);
            send_tags_changed();
        }
        
        /// <summary>
        /// Cloning copies only the template's columns, so a new group has every current user field.
        /// The RowDeleted handler renumbers the Index column after each removal.
        /// </summary>
        private void createNewTagGroup(string group)
        {
            _gridTableData[group] = headerDataTable.Clone();
            _gridTableData[group].TableName = group;
            _gridTableData[group].RowDeleted += new DataRowChangeEventHandler((s, e)  =>
            {
                updateIndexes(group);           
            });
        
            if(GroupAdded!=null)
            {
        
                GroupAdded(this, group);
            }
        }

        /// <summary>
        /// Writes 1, 2, 3 and so on into Index in current row order.
        /// </summary>
        private void updateIndexes(string groupName)
        {
            var table = _gridTableData[groupName];
            int count = 1;
            foreach (DataRow row in table.Rows)
            {
                row[Index] = count++;
            }
        }

        /// <summary>
        /// Grows the user fields first so all of the tag's values fit: with 2 user fields and 5
        /// values, three unnamed fields are added to the template and to every group.
        /// </summary>
        private void addTag(string group, TagRead t)
        {      
            if (t.FieldData != null)
            {
                for (int i = t.FieldData.Count - _userFields.Count; i > 0; i--)
                {
                    AddTagsField("");
                }
            }

            addTagToGroupTableView(group, t);
        }
                
        private void addTagToGroupTableViews(string group, List<TagRead> tags)
        {
            for (int i = 0; i < tags.Count; i++)
            {
                addTagToGroupTableView(group, tags[i]);
            }
           
        }

        /// <summary>
        /// Creates the group on first use and fills the row's fixed cells. RFID is stored as its
        /// RFIDTag string, a type missing from TagTypeNameMap is blank, and Index continues from
        /// the current row count.
        /// </summary>
        private void addTagToGroupTableView(string group, TagRead t)
        {
          
            if (!_gridTableData.ContainsKey(group))
            {
                createNewTagGroup(group);
            }     
            
            var row = _gridTableData[group].NewRow();
            row[Index] = _gridTableData[group].Rows.Count + 1;
            row[Select] = true;
            row[RFID] = ((RFIDTag)t.RFID).ToString();
            row[Lookup] = null;
            row[TagType] = TagTypeNameMap.ContainsKey(t.TagType) ? TagTypeNameMap[t.TagType] : "";
            row[Timestamp] = t.Timestamp;

            // FieldData must be non-null and no longer than the user-field count here; value i
            // goes to table column 6 + i.
            for (int i = 0; i < t.FieldData.Count; i++)
            {
                row[constantColumns.Count + i] = t.FieldData[i];
            }

            _gridTableData[group].Rows.Add(row);
        }

        public void AddTag(string group, TagRead t)
        {
            addTag(group, t);
            send_tags_changed();
        }

        /// <summary>
        /// Adds a string column to the template and to every existing group so all schemas stay in
        /// step, and returns the new field's position in _userFields.
        /// </summary>
        public int AddTagsField(string field_name)
		{
            _userFields.Add(field_name);

            // A blank or repeated name gets a free column name of its own; the caption keeps the
            // field name.
            string column_name = field_name;
            for (int i = headerDataTable.Columns.Count; column_name == "" || headerDataTable.Columns.Contains(column_name); i++)
            {
                column_name = fieldName(i);
            }
        
			var col = headerDataTable.Columns.Add(column_name, typeof(string));
            col.Caption = field_name;

            foreach (KeyValuePair<string, DataTable> entry in _gridTableData)
			{
                DataTable group = entry.Value;
                group.Columns.Add(column_name, typeof(string));
            }

            send_tags_changed();
			return _userFields.Count -1;		
		}

		/// <summary>
		/// Clearing tags also drops the duplicate counts; clearing user fields trims every column
		/// past the fixed ones from the template. TagsChanged is raised in every case.
		/// </summary>
		public void ClearTagsGrid(bool tags = true, bool userfields = true)
		{
			if(tags)
            { 
                _gridTableData.Clear();
                duplicate_search.Clear();
            }

			if (userfields)
			{
                _userFields.Clear();
                while (headerDataTable.Columns.Count > constantColumns.Count)
                {
                    headerDataTable.Columns.RemoveAt(headerDataTable.Columns.Count - 1);
                }
            }

			send_tags_changed();
		}

		/// <summary>
		/// index is a full table column index, not a _userFields position; the same column is
		/// removed from the template and from each group.
		/// </summary>
		public void RemoveUserField(int index)
		{
            headerDataTable.Columns.RemoveAt(index);

            foreach(KeyValuePair<string,DataTable> entry in _gridTableData)
            {
                DataTable group = entry.Value;
                // A sort left on the removed column still compares it when a row changes.
                group.DefaultView.Sort = "";
                group.Columns.RemoveAt(index);
            }              
            _userFields.RemoveAt(index - constantColumns.Count);
            send_tags_changed();
		}

        public int ColumnCount()
        {
            return headerDataTable.Columns.Count;
        }

        /// <summary>
        /// Starts from an empty clone of the template and merges every group's rows into it; with
        /// no primary key, Merge appends rows, so nothing is de-duplicated. The single new group
        /// replaces all previous ones, and Index is renumbered 1 to n across it.
        /// </summary>
        public void CombineTagGroups(string new_name)
        {
            DataTable new_dt = headerDataTable.Clone();
            foreach(DataTable dt in _gridTableData.Values)
            {
                new_dt.Merge(dt);                
            }
            _gridTableData.Clear();
            _gridTableData.Add(new_name, new_dt);
            updateIndexes(new_name);
            send_tags_changed();
        }
        
        /// <summary>
        /// Returns captions, which RenameTagsField may have changed, rather than column names;
        /// user_field_only skips the six fixed columns.
        /// </summary>
        public string[] GetColumnNames(bool user_field_only = false)
        {		
            List<string> ret = new List<string>();

            int i = 0;
            if(user_field_only)
            {
                i = constantColumns.Count;
            }

			for (; i < headerDataTable.Columns.Count; i++)
			{	
                    ret.Add(headerDataTable.Columns[i].Caption);
			}

            return ret.ToArray();
        }

        private void send_tags_changed()
        {
            if (TagsChanged != null)
            {
                TagsChanged(this, new EventArgs());
            }
        }

        private bool can_look_up()
        {
            return ExternalDatabaseManager.Instance.CurrentDatabase != null && ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey != null;
        }

        /// <summary>
        /// Blocks the caller until a running lookup thread ends.
        /// </summary>
        private void wait_for_fill_lookup()
        {
            if (lookup_thread != null && lookup_thread.IsAlive)
            {
                lookup_thread.Join();               
            }
        }

        /// <summary>
        /// Takes the current database's animal ID key as the lookup field when one is available;
        /// otherwise the previous field stays.
        /// </summary>
        private void update_NLIS_column()
        {
            if (can_look_up())
            {
                lookup_field = ExternalDatabaseManager.Instance.CurrentDatabase.AnimalIDKey;
            }           
            wait_for_fill_lookup();
        }

        private void Setting_changed_handler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Display_AnimalKey_Column" || e.PropertyName == "Application_Region")
            {
                // The registry of the region now set, not the last one, gives the lookup field.
                ExternalDatabaseManager.Instance.ReselectDatabase();
                update_NLIS_column();
            }
        }

        /// <summary>
        /// Maps a caption back to its column name, searching user fields only; the first matching
        /// caption wins, and no match returns an empty string.
        /// </summary>
        private string getColumnName(string displayName)
        {
            for (int i = constantColumns.Count; i < headerDataTable.Columns.Count; i++)
            {
                if (displayName == headerDataTable.Columns[i].Caption)
                {
                    return headerDataTable.Columns[i].ColumnName;
                }
            }
            return "";
        }

        /// <summary>
        /// columns, when given, runs parallel to the user fields. Unticked entries are removed from
        /// the end backwards so earlier positions stay valid: for fields A, B, C and columns true,
        /// false, true, FieldNames becomes A, C. With lookup, the lookup field comes first.
        /// </summary>
        public TagGroup[] GetTagGroups(bool ticked_only = true, bool[] columns = null, bool lookup = false)
        {
            List<TagGroup> tagGroups = new List<TagGroup>();
            
            List<string> fieldNames = new List<string>();

            fieldNames.AddRange(GetColumnNames(true));
            
            if (columns != null)
            {
                for (int i = columns.Length - 1; i >= 0; i--)
                {
                    if (!columns[i])
                    {
                        fieldNames.RemoveAt(i);
                    }
                }
            }

            if (lookup && lookup_field != null)
            {
                fieldNames.Insert(0, lookup_field);
            }

            foreach (string group in _gridTableData.Keys)
            {
                
                TagGroup tagGroup = new TagGroup() { Name = group, CreateDate = DateTime.Now, Tags = new List<TagRead>(), FieldNames = fieldNames.ToArray() };
                foreach (DataRow t in _gridTableData[group].Rows)
                {
                    
                    // Every row is read unless ticked_only is set; then only rows whose Checked
                    // cell is true are taken.
                    if ((bool)t[Select] || !ticked_only)
                    {
                        TagRead controlTag = new TagRead();
                        controlTag.TagType = TagTypeFromString(t[TagType].ToString());
                        controlTag.RFID = (long)RFIDTag.FromString(t[RFID].ToString(), true);
                        controlTag.Timestamp = t[Timestamp] as DateTime?;
                        controlTag.FieldData = new List<string>();

                        if (lookup && lookup_field != null)
                        {
                            controlTag.FieldData.Add(t[Lookup].ToString());
                        }

                        // Values are read by position, skipping the columns left out, so they
                        // follow the remaining field names in order.
                        for (int i = 0; i < _userFields.Count; i++)
                        {
                            if (columns == null || i >= columns.Length || columns[i])
                            {
                                controlTag.FieldData.Add(t[constantColumns.Count + i].ToString());
                            }
                        }

                        // Pads with empty strings so each tag carries one value per exported field
                        // name.
                        while (controlTag.FieldData.Count < tagGroup.FieldNames.Count)
                        {
                            controlTag.FieldData.Add("");
                        }

                        tagGroup.Tags.Add(controlTag);
                    }
                }
                // Each group becomes its own TagGroup stamped with the current time; a group with
                // no matching rows is still returned, with zero tags.
                tagGroup.TagCount = tagGroup.Tags.Count;
                tagGroups.Add(tagGroup);
            }
            return tagGroups.ToArray();
        }

        /// <summary>
        /// Flattens all groups into one workspace group. Field names come from the first group,
        /// since every group shares the same list, and are null when there are no groups.
        /// </summary>
        public TagGroup GetTags(bool ticked_only = true, bool[] columns = null, bool lookup = false)
        {
            IList<TagGroup> tags = GetTagGroups(ticked_only, columns, lookup);

            var tag_list = new List<TagRead>();

            for(int i = 0; i < tags.Count; i++)
            {

                tag_list.AddRange(tags[i].Tags);
            }

            return new TagGroup()
            {
                Name = Resource_Labels.Workspace,
                CreateDate = DateTime.Now,
                Tags = tag_list,
                TagCount = tag_list.Count,
                FieldNames = tags.Count>0?tags[0].FieldNames:null
            };
        }

        /// <summary>
        /// Each read is rebuilt with Selected true and Duplicate false, whatever its grid state,
        /// and with no lookup value.
        /// </summary>
        public IList<GridTagRead> GetRows(bool ticked_only)
        {
            TagGroup[] groups = GetTagGroups(ticked_only);
            
            List<GridTagRead> row_data = new List<GridTagRead>();
            
            foreach(TagGroup group in groups)
            {
                for (int i = 0; i < group.Tags.Count; i++)
                {
                    row_data.Add(GridTagRead.FromTagRead(group.Tags[i]));
                }
            }

            return row_data;

        }

        /// <summary>
        /// indexes are row positions in the group's table (Rows.IndexOf); the rows are removed from
        /// the highest position down so the others keep their places, and Index is renumbered.
        /// </summary>
        public void delete_rows(string group, int[] indexes)
        {
            foreach (int i in indexes.OrderByDescending(x => x))
            {
                _gridTableData[group].Rows.RemoveAt(i);
            }
            send_tags_changed();
        }
      
        private void delete_group(string group)
        {
            _gridTableData.Remove(group);
        }
		
		public int GroupCount()
		{
			return _gridTableData.Count;
		}
		
		/// <summary>
		/// Returns the first position of field_name at or after after; when it is absent, a new
		/// field of that name is added and its position returned. With fields A, B, A, searching
		/// for A from 1 gives 2.
		/// </summary>
		private int get_userfield_index(string field_name, int after = 0)
		{
			int i = _userFields.IndexOf(field_name, after);
			
			if(i >= 0)
			{
				return i;
			}
			else
			{
				AddTagsField(field_name);
				return _userFields.Count -1;
			}
			
		}

		public void LoadTags(TagGroup file, bool replace)
        {
            string group = file.Name;

            // Showing the busy dialog also creates msg_box, which the progress calls below need;
            // its Cancel button sets lookup_abort.
            show_busy_message(Resource_Labels.Loading_ + "...", false);

            System.Windows.Forms.Application.DoEvents();

            if (replace)
            {
                this.ClearTagsGrid(true, true);
            }
            else
            {
                // A name already in use, ignoring case, gets a numeric suffix: with Farm present,
                // the loop tries Farm-1, Farm-2 and so on up to Farm-99.
                if (_gridTableData.Keys.Contains(group, new StringNocaseCompare()))
                {
                    for (int i = 1; i < 100; i++)  //note that we start at 1 here
                    {
                        group = file.Name + "-" + i.ToString();

                        if (!_gridTableData.Keys.Contains(group))
                        {
                            break;
                        }
                    }
                }

            }           
            
            // Maps a grid user-field position to the file column that feeds it.
            Dictionary<int, int> file_columns = new Dictionary<int, int>();
            if (file.FieldNames != null)
            {
                //find last column heading
                int last_col = -1;
                // last_col ends at the position of the last non-empty heading, or -1 when every
                // heading is empty; in that case no columns are mapped and every loaded tag gets
                // empty values.
                for (int i = 0; i < file.FieldNames.Count; i++)
                {
                    if (file.FieldNames[i].Count() > 0)
                    {
                        last_col = i;
                    }
                }

                //add columns not named to the list
                if (last_col != -1)
                {
                    for (int i = 0; i < file.FieldNames.Count; i++)
                    {
                        // Headings after last_col are all empty, so only columns up to the last
                        // named one are mapped: for headings A, blank, B, blank, columns 0 to 2
                        // are mapped and column 3 is dropped. A blank heading inside that range
                        // maps to an unnamed field.
                        if (i <= last_col || file.FieldNames[i] != "")
                        {
                            //find index of named user field
                            int grid_index = get_userfield_index(file.FieldNames[i], 0);
                            
                            //incase there are 2 cols with same name
                            while(file_columns.ContainsKey(grid_index))
                            {
                                // Each grid field takes at most one file column; a repeated
                                // heading resumes the search just past the field already claimed.
                                grid_index = get_userfield_index(file.FieldNames[i], grid_index + 1);
                            }

                            file_columns.Add(grid_index, i);
                        }
                    }
                }
            }

            int count = 0;
            int total = file.Tags.Count;
            lookup_abort = false;
            msg_box.SetProgress(count, total);

            DateTime loadtime = DateTime.Now;
            int duplicate_count = 0;

            foreach(TagRead cur_t in file.Tags)
            {
                // Works on a copy so the caller's TagRead is not changed; a missing timestamp gets
                // the single load time shared by this whole load.
                TagRead t = TagRead.Copy(cur_t);

                if (t.Timestamp == null)
                {
                    t.Timestamp = loadtime;
                }

                t.FieldData = new List<string>();

                //allocate space for data from columns
                //NB these added fresh
                for (int i = 0; i < _userFields.Count; i++)
                {
                    // FieldData is rebuilt in grid order, one value per user field: with
                    // file_columns {0 to 2}, values x, y, z and two user fields, it becomes z and
                    // an empty string. Its length then equals the field count, so addTag adds no
                    // fields.
                    if ((file_columns.ContainsKey(i) && file_columns[i] < cur_t.FieldData.Count))
                    {
                        t.FieldData.Add(cur_t.FieldData[file_columns[i]]);
                    }
                    else
                    {
                        t.FieldData.Add("");
                    }
                }
                        
                addTag(group, t);

                //record duplicates
                if (!duplicate_search.ContainsKey(cur_t.RFID))
                {
                    // duplicate_search counts each RFID across all loads since the last clear,
                    // while duplicate_count counts only repeats: loading 5, 5, 5 gives a count of
                    // 3 for tag 5 and 2 repeats.
                    duplicate_search.Add(cur_t.RFID, 0);
                }
                else
                {
                    duplicate_count   ++;
                }
                duplicate_search[cur_t.RFID]++;

                msg_box.SetProgress(++count, total);
                // Every 100 tags, pending window messages are processed so the dialog repaints and
                // a Cancel click can reach msg_box_CancelPressed.
                if (count % 100 == 0)
                {
                    System.Windows.Forms.Application.DoEvents();
                }

                // After a cancel, the tags already added remain and the rest of the file is not
                // loaded.
                if (lookup_abort)
                {
                    break;
                }
            }

            RemoveEmptyColumns(false);

            close_busy_message();
            start_fill_lookup(group, file);
            

                // Asks only when this load met an RFID already seen, in this file or in an earlier
                // group; Yes removes repeats from the whole workspace.
                if (duplicate_count > 0 && MessageBox.Show(_parent, duplicate_count.ToString() + Resource_Labels.ctrlTagGrid_LoadTags_MsgP1 + Resource_Labels.ctrlTagGrid_LoadTags_MsgP2, Resource_Labels.Duplicate_Tags, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    delete_duplicates();
                }


            send_tags_changed();

        }

		/// <summary>
		/// Keeps the first row of each RFID in group enumeration order and removes later ones from
		/// every group; rows whose RFID text does not parse are kept. Groups left empty are dropped
		/// and the duplicate counts are reset, so isTagDuplicate reports false for every tag
		/// afterwards.
		/// </summary>
		private void delete_duplicates()
		{
			
            List<long> tags = new List<long>();
            List<string> groups_to_delete = new List<string>();
			foreach (KeyValuePair<string, DataTable> entry in _gridTableData)
			{
                DataTable group = entry.Value;
				List<DataRow> deletes = new List<DataRow>();
				
				foreach (DataRow row in group.Rows)
				{
					try
					{
						long id = (long)RFIDTag.FromString(row[RFID].ToString(), true);
                       
						if (!tags.Contains(id))
						{
							tags.Add(id);
						}
						else
						{
							deletes.Add(row);
						}
					}
					catch { }
				}
				
				// Rows are removed after the scan because a DataRowCollection cannot change while
				// it is being enumerated.
				foreach (DataRow row in deletes)
				{
					group.Rows.Remove(row);
				}

                if(group.Rows.Count == 0)
                {
                    groups_to_delete.Add(entry.Key);
                }
									
			}

            //remove deleted ones from group
            foreach(string group_name in groups_to_delete)
            {
                // Group keys are collected first and removed here, since the dictionary cannot
                // change during its own enumeration.
                delete_group(group_name);
            }

            duplicate_search.Clear();
		}

        /// <summary>
        /// Maps an RFID to the number of times it has been loaded since the last clear.
        /// </summary>
        Dictionary<long, int> duplicate_search = new Dictionary<long, int>();

        /// <summary>
        /// A tag counts as a duplicate once it has been loaded more than once.
        /// </summary>
        public bool isTagDuplicate(string tag)
        {
            long id = (long)RFIDTag.FromString(tag, true);
            return (duplicate_search.ContainsKey(id) && duplicate_search[id] > 1);
        }

        private object lookup_thread_sync = new object();

        /// <summary>
        /// Reuses the dialog unless it was never made or has been disposed; a new dialog gets the
        /// Cancel handler once.
        /// </summary>
        private void show_busy_message(string message, bool waiting, bool cancel = false)
        {
            if (msg_box == null || msg_box.IsDisposed)
            {
                msg_box = new TagManager.MsgBoxProgress("Tag Workspace", "", true);
                msg_box.CancelPressed += new EventHandler(msg_box_CancelPressed);
            }

            msg_box.SetText(message);
            msg_box.SetMode(false, waiting);
            msg_box.Show();
        }

        private void close_busy_message()
        {
            msg_box.SetCloseTimer(1);
        }

        private void msg_box_CancelPressed(object sender, EventArgs e)
        {
            // Sets the abort flag that LoadTags checks after each tag; each new load or lookup
            // clears it first.
            lock (lookup_thread_sync)
            {
                this.lookup_abort = true;
            }
        }

        private void  start_fill_lookup(string group_name, TagGroup file)
        {
            // Starts at most one lookup thread, and only when a lookup field is set; the busy
            // dialog stays up until end_fill_lookup closes it.
            if (lookup_field != null  && (lookup_thread == null || !lookup_thread.IsAlive))
            {
                lookup_abort = false; 
                show_busy_message(Resource_Labels.Loading_ + lookup_field + "...", true);
                // The rows and their tags are read here, so the thread never walks tables that
                // the user changes behind the busy dialog.
                var rows = _gridTableData.Values.SelectMany(t => t.Rows.Cast<DataRow>())
                    .Select(r => new KeyValuePair<DataRow, string>(r, r[RFID].ToString())).ToList();

                lookup_thread = new System.Threading.Thread(() =>
                {
                    fill_lookup_values(rows);
                    end_fill_lookup();
                });

                lookup_thread.Start();
            }
        }

        /// <summary>
        /// Runs on the lookup thread and stops at the next row after a cancel. Each value is written
        /// to its row on the thread that owns the window, since the rows are bound to the grid; a
        /// row removed meanwhile is skipped.
        /// </summary>
        private void fill_lookup_values(List<KeyValuePair<DataRow, string>> rows)
        {
            Control owner = _parent as Control;
            foreach (var pair in rows)
            {
                DataRow row = pair.Key;
                lock (lookup_thread_sync)
                {
                    if (lookup_abort)
                        return;
                }
                string value = GetLookupValue(new TagRead { RFID = (long)RFIDTag.FromString(pair.Value, true) });
                Action write = () => { if (row.RowState != DataRowState.Detached) row[Lookup] = value; };
                if (owner != null && owner.InvokeRequired)
                    owner.BeginInvoke(write);
                else
                    write();
            }
        }

        /// <summary>
        /// Replaces the field whose latest stored value the Lookup column shows, names the column
        /// after it and fills the column again.
        /// </summary>
        public void SetLookupField(string field)
        {
            lookup_field = field;
            RenameTagsField(headerDataTable.Columns.IndexOf(Lookup), field);
            start_fill_lookup(null, null);
        }

        public string GetLookupValue(TagRead tag)
        {            
                // Returns the latest stored value of lookup_field for the tag's RFID, or an empty
                // string when no lookup field is set.
                if (lookup_field != null)
                {
                    return DatabaseManager.Instance.LatestFieldValue(tag.RFID, lookup_field);
                }

                return String.Empty;
        }

        private void end_fill_lookup()
        {
            close_busy_message();
            
            // Clearing the reference lets the next start_fill_lookup begin a new thread.
            lookup_thread = null; //thread has finished
        }

        /// <summary>
        /// Removes user columns that are empty in every row. With ignore_headings false, a named
        /// column always counts as used.
        /// </summary>
        public void RemoveEmptyColumns(bool ignore_headings)
        {
            bool[] use_columns = new bool[_userFields.Count];
            for (int i = 0; i < use_columns.Length; i++)
            {
                use_columns[i] = !ignore_headings && !string.IsNullOrEmpty(headerDataTable.Columns[constantColumns.Count + i].Caption);
            }

            foreach (DataTable table in _gridTableData.Values)
            {
                foreach (DataRow row in table.Rows)
                {
                    for (int i = 0; i < use_columns.Length; i++)
                    {
                        if (!use_columns[i] && !string.IsNullOrEmpty(row[constantColumns.Count + i].ToString()))
                        {
                            use_columns[i] = true;
                        }
                    }
                }
            }

            // Deletes from the highest index down, so earlier deletions don't shift the ones still
            // pending.
            for (int i = use_columns.Length - 1; i >= 0; i--)
            {
                if (!use_columns[i])
                {
                    delete_column(constantColumns.Count + i);
                }
            }
        }
        
        private void delete_column(int i)
        {
            RemoveUserField(i);
        }
        
        public void RenameTagsField(int viewIndex,string field_name)
		{
			// Only the caption changes; the column name and the name held in _userFields stay as
			// first added. getColumnName then finds the field by its new caption, while LoadTags
			// still matches file headings against the original name. An empty name becomes a
			// single space.
			if(field_name.Length == 0)
			{
				field_name = " ";
			}
            
                      
            headerDataTable.Columns[viewIndex].Caption = field_name;

			if (FieldRenamed != null)
            {
				FieldRenamed(this, new EventArgs());
            }
		}

        public void FillAllFields(int index, string value)
        {
            // index is a full table column index. If an assignment throws, for example because the
            // value does not suit a typed column, the fill stops there and rows already set keep
            // the new value.
            foreach (DataTable table in _gridTableData.Values)
            {
                foreach (DataRow row in table.Rows)
                {
                    try
                    {
                        row[index] = value;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
            
        }

        /// <summary>
        /// Counts all the tags, or only the selected ones
        /// </summary>
        public int TagCount(bool selected_only)
        {
            int count = 0;
            
            foreach(DataTable group in _gridTableData.Values)
            {
                if(selected_only)
                {
                    foreach (DataRow row in group.Rows)
                    {
                        // Checked is cast directly, so every row needs a boolean there;
                        // addTagToGroupTableView sets it true for each row it adds.
                        if ((bool)row[Select])
                        {
                            count++;
                        }
                    }
                }
                else
                {
                    count += group.Rows.Count;
                }
            }
            return count;
        }

        public int UserFieldsCount()
        {
            return _userFields.Count();
        }

        #region Settings

        /// <summary>
        /// Only FDX, HDX and HDXIND get display names; other types show blank in the HDX/FDX column
        /// and read back as INVALID.
        /// </summary>
        private static readonly Dictionary<eTagType, string> TagTypeNameMap = new Dictionary<eTagType, string>
        {
            {eTagType.INVALID, ""},
            {eTagType.BHDX,    ""},
            {eTagType.FDX,     "FDX"},
            {eTagType.FDXB,    ""},
            {eTagType.HDX,     "HDX"},
            {eTagType.HDXIND,  "HDXIND"},
            {eTagType.IHDX,    ""},
            {eTagType.MANUAL,  ""},
        };

        public static bool LookUpColumnShown()
        {
            // The lookup column is shown only when the display setting is on and the region is
            // Australia.
            return Settings.Default.Display_AnimalKey_Column && Settings.Default.Application_Region == Region_code.Australia;
        }
        public static bool HdxFdxColumnShown()
        {
            return Settings.Default.show_fdxHdx_column;
        }

        public bool IsColumnHidden(int index)
        {
            // Only the Lookup and TagType columns can be hidden, each according to its own
            // setting.
            if (headerDataTable.Columns[index].ColumnName == Lookup)
                return !LookUpColumnShown();
            if (headerDataTable.Columns[index].ColumnName == TagType)
                return !HdxFdxColumnShown();
            return false;
        }        
        #endregion
    }
}

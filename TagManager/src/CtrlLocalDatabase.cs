/*
 * The filing cabinet page: lists the tag groups saved in the local database, opens the selected
 * groups into the workspace, deletes them after a confirmation, and saves the workspace's ticked
 * tags as a new group under a name the user enters. All work goes through DatabaseManager; the
 * list is read again each time the page is shown and after every save or delete.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TagManager.Entities;

namespace TagManager
{
    public class CtrlLocalDatabase : UserControl, ITagManagerForm
    {
        private DataGridView gridGroups;
        private FlowLayoutPanel panelButtons;
        private Button btnOpen;
        private Button btnDelete;
        private Button btnSave;
        private Label lblStatus;

        public CtrlLocalDatabase()
        {
            gridGroups = new DataGridView()
            {
                Name = "gridGroups",
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = true,
                BackgroundColor = System.Drawing.Color.White,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            gridGroups.Columns.Add("colName", "Name");
            gridGroups.Columns.Add("colCount", "Tags");
            gridGroups.Columns.Add("colDate", Resource_Labels.Saved);
            gridGroups.Columns.Add("colFields", "Fields");
            gridGroups.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) open_selected(); };

            btnOpen = new Button() { Name = "btnOpen", Text = "Open", AutoSize = true };
            btnOpen.Click += (s, e) => open_selected();
            btnDelete = new Button() { Name = "btnDelete", Text = Resource_Labels.Delete, AutoSize = true };
            btnDelete.Click += (s, e) => delete_selected();
            btnSave = new Button() { Name = "btnSave", Text = Resource_Labels.Save_to_Filing_Cabinet, AutoSize = true };
            btnSave.Click += (s, e) => Save();
            lblStatus = new Label() { Name = "lblStatus", AutoSize = true, Anchor = AnchorStyles.Left, Padding = new Padding(0, 8, 0, 0) };

            panelButtons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, AutoSize = true };
            panelButtons.Controls.AddRange(new Control[] { btnOpen, btnDelete, btnSave, lblStatus });

            Controls.Add(gridGroups);
            Controls.Add(panelButtons);
            Controls.Add(new Label() { Text = Resource_Labels.Filing_Cabinet, Dock = DockStyle.Top, Height = 24, Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold) });
        }

        #region ITagManagerForm Members

        public void Loaded()
        {
            FrmMain.Instance.DisplayTagWorkspace(true);
            list_groups();
        }

        public bool Unload()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Fills the list, newest first; each row keeps its group in Tag.
        /// </summary>
        private void list_groups()
        {
            gridGroups.Rows.Clear();
            IList<TagGroup> groups;
            try
            {
                groups = DatabaseManager.Instance.ListTagGroups();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, Resource_Labels.Error_occurred_when_loading_Filing_Cabinet + "\r\n" + ex.Message, Resource_Labels.Filing_Cabinet);
                return;
            }
            foreach (TagGroup g in groups)
            {
                int i = gridGroups.Rows.Add(g.Name, g.TagCount, g.SaveDate, g.FieldNamesCSV());
                gridGroups.Rows[i].Tag = g;
            }
            lblStatus.Text = groups.Count.ToString() + " " + Resource_Labels.ctrlLocalDatabase_list_groups_msg;
        }

        private List<TagGroup> selected_groups()
        {
            List<TagGroup> groups = new List<TagGroup>();
            foreach (DataGridViewRow row in gridGroups.SelectedRows)
                groups.Add((TagGroup)row.Tag);
            // SelectedRows lists the last selected first; the list order is kept instead.
            groups.Reverse();
            return groups;
        }

        /// <summary>
        /// Loads each selected group, with its tags, into the workspace beside the groups already
        /// there.
        /// </summary>
        private void open_selected()
        {
            foreach (TagGroup g in selected_groups())
            {
                FrmMain.Instance.TagGrid.LoadTags(DatabaseManager.Instance.GetTagGroupWithTags(g.Id), false);
            }
            lblStatus.Text = Resource_Labels.Reading_tag_groups_successful;
        }

        private void delete_selected()
        {
            List<TagGroup> groups = selected_groups();
            if (groups.Count == 0)
                return;
            if (MessageBox.Show(this, Resource_Labels.Confirm_to_delete_ + groups.Count + Resource_Labels.ctrlLocalDatabase_buttonDel_Click__groups_,
                Resource_Labels.Filing_Cabinet, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            foreach (TagGroup g in groups)
                DatabaseManager.Instance.DeleteTagGroup(g);
            list_groups();
            lblStatus.Text = Resource_Labels.Delete_complete_;
        }

        /// <summary>
        /// Saves the workspace's ticked tags as one group under the name entered; an empty
        /// workspace is refused as on the file page.
        /// </summary>
        public void Save()
        {
            if (FrmMain.Instance.TagGrid.TagCount(true) < 1)
            {
                MessageBox.Show(this, Resource_Labels.Excel_msg3, Resource_Labels.Save_to_Filing_Cabinet);
                return;
            }

            FrmInputBox f = new FrmInputBox(Resource_Labels.Save_to_Filing_Cabinet, Resource_Labels.ctrlLocalDatabase_Save_File_Name__);
            if (f.ShowDialog() != DialogResult.OK)
                return;
            if (f.Response.Trim().Length == 0)
            {
                MessageBox.Show(this, Resource_Labels.A_name_must_be_entered_, Resource_Labels.Save_to_Filing_Cabinet);
                return;
            }

            TagGroup tags = FrmMain.Instance.TagGrid.GetTags(true, null, true);
            tags.Name = f.Response;
            DatabaseManager.Instance.AddTagGroup(tags);
            list_groups();
            lblStatus.Text = Resource_Labels.Save_to_Filing_Cabinet_complete_;
        }
    }
}

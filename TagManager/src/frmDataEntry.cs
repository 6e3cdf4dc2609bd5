/*
 * Data entry lists dialog: lists the reader's data entry lists (ticked = active) and whether data
 * entry is enabled. Add and Edit open frmEditDataEntryList for one list, Delete removes it. OK
 * writes everything back: the reader's lists are cleared and created again in the shown order,
 * then the ticked ones are made active and the enabled flag is written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager
{
    /// <summary>
    /// Each row's Tag holds the DataEntryList it shows, and its three columns mirror that list's
    /// name, short name and entry count. Add and Edit put the object returned by
    /// frmEditDataEntryList into the row. The modified flag is set by ticking, toggling the enabled
    /// box, adding, editing or deleting, and it is cleared after loading and after a successful OK.
    /// Closing any other way while the flag is set asks before discarding. OK runs its reader calls
    /// on the UI thread and stops at the first one that returns false.
    /// </summary>
    public class frmDataEntry : Form
    {
        private IDataEntryList reader;
        private CheckBox chkEnabled;
        private ListView lvLists;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnDelete;
        private Button btnOk;
        private Button btnCancel;
        private bool modified = false;

        public frmDataEntry(IDataEntryList reader)
        {
            this.reader = reader;
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A null list marks failure, so a null header list and any exception thrown while
            // loading lead to the same error message.
            List<DataEntryList> lists = null;
            try
            {
                chkEnabled.Checked = reader.DataEntryEnabled;
                lists = reader.GetDataEntryListHeaders();
                if (lists != null)
                {
                    foreach (DataEntryList list in lists)
                    {
                        List<string> entries = reader.ReadDataEntryList(list.Index);
                        if (entries != null) list.DataEntries.AddRange(entries);
                        add_item(list).Checked = list.Active;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                lists = null;
            }
            if (lists == null)
            {
                MessageBox.Show(this, Resource_Labels.MessageBoxDataEntry_RetrieveListsError, Resource_Labels.MessageBoxDataEntry_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            modified = false;
        }

        private ListViewItem add_item(DataEntryList list)
        {
            // The Tag lets Edit and OK recover the full list, including its entries, from the row.
            ListViewItem item = new ListViewItem(new string[] { list.Name, list.ShortName, list.DataEntries.Count.ToString() });
            item.Tag = list;
            lvLists.Items.Add(item);
            return item;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The row count is passed as the new list's index. With three rows it gets index 3,
            // though OK renumbers every list anyway.
            using (frmEditDataEntryList frm = new frmEditDataEntryList(lvLists.Items.Count))
            {
                if (frm.ShowDialog(this) == DialogResult.OK && frm.GetDataEntryList() != null)
                {
                    // New lists start ticked, so they become active on OK.
                    add_item(frm.GetDataEntryList()).Checked = true;
                    modified = true;
                }
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (lvLists.SelectedItems.Count == 0) return;
            ListViewItem item = lvLists.SelectedItems[0];
            using (frmEditDataEntryList frm = new frmEditDataEntryList((DataEntryList)item.Tag))
            {
                // On Cancel, GetDataEntryList returns null, so the row and its Tag stay as they
                // were.
                if (frm.ShowDialog(this) == DialogResult.OK && frm.GetDataEntryList() != null)
                {
                    DataEntryList list = frm.GetDataEntryList();
                    item.Tag = list;
                    item.SubItems[0].Text = list.Name;
                    item.SubItems[1].Text = list.ShortName;
                    item.SubItems[2].Text = list.DataEntries.Count.ToString();
                    modified = true;
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lvLists.SelectedItems.Count == 0) return;
            lvLists.Items.Remove(lvLists.SelectedItems[0]);
            modified = true;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // The lists are cleared first and created again in row order. With rows A (ticked), B
            // and C (ticked), they get indexes 0, 1 and 2, and active becomes [0, 2].
            bool success = reader.ClearDataEntryLists();
            List<int> active = new List<int>();
            // Lists are created again in the shown order, so each takes its position as index.
            for (int i = 0; success && i < lvLists.Items.Count; i++)
            {
                DataEntryList shown = (DataEntryList)lvLists.Items[i].Tag;
                DataEntryList list = new DataEntryList(i, shown.Name, shown.ShortName);
                list.DataEntries.AddRange(shown.DataEntries);
                success = reader.CreateDataEntryList(list);
                if (lvLists.Items[i].Checked) active.Add(i);
            }
            if (success) success = reader.SetActiveDataEntryLists(active.ToArray());
            // The enabled flag is written only after every earlier call succeeded. The setter
            // gives no result, so success is not updated here.
            if (success) reader.DataEntryEnabled = chkEnabled.Checked;
            Cursor = Cursors.Default;

            if (success)
            {
                modified = false;
                // Setting DialogResult closes the dialog, and OnFormClosing skips the prompt
                // because the result is OK.
                DialogResult = DialogResult.OK;
            }
            else
            {
                // The rows stay as they are, so the user can press OK again.
                MessageBox.Show(this, Resource_Labels.Settings_change_failed, Resource_Labels.MessageBoxDataEntry_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK && modified &&
                MessageBox.Show(this, Resource_Labels.MessageBoxDataEntry_ChangesLost, Resource_Labels.MessageBoxDataEntry_Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
            {
                // Answering No keeps the form open. The Cancel button and the window's close box
                // both pass through this check.
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The controls are built in code here. A double click reuses the Edit handler, and
        /// CancelButton makes Esc act like Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            chkEnabled = new CheckBox() { Location = new Point(12, 10), Size = new Size(300, 22), Text = Resource_Labels.Enabled };
            lvLists = new ListView() { Location = new Point(12, 38), Size = new Size(330, 200), View = View.Details, CheckBoxes = true, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            lvLists.Columns.Add("Name", 160);
            lvLists.Columns.Add("Short name", 90);
            lvLists.Columns.Add("Items", 60);
            btnAdd = new Button() { Location = new Point(350, 38), Size = new Size(92, 26), Text = Resource_Labels.Add_ };
            btnEdit = new Button() { Location = new Point(350, 70), Size = new Size(92, 26), Text = "Edit" };
            btnDelete = new Button() { Location = new Point(350, 102), Size = new Size(92, 26), Text = Resource_Labels.Delete };
            btnOk = new Button() { Location = new Point(252, 248), Size = new Size(92, 26), Text = Resource_Labels.OK };
            btnCancel = new Button() { Location = new Point(350, 248), Size = new Size(92, 26), Text = Resource_Labels.Cancel, DialogResult = DialogResult.Cancel };
            chkEnabled.CheckedChanged += (s, e) => modified = true;
            lvLists.ItemChecked += (s, e) => modified = true;
            lvLists.DoubleClick += btnEdit_Click;
            btnAdd.Click += btnAdd_Click;
            btnEdit.Click += btnEdit_Click;
            btnDelete.Click += btnDelete_Click;
            btnOk.Click += btnOk_Click;
            Controls.AddRange(new Control[] { chkEnabled, lvLists, btnAdd, btnEdit, btnDelete, btnOk, btnCancel });
            CancelButton = btnCancel;
            ClientSize = new Size(454, 286);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Text = Resource_Labels.MessageBoxDataEntry_Caption;
        }
    }
}

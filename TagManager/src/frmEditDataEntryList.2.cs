/*
 * Edits one data entry list: a name, a short name and an ordered set of up to ten entry strings
 * shown as rows of a list view. Empty entries are shown as a placeholder label in the view and
 * become "" only when OK builds a new DataEntryList, so the view and the object spell "empty"
 * differently. The Up, Down and Delete buttons follow the selection through
 * lvDataEntries_SelectedIndexChanged. The caller reads the result with GetDataEntryList after the
 * dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using GarlaFen;

namespace TagManager
{
    public partial class frmEditDataEntryList : Form
    {
        /// <summary>
        /// Cap on rows the Add button creates: at 10 rows the next Add click adds nothing and
        /// disables Add instead, and Delete turns it back on.
        /// </summary>
        const int MAX_DATAENTRY_PER_LIST = 10;

        /// <summary>
        /// Null for a new list until OK succeeds; for an existing list it starts as the passed
        /// object, and OK replaces it with a freshly built one rather than editing it in place.
        /// </summary>
        private DataEntryList _de_list;
        /// <summary>
        /// Passed to the DataEntryList built on OK, so an edited list keeps its original index.
        /// </summary>
        private int _de_list_index;

        /// <summary>
        /// Starts a new list with one placeholder row; with nothing selected, the move and delete
        /// buttons stay disabled.
        /// </summary>
        public frmEditDataEntryList(int index)
        {
            InitializeComponent();
            _de_list_index = index;
            txtName.Select();
            btDataEntryDel.Enabled = false;
            btDataEntryUp.Enabled = false;
            btDataEntryDown.Enabled = false;
            lvDataEntries.Items.Add(Resource_Labels.DataEntry_Empty);
        }

        /// <summary>
        /// Runs the index constructor for the shared setup, then drops its seeded placeholder row
        /// and loads the existing entries, turning "" into the placeholder text.
        /// </summary>
        public frmEditDataEntryList(DataEntryList de_list) : this(de_list.Index)
        {
            _de_list = de_list;
            lvDataEntries.Items.Clear();
            txtName.Text = _de_list.Name;
            txtShortName.Text = _de_list.ShortName;
            foreach (string str in _de_list.DataEntries)
            {
                if (str == "")
                    lvDataEntries.Items.Add(Resource_Labels.DataEntry_Empty);
                else
                    lvDataEntries.Items.Add(str);
            }
        }

        /// <summary>
        /// Returns null unless the dialog ended with OK, so a Cancel after editing an existing list
        /// also gives null rather than the unchanged list.
        /// </summary>
        public DataEntryList GetDataEntryList()
        {
            if (DialogResult != System.Windows.Forms.DialogResult.OK || _de_list == null)
                return null;
            else
                return _de_list;
        }

        /// <summary>
        /// An empty name or short name is flagged by a bold label, and that bold state is read back
        /// below as the validation result; while either is bold the dialog stays open, since btOk
        /// sets no DialogResult of its own.
        /// </summary>
        private void btOk_Click(Object sender, EventArgs e)
        {
            if (txtName.Text == "")
            {
                lblName.Font = new Font(lblName.Font.Name, lblName.Font.Size, FontStyle.Bold);
            }
            else
            {
                lblName.Font = new Font(lblName.Font.Name, lblName.Font.Size, FontStyle.Regular);
            }
            if (txtShortName.Text == "")
            {
                lblShortName.Font = new Font(lblShortName.Font.Name, lblShortName.Font.Size, FontStyle.Bold);
            }
            else
            {
                lblShortName.Font = new Font(lblShortName.Font.Name, lblShortName.Font.Size, FontStyle.Regular);
            }

            if (lblName.Font.Bold || lblShortName.Font.Bold)
            {
            }
            else
            {
                // Duplicates are compared on the displayed text, so two placeholder rows count as
                // duplicates. No aborts OK; Yes keeps scanning and the duplicates are saved.
                List<string> data_entries = new List<string>();
                foreach (ListViewItem li in lvDataEntries.Items)
                {
                    if (!data_entries.Contains(li.Text))
                        data_entries.Add(li.Text);
                    else
                    {
                        if (MessageBox.Show(Resource_Labels.MessageBoxDataEntry_DuplicateValues, Resource_Labels.MessageBoxDataEntry_DuplicateValuesCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                            return;
                    }
                }
                _de_list = new DataEntryList(_de_list_index, txtName.Text, txtShortName.Text);
                foreach (ListViewItem li in lvDataEntries.Items)
                {
                    // Placeholder rows are stored as ""; a typed entry equal to the placeholder
                    // text is stored as "" too.
                    if (li.Text == Resource_Labels.DataEntry_Empty)
                        _de_list.DataEntries.Add("");
                    else
                        _de_list.DataEntries.Add(li.Text);
                }

                this.DialogResult = DialogResult.OK;
            }
        }

        private void btDataEntryAdd_Click(object sender, EventArgs e)
        {
            btDataEntryDel.Enabled = true;
            if (lvDataEntries.Items.Count < MAX_DATAENTRY_PER_LIST)
            {
                lvDataEntries.Items.Add(Resource_Labels.DataEntry_Empty);
                // Selecting the new last row and opening its editor lets the user type over the
                // placeholder at once.
                lvDataEntries.Items[lvDataEntries.Items.Count - 1].Selected = true;
                lvDataEntries.SelectedItems[0].BeginEdit();
            }
            else
            {
                btDataEntryAdd.Enabled = false;
            }
        }

        private void btDataEntryDel_Click(object sender, EventArgs e)
        {
            if (lvDataEntries.SelectedItems.Count == 1)
            {
                int i = lvDataEntries.SelectedItems[0].Index;
                lvDataEntries.Items.Remove(lvDataEntries.Items[i]);
                btDataEntryAdd.Enabled = true;
                // Selects the row before the removed one, or row 0 when the first row went;
                // deleting row 3 of 5 selects row 2.
                if (i > 0) i--;
                if (lvDataEntries.Items.Count > 0) lvDataEntries.Items[i].Selected = true;
            }
        }

        private void lvDataEntries_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvDataEntries.SelectedItems.Count == 1)
            {
                btDataEntryDel.Enabled = true;
                btDataEntryUp.Enabled = true;
                btDataEntryDown.Enabled = true;
                // Up is disabled on the first row and Down on the last, which keeps the index
                // arithmetic in the move handlers inside the list.
                if (lvDataEntries.SelectedItems[0].Index == 0)
                {
                    btDataEntryUp.Enabled = false;
                }
                if (lvDataEntries.SelectedItems[0].Index == (lvDataEntries.Items.Count - 1))
                {
                    btDataEntryDown.Enabled = false;
                }
            }
            else
            {
                btDataEntryDel.Enabled = false;
                btDataEntryUp.Enabled = false;
                btDataEntryDown.Enabled = false;
            }
        }

        private void btDataEntryUp_Click(object sender, EventArgs e)
        {
            if (lvDataEntries.SelectedItems.Count == 1)
            {
                ListViewItem li = lvDataEntries.SelectedItems[0];
                int index = lvDataEntries.SelectedItems[0].Index;
                // Removed and re-inserted one place earlier; Up is disabled on row 0, so index
                // never drops below 0.
                lvDataEntries.Items.Remove(lvDataEntries.SelectedItems[0]);
                index--;
                lvDataEntries.Items.Insert(index, li);
            }
        }

        private void btDataEntryDown_Click(object sender, EventArgs e)
        {
            if (lvDataEntries.SelectedItems.Count == 1)
            {
                ListViewItem li = lvDataEntries.SelectedItems[0];
                int index = lvDataEntries.SelectedItems[0].Index;
                lvDataEntries.Items.Remove(lvDataEntries.SelectedItems[0]);
                // Down is disabled on the last row, so after the removal index + 1 is at most the
                // new count, a valid insert position.
                index++;
                lvDataEntries.Items.Insert(index, li);
            }
        }

        /// <summary>
        /// Suggests a short name on entering the empty field: the name's first three characters in
        /// upper case, so "Pressure" gives "PRE" and "ab" gives "AB". An existing short name is
        /// left alone.
        /// </summary>
        private void txtShortName_Enter(object sender, EventArgs e)
        {
            if (txtShortName.Text == "")
            {
                if (txtName.Text != "")
                {
                    if (txtName.Text.Length > 3)
                        txtShortName.Text = txtName.Text.Substring(0, 3).ToUpper();
                    else
                        txtShortName.Text = txtName.Text.ToUpper();
                }
            }
        }

        private void lvDataEntries_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (lvDataEntries.SelectedItems.Count > 0)
            {
                // Label is null when the edit ended without a change.
                if (e.Label != null)
                {
                    // Entries over 16 characters are rejected with a message and the editor
                    // reopens on the same row.
                    if (e.Label.Length > 16)
                    {
                        MessageBox.Show(Resource_Labels.MessageBoxDataEntry_Characters, Resource_Labels.MessageBoxDataEntry_CharactersCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.CancelEdit = true;
                        lvDataEntries.SelectedItems[0].BeginEdit();
                    }
                    else if (e.Label.Length == 0)
                    {
                        // An emptied label is replaced by the placeholder; cancelling the edit
                        // stops the empty text from overwriting it.
                        ListViewItem li = lvDataEntries.Items[e.Item];
                        li.Text = Resource_Labels.DataEntry_Empty;
                        e.CancelEdit = true;
                    }
                }
            }
        }

    }
}

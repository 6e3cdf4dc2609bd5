/*
 * Lets the user edit an ordered list of up to 30 custom session names held by a device, then write
 * the list back. A background worker loads the names into the list view and records them as the
 * initial list. Every edit (add, delete, move, rename, paste, clear) ends in RefreshCurrentState,
 * which rebuilds the current list from the view and enables OK only when it differs from the
 * initial list. OK starts a second worker that clears the device's names and re-adds each one in
 * view order. If the device is a ReaderProtocol, its connection closing also closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace TagManager
{
    public partial class frmCustomSessionNames : Form
    {
        #region Members

        /// <summary>
        /// Upper bound on the list; the Add button is disabled once the view holds this many items.
        /// </summary>
        private const int MAX_SESSION_NAMES = 30;
        private GarlaFen.ISessionNames _device;
        /// <summary>
        /// Names as loaded from the device; filled once by the load worker and compared against
        /// _currentList to decide whether OK is enabled.
        /// </summary>
        private System.Collections.Generic.List<string> _initialList;
        /// <summary>
        /// Rebuilt from the list view on each refresh, holding item text in view order.
        /// </summary>
        private System.Collections.Generic.List<string> _currentList;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        public frmCustomSessionNames(GarlaFen.ISessionNames device)
        {
            InitializeComponent();

            _device = device;
            _initialList = new List<string>();
            _currentList = new List<string>();

            btNameDel.Enabled = false;
            btNameUp.Enabled = false;
            btNameDown.Enabled = false;

            // ConnectionClose may be raised on a non-UI thread, so the close is posted with
            // BeginInvoke when the form requires it.
            if(device is GarlaFen.ReaderProtocol)
            {
                ((GarlaFen.ReaderProtocol)device).ConnectionClose += 
                    (s, e) => 
                    { 
                        if(this.InvokeRequired) 
                            this.BeginInvoke(new Action(() => { this.Close(); }));
                        else
                            this.Close();
                    };
            }
        }

        private void frmCustomSessionNames_Shown(object sender, EventArgs e)
        {
            // Loading starts only once the form is shown, so the window handle exists for the
            // Invoke calls made from the worker.
            bgWorkerLoad.RunWorkerAsync();
        }

        /// <summary>
        /// Order-sensitive, element-by-element comparison: [A,B] against [B,A] is unequal, so
        /// reordering alone is enough to enable OK.
        /// </summary>
        private static bool ListEquals<T>(IList<T> list1, IList<T> list2) 
        {
            if (list1.Count != list2.Count)
                return false;
            for (int i = 0; i < list1.Count; ++i)
                if (!list1[i].Equals(list2[i]))
                    return false;
            return true;
        }

        private void RefreshCurrentState()
        {
            // Also called from the load worker's background thread, so it re-posts itself to the
            // UI thread instead of touching controls directly.
            if (this.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(() => { this.RefreshCurrentState(); }));
            else
            { 
                lblNames.Text = lvCustomNames.Items.Count + " " + Resource_Labels.names;  
                btNameAdd.Enabled = lvCustomNames.Items.Count < MAX_SESSION_NAMES;
                _currentList.Clear();
                foreach (ListViewItem lvi in lvCustomNames.Items)
                {
                    _currentList.Add(lvi.Text);
                }

                if (ListEquals(_initialList, _currentList))
                {
                    btOk.Enabled = false;
                }
                else
                    btOk.Enabled = true;
            }
        }

        private void AddName(string name)
        {
            btNameDel.Enabled = true;

            if (lvCustomNames.Items.Count < MAX_SESSION_NAMES)
            {
                // The new item is selected and put into label edit so the user can rename it at
                // once; AfterLabelEdit then validates the result.
                lvCustomNames.Items.Add(name);
                lvCustomNames.Items[lvCustomNames.Items.Count - 1].Selected = true;
                lvCustomNames.SelectedItems[0].BeginEdit();
            }
            else
            {
                btNameAdd.Enabled = false;
            }

            RefreshCurrentState();
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            if (!bgWorkerApply.IsBusy)
                bgWorkerApply.RunWorkerAsync();
        }

        private void btDataEntryAdd_Click(object sender, EventArgs e)
        {
            // The default name is the session label plus the count after adding; for example, with
            // 2 items present the new name ends in 3.
            AddName(Resource_Labels.Session + (lvCustomNames.Items.Count+1));            
        }

        private void btDataEntryDel_Click(object sender, EventArgs e)
        {
            if (lvCustomNames.SelectedItems.Count == 1)
            {
                int iSelected = lvCustomNames.SelectedItems[0].Index;
                lvCustomNames.Items.Remove(lvCustomNames.Items[iSelected]);
                // After removal, the selection moves to the previous item, or stays at index 0
                // when the first item was removed. For example, deleting index 0 of three items
                // selects the new item 0.
                if (iSelected > 0)
                    iSelected--;
                if (lvCustomNames.Items.Count > 0)
                    lvCustomNames.Items[iSelected].Selected = true;
            }

            RefreshCurrentState();
        }

        private void lvDataEntries_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvCustomNames.SelectedItems.Count == 1)
            {
                btNameDel.Enabled = true;
                btNameUp.Enabled = true;
                btNameDown.Enabled = true;

                // Up is disabled on the first item and Down on the last, so the move handlers
                // never shift an item past either end.
                if (lvCustomNames.SelectedItems[0].Index == 0)
                {
                    btNameUp.Enabled = false;
                }
                if (lvCustomNames.SelectedItems[0].Index == lvCustomNames.Items.Count - 1)
                {
                    btNameDown.Enabled = false;
                }
            }
            else
            {
                btNameDel.Enabled = false;
                btNameUp.Enabled = false;
                btNameDown.Enabled = false;
            }

            RefreshCurrentState();
        }

        private void btDataEntryUp_Click(object sender, EventArgs e)
        {
            if (lvCustomNames.SelectedItems.Count == 1)
            {
                ListViewItem itemToChange = lvCustomNames.SelectedItems[0];
                int iSelected = lvCustomNames.SelectedItems[0].Index;
                // Moves by removing the same ListViewItem and reinserting it one place earlier.
                lvCustomNames.Items.Remove(lvCustomNames.SelectedItems[0]);
                iSelected--;
                lvCustomNames.Items.Insert(iSelected, itemToChange);
            }

            RefreshCurrentState();
        }

        private void btDataEntryDown_Click(object sender, EventArgs e)
        {
            if (lvCustomNames.SelectedItems.Count == 1)
            {
                ListViewItem itemToChange = lvCustomNames.SelectedItems[0];
                int iSelected = lvCustomNames.SelectedItems[0].Index;
                lvCustomNames.Items.Remove(lvCustomNames.SelectedItems[0]);
                iSelected++;
                // Inserts one place later; after the removal, index plus one is the slot just past
                // the former next item.
                lvCustomNames.Items.Insert(iSelected, itemToChange);
            }

            RefreshCurrentState();
        }

        private void lvDataEntries_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (lvCustomNames.SelectedItems.Count > 0)
            {
                if(e.Label != null)
                { 
                    // Labels must be 1 to 16 characters. A null label means the edit ended with no
                    // change, so it is not checked. On failure, the edit is cancelled and reopened
                    // so the user must correct it.
                    if (e.Label.Length > 16 || e.Label.Length == 0)
                    {
                        MessageBox.Show(Resource_Labels.MessageBoxSessionNames_Characters, Resource_Labels.MessageBoxSessionNames_CharactersCaption,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.CancelEdit = true;
                        lvCustomNames.SelectedItems[0].BeginEdit();
                    }
                }
            }

            // The refresh is posted rather than run directly, because the item's text still holds
            // the old label during this event; posting lets the new label be applied first.
            this.BeginInvoke(new MethodInvoker(RefreshCurrentState));
        }

        private void btClearAll_Click(object sender, EventArgs e)
        {
            lvCustomNames.Items.Clear();
            lvCustomNames.Invalidate();
            RefreshCurrentState();
        }

        private void bgWorkerLoad_DoWork(object sender, DoWorkEventArgs e)
        {
            List<string> sessionNames = new List<string>();

            // A null result from the device is treated as a load failure: an error is shown and
            // the dialog result is set to Abort.
            sessionNames = _device.GetSessionNames();
            if (sessionNames != null)
            {
                // Invoke blocks until the UI thread has filled both the view and _initialList, so
                // the refresh that follows sees the loaded items.
                lvCustomNames.Invoke(new MethodInvoker(() => 
                {
                    foreach(string name in sessionNames)
                    {
                        lvCustomNames.Items.Add(name);
                        _initialList.Add(name);
                    }
                }));
            }
            else
            {
                MessageBox.Show(Resource_Labels.MessageBoxDataEntry_RetrieveListsError, Resource_Labels.MessageBoxDataEntry_Caption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = DialogResult.Abort;
            }

            RefreshCurrentState();
        }

        private void bgWorkerApply_DoWork(object sender, DoWorkEventArgs e)
        {
            // The device list is cleared first, then each name is re-added in view order. Reading
            // the items needs the UI thread, so the AddSessionName calls run inside Invoke.
            _device.ClearSessionNames();

            lvCustomNames.Invoke(new MethodInvoker(() =>
            {
                foreach (ListViewItem name in lvCustomNames.Items)
                {
                    _device.AddSessionName(name.Text);
                }
            }));
            
        }

        private void bgWorkerApply_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown by the apply worker arrives here as e.Error; its message is
            // shown and the dialog stays open.
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, Resource_Labels.MessageBoxDataEntry_Caption,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show(Resource_Labels.MessageBoxUploadsuccess);
            this.DialogResult = DialogResult.OK;
        }

        private void frmCustomSessionNames_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == (Keys.V | Keys.Control))
            {
                if (Clipboard.ContainsText())
                {
                    List<string> newNames = new List<string>();
                    // Splitting on CR and LF separately turns each CRLF pair into an empty entry,
                    // which the loop skips. Names over 16 characters each raise an error and are
                    // skipped, and accepted names go through AddName, which stops adding at the
                    // limit.
                    newNames.AddRange(Clipboard.GetText().Split(new[] { '\r', '\n' }));

                    foreach (string name in newNames)
                    {
                        if (name.Length > 16)
                        {
                            MessageBox.Show(Resource_Labels.MessageBoxSessionNames_Characters, Resource_Labels.MessageBoxSessionNames_CharactersCaption,
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (name.Length != 0)
                        {                            
                            AddName(name);
                        }
                    }
                }
            }
        }

        private void lvCustomNames_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking opens label edit on the first selected item.
            lvCustomNames.SelectedItems[0].BeginEdit();
        }
    }
}

/*
 * Edits a reader's session names through the ISessionNames device in a modal dialog. When the form
 * is shown, a background worker fetches the names and fills both the list view and _initialList.
 * After each edit, RefreshCurrentState copies the list view into _currentList and enables OK only
 * while the two lists differ. OK starts a second worker that clears the reader's names, adds back
 * the displayed ones in order, and then closes the dialog. A closed reader connection also closes
 * the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using System.Xml.Serialization;
using GarlaFen;

namespace TagManager
{
    public partial class frmCustomSessionNames : Form
    {
        /// <summary>
        /// Cap enforced by AddName, both for the add button and for pasted names.
        /// </summary>
        const int MAX_SESSION_NAMES = 30;

        private GarlaFen.ISessionNames _device;
        /// <summary>
        /// Contains the list retrieved by the reader
        /// </summary>
        private List<String> _initialList;
        /// <summary>
        /// Contains the current data displayed in the list
        /// </summary>
        private List<String> _currentList;

        public frmCustomSessionNames(ISessionNames device)
            : base()
        {
            InitializeComponent();

            this._device = device;
            _initialList = new List<string>();
            _currentList = new List<string>();

            btNameDel.Enabled = false;
            btNameUp.Enabled = false;
            btNameDown.Enabled = false;

            // Only a ReaderProtocol exposes ConnectionClose. The event may arrive off the UI
            // thread, so in that case the close is posted with BeginInvoke.
            if (device is GarlaFen.ReaderProtocol)
            {
                ((GarlaFen.ReaderProtocol)device).ConnectionClose += delegate(object s, ReaderConnectionChangeEventArgs e)
                {
                    if (this.InvokeRequired)
                    {
                        this.BeginInvoke((Action)delegate() { this.Close(); });
                    }
                    else
                    {
                        this.Close();
                    }
                };
            }
        }

        private void frmCustomSessionNames_Shown(object sender, EventArgs e)
        {
            // Loading starts once the form is shown, so the window handle exists for the worker's
            // Invoke calls.
            this.bgWorkerLoad.RunWorkerAsync();
        }

        /// <summary>
        /// Compares two lists and return true if they are equals (the same size, the same elements and in the same order)
        /// </summary>
        private static bool ListEquals<T>(IList<T> list1, IList<T> list2)
        {
            // Order matters: [A, B] compared with [B, A] is false at index 0.
            if (list1.Count != list2.Count)
            {
                return false;
            }
            for (int i = 0; i < list1.Count; ++i)
            {
                if (!list1[i].Equals(list2[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Display the state of modification of the current list
        /// </summary>
        private void RefreshCurrentState()
        {
            // Called from the load worker as well as from UI handlers, so it posts itself to the
            // UI thread when needed.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate() { RefreshCurrentState(); });
            }
            else
            {
                this.lblNames.Text = this.lvCustomNames.Items.Count.ToString() + " " + Resource_Labels.names;

                if (this.lvCustomNames.Items.Count < MAX_SESSION_NAMES)
                {
                    this.btNameAdd.Enabled = true;
                }

                _currentList.Clear();
                foreach (ListViewItem name in this.lvCustomNames.Items)
                {
                    _currentList.Add(name.Text);
                }                

                // OK turns off again when edits restore the exact initial list, for example after
                // moving an item up and then back down.
                if (ListEquals(_initialList, _currentList))
                {
                    btOk.Enabled = false;
                }
                else
                {
                    btOk.Enabled = true;
                }
            }
        }

        private void AddName(string name)
        {
            this.btNameDel.Enabled = true;

            // At 29 names a click adds the thirtieth. At 30, nothing is added and the add button
            // is disabled.
            if (lvCustomNames.Items.Count < MAX_SESSION_NAMES)
            {                
                this.lvCustomNames.Items.Add(name);
                // The new item is selected and opened for label editing, so the user renames it at
                // once, and AfterLabelEdit checks the result.
                this.lvCustomNames.Items[this.lvCustomNames.Items.Count - 1].Selected = true;
                this.lvCustomNames.SelectedItems[0].BeginEdit();
            }
            else
            {
                this.btNameAdd.Enabled = false;
            }

            RefreshCurrentState();
        }



        private void btOk_Click(object sender, EventArgs e)
        {                              
            if (!bgWorkerApply.IsBusy)
            {
                bgWorkerApply.RunWorkerAsync();
            }
        }

        private void btDataEntryAdd_Click(object sender, EventArgs e)
        {
            // The default name is the Session label followed by the position the item will take,
            // for example 4 when three names exist.
            AddName(Resource_Labels.Session + (lvCustomNames.Items.Count + 1).ToString());
        }

        private void btDataEntryDel_Click(object sender, EventArgs e)
        {
            if (this.lvCustomNames.SelectedItems.Count == 1)
            {                
                int index = this.lvCustomNames.SelectedItems[0].Index;
                this.lvCustomNames.Items.Remove(this.lvCustomNames.Items[index]);
                // The previous item gets selected, or the new first item when index 0 was removed.
                // Removing index 2 of 5 selects index 1.
                if (index > 0)
                {
                    index--;
                }
                if (this.lvCustomNames.Items.Count > 0)
                {                    
                    this.lvCustomNames.Items[index].Selected = true;
                }
            }

            RefreshCurrentState();
        }

        private void lvDataEntries_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lvCustomNames.SelectedItems.Count == 1)
            {
                this.btNameDel.Enabled = true;
                this.btNameUp.Enabled = true;
                this.btNameDown.Enabled = true;

                // Up is disabled on the first row and Down on the last, which keeps the move
                // handlers' insert indexes in range. A single item disables both.
                if (this.lvCustomNames.SelectedItems[0].Index == 0)
                {
                    this.btNameUp.Enabled = false;
                }
                if (this.lvCustomNames.SelectedItems[0].Index == this.lvCustomNames.Items.Count - 1)
                {
                    this.btNameDown.Enabled = false;
                }
            }
            else
            {
                this.btNameDel.Enabled = false;
                this.btNameUp.Enabled = false;
                this.btNameDown.Enabled = false;
            }

            RefreshCurrentState();
        }

        private void btDataEntryUp_Click(object sender, EventArgs e)
        {
            if (this.lvCustomNames.SelectedItems.Count == 1)
            {
                ListViewItem name = this.lvCustomNames.SelectedItems[0];
                int index = this.lvCustomNames.SelectedItems[0].Index;
                // Removes the item and reinserts it one place higher. This relies on Up being
                // disabled at index 0, where the insert index would be -1.
                this.lvCustomNames.Items.Remove(this.lvCustomNames.SelectedItems[0]);
                index--;
                this.lvCustomNames.Items.Insert(index, name);
            }

            RefreshCurrentState();
        }

        private void btDataEntryDown_Click(object sender, EventArgs e)
        {
            if (this.lvCustomNames.SelectedItems.Count == 1)
            {
                ListViewItem name = this.lvCustomNames.SelectedItems[0];
                int index = this.lvCustomNames.SelectedItems[0].Index;
                // With A, B, C and B selected, removing gives A, C, and inserting at 2 gives A, C,
                // B. This relies on Down being disabled on the last row.
                this.lvCustomNames.Items.Remove(this.lvCustomNames.SelectedItems[0]);
                index++;
                this.lvCustomNames.Items.Insert(index, name);
            }

            RefreshCurrentState();
        }

        private void lvDataEntries_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (this.lvCustomNames.SelectedItems.Count > 0 && e.Label != null)
            {
                // Label is null when the edit is cancelled. Otherwise, names must be 1 to 16
                // characters, or the edit is cancelled and reopened.
                if (e.Label.Length > 16 || e.Label.Length == 0)
                {
                    MessageBox.Show(Resource_Labels.MessageBoxSessionNames_Characters, Resource_Labels.MessageBoxSessionNames_CharactersCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.CancelEdit = true;
                    this.lvCustomNames.SelectedItems[0].BeginEdit();
                }
            }

            // The item text changes only after this event returns, so the refresh is posted.
            this.BeginInvoke((MethodInvoker)delegate() { RefreshCurrentState(); });
        }

        private void btClearAll_Click(object sender, EventArgs e)
        {
            // With a non-empty initial list, clearing enables OK, and applying would then leave
            // the reader with no names.
            lvCustomNames.Items.Clear();
            lvCustomNames.Invalidate();

            RefreshCurrentState();
        }

        private void bgWorkerLoad_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            List<String> names = new List<String>();
            // Blocking reader call on the worker thread. A null result is treated as a read
            // failure.
            try
            {
                names = _device.GetSessionNames();
            }
            catch (Exception)
            {
                names = null;
            }

            if (names != null)
            {
                // Items and _initialList are filled together on the UI thread, so they match and
                // OK starts disabled.
                this.lvCustomNames.Invoke((MethodInvoker)delegate()
                {
                    foreach (string name in names)
                    {
                        this.lvCustomNames.Items.Add(name);
                        this._initialList.Add(name);
                    }                    
                });
            }
            else
            {
                MessageBox.Show(Resource_Labels.MessageBoxDataEntry_RetrieveListsError, Resource_Labels.MessageBoxDataEntry_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = DialogResult.Abort;
            }
            RefreshCurrentState();
        }

        private void bgWorkerApply_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {    
            // Clearing first and then adding in display order leaves the reader with exactly the
            // displayed names, in the same order.
            this._device.ClearSessionNames();
            // The list view belongs to the UI thread, so items are read inside Invoke, and the
            // AddSessionName calls run there too.
            this.lvCustomNames.Invoke((MethodInvoker)delegate()
            {
                foreach (ListViewItem name in this.lvCustomNames.Items)
                {
                    this._device.AddSessionName(name.Text);
                }
            });
        }

        private void bgWorkerApply_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, Resource_Labels.MessageBoxDataEntry_Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show(Resource_Labels.MessageBoxUploadsuccess);
            this.DialogResult = DialogResult.OK;
        }

        private void frmCustomSessionNames_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Ctrl+V before the list view does.
            if (e.KeyData == (Keys.V | Keys.Control) && Clipboard.ContainsText())
            {
                List<string> clipboardNames = new List<string>();
                // Splitting on both characters turns "A\r\nB" into A, an empty string and B, and
                // empty pieces are skipped below.
                clipboardNames.AddRange(Clipboard.GetText().Split(new Char[] { '\r', '\n' }));
                foreach(string name in clipboardNames)
                {
                    // Each name over 16 characters shows an error and is skipped. The others go
                    // through AddName, so the 30-name cap applies.
                    if (name.Length > 16)
                    {
                        MessageBox.Show(Resource_Labels.MessageBoxSessionNames_Characters, Resource_Labels.MessageBoxSessionNames_CharactersCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (name.Length != 0)
                    {
                        AddName(name);
                    }
                }
            }
        }

        private void lvCustomNames_DoubleClick(object sender, EventArgs e)
        {
            lvCustomNames.SelectedItems[0].BeginEdit();
        }
    }
}

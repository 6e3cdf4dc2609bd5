/*
 * Lists the registry transactions saved in the local database, newest first. Right-clicking a row
 * opens transaction_menu: Resume hands a saved, not yet completed transaction back to the
 * transaction wizard through the main form, Print loads its tags into the workspace and prints
 * them under the transaction's header, and Delete removes it after a confirmation.
 */
using System;
using System.Windows.Forms;

using TagManager.Entities;
using TagManager.ExternalDB;

namespace TagManager
{
    public partial class CtrlTransactionHistory : UserControl, ITagManagerForm
    {
        public CtrlTransactionHistory()
        {
            InitializeComponent();
        }

        public void Loaded()
        {
            FrmMain.Instance.DisplayTagWorkspace(false, false);
            list_transactions();
        }

        public bool Unload()
        {
            return true;
        }

        /// <summary>
        /// The rows hold the list's Transaction records, whose tags are not loaded; each action
        /// reads the whole record again by Id.
        /// </summary>
        private void list_transactions()
        {
            listTransactions.Items.Clear();

            foreach (Transaction t in DatabaseManager.Instance.GetTransactionList())
            {
                ListViewItem item = new ListViewItem(t.SaveDate.ToString());
                item.SubItems.Add(t.Name);
                item.SubItems.Add(t.TagCount.ToString());
                item.SubItems.Add(t.SuccessCount == null ? "" : t.SuccessCount.ToString());
                // A completed transaction shows Complete; any other shows the first line of its
                // last log entry, e.g. Saved or Failed.
                if (t.Complete)
                    item.SubItems.Add(Resource_Labels.Complete);
                else
                    item.SubItems.Add(t.Log.Count > 0 ? t.Log[t.Log.Count - 1].Message.Split('\r', '\n')[0] : "");
                item.Tag = t;
                listTransactions.Items.Add(item);
            }
        }

        private Transaction selected_transaction()
        {
            if (listTransactions.SelectedItems.Count < 1)
                return null;

            return DatabaseManager.Instance.GetTransaction(((Transaction)listTransactions.SelectedItems[0].Tag).Id);
        }

        /// <summary>
        /// Resume is offered only for a transaction that is not complete, so a completed one is
        /// never sent twice, and only while its registry is the current one, whose wizard
        /// resumes it.
        /// </summary>
        private void transaction_menu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (listTransactions.SelectedItems.Count < 1)
            {
                e.Cancel = true;
                return;
            }

            Transaction t = (Transaction)listTransactions.SelectedItems[0].Tag;
            IExternalDatabase database = ExternalDatabaseManager.Instance.CurrentDatabase;
            transaction_menu_resume.Enabled = !t.Complete && database != null && database.Name == t.DatabaseName;
        }

        private void transaction_menu_resume_Click(object sender, EventArgs e)
        {
            Transaction t = selected_transaction();
            if (t != null)
                FrmMain.Instance.ResumeTransaction(t);
        }

        private void transaction_menu_print_Click(object sender, EventArgs e)
        {
            Transaction t = selected_transaction();
            if (t == null)
                return;

            // The printout is the workspace grid, so the transaction's tags are shown there first.
            FrmMain.Instance.TagGrid.LoadTags(t, true);
            FrmMain.Instance.DisplayTagWorkspace(true, false);
            FrmMain.Instance.PrintWorkspace(t);
        }

        private void transaction_menu_delete_Click(object sender, EventArgs e)
        {
            Transaction t = selected_transaction();
            if (t == null)
                return;

            if (MessageBox.Show(Resource_Labels.ctrlTransactionHistory_transaction_menu_delete_msg, Resource_Labels.Transaction_Delete, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            DatabaseManager.Instance.DeleteTransaction(t);
            list_transactions();
        }
    }
}

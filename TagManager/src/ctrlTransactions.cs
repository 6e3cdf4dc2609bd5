/*
 * Runs a wizard that builds and sends one registry transaction, with its position held in step (0
 * choose, 1 tags, 2 details, 3 confirm, 4 processing, 5 complete). Every move goes through
 * change_step, which asks enter_step to prepare the target screen; enter_step may redirect by
 * calling change_step itself and returning false, so the outer call leaves the redirected step in
 * place. Tag data lives in the main form's shared tag grid and is copied into the selected
 * transaction's instance data before submission. Submitting or saving runs on a worker thread,
 * which reports progress through transaction events and hands control back to the UI thread in
 * transaction_complete, which then advances to the final step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using TagManager.Entities;
using TagManager.ExternalDB;
using System.Linq;

namespace TagManager
{
    public partial class CtrlTransactions : UserControl, ITagManagerForm
    {
        private int step;
        /// <summary>
        /// Set while change_step runs so that Instance_TagsChanged ignores grid changes made by the
        /// step code itself, such as clearing or reloading tags.
        /// </summary>
        private bool changing_step;
        /// <summary>
        /// Progress dialog created anew for each run in begin_transaction and reused by the event
        /// handlers and by transaction_complete.
        /// </summary>
        private MsgBoxProgress msgbox;
        /// <summary>
        /// Set only by LoadTransactions; supplies the transaction list, the shared parameters
        /// appended in select_transaction and the name shown in summaries.
        /// </summary>
        private IExternalDatabase database;
        /// <summary>
        /// Null at step 0 and replaced by select_transaction; every later step reads it.
        /// </summary>
        private ITransaction transaction;
        /// <summary>
        /// Worker for submit or save; while it is alive Unload refuses, and transaction_complete
        /// clears it.
        /// </summary>
        private Thread t_thread;
        /// <summary>
        /// Captured in begin_transaction so transaction_complete can choose the saved or submitted
        /// wording.
        /// </summary>
        private bool save_for_later;

        public CtrlTransactions()
        {
            InitializeComponent();
            openTags1.TagFileSelected += new ctrlOpenTags.TagFileSelectEvent(openTags1_TagFileSelected);
        }

        private void ctrlNLIS_Load(object sender, EventArgs e)
        {
            FrmMain.Instance.TagGrid.TagsChanged += new EventHandler(Instance_TagsChanged);
            parameters.InputChanged += new EventHandler(parameters_InputChanged);
        }

        /// <summary>
        /// Keeps a wizard that is part way through, meaning a transaction is chosen and the step is
        /// below 5; otherwise it resets to step 0 and offers to keep or clear tags already in the
        /// grid.
        /// </summary>
        public void Loaded()
        {
            if (transaction != null && step < 5)
                return;

            change_step(0);

            if (FrmMain.Instance.TagGrid.TagCount(true) > 0)
                if (MessageBox.Show(Resource_Labels.ctrlNLIS_Loaded_msg, Resource_Labels.NLIS, MessageBoxButtons.YesNo) == DialogResult.No)
                        FrmMain.Instance.TagGrid.ClearTagsGrid(true, true);
        }

        /// <summary>
        /// Returning false while the worker runs stops the panel being left mid-submission.
        /// </summary>
        public bool Unload()
        {
            if (t_thread != null && t_thread.IsAlive)
                return false;

            return true;
        }

        /// <summary>
        /// change_step(0) reloads the list from the current database first, so the name match below
        /// searches the right set; select_transaction then creates a fresh instance, which the
        /// saved values and instance overwrite.
        /// </summary>
        public void ResumeTransaction(Transaction resume)
        {
            change_step(0);

            // find the right transaction class
            transaction = null;
            foreach (var t in database.Transactions)
            {
                if (t.Name == resume.TransactionName)
                {
                    select_transaction(t);
                    break;
                }
            }

            // if no transaction class was found, it's because that module is not available
            if (transaction == null)
                return;

            // fill in the interface with the original values
            parameters.LoadValues(resume);

            // Load the saved instance - at this point everything should be as it was when the transaction was cancelled!
            transaction.LoadInstance(resume);

            // jump to the enter-details screen
            change_step(3);
        }

        /// <summary>
        /// At step 1 only the Next button can change; at steps 2 and 3 the grid's columns may
        /// differ, so parameters are matched to columns again and any missing tag-only columns are
        /// added.
        /// </summary>
        private void Instance_TagsChanged(object sender, EventArgs e)
        {
            if (changing_step)
                return;

            if (step == 1)
            {
                update_navigation_options();
            }
            else if (step == 2 || step == 3)
            {
                // the data may or may not have changed, but something has.
                transaction.MatchColumnNames(FrmMain.Instance.TagGrid.GetColumnNames(true));
                parameters.RefreshDisplay();
                check_tag_only_parameters();
            }
        }

        #region Step management

        /// <summary>
        /// enter_step runs while step still holds the old value, so each case compares the two to
        /// tell a forward move from going back. For example, step 0 to 1 on a transaction with
        /// UsesTags false: enter_step(1) calls change_step(2), which sets step to 2, then returns
        /// false, so this call does not write 1 over it.
        /// </summary>
        private void change_step(int new_step)
        {
            changing_step = true;

            if (enter_step(new_step))
            {
                step = new_step;

                // the visible tab
                if (step == 4)
                    tabControl1.SelectedIndex = 3; // which is a "processing" screen, but that doesn't make a good action and it doesn't have a tab
                else
                    tabControl1.SelectedIndex = step;

                // last step is complete
                if (step == 5)
                {
                    btnNext.Text = Resource_Labels.ctrlNLIS_change_step_Finished;
                    btnBack.Text = Resource_Labels.ctrlNLIS_change_step_Print;
                }
                else
                {
                    // default behaviour for back/next
                    btnBack.Text = Resource_Labels.ctrlNLIS_change_step_Back;
                    if (step == 3)
                        btnNext.Text = chkSave.Checked ? Resource_Labels.Save : Resource_Labels.ctrlNLIS_change_step_Submit;
                    else
                        btnNext.Text = Resource_Labels.ctrlNLIS_change_step_Next;
                }

                btnCancel.Visible = (step > 0 && step < 4);// no cancel for the last two steps
                btnBack.Visible = ((step > 1 && step < 4) || step == 5); // no back for the first screen or for transaction stages

                update_navigation_options();
            }

            changing_step = false;
        }

        /// <summary>
        /// Returns false when it has redirected to another step or refused the move; only then does
        /// change_step skip updating the tab and buttons.
        /// </summary>
        private bool enter_step(int new_step)
        {
            switch (new_step)
            {
                case 0:
                    transaction = null;
                    chkSave.Checked = false;
                    listTransactions.SelectedItems.Clear();

                    lblTitle.Text = Resource_Labels.ctrlNLIS_enter_step_Transaction;
                    lblTransactionName.Text = "";
                    FrmMain.Instance.DisplayTagWorkspace(false, false);

                    // refresh the external DB to see if there are any stored transactions which were completed
                    LoadTransactions(ExternalDatabaseManager.Instance.CurrentDatabase);

                    // Caps the panel's height at half the main form's height while the list of
                    // transactions is showing.
                    this.MaximumSize = new System.Drawing.Size(2000, FrmMain.Instance.Height / 2);
                    break;

                case 1:
                    lblTitle.Text = Resource_Labels.ctrlNLIS_enter_step_Select_Tags;
                    FrmMain.Instance.DisplayTagWorkspace(true, false);

                    // let the tag lists refresh - we refresh every time to make sure things like DB list are always up to date
                    openTags1.LoadFileLists();

                    // if we've just come to this step from the transaction options (i.e. not going back later)
                    if (step < 1)
                    {
                        // Safe to index because step 1 is reached only through Next, which
                        // validate_step shows only when an item is selected, or by double-clicking
                        // an item.
                        ITransaction new_transaction = (ITransaction) listTransactions.SelectedItems[0].Tag;
                        select_transaction(new_transaction);

                        // if the transaction doesn't use tags, skip to the details screen
                        if (transaction.UsesTags == false)
                        {
                            // Clears the grid so tags from an earlier list are not carried into a
                            // transaction that takes none.
                            FrmMain.Instance.TagGrid.ClearTagsGrid(true, true);
                            change_step(2);
                            return false;
                        }
                    }
                    break;

                case 2:
                    lblTitle.Text = Resource_Labels.ctrlNLIS_enter_step_Enter_Details;

                    // if we've just come to this step from the tag selection options (i.e. not going back later)
                    if (step < 2)
                    {
                        // if the transaction uses tags, make sure there are tags loaded
                        if (transaction.UsesTags)
                        {
                            // A forward move with no tags loaded goes back to tag selection
                            // instead.
                            if (FrmMain.Instance.TagGrid.TagCount(true) < 1)
                            {
                                change_step(1);
                                return false;
                            }
                        }
                        
                        // make tag column names match parameter names where possible
                        transaction.MatchColumnNames(FrmMain.Instance.TagGrid.GetColumnNames(true));
                        parameters.RefreshDisplay();

                        // add any tag-only parameters as tag columns
                        check_tag_only_parameters();
                    }

                    // Shows the tag workspace only when at least one parameter is mapped to a grid
                    // column (Column 0 or above).
                    FrmMain.Instance.DisplayTagWorkspace(transaction.Params.Where(x => x.Column >= 0).Count() > 0, false);
                    break;

                case 3:
                    // validate inputs are correct etc.
                    if (step < 3)
                    {
                        // On a failed check the wizard returns to step 2; step is already 2 then,
                        // so the column matching in case 2 is not repeated.
                        if (parameters.ValidateAll() == false)
                        {
                            change_step(2);
                            return false;
                        }

                        try
                        {
                            // Any exception from copying the grid into the transaction is shown to
                            // the user, and the move is cancelled.
                            load_transaction_data();
                        }
                        catch (Exception e)
                        {
                            change_step(2);
                            MessageBox.Show(e.Message, Resource_Labels.ctrlNLIS_enter_step_Transaction_Details);
                            return false;
                        }
                    }

                    lblTitle.Text = Resource_Labels.ctrlNLIS_change_step_Submit;
                    FrmMain.Instance.DisplayTagWorkspace(false, false);

                    // display summary
                    lblSummary.Text = Resource_Labels.ctrlNLIS_enter_step_You_are_about_to_perform_
                        + database.Name + " " + transaction.SummaryText + "\r\n\r\n"
                        + Resource_Labels.ctrlNLIS_enter_step_Click_Submit_to_continue_;

                    // allow saving
                    chkSave.Visible = true;
                    break;

                case 4:
                    // don't allow saving if submit has started
                    chkSave.Visible = false;

                    // Starts the work only on a forward move, so a repeated entry into step 4
                    // cannot launch a second thread.
                    if (step < 4)
                    {
                        FrmMain.Instance.DisplayTagWorkspace(true, false);
                        begin_transaction(chkSave.Checked);
                    }
                    break;

                case 5:
                    lblTitle.Text = Resource_Labels.Complete;
                    break;

                // Next at step 5 (labelled Finished) asks for step 6, which wraps round to a fresh
                // start.
                case 6:
                    change_step(0);
                    return false;
            }

            return true;
        }

        private void update_navigation_options()
        {
            // toggle the NEXT/FINISHED/SUBMIT button directly
            btnNext.Visible = validate_step(step);
        }

        /// <summary>
        /// The parameter hides the field of the same name; step 4 falls through to false, which
        /// hides Next while processing.
        /// </summary>
        private bool validate_step(int step)
        {
            switch (step)
            {
                case 0:
                    // next button visible if a transaction is selected
                    if (listTransactions.SelectedItems.Count > 0)
                        return true;
                    break;

                case 1:
                    // next button visible if there are some tags in the grid
                    if (FrmMain.Instance.TagGrid.TagCount(true) > 0)
                        return true;
                    break;

                case 2:
                    // next button visible if parameters meet transaction's requirements
                    return parameters.RequiredDone();

                case 3:
                case 5:
                    return true;
            }

            return false;
        }

        #endregion Step management

        #region Transactions

        /// <summary>
        /// Rebuilds the list from scratch, replacing any items set at design time, and skips
        /// transactions whose IsVisible returns false.
        /// </summary>
        public void LoadTransactions(IExternalDatabase edb)
        {
            database     = edb;
            listTransactions.Clear();
            imagesTransaction.Images.Clear();

            // With no current registry (region not Australia or New Zealand) the list stays empty.
            if (database == null)
                return;

            foreach (var transaction in database.Transactions)
            {
                if (transaction.IsVisible())
                {
                    ListViewItem item = new ListViewItem();
                    
                    item.Text = transaction.DisplayedName;
                    item.Tag = transaction;
                    if (transaction.Icon != null)
                    {
                        imagesTransaction.Images.Add(transaction.Icon);
                        // The image just added is the last one, so Count - 1 ties the item to its
                        // own icon; items without an icon get no index.
                        item.ImageIndex = imagesTransaction.Images.Count - 1;
                    }

                    listTransactions.Items.Add(item);
                }
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            update_navigation_options();
        }

        private void listTransactions_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click on an item acts as Next; a double-click on empty space does nothing.
            if (listTransactions.GetItemAt(e.X, e.Y) != null)
                change_step(1);
        }

        /// <summary>
        /// Starts a new instance on the chosen transaction, then shows the transaction's own
        /// parameters followed by the database-wide ones in one parameter panel.
        /// </summary>
        private void select_transaction(ITransaction t)
        {
            transaction = t;
            transaction.NewInstance();
            lblTransactionName.Text = transaction.DisplayedName;

            List<Parameter> parameters_from_both = new List<Parameter>();
            parameters_from_both.AddRange(t.Params);
            parameters_from_both.AddRange(database.Params);

            parameters.LoadParameters(parameters_from_both.ToArray(), true, false);
        }

        #region Tag management

        private void openTags1_TagFileSelected(object sender, TagGroupSelectEventArgs e)
        {
            FrmMain.Instance.TagGrid.LoadTags(e.File, false);
            update_navigation_options();
        }

        /// <summary>
        /// Sends the grid's tags into the transaction and loads its instance data back, so the grid
        /// shows the data exactly as the transaction will use it.
        /// </summary>
        private void load_transaction_data()
        {
            TagGroup tg = FrmMain.Instance.TagGrid.GetTags(true, null, false);

            // copy to external datasource and back again to make sure we've got processed, consistent data
            transaction.LoadData(tg.Tags.ToArray());
            FrmMain.Instance.TagGrid.LoadTags(transaction.InstanceData, true);
        }

        void parameters_InputChanged(object sender, EventArgs e)
        {
            update_navigation_options();
        }

        /// <summary>
        /// A parameter that is per tag, not per transaction, and has no column gets a new grid
        /// column; because a column is then assigned, later calls do not add it twice.
        /// </summary>
        private void check_tag_only_parameters()
        {
            List<Parameter> new_tags = new List<Parameter>();

            // check if there are parameters which aren't assigned to fields (tag information) but which have
            // been attached to this transaction in the DB
            foreach (var param in transaction.Params)
            {
                if (param.PerTag == true && param.PerTransaction == false && param.Column < 0)
                {
                    int column = FrmMain.Instance.TagGrid.AddTagsField(param.Name);
                    param.AssignColumn(column);
                    new_tags.Add(param);
                }
            }

            // show a notice if that has happened
            if (new_tags.Count > 0)
            {
                // Lists every column just added so the user sees why new fields appeared in the
                // grid.
                string msg = Resource_Labels.ctrlNLIS_check_tag_only_parameters_msg + ":\r\n";
                foreach (var param in new_tags)
                    msg += " - " + param.Name + "\r\n";

                MessageBox.Show(msg, transaction.DisplayedName);
                // and show the tags if they're not visible
                FrmMain.Instance.DisplayTagWorkspace(true, false);
            }
        }
        
        #endregion

        #region Transaction threading

        /// <summary>
        /// Saving only stores the instance and needs no status events; submitting subscribes to
        /// Message and Progress so the dialog can show what Submit reports.
        /// </summary>
        private void begin_transaction(bool save_only)
        {
            msgbox = new MsgBoxProgress(database.Name + " " + transaction.DisplayedName, "", false);
            msgbox.Show();

            if (save_only)
            {
                msgbox.SetText(Resource_Labels.Saving___);
                msgbox.SetMode(false, true);
                t_thread = new Thread(() => run_worker(save_transaction_thread));
            }
            else
            {
                msgbox.SetMode(true, false);
                // The transaction objects live as long as their database, so the handlers of an
                // earlier submit are removed before they are added again.
                transaction.Message -= transaction_Message;
                transaction.Progress -= transaction_Progress;
                transaction.Message += new EventHandler<StatusEventArgs>(transaction_Message);
                transaction.Progress += new EventHandler<ProgressEventArgs>(transaction_Progress);
                t_thread = new Thread(() => run_worker(transaction_thread));
            }
            
            // Set before Start so the value is in place before the worker can finish and call
            // transaction_complete.
            save_for_later = save_only;
            t_thread.Start();
        }

        /// <summary>
        /// An exception left on the worker thread would end the program (e.g. a reply that is not
        /// the expected XML), so it ends the run as failed and its message is shown.
        /// </summary>
        private void run_worker(ThreadStart work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                transaction_complete(false, e.Message);
            }
        }

        private void transaction_Progress(object sender, ProgressEventArgs e)
        {
            // The dialog may be absent, so both handlers check it before updating.
            if (msgbox != null)
                msgbox.SetProgress(e.Complete, e.Total);
        }

        private void transaction_Message(object sender, StatusEventArgs e)
        {
            if (msgbox != null)
                msgbox.SetText(e.Message);
        }

        private void transaction_thread()
        {
            // log the outcome
            transaction.InstanceData.Log.Add(new TransactionLog { Timestamp = DateTime.Now, Message = Resource_Labels.Upload_begin });

            // assumption: everything that's in the grid needs to be sent to the external provider
            var successful = transaction.Submit();

            // With "Automatically remember" ticked on the registry settings page, a property code
            // typed for this run joins the remembered list that page edits.
            if (Properties.Settings.Default.EDB_Remember_Props)
                foreach (var p in transaction.Params.OfType<PropertyParameter>())
                    if (p.Remember != ParameterRememberOption.None && !string.IsNullOrEmpty(p.InputValue)
                        && !p.RememberedValues.Any(v => PropertyParameter.UnnamedValue(v).Key == PropertyParameter.UnnamedValue(p.InputValue).Key))
                        p.SaveRememberedValue(database.GetParameterStore(), p.InputValue);

            // Submit's result is refined by SuccessCount when present. For example, Submit true
            // with SuccessCount 3 of 5 tags gives partially successful, SuccessCount 0 gives
            // failed, and null leaves Submit's result; Submit false with a count equal to the tag
            // count stays failed.
            var outcome = successful ? Resource_Labels.Successful : Resource_Labels.Failed;
            if (transaction.InstanceData.SuccessCount != null)
            {
                if (transaction.InstanceData.SuccessCount == 0)
                    outcome = Resource_Labels.Failed;
                else if (transaction.InstanceData.SuccessCount < transaction.InstanceData.Tags.Count)
                    outcome = Resource_Labels.Partially_successful;
            }

            transaction.InstanceData.Log.Add(new TransactionLog { Timestamp = DateTime.Now, Message = outcome + "\r\n" + transaction.SummaryText });

            // save the DB transaction and close the progress dialog
            DatabaseManager.Instance.SaveTransaction(transaction.InstanceData);
            // The save result is not passed on; transaction_complete receives the outcome of
            // Submit.
            transaction_complete(successful);
        }

        /// <summary>
        /// error is the message of an exception that stopped the worker, or null.
        /// </summary>
        private void transaction_complete(bool successful, string error = null)
        {
            // Called from the worker thread, so it re-queues itself on the UI thread before
            // touching controls; the thread ends without waiting.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new System.Action(() => transaction_complete(successful, error)));
                return;
            }

            // display the transaction results
            FrmMain.Instance.TagGrid.LoadTags(transaction.InstanceData, true);

            lblSummary.Text = transaction.SummaryText;
            if (save_for_later)
                lblSummary.Text += "\r\n\r\n" + Resource_Labels.ctrlNLIS_transaction_complete_msg;
            else
                lblSummary.Text += "\r\n\r\n " + Resource_Labels.ctrlNLIS_transaction_complete_See_results_below_;

            msgbox.SetText(transaction.SummaryText);
            msgbox.SetCloseTimer(1000);
            // Clearing the thread lets Unload succeed again.
            t_thread = null;

            if (error != null)
            {
                lblSummary.Text += "\r\n\r\n" + Resource_Labels.Failed + ": " + error;
                MessageBox.Show(error, database.Name + " " + transaction.DisplayedName);
            }

            // move to the final step
            change_step(this.step + 1);
        }

        /// <summary>
        /// Stores the instance as it is, with a log entry, and reports the result of that save to
        /// transaction_complete.
        /// </summary>
        private void save_transaction_thread()
        {
            // Save the status of the transaction
            transaction.InstanceData.Log.Add(new TransactionLog { Timestamp = DateTime.Now, Message = Resource_Labels.Saved });
            var successful = DatabaseManager.Instance.SaveTransaction(transaction.InstanceData);
            transaction_complete(successful);
        }

        #endregion Threading

        private void print_report()
        {
            // open the new workspace to print
            FrmMain.Instance.PrintWorkspace(transaction.InstanceData);
        }

        #endregion Transactions

        #region Event Handlers

        private void btnNext_Click(object sender, EventArgs e)
        {
            change_step(step + 1);
        }

        /// <summary>
        /// At the final step Back is relabelled Print, so it prints a report instead of going back.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            if (step == 5)
                print_report();
            else if (step > 0)
                change_step(step - 1);
        }
        
        private void btnCancel_Click(object sender, EventArgs e)
        {
            change_step(0);
        }

        /// <summary>
        /// Only on the confirm screen does the box change Next's label between saving and
        /// submitting.
        /// </summary>
        private void chkSave_CheckedChanged(object sender, EventArgs e)
        {
            if (step == 3)
                btnNext.Text = chkSave.Checked ? Resource_Labels.Save : Resource_Labels.ctrlNLIS_change_step_Submit;
        }

        #endregion Event Handlers
    }
}

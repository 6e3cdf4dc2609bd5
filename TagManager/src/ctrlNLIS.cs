/*
 * A wizard that walks the user through choosing a transaction from the current external database,
 * picking tags, entering details, confirming, and then submitting or saving it on a worker thread.
 * The field step holds the wizard position; change_step asks enter_step to set up the target step
 * and only commits the new value when enter_step returns true, while enter_step may redirect by
 * calling change_step itself. The selected transaction and database, the shared tag grid on the
 * main form, and the parameters control are read and changed by nearly every method. The worker
 * thread finishes through transaction_complete, which hops back to the UI thread and moves the
 * wizard from step 4 to step 5.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using TagManager.ExternalDB;

namespace TagManager
{
    public partial class ctrlNLIS : UserControl, ITagManagerForm
    {
        /// <summary>
        /// Wizard position: 0 select transaction, 1 select tags, 2 details, 3 confirm, 4
        /// submitting, 5 complete; 6 is only passed to change_step, where enter_step turns it back
        /// into 0.
        /// </summary>
        private int step = 0;
        /// <summary>
        /// True while change_step runs, so tag-grid edits made while entering a step (clearing or
        /// loading tags) are ignored by Instance_TagsChanged.
        /// </summary>
        bool changing_step = false;
        /// <summary>
        /// Worker running the submit or save; while it is alive Unload refuses, and
        /// transaction_complete sets it back to null.
        /// </summary>
        Thread t_thread = null;
        /// <summary>
        /// Progress dialog for step 4; the transaction event handlers check it for null before use.
        /// </summary>
        MsgBoxProgress msgbox = null;
        /// <summary>
        /// Set by LoadTransactions; its transactions fill the list and its Params are appended to
        /// every selected transaction's own parameters.
        /// </summary>
        IExternalDatabase database = null;
        /// <summary>
        /// Selected transaction, null from entering step 0 until one is chosen.
        /// </summary>
        ITransaction transaction = null;
        /// <summary>
        /// Records which worker was started, so transaction_complete can choose the closing summary
        /// text.
        /// </summary>
        bool save_for_later;

        public ctrlNLIS()
        {
            InitializeComponent();
            // openTags1 exists only after InitializeComponent, so the subscription has to follow
            // it.
            openTags1.TagFileSelected += new ctrlOpenTags.TagFileSelectEvent(openTags1_TagFileSelected);
        }

        private void ctrlNLIS_Load(object sender, EventArgs e)
        {
            // These handlers re-check whether Next may be shown whenever the tags or parameter
            // inputs change.
            FrmMain.Instance.TagGrid.TagsChanged += new EventHandler(Instance_TagsChanged);
            parameters.InputChanged += new EventHandler(parameters_InputChanged);
        }

        public void Loaded()
        {
            // A transaction still in steps 1 to 4 is kept so the user can come back to it;
            // otherwise the wizard restarts at step 0 and the user chooses whether to keep tags
            // already in the grid, where answering No clears them.
            if (transaction != null && step < 5) return; // user abandoned transaction to check tags

            change_step(0);

            if (FrmMain.Instance.TagGrid.TagCount(true) > 0)
            {
                if (MessageBox.Show(Resource_Labels.ctrlNLIS_Loaded_msg, Resource_Labels.NLIS, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    FrmMain.Instance.TagGrid.ClearTagsGrid(true, true);
                }
            }
        }

        public bool Unload()
        {
            // don't allow unload if transaction is in progress
            if (t_thread != null && t_thread.IsAlive) return false;

            return true;
        }

        /// <summary>
        /// Reopens a stored transaction record: the wizard is reset, the transaction of the same
        /// name is selected, its saved values are loaded into the parameter fields and the
        /// instance, and it jumps to the confirm step.
        /// </summary>
        public void ResumeTransaction(TagManager.Entities.Transaction resume)
        {
            // Expects the record to belong to the database already loaded into this control.
            Debug.Assert(resume.DatabaseName == database.Name);

            change_step(0);
            transaction = null;

            // select the transaction / reveal the parameters
            foreach (ITransaction it in database.Transactions)
            {
                if (it.Name == resume.TransactionName)
                {
                    select_transaction(it);
                    break;
                }
            }

            // No transaction of that name exists in the database, so the wizard stays at step 0.
            if (transaction == null) return;

            // get the other fields displayed
            parameters.LoadValues(resume);

            // get the transaction to evaluate
            transaction.LoadInstance(resume);

            // skip to the submit step
            change_step(3);
        }

        private void Instance_TagsChanged(object sender, EventArgs e)
        {
            if (changing_step)
                return;

            // On step 1 only Next needs re-checking; on steps 2 and 3 parameters are bound again
            // to the grid's current columns and any missing per-tag columns are added.
            if (step == 1)
            {
                update_navigation_options();
            }
            else if (step == 2 || step == 3)
            {
                transaction.MatchColumnNames(FrmMain.Instance.TagGrid.GetColumnNames(true));
                parameters.RefreshDisplay();

                check_tag_only_parameters();
            }
        }

        /// <summary>
        /// Commits the step only when enter_step agrees. Example: Next from step 0 with a
        /// transaction whose UsesTags is false makes enter_step(1) clear the grid and call
        /// change_step(2), which sets step to 2; enter_step(1) then returns false so step is not
        /// overwritten with 1.
        /// </summary>
        private void change_step(int new_step)
        {
            changing_step = true;

            if (enter_step(new_step))
            {
                step = new_step;
                // Step 4 has no tab of its own and reuses the submit tab at index 3.
                if (step == 4)
                    tabControl1.SelectedIndex = 3;
                else
                    tabControl1.SelectedIndex = step;

                if (step == 5)
                {
                    btnNext.Text = Resource_Labels.ctrlNLIS_change_step_Finished;
                    btnBack.Text = Resource_Labels.ctrlNLIS_change_step_Print;
                }
                else
                {
                    btnBack.Text = Resource_Labels.ctrlNLIS_change_step_Back;
                    if (step == 3) //Submit
                    {
                        // On the confirm step Next reads Save or Submit, depending on the
                        // checkbox.
                        btnNext.Text = chkSave.Checked ? Resource_Labels.Save : Resource_Labels.ctrlNLIS_change_step_Submit; //Submit
                    }
                    else
                    {
                        btnNext.Text = Resource_Labels.ctrlNLIS_change_step_Next; //Next
                    }
                }

                // Cancel shows on steps 1 to 3; Back shows on steps 2, 3 and 5, where it prints.
                btnCancel.Visible = (step > 0 && step < 4);
                btnBack.Visible = ((step > 1 && step < 4) || step == 5);

                update_navigation_options();
            }

            changing_step = false;
        }

        /// <summary>
        /// Runs the setup for new_step and returns false when it has redirected to another step.
        /// The checks of the form step &lt; new_step run only when moving forward, so going Back
        /// from 3 to 2 does not reload or revalidate.
        /// </summary>
        private bool enter_step(int new_step)
        {
            switch (new_step)
            {
                case 0: // select transaction
                    transaction = null;
                    chkSave.Checked = false;
                    listTransactions.SelectedItems.Clear();
                    lblTitle.Text = Resource_Labels.ctrlNLIS_enter_step_Transaction;
                    lblTransactionName.Text = "";

                    FrmMain.Instance.DisplayTagWorkspace(false, true);

                    LoadTransactions(ExternalDatabaseManager.Instance.CurrentDatabase);
                    // Height is capped at half of the main form's height; the width limit of 2000
                    // is kept as written.
                    this.MaximumSize = new Size(2000, FrmMain.Instance.Height / 2);
                    break;

                case 1: // select tags
                    lblTitle.Text = Resource_Labels.ctrlNLIS_enter_step_Select_Tags;
                    FrmMain.Instance.DisplayTagWorkspace(true, true);
                    openTags1.LoadFileLists();

                    // Only when arriving from step 0; returning to step 1 from step 2 keeps the
                    // current transaction instance. The cast relies on the Tag set in
                    // LoadTransactions.
                    if (step < 1)
                    {
                        ITransaction t = (TagManager.ExternalDB.ITransaction)listTransactions.SelectedItems[0].Tag;
                        select_transaction(t);

                        // Transactions that do not use tags skip tag selection entirely, with the
                        // grid emptied first.
                        if (!transaction.UsesTags)
                        {
                            FrmMain.Instance.TagGrid.ClearTagsGrid(true, true);
                            change_step(2);
                            return false;
                        }
                    }
                    break;

                case 2: // transaction details
                    lblTitle.Text = Resource_Labels.ctrlNLIS_enter_step_Enter_Details;

                    if (step < 2)
                    {
                        // Reaching details without any tags sends the user back to tag selection.
                        if (transaction.UsesTags && FrmMain.Instance.TagGrid.TagCount(true) < 1)
                        {
                            change_step(1);
                            return false;
                        }

                        transaction.MatchColumnNames(FrmMain.Instance.TagGrid.GetColumnNames(true));
                        parameters.RefreshDisplay();

                        check_tag_only_parameters();
                    }

                    // The tag workspace stays visible only if at least one parameter is bound to a
                    // grid column.
                    FrmMain.Instance.DisplayTagWorkspace(transaction.Params.Where(x => x.Column >= 0).Count() > 0, true);
                    break;

                case 3: // confirm submission
                    // Moving forward requires valid parameters and tag data loaded into the
                    // transaction; a failure in either sends the wizard back to step 2, and for a
                    // thrown exception its message is shown.
                    if (step < 3)
                    {
                        if (!parameters.ValidateAll())
                        {
                            change_step(2);
                            return false;
                        }

                        try
                        {
                            load_transaction_data();
                        }
                        catch (Exception ex)
                        {
                            change_step(2);
                            MessageBox.Show(ex.Message, Resource_Labels.ctrlNLIS_enter_step_Transaction_Details);
                            return false;
                        }
                    }

                    lblTitle.Text = Resource_Labels.ctrlNLIS_change_step_Submit;

                    FrmMain.Instance.DisplayTagWorkspace(false, true);

                    // The summary combines the database name with the transaction's own
                    // SummaryText.
                    lblSummary.Text = Resource_Labels.ctrlNLIS_enter_step_You_are_about_to_perform_ + database.Name + " " + transaction.SummaryText + "\r\n\r\n" + Resource_Labels.ctrlNLIS_enter_step_Click_Submit_to_continue_;
                    chkSave.Visible = true;
                    break;

                case 4: // submit begin thread
                    chkSave.Visible = false;

                    // The worker is started only when moving forward into step 4.
                    if (step < 4)
                    {
                        FrmMain.Instance.DisplayTagWorkspace(true, true);
                        begin_transaction(chkSave.Checked);
                    }

                    break;

                // Reached from transaction_complete, which advances from 4 to 5.
                case 5:
                    lblTitle.Text = Resource_Labels.Complete;
                    break;

                // Clicking Finished on step 5 asks for step 6, which restarts the wizard at step
                // 0.
                case 6:
                    change_step(0);
                    return false;
            }
            return true;
        }

        private void update_navigation_options()
        {
            btnNext.Visible = validate_step(step);
        }

        /// <summary>
        /// Decides whether Next is shown; step 4 matches no case and returns false, so Next is
        /// hidden while the worker runs. The parameter hides the field of the same name.
        /// </summary>
        private bool validate_step(int step)
        {
            switch (step)
            {
                // step 0 - select transaction
                case 0:
                    if (listTransactions.SelectedItems.Count > 0)
                    {
                        return true;
                    }
                    return false;

                // step 1 - select tags
                case 1:
                    if (FrmMain.Instance.TagGrid.TagCount(true) > 0)
                    {
                        return true;
                    }
                    return false;

                // step 2 - transaction details
                case 2:
                    return parameters.RequiredDone();

                // step 3 - confirm submission
                case 3:
                    return true;

                // step 5 - complete
                case 5:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the list and its image list together, skipping transactions that are not
        /// visible. Each icon is added just before its item, so Count - 1 is that icon's index;
        /// items without an icon keep the default index.
        /// </summary>
        public void LoadTransactions(IExternalDatabase edb)
        {
            database = edb;
            listTransactions.Clear();
            imagesTransaction.Images.Clear();

            foreach (TagManager.ExternalDB.ITransaction t in database.Transactions)
            {
                if (!t.IsVisible())
                    continue;

                ListViewItem item = new ListViewItem();

                item.Text = t.DisplayedName;
                item.Tag = t;

                if (t.Icon != null)
                {
                    imagesTransaction.Images.Add(t.Icon);
                    item.ImageIndex = imagesTransaction.Images.Count - 1;
                }

                listTransactions.Items.Add(item);
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            update_navigation_options();
        }

        private void listTransactions_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking empty space does nothing; on an item it acts like Next.
            if (listTransactions.GetItemAt(e.X, e.Y) != null)
                change_step(1);
        }

        /// <summary>
        /// NewInstance starts a fresh instance on the transaction. The parameter control receives
        /// the transaction's own parameters followed by the database-wide ones.
        /// </summary>
        private void select_transaction(ITransaction t)
        {
            transaction = t;
            transaction.NewInstance();
            lblTransactionName.Text = transaction.DisplayedName;

            List<TagManager.ExternalDB.Parameter> paramlist = new List<TagManager.ExternalDB.Parameter>();
            paramlist.AddRange(t.Params);
            paramlist.AddRange(database.Params);

            parameters.LoadParameters(paramlist.ToArray(), true, false);
        }

        private void openTags1_TagFileSelected(object sender, TagGroupSelectEventArgs e)
        {
            // Loads the chosen tag file into the grid, then re-checks whether Next may be shown.
            FrmMain.Instance.TagGrid.LoadTags(e.File, false);
            update_navigation_options();
        }

        /// <summary>
        /// Hands the grid's tags to the transaction, then reloads the grid from the transaction's
        /// instance data so it shows what will be submitted.
        /// </summary>
        private void load_transaction_data()
        {
            TagManager.Entities.TagGroup tg = FrmMain.Instance.TagGrid.GetTags(true, null, false);
            transaction.LoadData(tg.Tags.ToArray());

            FrmMain.Instance.TagGrid.LoadTags(transaction.InstanceData, true);
        }

        private void parameters_InputChanged(object sender, EventArgs e)
        {
            update_navigation_options();
        }

        /// <summary>
        /// For every parameter that is per tag but not per transaction and has no column yet, a
        /// grid column named after it is added and assigned. Example: two such parameters give one
        /// message listing both, each on its own line after a dash.
        /// </summary>
        private void check_tag_only_parameters()
        {
            List<TagManager.ExternalDB.Parameter> missing = new List<TagManager.ExternalDB.Parameter>();

            foreach (var p in transaction.Params)
            {
                if (p.PerTag && !p.PerTransaction)
                {
                    if (p.Column < 0)
                    {
                        int col = FrmMain.Instance.TagGrid.AddTagsField(p.Name);
                        p.AssignColumn(col);
                        missing.Add(p);
                    }
                }
            }

            if (missing.Count > 0)
            {
                string msg = Resource_Labels.ctrlNLIS_check_tag_only_parameters_msg + ":\r\n";
                foreach (var x in missing)
                {
                    msg += " - " + x.Name + "\r\n";
                }

                MessageBox.Show(msg, transaction.DisplayedName);
                FrmMain.Instance.DisplayTagWorkspace(true, true);
            }
        }

        /*** Transaction Processing ***/

        private void begin_transaction(bool save_only)
        {
            // The dialog is created before the worker starts, so progress and message events have
            // somewhere to go.
            msgbox = new MsgBoxProgress(database.Name + " " + transaction.DisplayedName, "", false);
            msgbox.Show();

            // Saving only writes the record; submitting also forwards the transaction's status and
            // progress events, which transaction_complete unhooks.
            if (save_only)
            {
                msgbox.SetText(Resource_Labels.Saving___);
                msgbox.SetMode(false, true);
                t_thread = new Thread(save_transaction_thread);
            }
            else
            {
                msgbox.SetMode(true, false);
                transaction.Message += new EventHandler<StatusEventArgs>(transaction_Message);
                transaction.Progress += new EventHandler<ProgressEventArgs>(transaction_Progress);
                t_thread = new Thread(transaction_thread);
            }

            // Set before Start so the completion code sees the right mode.
            this.save_for_later = save_only;
            t_thread.Start();
        }

        private void transaction_Progress(object sender, ProgressEventArgs e)
        {
            if (msgbox != null)
                msgbox.SetProgress(e.Complete, e.Total);
        }

        private void transaction_Message(object sender, StatusEventArgs e)
        {
            if (msgbox != null)
                msgbox.SetText(e.Message);
        }

        /// <summary>
        /// Logs the start, submits, and picks the result text. Submit's result gives Successful or
        /// Failed, and a set SuccessCount overrides it: 0 gives Failed, and fewer than the tag
        /// count gives Partially successful, e.g. 40 of 86. The record is then stored whatever the
        /// outcome.
        /// </summary>
        private void transaction_thread()
        {
            transaction.InstanceData.Log.Add(new TagManager.Entities.TransactionLog()
            {
                Timestamp = DateTime.Now,
                Message = Resource_Labels.Upload_begin
            });

            bool successful = transaction.Submit();

            string msg = successful ? Resource_Labels.Successful : Resource_Labels.Failed;

            if (transaction.InstanceData.SuccessCount != null)
            {
                if (transaction.InstanceData.SuccessCount == 0)
                    msg = Resource_Labels.Failed;
                else if (transaction.InstanceData.SuccessCount < transaction.InstanceData.Tags.Count)
                    msg = Resource_Labels.Partially_successful;
            }

            transaction.InstanceData.Log.Add(new TagManager.Entities.TransactionLog()
            {
                Timestamp = DateTime.Now,
                Message = msg + "\r\n" + transaction.SummaryText
            });

            DatabaseManager.Instance.SaveTransaction(transaction.InstanceData);

            transaction_complete(successful);
        }

        /// <summary>
        /// Called on the worker; BeginInvoke posts it to the UI thread without waiting, letting the
        /// worker end. On the UI thread the grid and summary are refreshed, the dialog is set to
        /// close, events are unhooked, and the wizard advances from 4 to 5.
        /// </summary>
        private void transaction_complete(bool successful)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { transaction_complete(successful); }));
            }
            else
            {
                FrmMain.Instance.TagGrid.LoadTags(transaction.InstanceData, true);
                lblSummary.Text = transaction.SummaryText;

                if (save_for_later)
                {
                    lblSummary.Text += "\r\n\r\n" + Resource_Labels.ctrlNLIS_transaction_complete_msg;
                }
                else
                {
                    lblSummary.Text += "\r\n\r\n " + Resource_Labels.ctrlNLIS_transaction_complete_See_results_below_;
                }

                msgbox.SetText(transaction.SummaryText);
                msgbox.SetCloseTimer(1000);

                transaction.Message -= new EventHandler<StatusEventArgs>(transaction_Message);
                transaction.Progress -= new EventHandler<ProgressEventArgs>(transaction_Progress);

                t_thread = null;

                change_step(step + 1);
            }
        }

        /// <summary>
        /// Logs the save and passes the result of storing the record on to completion.
        /// </summary>
        private void save_transaction_thread()
        {
            transaction.InstanceData.Log.Add(new TagManager.Entities.TransactionLog()
            {
                Timestamp = DateTime.Now,
                Message = Resource_Labels.Saved
            });

            bool success = DatabaseManager.Instance.SaveTransaction(transaction.InstanceData);

            transaction_complete(success);
        }

        private void print_report()
        {
            FrmMain.Instance.PrintWorkspace(transaction.InstanceData);
        }

        /*** Events ***/

        private void btnNext_Click(object sender, EventArgs e)
        {
            change_step(step + 1);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // On the complete step Back becomes Print; on step 0 it does nothing.
            if (step == 5)
                print_report();
            else if (step > 0)
                change_step(step - 1);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Returning to step 0 clears the transaction and the save option.
            change_step(0);
        }

        private void chkSave_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the Next caption in step with the checkbox while on the confirm step.
            if (step == 3)
                btnNext.Text = chkSave.Checked ? Resource_Labels.Save : Resource_Labels.ctrlNLIS_change_step_Submit;
        }
    }
}

/*
 * Lets the user browse and manage the sessions stored in the active tag reader and move them to
 * and from the main tag grid. Each long reader call (list, download, upload, delete) runs on a new
 * thread, reports progress through reader_Progress, and hands its result to a *_complete method
 * that re-posts itself to the UI thread with BeginInvoke. The busy message box also acts as a
 * guard: while it exists and isn't disposed, the button handlers return at once. The files list
 * and the file_contents dictionary are shared between those worker threads and the UI, and each
 * grid row stores its session's index into files. Live recording doesn't use the busy box; it adds
 * each tag the reader reports to the grid's live session group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GarlaFen;
using TagManager;
using TagManager.Entities;
using TagManager.Forms;
using System.Threading;

namespace TagManager
{
    public partial class CtrlReaderMemory : UserControl, ITagManagerForm
    {
        /// <summary>
        /// Active device from ReaderManager, or null when none is connected; null keeps the action
        /// buttons disabled.
        /// </summary>
        ReaderProtocol reader = null;
        /// <summary>
        /// Session headers from the last listing, in the same order as the rows of gridFileList;
        /// each row's colID cell holds its index here.
        /// </summary>
        List<ReaderFile> files = new List<ReaderFile>();
        /// <summary>
        /// Downloaded reads keyed by ReaderFile.ID. A new download of the same session overwrites
        /// its entry, and other entries are kept, so the dictionary grows across downloads.
        /// </summary>
        Dictionary<object, List<GarlaFen.TagRead>> file_contents = new Dictionary<object, List<GarlaFen.TagRead>>();
        MsgBoxProgress msgProgressBox;
        /// <summary>
        /// True between Loaded and Unload. A device change while hidden only swaps the reader and
        /// clears the grid, without listing again.
        /// </summary>
        bool currently_visible;
        /// <summary>
        /// Name of the grid column that receives scanned SCR codes during live recording.
        /// </summary>
        const string SCR_tag = "SCR";
        /// <summary>
        /// Sets how non-tag codes seen during live recording are handled: Ignore drops them,
        /// Assigned writes them into the last live tag, and Unassigned adds each one as its own row
        /// with a zeroed RFID.
        /// </summary>
        public enum SCR_Mode
        {
            Ignore,
            Assigned,
            Unassigned
        };
        /// <summary>
        /// Chosen at the start of each live session by setup_SCR_for_live_mode, and read by
        /// reader_LiveTag and reader_live_SCR.
        /// </summary>
        private SCR_Mode SCR_mode;

        public CtrlReaderMemory()
        {
            InitializeComponent();
            // Subscribing in the constructor means device changes are tracked even while the
            // control isn't shown.
            ReaderManager.Instance.ActiveDeviceChange += Instance_ActiveDeviceChange;
        }

        #region ITagManagerForm
        public void Loaded()
        {
            currently_visible = true;
            FrmMain.Instance.DisplayTagWorkspace(true, false);
            enable_buttons(reader != null);
            // The session list is fetched automatically on showing only when the APP_headers
            // setting is on and no listing or transfer is running; otherwise the user presses the list button.
            if ((reader != null) && (Properties.Settings.Default.APP_headers) && !isBusyState)
            {
                list_files();
            }
        }

        public bool Unload()
        {
            // Returning false keeps the user on this control. The question is asked only while a
            // live session is running.
            if ((reader != null) && (reader.LiveRecording))
            {
                if (MessageBox.Show(Resource_Labels.Leaving_this_window_will_end_your_live_session_, Resource_Labels.Ending_Live_Session, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return false;
                }
            }
            currently_visible = false;
            // Resets the live button and re-enables the others; it only talks to the reader when
            // recording is active.
            stop_Live_recording();
            return true;
        }


        private void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            // The event can be raised on a non-UI thread, so the handler re-posts itself to the UI
            // thread before touching any control.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(this.Instance_ActiveDeviceChange), new object[] { sender, e });
            }
            else
            {
                if (reader != null && reader != ReaderManager.Instance.ActiveDevice && reader.LiveRecording)
                    stop_Live_recording();
                if (ReaderManager.Instance.ActiveDevice != null)
                {
                    reader = ReaderManager.Instance.ActiveDevice;
                }
                else
                {
                    reader = null;
                }
                // Rows listed for the previous device no longer match the new reader, so they are
                // dropped even when the control is hidden.
                gridFileList.Rows.Clear();
                if (currently_visible)
                {
                    enable_buttons(reader != null);
                    if ((reader != null) && (Properties.Settings.Default.APP_headers))
                    {
                        list_files();
                    }
                }
            }
        }
        #endregion

        #region Busy Message mechanism
        /// <summary>
        /// Guard for the button handlers: true from the first show_busy_message until the box is
        /// disposed. close_busy_message doesn't dispose the box itself; it only calls
        /// SetCloseTimer(1000).
        /// </summary>
        bool isBusyState
        {
            get { return (msgProgressBox != null) && !msgProgressBox.IsDisposed; }
        }
        private void show_busy_message(string message, bool waiting = false)
        {
            // A disposed box can't be shown again, so a new one is created. An open box is reused
            // with only its text and mode changed, which is how the *_complete methods switch it
            // to a completion message.
            if ((msgProgressBox == null) || (msgProgressBox.IsDisposed))
            {
                msgProgressBox = new MsgBoxProgress(Resource_Labels.Reader_Memory, "", false);
            }
            msgProgressBox.SetText(message);
            msgProgressBox.SetMode(false, waiting);
            msgProgressBox.Show();
            // The grid stays disabled until close_busy_message, so the selection can't change
            // while a worker is reading files by index.
            gridFileList.Enabled = false;
        }

        private void close_busy_message()
        {
            msgProgressBox.SetCloseTimer(1000);
            gridFileList.Enabled = true;
        }
        #endregion

        #region file list
        /// <summary>
        /// Only the rows are cleared here; files itself is cleared on the worker thread.
        /// </summary>
        private void list_files()
        {
            gridFileList.Rows.Clear();

            show_busy_message(Resource_Labels.Downloading_list_of_files___, waiting: true);
            Thread t = new Thread(download_headers_thread);
            t.Start();
        }


        private void download_headers_thread()
        {
            ReaderProtocol reader = this.reader;
            bool success = false;
            string error_msg = null;

            files.Clear();
            // Progress is subscribed only for the span of the reader call and removed afterwards,
            // so repeated operations don't stack handlers.
            reader.Progress += reader_Progress;
            try
            {
                ReaderFile[] headers = reader.GetFileList();
                // A null header array counts as a failure, just like an exception, so the grid
                // stays empty.
                if (headers != null)
                {
                    files.AddRange(headers);
                    success = true;
                }
            }
            catch (Exception expt)
            {
                error_msg = Resource_Labels.Download_file_list_failed_ + Environment.NewLine + expt.Message;
            }
            reader.Progress -= reader_Progress;
            download_headers_complete(success, error_msg);
        }

        private void download_headers_complete(bool success, string message)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { download_headers_complete(success, message); }));
                return;
            }
            // Reuses the open busy box for the completion text, then arms its close timer.
            show_busy_message(Resource_Labels.Download_complete_);
            close_busy_message();
            if (success == true)
            {
                bool allDatesAreNull = true;    // determine whether to display the recorded date/time at all
                for (int i = 0; i < files.Count; i++)
                {
                    ReaderFile file = files[i];
                    // Builds a TagGroup with no tag reads only to get the session's user field
                    // names as CSV for the fourth column.
                    string fields = TagGroup.FromReader(file, null).FieldNamesCSV();
                    if (file.CreatedDate != null)
                        allDatesAreNull = false;
                    // The last cell is the session's position in files; download and double-click
                    // read it back through colID.
                    gridFileList.Rows.Add(new object[] { file.Name, file.Count, file.CreatedDate, fields, i });
                }
                // Only show the column if at least one of the dates is non-null
                gridFileList.Columns[2].Visible = !allDatesAreNull;

                // Download and delete-all are enabled for any reader. Upload and single delete are
                // enabled only when the reader implements IFileUpload or IReaderDeleteFile.
                btnDownload.Enabled = true;
                if (reader is IFileUpload)
                {
                    btnUpload.Enabled = true;
                }
                buttonDelAll.Enabled = true;
                if (reader is IReaderDeleteFile)
                {
                    buttonDel.Enabled = true;
                }
                // With two or more sessions, the selection moves from the first row to the last
                // and the grid scrolls to it. With one row, that row stays selected.
                if (gridFileList.RowCount > 1)
                {
                    gridFileList.Rows[0].Selected = false;
                    gridFileList.Rows[gridFileList.RowCount - 1].Selected = true;
                    gridFileList.FirstDisplayedCell = gridFileList.Rows[gridFileList.RowCount - 1].Cells[0];
                }
            }
            else
            {
                MessageBox.Show(this, Resource_Labels.ReaderDownload_Error, Resource_Labels.Download, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
        #endregion

        #region download


        /// <summary>
        /// Indexes into files for the running download. It is set on the UI thread before the
        /// worker starts and read again in download_file_complete.
        /// </summary>
        int[] file_download_indexs;
        private void download_file(int[] index)
        {
            file_download_indexs = index;
            // The grid is cleared before fetching, so the downloaded sessions replace whatever was
            // shown.
            FrmMain.Instance.TagGrid?.ClearTagsGrid(true, true);
            show_busy_message(Resource_Labels.Downloading_file___, waiting: true);
            Thread t = new Thread(download_files_thread);
            t.Start();
        }

        private void download_files_thread()
        {
            bool success = false;
            string error_msg = "";
            int count = 0;
            List<GarlaFen.TagRead> tags = null;

            reader.Progress += reader_Progress;
            // Stops at the first session that yields no reads. Example: with three sessions
            // selected and the second throwing, error_msg gets both the exception line and the "No
            // tags" line, count stays 1, and the third session isn't fetched.
            foreach (int file_idx in file_download_indexs)
            {
                ReaderFile file = files[file_idx];
                GarlaFen.TagRead[] tag_reads = null;
                try
                {
                    tag_reads = reader.GetFile(file);
                }
                catch (Exception expt)
                {
                    error_msg += "File " + file.Name + ": " + expt.Message + Environment.NewLine;
                }
                if (tag_reads == null)
                {
                    error_msg += "File " + file.Name + ": No tags were downloaded" + Environment.NewLine;
                    break;
                }
                tags = new List<GarlaFen.TagRead>();
                tags.AddRange(tag_reads);
                file_contents[file.ID] = tags;
                count++;
            }
            reader.Progress -= reader_Progress;
            // Success only when every selected session was stored; a partial download shows the
            // error and loads nothing. An empty selection gives 0 == 0, which reports success and
            // loads nothing.
            success = (file_download_indexs.Length == count) ? true : false;
            download_file_complete(success, error_msg);
        }

        private void download_file_complete(bool success, string message)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { download_file_complete(success, message); }));
                return;
            }
            show_busy_message(Resource_Labels.Download_complete_);
            close_busy_message();
            if (success == true)
            {
                // Each session is loaded into the grid as its own TagGroup, in selection order.
                foreach (int file_idx in file_download_indexs)
                {
                    ReaderFile file = files[file_idx];
                    // A missing entry stops the loop; sessions already loaded stay in the grid.
                    if (!file_contents.ContainsKey(file.ID))
                    {
                        MessageBox.Show(this, Resource_Labels.No_data_found_for_file_ID__ + file.ID);
                        return;
                    }
                    FrmMain.Instance.TagGrid?.LoadTags(TagGroup.FromReader(file, file_contents[file.ID].ToArray()), false);
                }
            }
            else
            {
                MessageBox.Show(this, Resource_Labels.ReaderDownload_Error + Environment.NewLine + message, Resource_Labels.Download, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Progress Bar
        private void reader_Progress(int progress, int total)
        {
            if (this.InvokeRequired)
            {
                // Progress events arrive on the reader's thread, so the call is re-posted to the
                // UI thread before it updates the box.
                this.BeginInvoke(new ReaderProtocol.ProgressDel(this.reader_Progress), new object[] { progress, total });
            }
            else
            {
                msgProgressBox.SetMode(true, false);
                msgProgressBox.SetProgress(progress, total);
            }
        }
        #endregion

        #region upload
        private void upload_file(string name, bool[] cols, CompareAction action)
        {
            // Nothing is uploaded when the grid has no tags; btnUpload_Click checks this first and
            // shows a message.
            if (FrmMain.Instance.TagGrid.TagCount(true) < 1)
            {
                return;
            }
            show_busy_message(Resource_Labels.Uploading_file___, waiting: true);
            IFileUpload uploader = (IFileUpload)reader;


            // Passing cols keeps only the columns chosen in the upload dialog.
            TagGroup tags_list = FrmMain.Instance.TagGrid.GetTags(true, cols, false);
            // The length check runs only when there are user fields and the reader's limit is from
            // 0 up to, but not including, int.MaxValue; int.MaxValue counts as no limit.
            if ((tags_list.FieldNames.Count > 0) && (uploader.UploadUserfieldsMaxLength >= 0) && (uploader.UploadUserfieldsMaxLength < System.Int32.MaxValue))
            {
                // num counts rows, not fields, because the inner loop breaks at a row's first
                // over-long field. Example: with a limit of 10, a row with fields of 12 and 15
                // characters adds 1.
                int num = 0;
                foreach (Entities.TagRead tag in tags_list.Tags)
                {
                    foreach (string field in tag.FieldData)
                    {
                        if ((!string.IsNullOrEmpty(field)) && (field.Length > uploader.UploadUserfieldsMaxLength))
                        {
                            num++;
                            break;
                        }
                    }
                }
                // The message only warns; the upload goes ahead either way.
                if (num > 0)
                {
                    MessageBox.Show(String.Format(Resource_Labels.ctrlReaderMemory_upload_file_msgP1 + uploader.UploadUserfieldsMaxLength + // <maximum length>
                        Resource_Labels.ctrlReaderMemory_upload_file_msgP2 +// allows a maximum length for each filed.
                        Resource_Labels.ctrlReaderMemory_upload_file_There_ + (num>1?Resource_Labels.ctrlReaderMemory_upload_file_are:Resource_Labels.ctrlReaderMemory_upload_file__is) + "  " + num + " " + (num>1?Resource_Labels.ctrlReaderMemory_upload_file_rows:Resource_Labels.ctrlReaderMemory_upload_file_row) + Resource_Labels.ctrlReaderMemory_upload_file_msgP3 + //There <are/is> <X> <rows> that have at least on field that exceed the limit by 
                        uploader.UploadUserfieldsMaxLength +Resource_Labels.ctrlReaderMemory_upload_file_msgP4   // <X> characters, and will be trimmed.
                        ));
                }
            }
            object session = null;
            // Upload and session comparison run in sequence on one worker thread. CompareSession
            // runs only when the upload returned a session and the reader can compare (the dialog
            // offers an alert only then); it runs after upload_file_complete has been posted, so
            // it can overlap the list refresh that call starts.
            Action AsyncCall = delegate ()
            {
                session = this.upload_file_thread(name, tags_list);
                if (session != null && uploader.CanCompareSessions)
                {
                    uploader.CompareSession(session, action);
                }
            };

            Thread t = new Thread(AsyncCall.Invoke);
            t.Start();
        }

        private object upload_file_thread(string name, TagGroup file)
        {
            reader.Progress += reader_Progress;
            bool success = false;
            string error_msg = null;
            object session = null;
            List<GarlaFen.TagRead> file_tags = new List<GarlaFen.TagRead>();
            foreach (Entities.TagRead tag_read in file.Tags)
            {
                // Each grid tag becomes the reader library's TagRead: the long RFID is cast back
                // to RFIDTag and the field list is copied to an array, matching file.FieldNames.
                file_tags.Add(new GarlaFen.TagRead((GarlaFen.RFIDTag)tag_read.RFID, tag_read.Timestamp, tag_read.FieldData.ToArray()));
            }
            try
            {
                if (reader is IFileUpload)
                {
                    // The type test repeats the check made in btnUpload_Click; success and the
                    // success message don't depend on it.
                    session = ((IFileUpload)reader).UploadFile(name, file.FieldNames.ToArray(), file_tags.ToArray());
                }
                success = true;
                error_msg = Resource_Labels.File_Upload_success_;
            }
            catch (Exception expt)
            {
                error_msg = Resource_Labels.File_Upload_failed_ + Environment.NewLine + expt.Message;
            }
            reader.Progress -= reader_Progress;
            upload_file_complete(success, error_msg);
            return session;
        }

        private void upload_file_complete(bool success, string message)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { upload_file_complete(success, message); }));
                return;
            }
            show_busy_message(message);
            close_busy_message();
            // The list is fetched again so the new session appears; this reopens the busy box
            // right after the result text.
            list_files();
        }
        #endregion

        #region Event Handling
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {

            // Header clicks have RowIndex -1 and are ignored.
            if (e.RowIndex >= 0)
            {
                // colID holds the index into files, not the reader's own file ID.
                download_file(new int[] { Convert.ToInt32(gridFileList.Rows[e.RowIndex].Cells["colID"].Value) });
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            // Don't perform file downlod while a busy message box is already active
            if (isBusyState)
                return;

            // Rows are collected in grid order.
            List<int> selelctedFiles = new List<int>();
            for (int i = 0; i < gridFileList.Rows.Count; i++)
            {
                DataGridViewRow r = gridFileList.Rows[i];
                if (r.Selected == true)
                {
                    selelctedFiles.Add(Convert.ToInt32(r.Cells["colID"].Value));
                }
            }
            download_file(selelctedFiles.ToArray());
        }

        private void btnList_Click(object sender, EventArgs e)
        {
            // Don't perform file download while a busy message box is already active
            if (isBusyState)
                return;

            list_files(); ;
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            // Don't perform file upload while a busy message box is already active
            if (isBusyState)
                return;

            // The button is hidden for readers without IFileUpload, and the handler checks the
            // type as well.
            if (!(reader is IFileUpload))
                return;

            if (FrmMain.Instance.TagGrid.TagCount(true) < 1)
            {
                MessageBox.Show(Resource_Labels.No_tags_Data, Resource_Labels.Upload, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            IFileUpload uploader = (IFileUpload)reader;

            // The dialog gets the grid's column names and the uploader, and returns the session
            // name, the columns to send and a CompareAction.
            frmUploadOptions dlg = new frmUploadOptions(FrmMain.Instance.TagGrid.GetColumnNames(true), (IFileUpload)reader);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.upload_file(dlg.Filename, dlg.FieldsSelection, dlg.CompareAction);
            }
        }

        private void buttonDel_Click(object sender, EventArgs e)
        {
            // Don't perform file download while a busy message box is already active
            if (isBusyState)
                return;

            // Collects the selected rows' colID values, the indexes into files, as download does,
            // so a sorted grid still deletes the chosen sessions.
            int i = 0;
            List<int> del_list = new List<int>();
            for (i = 0; i < gridFileList.RowCount; i++)
            {
                if (gridFileList.Rows[i].Selected == true)
                {
                    del_list.Add(Convert.ToInt32(gridFileList.Rows[i].Cells["colID"].Value));
                }
            }
            if (del_list.Count > 0)
            {
                string msg;
                // A single session is named in the question; for several, only their number is
                // shown.
                if (del_list.Count == 1)
                {
                    ReaderFile file = files[del_list[0]];
                    msg = Resource_Labels.Are_you_sure_you_want_to_delete_the_session + file.Name + Resource_Labels._from_the_reader;
                }
                else
                {
                    msg = Resource_Labels.Are_you_sure_you_want_to_delete_ + del_list.Count + Resource_Labels._Fles_from_the_reader_;
                }
                if (MessageBox.Show(msg, Resource_Labels.Reader_Memory, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    show_busy_message(Resource_Labels.Deleting_ + del_list.Count + (del_list.Count>1? Resource_Labels.ctrlReaderMemory_buttonDel_Click__files___ : Resource_Labels.ctrlReaderMemory_buttonDel_Click__file___), true);
                    // The worker deletes the sessions and then calls delete_completed, which
                    // re-posts itself to the UI thread.
                    Thread t = new Thread(() => { delete_completed(delete_files_routine(del_list.ToArray())); });
                    t.Start();
                }
            }
        }

        /// <summary>
        /// Deletes in the given order and stops at the first DeleteFile that returns false.
        /// Sessions deleted before that stay deleted, and only one overall result is reported.
        /// </summary>
        private bool delete_files_routine(int[] delete_indexes)
        {
            foreach (int i in delete_indexes)
            {
                ReaderFile file = files[i];
                if (((IReaderDeleteFile)reader).DeleteFile(file) == false)
                {
                    return false;
                }
            }
            return true;
        }

        private void buttonDelAll_Click(object sender, EventArgs e)
        {
            // Don't perform file download while a busy message box is already active
            if (isBusyState)
                return;

            if (MessageBox.Show(Resource_Labels.ctrlReaderMemory_buttonDelAll_Click_msg1, Resource_Labels.Reader_Memory, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                show_busy_message(Resource_Labels.ctrlReaderMemory_buttonDelAll_Click_msg2, waiting: true);
                // ClearMemory's result goes through the same delete_completed path as single
                // deletes.
                Thread t = new Thread(() => { delete_completed(reader.ClearMemory()); });
                t.Start();
            }
        }


        private void delete_completed(bool success)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<bool>(delete_completed), new object[] { success });
                return;
            }
            // On failure the modal error box comes first, so close_busy_message runs only after it
            // is dismissed.
            if (success == true)
            {
                show_busy_message(Resource_Labels.Delete_complete_);
            }
            else
            {
                MessageBox.Show(Resource_Labels.Error_occurred_in_deleting_All, Resource_Labels.Reader_Memory, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            close_busy_message();
            // After a successful delete the old rows are stale, so files and the grid are cleared
            // and listed again.
            if (success == true)
            {
                files.Clear();
                gridFileList.Rows.Clear();
                list_files();
            }
        }


        private void setup_SCR_for_live_mode()
        {
            // Reset on every start, so the previous session's choice isn't carried over.
            SCR_mode = SCR_Mode.Ignore;

            // Support SCR tag scanning in RS-420
            if ((reader.ProtocolName == "Valbelio RS420") &&
                (reader.DeviceName == "RS420NFC"))
            {
                // The user is asked for a mode only when both the protocol and device names match
                // these literals.
                frmSCRMessageBox frm = new frmSCRMessageBox();
                SCR_mode = frm.getMode();
                if (SCR_mode != SCR_Mode.Ignore)
                {         // we want a field for USE_SCR if it isn't there already

                    // The SCR column is added only if it is missing, so restarting live recording
                    // doesn't duplicate it.
                    string[] names = FrmMain.Instance.TagGrid.GetColumnNames(false);
                    bool found_USE_SCR_field = false;
                    foreach (string name in names)
                    {
                        if (name == SCR_tag)
                        {       // found
                            found_USE_SCR_field = true;
                            break;  // done
                        }
                    }
                    if (!found_USE_SCR_field)
                    {
                        FrmMain.Instance.TagGrid.AddTagsField(SCR_tag); // create the field
                    }
                }
            }
        }

        private void buttonStartLive_Click(object sender, EventArgs e)
        {
            // Don't perform file download while a busy message box is already active
            if (isBusyState)
                return;

            // The same button starts and stops recording.
            if (reader.LiveRecording == false)
            {
                setup_SCR_for_live_mode();
                buttonStartLive.Text = Resource_Labels.Stop_Live_Session;
                // All other buttons are disabled while recording; except_live_session keeps this
                // one enabled so recording can be stopped.
                enable_buttons(false, except_live_session: true);
                // LiveTag is subscribed before StartLiveRecording so reads from the very start
                // reach the handler.
                reader.LiveTag += reader_LiveTag;
                reader.StartLiveRecording();
            }
            else
            {
                stop_Live_recording();
            }
        }

        private void stop_Live_recording()
        {

            // Button text and state are reset even when nothing is recording, so Unload can call
            // this unconditionally.
            buttonStartLive.Text = Resource_Labels.Start_Live_Session;
            enable_buttons(true, except_live_session: false);
            if (reader != null && reader.LiveRecording == true)
            {
                reader.StopLiveRecording();
                reader.LiveTag -= reader_LiveTag;
            }
        }


        /// <summary>
        /// Gets the last live tag. If empty then None.
        /// </summary>
        /// <returns>TagManager.Entities.TagRead.</returns>
        private Entities.TagRead get_last_live_tag()
        {
            // Scans every group; if several carry the live session name, the last one wins.
            TagGroup[] groups = FrmMain.Instance.TagGrid.GetTagGroups(false, null, false);
            TagGroup live_group = null;
            foreach (TagGroup group in groups)
            {
                if (group.Name == Resource_Labels.Live_Session)
                {
                    live_group = group;
                }
            }
            // Returns null both when there is no live group and when that group is empty.
            if (live_group == null || live_group.TagCount == 0)
            {
                return null;
            }
            return live_group.Tags.Last();
        }

        private void reader_live_SCR(string scr_str)
        {
            // Assigned writes into an existing tag object taken from the grid; Unassigned builds a
            // new one.
            Entities.TagRead tag;
            if (SCR_mode == SCR_Mode.Assigned)
            {
                tag = get_last_live_tag();
                if (tag == null) return; // can only be assigned to a prior tag
            }
            else // SCR_Mode.Unassigned
            {
                // create a dummy tag
                tag = new Entities.TagRead
                {
                    RFID = (long)new RFIDTag(0, 0UL),
                    Timestamp = DateTime.Now,
                    FieldData = new List<string>()
                };
            }
            // always want the USE_SCR field regardless of the previous tag's data
            string[] names = FrmMain.Instance.TagGrid.GetColumnNames(false);
            // User fields are taken to be the last columns of names: c is the number of columns
            // before them, and i - c is the matching position in FieldData.
            int n_user_fields = FrmMain.Instance.TagGrid.UserFieldsCount();
            int c = names.Count() - n_user_fields;
            // Trace: names [A, B, F1, SCR] with 2 user fields gives c = 2. At i = 2 FieldData is
            // padded to [""]; at i = 3 it becomes ["", ""] and the code is written at index 1.
            // With no SCR column, FieldData is padded to the user field count and nothing is
            // written.
            for (int i = c; i < names.Count(); i++)
            {
                if (tag.FieldData.Count() <= i - c)
                {
                    tag.FieldData.Add("");
                }
                if (names[i] == SCR_tag)
                {
                    tag.FieldData[i - c] = scr_str;
                    break;
                }
            }
            // The tag is added under the live session name in both modes.
            FrmMain.Instance.TagGrid.AddTag(Resource_Labels.Live_Session, tag);
        }

        private void reader_LiveTag(string tag_str)
        {
            if (this.InvokeRequired)
            {
                // Live reads arrive on the reader's thread and are handled on the UI thread.
                this.BeginInvoke(new Action(() => { reader_LiveTag(tag_str); }));
                return;
            }
            string rfid;
            string fields;
            // Splits the reader line into the spaced tag number and the comma-joined extra fields.
            ExtractTagData(tag_str, out rfid, out fields);
            Entities.TagRead tag = new Entities.TagRead
            {
                RFID = (long)RFIDTag.FromString(rfid, RFIDTag.RFIDParseMode.FullTagRightAligned),
                Timestamp = DateTime.Now,
                FieldData = new List<string>()
            };
            // Extra fields become user fields in the order they arrived.
            if (!string.IsNullOrEmpty(fields))
            {
                string[] field_data = fields.Split(',');
                foreach (string item in field_data)
                {
                    tag.FieldData.Add(item);
                }
            }
            // A line that parses to a real tag is added as it is; only lines whose tag parses to
            // RFIDTag.Empty are considered as SCR codes.
            if (tag.RFID != (long)RFIDTag.Empty)
            {
                FrmMain.Instance.TagGrid.AddTag(Resource_Labels.Live_Session, tag);
                return;
            }
            // A code is taken only when the mode isn't Ignore and the raw line is under 9
            // characters; other unparsed lines are dropped.
            if (SCR_mode != SCR_Mode.Ignore && tag_str.Length < 9)
            {
                reader_live_SCR(tag_str);
            }
        }

        /// <summary>
        /// Puts the tag token into out_str1 as a group of three characters, a space and the
        /// characters that follow. Every token after the tag token goes into out_str2, joined with
        /// commas.
        /// </summary>
        private void ExtractTagData(string in_str, out string out_str1, out string out_str2)
        {
            out_str2 = "";
            char[] delimiters = { ',' };
            string[] instr;
            string tmp_str;
            string ret_str;
            int len;
            int j;
            int user_loc = 1;
            instr = in_str.Split(delimiters);
            // Only the text up to the first comma is dropped, and only when the first token is
            // under 15 characters. Example: "ABC,00123456789012345,F1,F2" leaves
            // ["00123456789012345", "F1", "F2"].
            if (instr[0].Length < 15) // skip over date, and time fields
            {
                j = in_str.IndexOf(',');
                instr = in_str.Substring(j + 1).Split(delimiters);
            }
            tmp_str = instr[0];
            // user_loc is 1 in every branch, so the extra fields always start at the token after
            // the tag token.
            if (tmp_str[0] == 2 || tmp_str[0] == '1')
            {
                user_loc = 1;
            }
            Console.WriteLine("user_loc is " + user_loc.ToString());

            if (instr.Length >= user_loc)
            {
                // Continuing the example, out_str2 becomes "F1,F2"; a line with only the tag token
                // leaves it empty.
                for (j = user_loc; j < instr.Length; j++)
                {
                    out_str2 = out_str2 + instr[j];
                    if (j != instr.Length - 1)
                    {
                        out_str2 = out_str2 + ",";
                    }
                }
            }

            if (tmp_str[0] == 2)
            {
                ret_str = tmp_str.Substring(8, 3);
                ret_str = ret_str + " ";
                ret_str = ret_str + tmp_str.Substring(11, 12);
            }
            else if (tmp_str[0] == '1' && tmp_str.Length >= 22)
            {
                // A token starting with '1' takes characters 7 to 9 and 10 to 21 when it has at
                // least 22 characters.
                ret_str = tmp_str.Substring(7, 3);
                ret_str = ret_str + " ";
                ret_str = ret_str + tmp_str.Substring(10, 12);
            }
            else
            {
                len = tmp_str.Length;
                // The start is the first digit from 1 to 9, so leading zeros and other characters
                // are skipped.
                for (j = 0; j < len; j++)
                {
                    if (tmp_str[j] >= '1' && tmp_str[j] <= '9')
                    {
                        break; ;
                    }
                }
                // A token longer than 15 characters with a space three places after the start is
                // treated as already spaced, and 16 characters are copied.
                if (len > 15 && tmp_str[j + 3] == ' ')
                {
                    ret_str = tmp_str.Substring(j, 16);
                }
                else
                {
                    // Otherwise a space is inserted after three characters, followed by at most 12
                    // more. Example: "00123456789012345" gives j = 2; character 5 is '4', so the
                    // result is "123 456789012345".
                    ret_str = tmp_str.Substring(j, 3);
                    ret_str = ret_str + " ";
                    ret_str = ret_str + tmp_str.Substring(j + 3, Math.Min(12, len - j - 3));
                }
            }

            out_str1 = ret_str;
        }

        /// <summary>
        /// Reads the first 12 characters as two-digit year (plus 2000), month, day, hour, minute
        /// and second. A shorter string leaves all six values at zero, so the DateTime constructor
        /// throws. That error and any parse error are caught, and the current time is returned.
        /// </summary>
        private DateTime ExtractTime(string time_str)
        {
            int[] time_values = new int[6];
            DateTime ret_time = DateTime.Now;

            try
            {
                if (time_str.Length >= 12)
                {
                    time_values[0] = int.Parse(time_str.Substring(0, 2)) + 2000;
                    time_values[1] = int.Parse(time_str.Substring(2, 2));
                    time_values[2] = int.Parse(time_str.Substring(4, 2));
                    time_values[3] = int.Parse(time_str.Substring(6, 2));
                    time_values[4] = int.Parse(time_str.Substring(8, 2));
                    time_values[5] = int.Parse(time_str.Substring(10, 2));
                }
                ret_time = new DateTime(time_values[0], time_values[1], time_values[2],
                    time_values[3], time_values[4], time_values[5]);
            }
            catch
            {
                Console.WriteLine(Resource_Labels.Exception_while_reading_live_tag);
            }
            return ret_time;
        }
        #endregion

        #region Reader Settings
        /// <summary>
        /// Enables or disables all action buttons together; with except_live_session true, the live
        /// button stays enabled while the rest are off. Visibility of upload and single delete
        /// follows the reader's interfaces and is left unchanged when reader is null.
        /// </summary>
        private void enable_buttons(bool en, bool except_live_session = false)
        {
            btnList.Enabled = en;
            buttonStartLive.Enabled = en | except_live_session;
            buttonDelAll.Enabled = en;
            btnDownload.Enabled = en;
            btnUpload.Enabled = en;
            buttonDel.Enabled = en;
            if (reader != null)
            {
                btnUpload.Visible = (reader is IFileUpload);
            }
            if (reader != null)
            {
                buttonDel.Visible = (reader is IReaderDeleteFile);
            }
        }
        #endregion
    }
}

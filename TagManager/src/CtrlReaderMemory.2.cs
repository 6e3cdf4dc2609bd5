/*
 * Hosts a Windows Forms panel for the reader that ReaderManager reports as active. It lists,
 * downloads, uploads and deletes session files held in that reader's memory, and it streams live
 * tag reads into the main tag grid. Each long reader call runs on a new thread. That thread
 * subscribes reader_Progress, calls the reader, unsubscribes, and then passes its result to a
 * *_complete method, which re-enters itself on the UI thread through BeginInvoke. The files list
 * is the shared state: the grid's colID column stores each row's index into it, so downloads and
 * deletes map selected rows back to ReaderFile objects. An open progress box doubles as a busy
 * flag, so button handlers refuse new work while it is showing.
 */
using GarlaFen;
using TagManager.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TagManager.Forms;
using System.Threading;
using TagRead = GarlaFen.TagRead;

namespace TagManager
{
    /// <summary>
    /// The panel host calls Loaded when the panel is shown and Unload when it is left, and device
    /// changes arrive through ReaderManager's event.
    /// </summary>
    public class CtrlReaderMemory : UserControl, ITagManagerForm
    {
        /// <summary>
        /// Holds the active device, or null when there is none; it is replaced only in
        /// Instance_ActiveDeviceChange.
        /// </summary>
        private ReaderProtocol reader = null;
        /// <summary>
        /// Filled by download_headers_thread on a worker thread and read on the UI thread; row
        /// positions in the grid refer to indexes in this list.
        /// </summary>
        private List<ReaderFile> files = new List<ReaderFile>();
        /// <summary>
        /// Holds downloaded tag reads keyed by ReaderFile.ID; a second download of the same file
        /// overwrites its entry.
        /// </summary>
        private Dictionary<object, List<TagRead>> file_contents = new Dictionary<object, List<TagRead>>();
        /// <summary>
        /// Set by Loaded and Unload, so a device change only refreshes buttons and the list while
        /// the panel is on screen.
        /// </summary>
        private bool currently_visible = false;
        /// <summary>
        /// Button handlers check this to avoid starting a second reader operation while the
        /// progress box is still open.
        /// </summary>
        private bool isBusyState { get { return (msgProgressBox != null && !msgProgressBox.IsDisposed); } }
        /// <summary>
        /// Reused across operations and recreated when it is missing or already disposed.
        /// </summary>
        private MsgBoxProgress msgProgressBox;

		/// <summary>
		/// Ignore drops short non-tag strings. Assigned writes the SCR value into the last live
		/// tag. Unassigned adds a new row with an empty RFID.
		/// </summary>
		public enum SCR_Mode { Ignore, Assigned, Unassigned }
		SCR_Mode SCR_mode = SCR_Mode.Ignore;
		/// <summary>
		/// Name of the grid user-field column that receives SCR values.
		/// </summary>
		private const string SCR_tag = "SCR";
		

        #region Control setup

        public CtrlReaderMemory()
        {
            InitializeComponent();
            // Subscribes for the control's lifetime so the cached reader follows the active
            // device.
            ReaderManager.Instance.ActiveDeviceChange += new EventHandler(Instance_ActiveDeviceChange);
        }

        /// <summary>
        /// The file list is downloaded automatically only when the APP_headers setting is on;
        /// otherwise the user must press the list button.
        /// </summary>
        public void Loaded()
        {
            currently_visible = true;
            FrmMain.Instance.DisplayTagWorkspace(true, false);
            enable_buttons(reader != null);
            if (reader != null && Properties.Settings.Default.APP_headers)
                list_files();
        }

        /// <summary>
        /// Returns false to keep the user on this panel when they decline to end a running live
        /// session.
        /// </summary>
        public bool Unload()
        {
            if (reader != null && reader.LiveRecording)
            {
                DialogResult dr = MessageBox.Show(Resource_Labels.Leaving_this_window_will_end_your_live_session_, Resource_Labels.Ending_Live_Session, MessageBoxButtons.YesNo);
                if (dr == DialogResult.No)
                {
                    return false; //user would like to cancel
                }
            }

            currently_visible = false;
            // Called even when no session is running, because it also resets the live button text
            // and re-enables the buttons.
            stop_Live_recording();
            return true; //completed sucessfully, proceed to next form
        }

        /// <summary>
        /// The event can be raised off the UI thread, so the handler re-posts itself through
        /// BeginInvoke before touching any controls.
        /// </summary>
        void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            if (this.InvokeRequired) //make sure this routine has control
            {
                this.BeginInvoke(new EventHandler(Instance_ActiveDeviceChange), sender, e);
                return;
            }

            // Stops recording on the old reader before the field is replaced, because
            // stop_Live_recording works on the current reader field.
            if (reader != null && reader != ReaderManager.Instance.ActiveDevice && reader.LiveRecording)
                stop_Live_recording();
            if (ReaderManager.Instance.ActiveDevice != null)
                 reader = ReaderManager.Instance.ActiveDevice;
            else reader = null;
            // Old rows are cleared because their colID values index the previous device's file
            // list.
            gridFileList.Rows.Clear();

            if (currently_visible)
            {
                enable_buttons(reader != null);
                if (reader != null && Properties.Settings.Default.APP_headers)
                    list_files();
            }
        }

        #endregion

        /// <summary>
        /// The waiting flag is passed as SetMode's second argument. The grid is disabled so that
        /// the selection, and therefore the colID indexes, cannot change during the operation.
        /// </summary>
        private void show_busy_message(string message, bool waiting = false)
        {
            if (msgProgressBox == null || msgProgressBox.IsDisposed)
                msgProgressBox = new MsgBoxProgress(Resource_Labels.Reader_Memory, "", false);
            msgProgressBox.SetText(message);
            msgProgressBox.SetMode(false, waiting);
            msgProgressBox.Show();
            gridFileList.Enabled = false;
        }

        /// <summary>
        /// Must follow show_busy_message, because it uses msgProgressBox without a null check. The
        /// grid is re-enabled at once while the box closes on its timer.
        /// </summary>
        private void close_busy_message()
        {
            msgProgressBox.SetCloseTimer(1000);
            gridFileList.Enabled = true;
        }

        #region File List

        /// <summary>
        /// The grid is cleared here, before the worker clears files, so no row is left pointing at
        /// an index that is being removed.
        /// </summary>
        private void list_files()
        {
            gridFileList.Rows.Clear();
            show_busy_message(Resource_Labels.Downloading_list_of_files___, true);

            Thread th = new Thread(download_headers_thread);
            th.Start();
        }

        /// <summary>
        /// Runs on a worker thread. A null result from GetFileList counts as failure with a null
        /// message, while an exception supplies the message text.
        /// </summary>
        private void download_headers_thread()
        {
            bool success = false;
            string message = null;
            files.Clear();

            reader.Progress += reader_Progress;

            try{
                var ret = reader.GetFileList();
                if (ret != null)
                {
                    files.AddRange(ret);
                    success = true;
                }
            }catch(Exception download_exc)
            {
                message = Resource_Labels.Download_file_list_failed_ + Environment.NewLine + download_exc.Message;
            }

            // Reached whether or not GetFileList threw, because the catch handles the exception,
            // so the progress handler never stays attached.
            reader.Progress -= reader_Progress;
            this.download_headers_complete(success, message);
        }

        /// <summary>
        /// Reports Download complete and closes the box first, then fills the grid on success or
        /// shows the generic error on failure.
        /// </summary>
        private void download_headers_complete(bool success, string message)
        {
            if (this.InvokeRequired) //thread synchronization
            {
                this.BeginInvoke(new Action(() => { download_headers_complete(success, message); }));
                return;
            }
            show_busy_message(Resource_Labels.Download_complete_, false);
            close_busy_message();

            if (success)
            {
                bool no_headers = true;
                for (int i = 0; i < files.Count; i++)
                {
                    ReaderFile file = files[i];
                    // FromReader is given null tags here, only to get the file's field-name list
                    // as CSV.
                    string str_fieldlist = TagGroup.FromReader(file, null).FieldNamesCSV();

                    // The timestamp column is shown if any file has a CreatedDate, and is hidden
                    // only when none of them has one.
                    if (file.CreatedDate != null) no_headers = false;
                    // The trailing i fills colID; it is the index used later by the download and
                    // delete handlers.
                    gridFileList.Rows.Add(new object[] { file.Name, file.Count, file.CreatedDate, str_fieldlist, i });
                }

                // Column 2 is colTimestamp, given the order set in InitializeComponent.
                gridFileList.Columns[2].Visible = !no_headers; //hide timestamp when headers aren't available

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

                // With more than one row, the first row is deselected and the last row is selected
                // and scrolled into view. A single row keeps the grid's default selection.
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

        #region Download/upload File
        /// <summary>
        /// Set by download_file and read by both the worker thread and download_file_complete, so
        /// it must not change while a download runs.
        /// </summary>
        int[] file_download_indexs = null;
        private void download_file(int[] index)
        {
            file_download_indexs = index;
            // The grid is emptied before the download so that it ends up holding only the files
            // fetched now.
            FrmMain.Instance.TagGrid.ClearTagsGrid(true, true); //clear both grid and tag memory
            show_busy_message(Resource_Labels.Downloading_file___, true);

            Thread th = new Thread(download_files_thread);
            th.Start();
        }

        /// <summary>
        /// Stops at the first file that throws or returns null, and succeeds only if every
        /// requested file was stored. Example: with indexes {0,1,2}, a failure on file 1 leaves
        /// count at 1, which is not 3, so success is false.
        /// </summary>
        private void download_files_thread()
        {
            bool success = false;
            string message = "";
            int count = 0;
            var list = new List<TagRead>();

            reader.Progress += reader_Progress;
            foreach (int index in file_download_indexs)
            {
                var file = files[index];
                TagRead[] ret = null;

                try
                {
                    ret = reader.GetFile(file);
                }
                catch (Exception download_exc)
                {
                    // After an exception, ret stays null, so the no-tags line below is also
                    // appended and the loop ends.
                    message = message + "File " + file.Name + ": " + download_exc.Message + "\r\n";
                }

                if (ret == null)
                {
                    message = message + "File " + file.Name + ": No tags were downloaded\r\n";
                    break;
                }

                list = new List<TagRead>();
                list.AddRange(ret);

                file_contents[file.ID] = list;
                count++;
            }
            reader.Progress -= reader_Progress;
            // An empty index array gives count 0, which equals the length 0, so it reports success
            // and loads nothing into the cleared grid.
            if (file_download_indexs.Length == count)
                success = true;
            else
                success = false;
            download_file_complete(success, message);

        }

        /// <summary>
        /// On success, loads each file as its own TagGroup in the order the indexes were given; a
        /// missing entry stops the loop after a message.
        /// </summary>
        private void download_file_complete(bool success, string message)
        {
            if (this.InvokeRequired) //thread synchronization
            {
                this.BeginInvoke(new Action(() => { download_file_complete(success, message); }));
                return;
            }
            show_busy_message(Resource_Labels.Download_complete_, false);
            close_busy_message();

            if (success)
            {
                foreach (int index in file_download_indexs)
                {
                    var file = files[index];

                    // Entries come from this or an earlier download, keyed by file ID.
                    if (file_contents.ContainsKey(file.ID)) // It really contains downloaded file?
                        FrmMain.Instance.TagGrid.LoadTags(TagGroup.FromReader(file, file_contents[file.ID].ToArray()), false);
                    else
                    {
                        MessageBox.Show(this, Resource_Labels.No_data_found_for_file_ID__ + file.ID);
                        break;
                    }
                }
            }
            else
            {
                // On failure, no file is loaded, including those that downloaded before the
                // failing one.
                MessageBox.Show(this, LangManager.GetLabel(Resource_Labels.ReaderDownload_Error) +
                    Environment.NewLine + message, LangManager.GetLabel(Resource_Labels.Download), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Posts itself to the UI thread, and on the first report switches the box from waiting
        /// mode to progress mode.
        /// </summary>
        private void reader_Progress(int progress, int total)
        {
            if (this.InvokeRequired) //thread synchronization
            {
                this.BeginInvoke(new ReaderProtocol.ProgressDel(reader_Progress), progress, total);
                return;
            }
            msgProgressBox.SetMode(true, false);
            msgProgressBox.SetProgress(progress, total);
        }

        /// <summary>
        /// Returns quietly if the grid has no tags. The length check only warns: it counts rows
        /// that have at least one field longer than the limit, and the upload still goes ahead.
        /// </summary>
        private void upload_file(string name, bool[] cols, CompareAction action)
        {
            if (FrmMain.Instance.TagGrid.TagCount(true) < 1)
                return;
            show_busy_message(Resource_Labels.Uploading_file___, true);
            IFileUpload uploader = (IFileUpload)reader;

            var tags_list = FrmMain.Instance.TagGrid.GetTags(true, cols, false); // Obtain data with selected columns only
            
            // If reader have size limitation for User Field, checking user field compliance is necessary
            if (tags_list.FieldNames.Count > 0 && (uploader.UploadUserfieldsMaxLength >= 0 && uploader.UploadUserfieldsMaxLength < Int32.MaxValue)) // Be sure it will check only when size limitation set.
            {
                int countErrorRows = 0;
                // Check if field does not exceed max length set on reader
                foreach (var item in tags_list.Tags)
                {
                    foreach (var fieldLength in item.FieldData)
                    {
                        if (!string.IsNullOrEmpty(fieldLength) && (fieldLength.Length > uploader.UploadUserfieldsMaxLength))// Check field length
                        {
                            countErrorRows++;
                            break;
                        }
                    }
                }
                if (countErrorRows > 0)
                {
                    // The text is built from resource fragments, with singular or plural wording
                    // chosen by whether more than one row failed.
                    MessageBox.Show(string.Format(Resource_Labels.ctrlReaderMemory_upload_file_msgP1 + uploader.UploadUserfieldsMaxLength.ToString() + Resource_Labels.ctrlReaderMemory_upload_file_msgP2 +
                                            Resource_Labels.ctrlReaderMemory_upload_file_There_ + (countErrorRows > 1 ? Resource_Labels.ctrlReaderMemory_upload_file_are : Resource_Labels.ctrlReaderMemory_upload_file__is) +
                                            "  " + countErrorRows + " " + (countErrorRows > 1 ? Resource_Labels.ctrlReaderMemory_upload_file_rows : Resource_Labels.ctrlReaderMemory_upload_file_row) + Resource_Labels.ctrlReaderMemory_upload_file_msgP3
                                            + uploader.UploadUserfieldsMaxLength.ToString() + Resource_Labels.ctrlReaderMemory_upload_file_msgP4));
                }
            }

            // The worker first uploads, then passes the object returned by UploadFile, which may
            // be null, to CompareSession with the action the user chose.
            Thread th = new Thread(() =>
            {
                object ubl = upload_file_thread(name, tags_list);
                uploader.CompareSession(ubl, action);
            });
            th.Start();
        }

        /// <summary>
        /// Converts the grid's entity TagReads into the reader-library TagRead type (aliased at the
        /// top) before uploading. success is set once the call returns without throwing.
        /// </summary>
        private object upload_file_thread(string name, TagGroup file)
        {
            reader.Progress += reader_Progress;

            bool success = false;
            string message = null;
            object Obj2Return = null;

            List<TagRead> file_tags = new List<TagRead>();
            foreach (TagManager.Entities.TagRead read in file.Tags)
            {
                file_tags.Add(new TagRead((RFIDTag)read.RFID, read.Timestamp, read.FieldData.ToArray()));
            }
            try
            {
                if (reader is IFileUpload)  
                    Obj2Return = ((IFileUpload)reader).UploadFile(name, file.FieldNames.ToArray(), file_tags.ToArray());
                success = true;
                message = Resource_Labels.File_Upload_success_;
            }
            catch (Exception upload_exc)
            {
                message = Resource_Labels.File_Upload_failed_ + Environment.NewLine + upload_exc.Message;
            }
            
            reader.Progress -= reader_Progress;
            // The completion is posted to the UI thread before the result is returned to the
            // caller for CompareSession.
            upload_file_complete(success, message);

            return Obj2Return;
        }

        /// <summary>
        /// Shows the outcome text in the busy box, then relists, so an uploaded file appears in the
        /// grid.
        /// </summary>
        private void upload_file_complete(bool success, string message)
        {
            if (this.InvokeRequired) //thread synchronization
            {
                this.BeginInvoke(new Action(() => { upload_file_complete(success, message); }));
                return;
            }
            show_busy_message(message, false);
            close_busy_message();

            list_files();
        }

        #endregion

        #region Button Events

        /// <summary>
        /// A negative row index means the column header was double-clicked, which has no file
        /// behind it.
        /// </summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) // No heading
                return;
            // Downloads only the clicked row, using the index stored in its colID cell.
            download_file(new int[] {Convert.ToInt32(gridFileList.Rows[e.RowIndex].Cells["colID"].Value)});
        }

        /// <summary>
        /// Collects the colID values of every selected row in grid order; with nothing selected,
        /// the array is empty.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            if (isBusyState) return;

            List<int> rowsIndexSelected = new List<int>();
            for (int i = 0; i < gridFileList.Rows.Count; i++)
            {
                var row = gridFileList.Rows[i];
                if(row.Selected)
                    rowsIndexSelected.Add(Convert.ToInt32(row.Cells["colID"].Value));
            }
            download_file(rowsIndexSelected.ToArray());
        }

        private void btnList_Click(object sender, EventArgs e)
        {
            if (isBusyState) return;
            list_files();
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            if (isBusyState) return;
            // The interface check matches enable_buttons, which hides this button for readers
            // without upload support.
            if (!(reader is IFileUpload)) 
                return;
            IFileUpload uploader = (IFileUpload)reader;

            if (FrmMain.Instance.TagGrid.TagCount(true) < 1)
            {
                MessageBox.Show(Resource_Labels.No_tags_Data, Resource_Labels.Upload, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The dialog receives the grid's column names and the uploader, and returns the file
            // name, the column choice and the compare action.
            frmUploadOptions prompt = new frmUploadOptions(FrmMain.Instance.TagGrid.GetColumnNames(true), (IFileUpload)reader);
            if (prompt.ShowDialog() == DialogResult.OK)
            {
                upload_file(prompt.Filename, prompt.FieldsSelection, prompt.CompareAction);
            }
        }

        /// <summary>
        /// Deletion uses IReaderDeleteFile, so this button is only visible for readers that
        /// implement it (see enable_buttons).
        /// </summary>
        private void buttonDel_Click(object sender, EventArgs e)
        {
            if (isBusyState) return;

            //Delete selected from list
            List<int> del_list = new List<int>();
            string message_1;

            // The colID cell of each selected row gives its index into files, as for download.
            for (int i = 0; i < gridFileList.RowCount;i++)
            {
                if (gridFileList.Rows[i].Selected)
                {
                    del_list.Add(Convert.ToInt32(gridFileList.Rows[i].Cells["colID"].Value));
                }
            }

            if (del_list.Count > 0)
            {
                // One file is named in the confirmation; several are given by their count.
                if (del_list.Count == 1)
                {
                    ReaderFile file = files[del_list[0]];
                    message_1 = Resource_Labels.Are_you_sure_you_want_to_delete_the_session + file.Name + Resource_Labels._from_the_reader;
                }
                else
                {
                    message_1 = Resource_Labels.Are_you_sure_you_want_to_delete_ + del_list.Count + Resource_Labels._Fles_from_the_reader_;
                    
                }
                if (MessageBox.Show(message_1, 
                    Resource_Labels.Reader_Memory, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    string message_Delete_last = del_list.Count > 1 ? Resource_Labels.ctrlReaderMemory_buttonDel_Click__files___ : Resource_Labels.ctrlReaderMemory_buttonDel_Click__file___;
                    show_busy_message(Resource_Labels.Deleting_ + del_list.Count.ToString() + message_Delete_last, true);
                    // The worker passes the result of the delete loop to delete_completed, which
                    // marshals back to the UI thread.
                    Thread t = new Thread(() => { delete_completed(delete_files_routine(del_list.ToArray())); });
                    t.Start();
                }
            }
        }

        /// <summary>
        /// Deletes in the given order and returns false at the first DeleteFile that fails; files
        /// deleted before that point stay deleted.
        /// </summary>
        private bool delete_files_routine(int[] delete_indexes)
        {
            foreach (int i in delete_indexes)
            {
                ReaderFile file = files[i];
                if (!((IReaderDeleteFile)reader).DeleteFile(file))
                    return false;
            }
            return true;
        }

        private void buttonDelAll_Click(object sender, EventArgs e)
        {
            if (isBusyState) return;
            DialogResult dlg = MessageBox.Show(Resource_Labels.ctrlReaderMemory_buttonDelAll_Click_msg1,
											   Resource_Labels.Reader_Memory,
											   MessageBoxButtons.YesNo, 
											   MessageBoxIcon.Question);
			if (dlg == DialogResult.Yes) 
			{
				show_busy_message(Resource_Labels.ctrlReaderMemory_buttonDelAll_Click_msg2, true);
				// ClearMemory's boolean result goes straight to delete_completed.
				Thread t = new Thread(() => { delete_completed(reader.ClearMemory()); });
				t.Start();
			}
        }

        /// <summary>
        /// Shared by single and full deletion. Success clears the local list and grid and then
        /// relists; failure shows an error and leaves the list unchanged.
        /// </summary>
        private void delete_completed(bool success)
        {
            if (this.InvokeRequired) //thread synchronization
            {
                this.BeginInvoke(new Action<bool>(delete_completed), success);
                return;
            }
            if (success)
            {
                show_busy_message(Resource_Labels.Delete_complete_, false);
            }
            else
            {
                MessageBox.Show(Resource_Labels.Error_occurred_in_deleting_All, 
                    Resource_Labels.Reader_Memory, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            close_busy_message();
            if (success)
            {
                files.Clear();
                gridFileList.Rows.Clear();
                // list_files opens the busy box again while the new list downloads.
                list_files();
            }
        }

        #endregion

        #region Live RF

        /// <summary>
        /// Resets the mode on every start, so the SCR prompt only appears for the single protocol
        /// and device name pair checked here. Any other reader ignores SCR strings.
        /// </summary>
        private void setup_SCR_for_live_mode()
        {
			SCR_mode = SCR_Mode.Ignore;
            if (reader.ProtocolName == "Allflex RS420" && reader.DeviceName == "RS420NFC")	// only available on this device
            {
                frmSCRMessageBox msgbox = new frmSCRMessageBox();
                SCR_mode = msgbox.getMode();

				if (SCR_mode != SCR_Mode.Ignore)
				{
					string[] list = FrmMain.Instance.TagGrid.GetColumnNames(false);                    
					bool exists = false;
					for (int i = 0; i < list.Length; ++i)
					{
						if (list[i] == SCR_tag) 
						{ 
							exists = true;
							break;
						}
					}
					// Adds the SCR column only when it is missing, so repeated sessions do not
					// duplicate it.
					if (!exists)
					{
                        FrmMain.Instance.TagGrid.AddTagsField(SCR_tag);
					}
				}
			}
        }

        /// <summary>
        /// Toggles the session: the same button starts recording or stops it, depending on the
        /// reader's LiveRecording state.
        /// </summary>
        private void buttonStartLive_Click(object sender, EventArgs e)
        {
            if (isBusyState) return;
            if (!reader.LiveRecording)
            {
				setup_SCR_for_live_mode();
                
                buttonStartLive.Text = Resource_Labels.Stop_Live_Session;
                // Everything is disabled except the live button, which stays active so the session
                // can be stopped.
                enable_buttons(false, true);

                // The handler is attached before recording starts so that the first reads are not
                // missed.
                reader.LiveTag += reader_LiveTag;
                reader.StartLiveRecording();
            }
            else
            {
                stop_Live_recording();
            }
        }

        /// <summary>
        /// Detaches LiveTag only when a session was running, matching the subscription made in
        /// buttonStartLive_Click.
        /// </summary>
        private void stop_Live_recording()
        {
            buttonStartLive.Text = Resource_Labels.Start_Live_Session;
            enable_buttons(true);
            if (reader != null && reader.LiveRecording)
            {
                reader.StopLiveRecording();
                reader.LiveTag -= reader_LiveTag;
            }
        }

		/// <summary>
		/// If several groups are named Live Session, the last one wins. Returns null when no such
		/// group exists or it has no tags.
		/// </summary>
		private TagManager.Entities.TagRead get_last_live_tag()
		{
			TagGroup[] GridContents = FrmMain.Instance.TagGrid.GetTagGroups(false, null, false);
			TagGroup tg_live = null;
			foreach (TagGroup tg in GridContents)
			{
                if (tg.Name == Resource_Labels.Live_Session)
				{
					tg_live = tg;
				}
			}
			if ((tg_live == null) || (tg_live.TagCount == 0))
				return null;

			TagManager.Entities.TagRead tr = tg_live.Tags.Last();
			return tr;
		}

		/// <summary>
		/// Example: grid columns [RFID, Time, A, SCR] with 2 user fields give firstSCRfieldIndex 2.
		/// Column A pads FieldData to one slot, then SCR pads a second slot and writes the value
		/// into FieldData[1].
		/// </summary>
		private void reader_live_SCR(string scr_str)
		{
			TagManager.Entities.TagRead tr = null;
			if (SCR_mode == SCR_Mode.Assigned)
			{
				tr = get_last_live_tag();
				// In Assigned mode, an SCR value with no live tag to attach to is dropped.
				if (tr == null) return;
			}
			else
			{
                // In Unassigned mode, the SCR value gets its own row, with an empty RFID and the
                // local time.
                tr = new TagManager.Entities.TagRead { RFID = new RFIDTag(0, 0), Timestamp = DateTime.Now, FieldData = new List<string>() };
			}
			
			string[] grid_fields = FrmMain.Instance.TagGrid.GetColumnNames(false);
			int userfieldscount = FrmMain.Instance.TagGrid.UserFieldsCount();
			int firstSCRfieldIndex = grid_fields.Count() - userfieldscount;
			
			for (int i = firstSCRfieldIndex; i < grid_fields.Count(); i++)
			{
				if (tr.FieldData.Count <= (i - firstSCRfieldIndex) ) 
					tr.FieldData.Add("");

				if (grid_fields[i] == SCR_tag)
				{
					tr.FieldData[i - firstSCRfieldIndex] = scr_str;
					break;
				}
			}

            // In Assigned mode, this passes the existing last tag back to AddTag after its field
            // was set.
            FrmMain.Instance.TagGrid.AddTag(Resource_Labels.Live_Session, tr);
		}

        /// <summary>
        /// Reader events may come from another thread, so the handler reposts itself before
        /// touching the grid.
        /// </summary>
        void reader_LiveTag(string tag_str)
        {
            if (this.InvokeRequired) //thread synchronization
            {
                this.BeginInvoke(new Action(() => { reader_LiveTag(tag_str); }));
                return;
            }
			
			string tag_main_part = "";
			string tag_userdata_part = "";
			this.ExtractTagData(tag_str, out tag_main_part, out tag_userdata_part);
            TagManager.Entities.TagRead new_tag = new TagManager.Entities.TagRead { RFID = RFIDTag.FromString(tag_main_part, RFIDTag.RFIDParseMode.FullTagRightAligned),
											// this is not time read from the reader!!!
											Timestamp = DateTime.Now,
											FieldData = new List<string>() };
			if (!string.IsNullOrEmpty(tag_userdata_part))
			{	
				// Every comma-separated piece after the ID becomes one user field, in order.
				string[] data = tag_userdata_part.Split(',');
            	foreach (string csv in data)
            	    new_tag.FieldData.Add(csv);
			}

            // A string that parses to an empty RFID is treated as a possible SCR value, and only
            // when SCR handling is on and the string is shorter than 9 characters.
            if (new_tag.RFID != RFIDTag.Empty)
            { 
				FrmMain.Instance.TagGrid.AddTag(Resource_Labels.Live_Session, new_tag);
            }
			else
			{
				if (SCR_mode != SCR_Mode.Ignore)
				{
					if (tag_str.Length < 9) // this is SCR
					{
						reader_live_SCR(tag_str);
					}
				}
				
			}
		}

        /// <summary>
        /// Splits a raw live string into an ID string (out_str1) and comma-joined user data
        /// (out_str2). A first part shorter than 15 characters is skipped and parsing restarts
        /// after the first comma. With no comma, IndexOf gives -1, so the whole string is parsed
        /// again.
        /// </summary>
        private void ExtractTagData(string in_str, out string out_str1, out string out_str2)
        {
            int user_loc = 1;
            out_str2 = "";
            string[] parts = in_str.Split(',');
            string tag_str;
            if (parts[0].Length < 15)
            {
                int ind = in_str.IndexOf(',');
                string substr2 = in_str.Substring(ind + 1);
                parts = substr2.Split(',');
            }
            tag_str = parts[0];
            // Both checks leave user_loc at 1, so user data always starts at the second
            // comma-separated part.
            if (tag_str[0] == 2) user_loc = 1;
            if (tag_str[0] == '1') user_loc = 1;
            Console.WriteLine("user_loc is " + user_loc);
            if (parts.Length >= user_loc)
            {
                for (int i = user_loc; i < parts.Length; i++)
                {
                    out_str2 = out_str2 + parts[i];
                    if (i != parts.Length - 1) out_str2 = out_str2 + ",";
                }
            }
			// The branches slice the ID by its first character. A character with code 2 takes
			// positions 8-10 and 11-22. A '1' with at least 22 characters takes positions 7-9 and
			// 10-21. The pieces are joined with a space.
			if (tag_str[0] == 2)
			{
                string temp1 = tag_str.Substring(8, 3);
                temp1 = temp1 + " ";
                temp1 = temp1 + tag_str.Substring(11, 12);
				out_str1 = temp1;
			}
			else
				if (tag_str[0] =='1' && tag_str.Length >= 22)
			{
				string temp2 = tag_str.Substring(7, 3);
				temp2 = temp2 + " ";
				temp2 = temp2 + tag_str.Substring(10, 12);
				out_str1 = temp2;
			}
			else
			{
			
				int tag_length = tag_str.Length;
				int i;
				// Finds the first digit 1-9; the bounds exclude '0', so leading zeros are skipped
				// too.
				for (i = 0; i < tag_length; i++)
				{
					if ((tag_str[i]> '0') && (tag_str[i] < ':'))
					{   // the first digit
						break;
					}
				}
				// Example: "999 000000000001" is 16 characters with a space at i+3, so all 16
				// characters are kept.
				if ((tag_length > 15) && (tag_str[i + 3] == ' '))
				{
					string temp3 = tag_str.Substring(i, 16);
					out_str1 = temp3;
				}
				else
				{
					// Example: "9991234567890123" has no space at position 3, so it yields "999
					// 123456789012". The Math.Min call shortens the second piece when fewer than
					// 12 characters remain.
					string temp4 = tag_str.Substring(i, 3);
					temp4 = temp4 + " ";
					temp4 = temp4 + tag_str.Substring(i + 3, Math.Min(12, tag_length - i - 3));
					out_str1 = temp4;
				}
			}
        }
		/// <summary>
		/// Reads the first twelve characters as two-digit year (plus 2000), month, day, hour,
		/// minute and second. Any parse failure or invalid date returns the current time.
		/// </summary>
		private DateTime ExtractTime(string time_str)
		{
			int[] int_parts = new int[6];
            DateTime res = DateTime.Now;
            try
            {
                // A string under 12 characters leaves every part at 0, so the constructor throws
                // and the catch returns the current time.
                if (time_str.Length >= 12)
                {
                    int_parts[0] = int.Parse(time_str.Substring(0, 2)) + 2000;
                    int_parts[1] = int.Parse(time_str.Substring(2, 2));
                    int_parts[2] = int.Parse(time_str.Substring(4, 2));
                    int_parts[3] = int.Parse(time_str.Substring(6, 2));
                    int_parts[4] = int.Parse(time_str.Substring(8, 2));
                    int_parts[5] = int.Parse(time_str.Substring(10, 2));
                }
                res = new DateTime(int_parts[0], int_parts[1], int_parts[2]
                , int_parts[3], int_parts[4], int_parts[5]);

                return res;

            }
            catch
            {
                Console.WriteLine(Resource_Labels.Exception_while_reading_live_tag);
                return res;
            }
		}

        /// <summary>
        /// Visibility of the upload and delete buttons follows the reader's interfaces, and is left
        /// unchanged when there is no reader.
        /// </summary>
        private void enable_buttons(bool en, bool except_live_session = false)
        {
            btnList.Enabled = en;
            // except_live_session keeps the live button enabled while everything else is disabled
            // during a session.
            buttonStartLive.Enabled = en || except_live_session;
            buttonDelAll.Enabled = en;
            btnDownload.Enabled = en;
            btnUpload.Enabled = en;
            buttonDel.Enabled = en;
            if (reader != null)
            {
                btnUpload.Visible = (reader is IFileUpload);
                buttonDel.Visible = (reader is IReaderDeleteFile);
            }

        }
        #endregion

        #region Other Generated Content

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null here because the designer code adds nothing to it; the check
            // guards that case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlReaderMemory));
            this.gridFileList = new System.Windows.Forms.DataGridView();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTagCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTimestamp = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colUserFields = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnUpload = new System.Windows.Forms.Button();
            this.btnList = new System.Windows.Forms.Button();
            this.buttonDel = new System.Windows.Forms.Button();
            this.buttonDelAll = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.buttonStartLive = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridFileList)).BeginInit();
            this.SuspendLayout();
            // 
            // gridFileList
            // 
            this.gridFileList.AllowUserToAddRows = false;
            this.gridFileList.AllowUserToDeleteRows = false;
            this.gridFileList.AllowUserToResizeRows = false;
            resources.ApplyResources(this.gridFileList, "gridFileList");
            this.gridFileList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridFileList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridFileList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colTagCount,
            this.colTimestamp,
            this.colUserFields,
            this.colID});
            this.gridFileList.Name = "gridFileList";
            this.gridFileList.ReadOnly = true;
            this.gridFileList.RowHeadersVisible = false;
            this.gridFileList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridFileList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // colTagCount
            // 
            resources.ApplyResources(this.colTagCount, "colTagCount");
            this.colTagCount.Name = "colTagCount";
            this.colTagCount.ReadOnly = true;
            // 
            // colTimestamp
            // 
            resources.ApplyResources(this.colTimestamp, "colTimestamp");
            this.colTimestamp.Name = "colTimestamp";
            this.colTimestamp.ReadOnly = true;
            // 
            // colUserFields
            // 
            resources.ApplyResources(this.colUserFields, "colUserFields");
            this.colUserFields.Name = "colUserFields";
            this.colUserFields.ReadOnly = true;
            // 
            // colID
            // 
            resources.ApplyResources(this.colID, "colID");
            this.colID.Name = "colID";
            this.colID.ReadOnly = true;
            // 
            // btnDownload
            // 
            resources.ApplyResources(this.btnDownload, "btnDownload");
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnUpload
            // 
            resources.ApplyResources(this.btnUpload, "btnUpload");
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // btnList
            // 
            resources.ApplyResources(this.btnList, "btnList");
            this.btnList.Name = "btnList";
            this.btnList.UseVisualStyleBackColor = true;
            this.btnList.Click += new System.EventHandler(this.btnList_Click);
            // 
            // buttonDel
            // 
            resources.ApplyResources(this.buttonDel, "buttonDel");
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.UseVisualStyleBackColor = true;
            this.buttonDel.Click += new System.EventHandler(this.buttonDel_Click);
            // 
            // buttonDelAll
            // 
            resources.ApplyResources(this.buttonDelAll, "buttonDelAll");
            this.buttonDelAll.Name = "buttonDelAll";
            this.buttonDelAll.UseVisualStyleBackColor = true;
            this.buttonDelAll.Click += new System.EventHandler(this.buttonDelAll_Click);
            // 
            // buttonStartLive
            // 
            resources.ApplyResources(this.buttonStartLive, "buttonStartLive");
            this.buttonStartLive.Name = "buttonStartLive";
            this.buttonStartLive.UseVisualStyleBackColor = true;
            this.buttonStartLive.Click += new System.EventHandler(this.buttonStartLive_Click);
            // 
            // ctrlReaderMemory
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonStartLive);
            this.Controls.Add(this.buttonDelAll);
            this.Controls.Add(this.buttonDel);
            this.Controls.Add(this.btnList);
            this.Controls.Add(this.btnUpload);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.gridFileList);
            this.Name = "ctrlReaderMemory";
            ((System.ComponentModel.ISupportInitialize)(this.gridFileList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView gridFileList;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Button btnUpload;
        private System.Windows.Forms.Button btnList;
        private System.Windows.Forms.Button buttonDel;
        private System.Windows.Forms.Button buttonDelAll;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Button buttonStartLive;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTagCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTimestamp;
        private System.Windows.Forms.DataGridViewTextBoxColumn colUserFields;
        /// <summary>
        /// Holds each row's index into files; the download and delete handlers read it back by the
        /// column name colID.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colID;

        #endregion

    }
}

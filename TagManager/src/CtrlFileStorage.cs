/*
 * Lets the user save the tag grid's sessions to CSV or Excel files and import files back into it,
 * with a recent-files list kept in historyFiles and shown in listBox1. Save chooses a single-file,
 * combined-CSV or per-session folder path, and each save or import runs its FileStorage work on a
 * background thread held in work_thread. While that thread is set, new saves and imports return at
 * once and Unload refuses to leave. The completion handlers move back to the UI thread, clear
 * work_thread, finish the progress box and update the grid or the list. List indices match
 * historyFiles indices because the box is only filled by rebuilding it from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using TagManager.Entities;
using System.Diagnostics;

namespace TagManager
{
    public partial class CtrlFileStorage : UserControl,ITagManagerForm
    {
        #region Member variables

        /// <summary>
        /// Progress box shared by saves and imports; show_busy_message creates a new one when it is
        /// missing or disposed.
        /// </summary>
        private MsgBoxProgress msg_box;
        /// <summary>
        /// Recent file paths in display order; position i is listBox1 item i, shown with the number
        /// i+1.
        /// </summary>
        private List<string> historyFiles = new List<string>();
        /// <summary>
        /// Set from the start of a save or import until its completion handler runs on the UI
        /// thread; it is what keeps those operations from overlapping.
        /// </summary>
        private Thread work_thread = null;

        #endregion

        public CtrlFileStorage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the control is shown: it reloads the history from FileStorage, replacing
        /// anything gathered earlier, then redraws the list.
        /// </summary>
        public void Loaded()
        {
            FrmMain.Instance.DisplayTagWorkspace(true, true);

            historyFiles.Clear();
            historyFiles.AddRange(FileStorage.RecentFiles());
            list_recent_files();
        }

        /// <summary>
        /// Returns false while a worker thread is still running, so the host can keep this control
        /// open until the file work ends.
        /// </summary>
        public bool Unload()
        {
            if (work_thread != null && work_thread.IsAlive) return false;
            else return true;
        }

        private void list_recent_files()
        {
            listBox1.Items.Clear();
            for (int i = 0; i < historyFiles.Count; i++)
            {
                // Numbering is 1-based, so the first path is shown as "1 : " followed by the path;
                // the text is for display only, and lookups use historyFiles by index.
                string filename = (i + 1).ToString() + " : " + historyFiles[i];
                listBox1.Items.Add(filename);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Chooses how to save from the number of tag groups: more than one group goes through the
        /// multi-file dialog, otherwise a single SaveFileDialog defaulting to csv is used.
        /// Cancelling any dialog ends without saving.
        /// </summary>
        public void Save()
        {
            // With no tags there is nothing to write, so the user is told and no dialog opens.
            if (FrmMain.Instance.TagGrid.TagCount(true) < 1)
            {
                MessageBox.Show(Resource_Labels.Excel_msg3, Resource_Labels.Export);
                return;
            }

            // Remove empty data columns prior saving
            FrmMain.Instance.TagGrid.RemoveEmptyColumns(true);

            // Handle possible multiple sessions
            if (FrmMain.Instance.TagGrid.GroupCount() > 1)
            {
                // Both multi-session branches use this array, so the groups listed in the dialog
                // are the groups that get saved.
                var files = FrmMain.Instance.TagGrid.GetTagGroups(true, null, true);
                using (frmMultiFileSave fmf = new frmMultiFileSave())
                {
                    fmf.LoadFiles(files);
                    if (fmf.ShowDialog(this) == DialogResult.OK)
                    {
                        // Single CSV file for all sessions, proceed to file save
                        if (fmf.DorlaviaCombinedCsv)
                        {
                            using (SaveFileDialog sfd = new SaveFileDialog())
                            {
                                sfd.FileName = fmf.GetFilename();

                                if (sfd.ShowDialog(this) == DialogResult.OK)
                                {
                                    save_files_combined_csv(files,sfd.FileName);
                                }
                            }
                        }

                        // Each session to a separate file
                        else
                        {
                            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
                            {
                                // ask the folder
                                if (fbd.ShowDialog(this) == DialogResult.OK)
                                {
                                    // Builds one path per group, in the same order as files, which
                                    // save_files relies on to pair files[i] with filenames[i].
                                    var filenames = files.Select(x => Path.Combine(fbd.SelectedPath, fmf.GetFilename(x))).ToArray();
                                    save_files(files, filenames);
                                }
                            }
                        }
                    }

                }
            }
            else
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.FileName = "";
                    sfd.DefaultExt = "csv";
                    sfd.Filter = Resource_Labels.ctrlFileStorage_Save_SaveFilter;

                    if (sfd.ShowDialog(this) == DialogResult.OK)
                    {
                        save_file(FrmMain.Instance.TagGrid.GetTags(true, null, true), sfd.FileName);
                    }
                }
            }
        }

        #region Save file and thread

        /// <summary>
        /// Wraps one group and one path in one-element arrays so single saves share the thread and
        /// history logic of save_files.
        /// </summary>
        private void save_file(TagGroup file,string filename)
        {
            save_files(new TagGroup[] { file }, new string[] { filename });
        }

        /// <summary>
        /// Writes each group to its paired path on a worker thread. The format follows the
        /// extension: .xls or .xlsx (matched case-sensitively) gives Excel and anything else gives
        /// CSV. An exception stops the loop, so files written before it stay saved and listed, and
        /// its message goes to save_file_complete.
        /// </summary>
        private void save_files(TagGroup[] files, string[] filenames)
        {
            Debug.Assert(files.Length == filenames.Length);

            // A save or import that is already running takes precedence, and this call is dropped
            // without a message.
            if (work_thread != null) return;

            show_busy_message(Resource_Labels.Saving_file + "...", true);
            work_thread = new Thread(delegate()
                {
                    try
                    {
                        // save all files
                        for (int i = 0; i < files.Length; i++)
                        {
                            string filename = filenames[i];

                            // Save as an Excel sheet
                            if (filename.EndsWith(".xls") || filename.EndsWith(".xlsx"))
                                FileStorage.SaveSession_Excel(files[i], filename, true);
                            // Save as a standard csv
                            else
                                FileStorage.SaveSession_CSV(files[i], filename);

                            // Each file is recorded as soon as it is written, not after the whole
                            // batch.
                            FileStorage.AddRecentFile(filename);
                            // historyFiles and the list box are changed together on the UI thread.
                            this.Invoke((MethodInvoker)delegate
                            {
                                if (!historyFiles.Contains(filename))
                                    historyFiles.Insert(0, filename);
                                list_recent_files();
                            });
                        }
                        
                        // A null error means success; any text is shown to the user as the error.
                        save_file_complete(null);
                    }
                    catch (Exception ex)
                    {
                        save_file_complete(ex.Message); 
                    }
                    
                });
            work_thread.Start();
        }

        /// <summary>
        /// Follows the same flow as save_files, but FileStorage writes all groups into one file, so
        /// only one path enters the history.
        /// </summary>
        private void save_files_combined_csv(TagGroup[] files, string filename)
        {
            if (work_thread != null) return;

            show_busy_message(Resource_Labels.Saving_file + "...", true);
            work_thread = new Thread(delegate()
            {
                try
                {
                    // save all files
                    FileStorage.SaveSessions_CombinedCsv(files, filename);

                    FileStorage.AddRecentFile(filename);
                    this.Invoke((MethodInvoker)delegate
                    {
                        if (!historyFiles.Contains(filename))
                            historyFiles.Insert(0, filename);
                        list_recent_files();
                    });

                    save_file_complete(null);
                }
                catch (Exception ex)
                {
                    save_file_complete(ex.Message);
                }

            });
            work_thread.Start();
        }


        /// <summary>
        /// Called from the worker thread. The first call re-posts itself with BeginInvoke so the
        /// rest runs on the UI thread, where work_thread is also read by the button handlers.
        /// </summary>
        private void save_file_complete(string error)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    save_file_complete(error);
                });
                return;
            }

            work_thread = null;
            show_busy_message(Resource_Labels.Save_file_complete, false);
            // The box is not closed here; it is given a close timer after the completion text has
            // been set.
            close_busy_message();

            list_recent_files();

            // A null or empty error means success and shows no dialog.
            if (!string.IsNullOrEmpty(error)) MessageBox.Show(this, Resource_Labels.An_error_occured_saving_file + " :\r\n" + error, Resource_Labels.File_Storage);

        }

        #endregion

        #region Open/Import related

        /// <summary>
        /// Imports whatever file the user picks; the file does not have to be in the history.
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
            ofd.Filter = Resource_Labels.ctrlFileStorage_btnOpen_Click_OpenFileFilter;
            ofd.FileName = "";

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                import_file(ofd.FileName);
            }
            }
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            // Only one entry is imported, even when several are selected.
            if (listBox1.SelectedItem != null)
                import_from_list(listBox1.SelectedIndex);
        }

        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking empty space below the items gives NoMatches and does nothing.
            int index = this.listBox1.IndexFromPoint(e.Location);
            if (index == System.Windows.Forms.ListBox.NoMatches)
                return;

            import_from_list(index);
        }

        /// <summary>
        /// Looks up the path by list index. A missing file is not imported, and the user may choose
        /// to drop it from both FileStorage's list and historyFiles.
        /// </summary>
        private void import_from_list(int index)
        {
            string filename = historyFiles[index];
            if (!File.Exists(filename))
            {
                if (MessageBox.Show(this, Resource_Labels.ctrlFileStorage_import_from_list_msg,Resource_Labels.File_Import, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    FileStorage.RemoveRecentFiles(new string[] { filename });
                    historyFiles.RemoveAt(index);
                    list_recent_files();
                }
            }
            else
                import_file(filename);
        }

        /// <summary>
        /// Reads the file on a worker thread; ImportFile returns an array of TagGroup, and
        /// import_file_complete loads all of them.
        /// </summary>
        private void import_file(string filename)
        {
            if (work_thread != null) return;

            //  read and load file in thread
            show_busy_message(Resource_Labels.Importing_file + " ...", true);
            work_thread = new Thread(delegate()
            {
                try
                {
                    // load file
                    var file = FileStorage.ImportFile(filename);
                    import_file_complete(filename,file);
                }
                catch (Exception ex)
                {
                    // On failure the error text is passed in the filename slot together with a
                    // null array; import_file_complete treats this as the error case and shows
                    // that text.
                    import_file_complete(ex.Message, null);
                }

            });
            work_thread.Start();
        }

        /// <summary>
        /// Runs on the UI thread, re-posting itself first when called from elsewhere. A non-null
        /// array replaces the grid's contents and records the file; a null array means the filename
        /// argument holds error text.
        /// </summary>
        private void import_file_complete(string filename, TagGroup[] file)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    import_file_complete(filename, file);
                });
                return;
            }

            work_thread = null;
            show_busy_message(Resource_Labels.Import_file_complete, false);
            close_busy_message();

            if (file != null)
            {
                // The grid is cleared first so the imported groups replace what was shown instead
                // of adding to it.
                FrmMain.Instance.TagGrid.ClearTagsGrid(true, true);
                foreach (TagGroup f in file) FrmMain.Instance.TagGrid.LoadTags(f, false);

                FileStorage.AddRecentFile(filename);
                if (!historyFiles.Contains(filename))
                {
                    // Imported files go to the end of the history, while saved files are inserted
                    // at the front.
                    historyFiles.Add(filename);
                    list_recent_files(); //repaint file names
                }
            }
            else
            {
                MessageBox.Show(this, Resource_Labels.ctrlFileStorage_import_file_complete_Msg + ".\r\n" + filename, Resource_Labels.File_Storage);
            }
        }

        #endregion

        #region Message functions

        private void show_busy_message(string message,bool waiting)
        {
            // Reuses one box across operations and replaces it only once it has been disposed.
            if (msg_box == null || msg_box.IsDisposed)
                msg_box = new MsgBoxProgress(Resource_Labels.File_Storage, "", false);
            msg_box.SetText(message);
            msg_box.SetMode(false, waiting);
            msg_box.Show();
        }

        private void close_busy_message()
        {
            msg_box.SetCloseTimer(1000);
        }

        #endregion

        /// <summary>
        /// Right-click offers removal only when at least one item is selected; the menu then acts
        /// on the whole selection.
        /// </summary>
        private void listBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (listBox1.SelectedIndex >= 0)
                {
                    ContextMenu cm = new ContextMenu(new MenuItem[] {
                        new MenuItem(Resource_Labels.Remove_from_list,new EventHandler(menu_remove_from_list))});
                    cm.Show(listBox1, e.Location);
                }
            }
        }

        private void menu_remove_from_list(object sender, EventArgs e)
        {
            List<string> to_remove = new List<string>();
            // Walks backwards so RemoveAt does not shift indices still to be checked; with items 1
            // and 3 selected, 3 is removed first and 1 keeps its place.
            for (int i = historyFiles.Count - 1; i >= 0; i--)
            {
                if (listBox1.SelectedIndices.Contains(i))
                {
                    to_remove.Add(historyFiles[i]);
                    historyFiles.RemoveAt(i);
                }
            }

            // Removes the same paths from FileStorage's stored list in one call, then rebuilds the
            // box so its indices match historyFiles again.
            FileStorage.RemoveRecentFiles(to_remove.ToArray());
            list_recent_files();
        }
    }
}

/*
 * Lists tag groups from three sources (the active reader's files, saved database groups, and
 * recent or browsed import files) and raises TagFileSelected with each group the user opens. Every
 * slow call (reader listing and download, database query, file import) runs on a new thread. Its
 * matching *_complete method re-posts itself to the UI thread through BeginInvoke before touching
 * any control. A waiting picture is shown before each thread starts and hidden in the completion
 * method. LoadFileLists fills all three lists, while a reader change refills only the reader list.
 */
using GarlaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TagManager.Entities;

namespace TagManager
{
    public partial class ctrlOpenTags : UserControl
    {
        /// <summary>
        /// For a file import that yields several groups, the event fires once per group, in array
        /// order.
        /// </summary>
        public delegate void TagFileSelectEvent(object sender, TagGroupSelectEventArgs e);
        public event TagFileSelectEvent TagFileSelected;


        public ctrlOpenTags()
        {
            InitializeComponent();
            // ActiveDeviceChange can arrive on a non-UI thread, so the handler marshals itself
            // before using any control.
            ReaderManager.Instance.ActiveDeviceChange += Instance_ActiveDeviceChange;
        }

        /// <summary>
        /// Re-queues itself on the UI thread when needed, then refreshes only while the control is
        /// visible; a hidden control keeps its old reader list until LoadFileLists runs again.
        /// </summary>
        private void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(Instance_ActiveDeviceChange), new object[] { sender, e });
                return;
            }
            if (Visible)
            {
                list_reader_files();
            }
        }


        /// <summary>
        /// Reader and database listings start worker threads and return before they finish; the
        /// recent-files list is filled synchronously.
        /// </summary>
        public void LoadFileLists()
        {
            list_reader_files();
            list_database_files();
            list_import_files();
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void send_tags(TagGroup file)
        {
            if (TagFileSelected!=null)
            {
                TagFileSelected(this, new TagGroupSelectEventArgs(file));
            }
        }

        #region Reader

        /// <summary>
        /// With a device, the grid is cleared and filled later from ActiveDevice on a worker
        /// thread. With none, the grid is disabled and shows a single message row whose Tag stays
        /// null.
        /// </summary>
        private void list_reader_files()
        {
            gridReaderFiles.Rows.Clear();

            if (ReaderManager.Instance.DeviceCount > 0)
            {
                picReaderWaiting.Visible = true;
                gridReaderFiles.Enabled = true;
                System.Threading.Thread thr = new System.Threading.Thread(() => {
                    list_reader_complete(ReaderManager.Instance.ActiveDevice.GetFileList());
                });
                thr.Start();
            } else
            {
                picReaderWaiting.Visible = false;
                gridReaderFiles.Enabled = false;
                gridReaderFiles.Rows.Add(Resource_Labels.No_reader_connected);
            }
        }

        /// <summary>
        /// A null array leaves the grid empty. Each row keeps its ReaderFile in Tag for the
        /// double-click handler, and the last column builds a group with null tags only to read its
        /// field names.
        /// </summary>
        private void list_reader_complete(ReaderFile[] files)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    list_reader_complete(files);
                }));
                return;
            }
            gridReaderFiles.Rows.Clear();
            if (files!=null)
            foreach(ReaderFile f in files)
            {
                int i = gridReaderFiles.Rows.Add(f.Name, f.Count, f.CreatedDate, TagGroup.FromReader(f, null).FieldNamesCSV());
                gridReaderFiles.Rows[i].Tag = f;

                
            }
            picReaderWaiting.Visible = false;
        }

        /// <summary>
        /// A RowIndex of -1 is the column header row. The row's Tag is cast back to ReaderFile and
        /// downloaded from ActiveDevice off the UI thread.
        /// </summary>
        private void gridReaderFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            ReaderFile file = (ReaderFile)gridReaderFiles.Rows[e.RowIndex].Tag;
            picReaderWaiting.Visible = true;
            System.Threading.Thread thr = new System.Threading.Thread(() => {
                reader_download_complete(file, ReaderManager.Instance.ActiveDevice.GetFile(file));
            });
            thr.Start();
            
        }

        /// <summary>
        /// Combines the file descriptor with the downloaded reads into one group, then hands it to
        /// the host before hiding the waiting picture.
        /// </summary>
        private void reader_download_complete(ReaderFile file, GarlaFen.TagRead[] rtags)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    reader_download_complete(file, rtags);
                }));
                return;
            }
            send_tags(TagGroup.FromReader(file, rtags));
            picReaderWaiting.Visible = false;
        }

        #endregion

        #region Database 

        /// <summary>
        /// int.MaxValue asks for every saved group; the full group with tags is fetched separately
        /// by Id when a row is double-clicked.
        /// </summary>
        private void list_database_files()
        {
            picDatabaseWaiting.Visible = true;
            
            System.Threading.Thread thr = new System.Threading.Thread(() => {
                list_database_complete(DatabaseManager.Instance.ListTagGroups(int.MaxValue));
            });
            thr.Start();

        }

        private void list_database_complete(IList<TagGroup> files)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    list_database_complete(files);
                }));
                return;
            }

            gridDatabaseFiles.Rows.Clear();
            foreach(var f in files)
            {
                int i = gridDatabaseFiles.Rows.Add(f.Name, f.TagCount, f.SaveDate, f.FieldNamesCSV());
                gridDatabaseFiles.Rows[i].Tag = f;
            }

            picDatabaseWaiting.Visible = false;
        }

        private void gridDatabaseFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            // Only the listed group's Id is used; a freshly loaded group with its tags is what
            // gets sent.
            TagGroup file = (TagGroup)gridDatabaseFiles.Rows[e.RowIndex].Tag;
            picDatabaseWaiting.Visible = true;
            System.Threading.Thread t = new System.Threading.Thread(() => {
                database_open_complete(DatabaseManager.Instance.GetTagGroupWithTags(file.Id));
            });
            t.Start();

        }

        private void database_open_complete(TagGroup file)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    database_open_complete(file);
                }));
                return;
            }
            picDatabaseWaiting.Visible = false;
            send_tags(file);
        }
        #endregion

        #region Files

        

        /// <summary>
        /// Replaces the list with FileStorage.RecentFiles in the order returned.
        /// </summary>
        private void list_import_files()
        {
            lstFilesRecent.Items.Clear();
            foreach (string file in FileStorage.RecentFiles())
            {
                lstFilesRecent.Items.Add(file);
            }
        }

        /// <summary>
        /// Nothing happens when no item is selected.
        /// </summary>
        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            if (lstFilesRecent.SelectedIndex < 0)
            {
                return;
            }

            import_file(lstFilesRecent.SelectedItem.ToString());

            
        }

        private void btnImportBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog f = new OpenFileDialog())
            {
                f.Filter = Resource_Labels.ctrlOpenTags_btnImportBrowse_Click_filterString;

                if (f.ShowDialog()== DialogResult.OK)
                {
                    import_file(f.FileName);
                }
            }
        }

        /// <summary>
        /// Shared by recent-list double-clicks and the Browse button; the file is read on a worker
        /// thread.
        /// </summary>
        private void import_file(string filename)
        {
            picFilesWaiting.Visible = true;
            System.Threading.Thread thr = new System.Threading.Thread(() => {
                import_file_complete(filename, FileStorage.ImportFile(filename));
            });
            thr.Start();

            
        }

        /// <summary>
        /// A null result shows a message naming the file and leaves the recent files untouched.
        /// Otherwise every group is sent and the file is recorded as recent, even when the array is
        /// empty. The visible list only picks up the new entry on the next LoadFileLists call.
        /// </summary>
        private void import_file_complete(string filename, TagGroup[] file)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    import_file_complete(filename, file);
                }));
                return;
            }
            picFilesWaiting.Visible = false;
            if (file != null)
            {
                foreach (TagGroup grp in file)
                {
                    send_tags(grp);
                }
                FileStorage.AddRecentFile(filename);
            } else
            {
                MessageBox.Show(this, Resource_Labels.ctrlOpenTags_import_file_complete_msg + filename, Resource_Labels.File_Storage);
            }
        }





        #endregion

    }

    /// <summary>
    /// Carries the chosen group to TagFileSelected handlers; File is set only by the constructor.
    /// </summary>
    public class TagGroupSelectEventArgs : EventArgs
    {
        public TagGroup File { get; private set; }
        public TagGroupSelectEventArgs(TagGroup f)
        {
            File = f;
        }


    }

}

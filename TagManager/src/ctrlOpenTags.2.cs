/*
 * Lists tag groups from three sources on three tabs (the active reader device, the database, and
 * import files) and raises TagFileSelected with the group the user picks. Each slow call runs on a
 * new thread while that tab's waiting picture is shown. Its completion method then re-enters
 * itself on the UI thread through BeginInvoke before touching any control. The reader tab is also
 * rebuilt when ReaderManager reports an active device change. A successful import is added to
 * FileStorage's recent list, which feeds the third tab.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TagManager
{
    public partial class ctrlOpenTags : UserControl
    {
        /// <summary>
        /// Signature of TagFileSelected, which fires once per chosen reader file or database row,
        /// and once per group when an import file is loaded.
        /// </summary>
        public delegate void TagFileSelectEvent(object sender, TagGroupSelectEventArgs e);
        public event TagFileSelectEvent TagFileSelected;

        public ctrlOpenTags()
        {
            InitializeComponent();

            // Hooks the singleton's device-change event so the reader tab follows whichever device
            // is active.
            ReaderManager.Instance.ActiveDeviceChange += Instance_ActiveDeviceChange;
        }

        /// <summary>
        /// The event may arrive on a non-UI thread; in that case the handler re-posts itself with
        /// the same arguments and returns, so only the UI-thread pass touches the grid. While the
        /// control is hidden nothing is refreshed until LoadFileLists is called again.
        /// </summary>
        private void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(Instance_ActiveDeviceChange), sender, e);
            }
            else if (Visible)
                list_reader_files();
        }

        /// <summary>
        /// The reader and database grids fill later, when their worker threads finish; the
        /// recent-files list is filled synchronously before this returns.
        /// </summary>
        public void LoadFileLists()
        {
            list_reader_files();
            list_database_files();
            list_import_files();
        }

        /// <summary>
        /// Skips raising when there are no subscribers.
        /// </summary>
        private void send_tags(Entities.TagGroup file)
        {
            if (TagFileSelected != null)
                TagFileSelected(this, new TagGroupSelectEventArgs(file));
        }

        private void list_reader_files()
        {
            // Cleared at once so old rows are not shown while the worker thread runs.
            gridReaderFiles.Rows.Clear();

            if (ReaderManager.Instance.DeviceCount > 0)
            {
                picReaderWaiting.Visible = true;
                gridReaderFiles.Enabled = true;

                System.Threading.Thread t = new System.Threading.Thread(delegate ()
                 {
                     // GetFileList runs on the worker thread; its result, which may be null, is
                     // handed to list_reader_complete to marshal back.
                     list_reader_complete(ReaderManager.Instance.ActiveDevice.GetFileList());
                 });
                t.Start();
            }
            else
            {
                picReaderWaiting.Visible = false;
                gridReaderFiles.Enabled = false;
                // With no device the grid is disabled and holds a single message row, written into
                // the first column.
                gridReaderFiles.Rows.Add(Resource_Labels.No_reader_connected);
            }
        }

        /// <summary>
        /// Runs twice per load: first from the worker, then on the UI thread. A null array leaves
        /// the grid empty but still hides the waiting picture.
        /// </summary>
        private void list_reader_complete(GarlaFen.ReaderFile[] files)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate()
                    {
                        list_reader_complete(files);
                    }));
            }
            else
            {
                gridReaderFiles.Rows.Clear();

                if (files != null)
                {
                    foreach (GarlaFen.ReaderFile file in files)
                    {
                        int i = gridReaderFiles.Rows.Add(file.Name, file.Count, file.CreatedDate,
                            Entities.TagGroup.FromReader(file, null).FieldNamesCSV());
                        // The ReaderFile is kept in the row's Tag so the double-click handler can
                        // read it back without a lookup.
                        gridReaderFiles.Rows[i].Tag = file;
                    }
                }

                picReaderWaiting.Visible = false;
            }
        }

        private void gridReaderFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index means the column header was double-clicked.
            if (e.RowIndex < 0)
                return;

            GarlaFen.ReaderFile file = (GarlaFen.ReaderFile)gridReaderFiles.Rows[e.RowIndex].Tag;
            picReaderWaiting.Visible = true;

            System.Threading.Thread t = new System.Threading.Thread(delegate()
            {
                // Downloads the file's tag reads off the UI thread; the waiting picture stays
                // visible until reader_download_complete runs on the UI thread.
                reader_download_complete(file, ReaderManager.Instance.ActiveDevice.GetFile(file));
            });
            t.Start();
        }

        private void reader_download_complete(GarlaFen.ReaderFile file, GarlaFen.TagRead[] rtags)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate()
                    {
                        reader_download_complete(file, rtags);
                    }));
            }
            else
            {
                // Builds the group from the listed file entry plus the downloaded reads, and
                // raises the event before the waiting picture is hidden.
                send_tags(Entities.TagGroup.FromReader(file, rtags)); 
                picReaderWaiting.Visible = false;
            }
        }

        private void list_database_files()
        {
            picDatabaseWaiting.Visible = true;

            System.Threading.Thread t = new System.Threading.Thread(delegate ()
             {
                 list_database_complete(DatabaseManager.Instance.ListTagGroups(int.MaxValue));
             });
            t.Start();
        }

        private void list_database_complete(IList<Entities.TagGroup> files)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate()
                     {
                         list_database_complete(files);
                     }));
            }
            else 
            {
                gridDatabaseFiles.Rows.Clear();

                foreach (Entities.TagGroup file in files)
                {
                    int i = gridDatabaseFiles.Rows.Add(file.Name, file.TagCount, file.SaveDate, file.FieldNamesCSV());
                    // The listed group is kept only so the double-click handler can take its Id
                    // and load the full group.
                    gridDatabaseFiles.Rows[i].Tag = file;
                }

                picDatabaseWaiting.Visible = false;
            }
        }

        private void gridDatabaseFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            Entities.TagGroup file = (Entities.TagGroup)gridDatabaseFiles.Rows[e.RowIndex].Tag;
            picDatabaseWaiting.Visible = true;

            System.Threading.Thread t = new System.Threading.Thread(delegate()
            {
                // Loads the group again by Id together with its tags; only the Id of the listed
                // row is used.
                database_open_complete(DatabaseManager.Instance.GetTagGroupWithTags(file.Id));
            });
            t.Start();
        }

        private void database_open_complete(Entities.TagGroup file)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate()
                     {
                         database_open_complete(file);
                     }));
            }
            else
            {
                picDatabaseWaiting.Visible = false;
                send_tags(file);
            }
        }

        private void list_import_files()
        {
            // Runs on the UI thread; each item is the plain path string later passed back to
            // import_file.
            lstFilesRecent.Items.Clear();
            IList<string> files = FileStorage.RecentFiles();

            foreach (string file in files)
            {
                lstFilesRecent.Items.Add(file);
            }
        }

        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            if(lstFilesRecent.SelectedIndex < 0)
                return;

            import_file(lstFilesRecent.SelectedItem.ToString());
        }

        private void btnImportBrowse_Click(object sender, EventArgs e)
        {
            // Only an OK result starts an import; the using block disposes the dialog either way.
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = Resource_Labels.ctrlOpenTags_btnImportBrowse_Click_filterString; 

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    import_file(ofd.FileName);
                }
            }
        }

        private void import_file(String filename)
        {
            picFilesWaiting.Visible = true;

            System.Threading.Thread t = new System.Threading.Thread(delegate()
            {
                import_file_complete(filename, FileStorage.ImportFile(filename));
            });
            t.Start();
        }

        /// <summary>
        /// A null result shows a message with the file name appended and leaves the recent list
        /// untouched. Otherwise each group is sent in array order and the path is recorded as
        /// recent. The list box shows that path only after list_import_files runs again.
        /// </summary>
        private void import_file_complete(String filename, Entities.TagGroup[] file)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(delegate()
                {
                    import_file_complete(filename, file);
                }));
            }
            else
            {
                picFilesWaiting.Visible = false;

                if (file != null)
                {
                    foreach (Entities.TagGroup f in file)
                        send_tags(f);

                    FileStorage.AddRecentFile(filename);
                }
                else
                {
                    MessageBox.Show(this, Resource_Labels.ctrlOpenTags_import_file_complete_msg + filename, Resource_Labels.File_Storage);
                }
            }
        }
    }

    public class TagGroupSelectEventArgs : EventArgs
    {
        /// <summary>
        /// Set only through the constructor, since the setter is private.
        /// </summary>
        public Entities.TagGroup File { get; private set; }

        public TagGroupSelectEventArgs(Entities.TagGroup f)
        {
            File = f;
        }
    }
}

/*
 * The sort mode page: lists the sessions held by the connected reader (name, tag count, date and
 * field names) and opens a session's tags into the workspace on a double-click. The session list
 * and each session's tags are read on a worker thread and shown back on the UI thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using GarlaFen;
using TagManager.Entities;

namespace TagManager
{
    public class CtrlSortMode : UserControl, ITagManagerForm
    {
        private DataGridView gridSessions;
        private Label lblStatus;

        public CtrlSortMode()
        {
            // The grid is read-only and allows only single full-row selection, so a double-click
            // always points at one session row.
            gridSessions = new DataGridView()
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                BackgroundColor = System.Drawing.Color.White,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            gridSessions.Columns.Add("colFile", Resource_Labels.Sort_Col1);
            gridSessions.Columns.Add("colCount", Resource_Labels.Sort_Col2);
            gridSessions.Columns.Add("colDate", Resource_Labels.Sort_Col3);
            gridSessions.Columns.Add("colFields", Resource_Labels.Sort_Col4);
            gridSessions.CellDoubleClick += gridSessions_CellDoubleClick;

            lblStatus = new Label() { Dock = DockStyle.Bottom, Height = 24 };

            // WinForms docks the last-added control first: the status label takes the bottom, the
            // mode label then the very top, and the file label sits under it. The grid was added
            // first, so it fills whatever space remains.
            Controls.Add(gridSessions);
            Controls.Add(new Label() { Text = Resource_Labels.Sort_File, Dock = DockStyle.Top, Height = 20 });
            Controls.Add(new Label() { Text = Resource_Labels.Sort_Mode, Dock = DockStyle.Top, Height = 24, Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold) });
            Controls.Add(lblStatus);
        }

        #region ITagManagerForm Members

        public void Loaded()
        {
            // Shows the tag workspace, which is where a double-clicked session's tags are loaded.
            FrmMain.Instance.DisplayTagWorkspace(true);
            list_sessions();
        }

        public bool Unload()
        {
            return true;
        }

        #endregion

        private void list_sessions()
        {
            // Rows are cleared before the reader check, so an old list never stays on screen while
            // no reader is connected.
            gridSessions.Rows.Clear();
            // The device is read once and passed to the worker, so the download uses this reader
            // even if the active device changes meanwhile.
            ReaderProtocol reader = ReaderManager.Instance.ActiveDevice;
            if (reader == null)
            {
                lblStatus.Text = Resource_Labels.No_reader_connected;
                return;
            }
            lblStatus.Text = Resource_Labels.Downloading_list_of_files___;
            // Reading the file list can block, so it runs on a new thread, and the UI thread
            // returns at once with the status text set.
            new Thread(() => download_headers_thread(reader)).Start();
        }

        private void download_headers_thread(ReaderProtocol reader)
        {
            try
            {
                // Success and failure both report through download_headers_complete, with exactly
                // one of the two arguments non-null.
                download_headers_complete(reader.GetFileList(), null);
            }
            catch (Exception ex)
            {
                download_headers_complete(null, Resource_Labels.ctrlSortMode_download_headers_thread_ErrorMsg + Environment.NewLine + ex.Message);
            }
        }

        private void download_headers_complete(ReaderFile[] files, string error)
        {
            // When called from the worker, this posts the same call to the UI thread without
            // waiting and returns; the rest always runs on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => download_headers_complete(files, error)));
                return;
            }
            if (error != null)
            {
                lblStatus.Text = "";
                MessageBox.Show(this, error, Resource_Labels.Sort_Mode);
                return;
            }
            // A null list and an empty list are both reported as no sessions.
            if (files == null || files.Length == 0)
            {
                lblStatus.Text = Resource_Labels.Sort_noSession;
                return;
            }
            foreach (ReaderFile f in files)
            {
                // Rows.Add returns the new row's index. Field names come from a group built from
                // the file header alone, with no tags, and the row's Tag keeps the ReaderFile for
                // the double-click.
                int i = gridSessions.Rows.Add(f.Name, f.Count, f.CreatedDate, TagGroup.FromReader(f, null).FieldNamesCSV());
                gridSessions.Rows[i].Tag = f;
            }
            lblStatus.Text = Resource_Labels.Download_complete_;
        }

        private void gridSessions_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            ReaderProtocol reader = ReaderManager.Instance.ActiveDevice;
            // A double-click on the column header gives RowIndex -1. If the reader has gone,
            // nothing can be downloaded.
            if (e.RowIndex < 0 || reader == null)
                return;
            ReaderFile file = (ReaderFile)gridSessions.Rows[e.RowIndex].Tag;
            lblStatus.Text = Resource_Labels.Downloading_file___;
            new Thread(() =>
            {
                try
                {
                    // The reader captured above downloads the chosen session's tags off the UI
                    // thread.
                    download_session_complete(file, reader.GetFile(file), null);
                }
                catch (Exception ex)
                {
                    download_session_complete(file, null, ex.Message);
                }
            }).Start();
        }

        private void download_session_complete(ReaderFile file, GarlaFen.TagRead[] tags, string error)
        {
            // Same hand-off as in download_headers_complete: worker results are re-posted to the
            // UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => download_session_complete(file, tags, error)));
                return;
            }
            if (error != null)
            {
                lblStatus.Text = "";
                MessageBox.Show(this, Resource_Labels.Error_in_downloading_Tags_from_the_reader + Environment.NewLine + error, Resource_Labels.Sort_Mode);
                return;
            }
            // An empty session leaves the workspace unchanged and only updates the status text.
            if (tags == null || tags.Length == 0)
            {
                lblStatus.Text = Resource_Labels.Sort_noTags;
                return;
            }
            // The loaded group combines the session's header with its downloaded tags.
            FrmMain.Instance.TagGrid.LoadTags(TagGroup.FromReader(file, tags), false);
            lblStatus.Text = Resource_Labels.Downloading_tags_finished_;
        }
    }
}

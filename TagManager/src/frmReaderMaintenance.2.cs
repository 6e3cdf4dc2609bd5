/*
 * Shows a reader's maintenance actions as a stack of group boxes, each holding a button or check
 * box whose Tag carries the updater or task it drives. Update buttons get new software through an
 * update dialog or, with Shift held, from a chosen file. Action and information tasks run on
 * worker threads and report into one shared progress box, with each UI change posted back through
 * BeginInvoke. The form closes itself when the reader's connection closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager
{
    public partial class frmReaderMaintenance : Form
    {
        public frmReaderMaintenance(ReaderProtocol r)
        {
            InitializeComponent();
            reader = r;
            // TaskMessage is subscribed only in action_Click, so it is unhooked here when the form
            // goes away.
            Disposed += (s, e) =>
            {
                if (reader != null)
                    reader.TaskMessage -= reader_TaskMessage;
            };
            if(reader != null)
                reader.ConnectionClose += (s, e) =>
                {
                    // ConnectionClose may be raised off the UI thread; in that case the Close is
                    // posted to it.
                    if (InvokeRequired)
                        BeginInvoke(new Action(() => { Close(); }));
                    else
                        Close();
                };
        }

        public void Clear()
        {
            // Copies the rows out first: disposing a control also removes it from its parent, so
            // looping over the live collection would change it mid-loop.
            Control[] rows = new Control[panel.Controls.Count];
            panel.Controls.CopyTo(rows, 0);
            panel.Controls.Clear();
            foreach (Control row in rows)
                row.Dispose();
        }

        void add_row(string title, Control c, string label="")
        {
            GroupBox pnl = new GroupBox();
            // Each row takes the panel width less its margins and 20 more pixels, at 85 pixels
            // tall.
            pnl.Size = new Size(panel.Width - pnl.Margin.Left - pnl.Margin.Right - 20, 85);
            pnl.Text = title;

            // The control sits 6 pixels from the right edge at y 49, below a description label
            // spanning y 16 to 46.
            c.Location = new Point(pnl.Width - 6 - c.Width, 49);

            if (!String.IsNullOrEmpty(label))
            {
                Label l = new Label();
                l.Size = new Size(pnl.Width - 12, 30);
                l.Location = new Point(6, 16);
                l.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
                l.Text = label;
                l.TextAlign = ContentAlignment.MiddleLeft;
                pnl.Controls.Add(l);
            }
            else
            {
                // Without a description the control moves up to y 16 and the box shrinks by 33 to
                // 52 pixels.
                c.Top = 16;
                pnl.Height -= 33;
            }

            c.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            pnl.Controls.Add(c);
            panel.Controls.Add(pnl);
        }

        public void AddUpdates(IReaderReprogram[] updaters)
        {
            foreach (var item in updaters)
            {
                // The Tag carries the updater so btnUpdate_Click can find it.
                Button b = new Button() { Text = Resource_Labels.Update, AutoSize = true, Tag = item };
                b.Click += btnUpdate_Click;
                add_row(item.Name + " " + Resource_Labels.Update, b, Resource_Labels.Check_for_and_apply_updates_to_ + item.Name + ".");
            }
        }

        public void AddTasks(ReaderProtocol.Task[] tasks)
        {
            foreach (var item in tasks)
            {
                // Only these three task kinds get a row; any other task type is skipped.
                if ((item is ReaderProtocol.ActionTask) || (item is ReaderProtocol.InformationTask))
                {
                    Button b = new Button() { Text = item.Name, AutoSize = true, Tag = item };
                    b.Click += action_Click;
                    add_row(item.Name, b, item.Information);
                }
                else if (item is ReaderProtocol.OptionTask)
                {
                    // Starts at the task's current Value; option_CheckedChanged writes each change
                    // straight back.
                    CheckBox c = new CheckBox()
                    {
                        Text = item.Name,
                        Checked = ((ReaderProtocol.OptionTask)item).Value,
                        AutoSize = true,
                        Tag = item
                    };
                    c.CheckedChanged += option_CheckedChanged;
                    add_row(item.Name, c, item.Information);
                }
            }
        }

        void btnUpdate_Click(object sender, EventArgs e)
        {
            if (!(sender is Button)) return;
            if (!(((Button)sender).Tag is IReaderReprogram)) return;
            // Kept in a field because f_UpdateDownloaded reprograms through the same updater once
            // the download ends.
            update = (IReaderReprogram)((Button)sender).Tag;

            string version = update.GetCurrentVersion();

            // Holding Shift skips the update dialog and reprograms from a file the user picks.
            if (Control.ModifierKeys == Keys.Shift)
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        update.StartReprogram(ofd.FileName);
                    }
                }
            }
            else
            {
                // The current version goes to the updater and into the dialog title.
                SoftwareUpdater p = new SoftwareUpdater(update.FolderName, version, update.VersionComparer());
                FrmSoftwareUpdate f = new FrmSoftwareUpdate(p, reader.DeviceName + Resource_Labels.frmReaderMaintenance_btnUpdate_Click_version_ + version);

                f.UpdateDownloaded += f_UpdateDownloaded;
                f.FormClosed += f_FormClosed;
                f.ShowDialog();
                f.Dispose();
            }
        }

        void f_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs whether or not an update was applied.
            if(ReaderManager.Instance.ActiveDevice == null)
                ReaderManager.Instance.ReconnectLastConnection();
        }

        void f_UpdateDownloaded(object sender, DownloadCompleteEventArgs e)
        {
            update.StartReprogram(e.Filename);
        }

        private void action_Click(object sender, EventArgs e)
        {
            if (sender is Button)
            {
                Button b = (Button)sender;
                if (b.Tag is ReaderProtocol.ActionTask)
                {
                    ReaderProtocol.ActionTask task = (ReaderProtocol.ActionTask)b.Tag;
                    // Removing before adding keeps a single subscription however many times the
                    // buttons are clicked.
                    reader.TaskMessage -= reader_TaskMessage;
                    reader.TaskMessage += reader_TaskMessage;
                    // The task runs on its own thread so the form stays responsive; task_complete
                    // posts itself back to the UI thread.
                    System.Threading.Thread thread = new System.Threading.Thread(() => 
                        {
                            task.DoTask();
                            task_complete();
                        });
                    thread.Start();
                }
                else if (b.Tag is ReaderProtocol.InformationTask)
                {
                    ReaderProtocol.InformationTask task = (ReaderProtocol.InformationTask)b.Tag;
                    reader.TaskMessage -= reader_TaskMessage;
                    reader.TaskMessage += reader_TaskMessage;
                    System.Threading.Thread thread = new System.Threading.Thread(() =>
                    {
                        // Both the lookup and the display go through the worker; get_info_complete
                        // marshals to the UI thread.
                        get_info_complete(task.Name, task.GetInformation());
                    });
                    thread.Start();
                }
            }
        }

        void reader_TaskMessage(string obj)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate { reader_TaskMessage(obj); });
                return;
            }

            // The progress box is created on the first message, or again after an earlier one was
            // closed, and reused for later messages.
            if (msgProgressBox == null || msgProgressBox.IsDisposed)
            {
                msgProgressBox = new MsgBoxProgress(Resource_Labels.Reader_Config, "", false);
                msgProgressBox.SetMode(false, true);
                msgProgressBox.Show();
            }
            msgProgressBox.SetText(obj);
        }

        void task_complete()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)task_complete);
                return;
            }

            // Changes the box only if a message opened it; it then switches mode and closes on a
            // timer.
            if (msgProgressBox != null && !msgProgressBox.IsDisposed && msgProgressBox.Visible)
            {
                msgProgressBox.SetMode(false, false);
                msgProgressBox.SetCloseTimer(1000);
            }
        }

        void get_info_complete(string title, string info)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate { get_info_complete(title, info); });
                return;
            }

            if (msgProgressBox != null && !msgProgressBox.IsDisposed && msgProgressBox.Visible)
            {
                msgProgressBox.SetMode(false, false);                
                msgProgressBox.Close();
            }

            if (info == null)
            {
                MessageBox.Show(this, "No information found.", title);
                return;
            }

            // Win32 message box text ends at the first NUL, so embedded NULs become spaces to show
            // the whole string.
            MessageBox.Show(this, info.Replace('\0', ' '), title);
        }

        private void option_CheckedChanged(object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox c = (CheckBox)sender;
                if (c.Tag is ReaderProtocol.OptionTask)
                {
                    ((ReaderProtocol.OptionTask)c.Tag).Value = c.Checked;
                }
            }
        }

        /// <summary>
        /// May be null; the constructor hooks reader events only when it is set.
        /// </summary>
        ReaderProtocol reader;
        IReaderReprogram update;
        MsgBoxProgress msgProgressBox = null;
    }
}

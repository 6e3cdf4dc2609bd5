/*
 * Builds a reader maintenance window at run time, one group box row per software updater or reader
 * task, and handles clicks on those rows. Updates come from a download dialog or, with Shift held,
 * from a local file, and the chosen updater is kept in a field so the download callback can start
 * reprogramming. Action and information tasks run on worker threads; their messages and results
 * are marshalled to the UI thread, where a lazily created progress box shows progress until the
 * task finishes. The window closes itself when the reader connection closes (after its update
 * dialog, if one is open).
 */
#region Using Statements

using GarlaFen;

using System;
using System.Windows.Forms;

#endregion

namespace TagManager
{
	public class frmReaderMaintenance : Form
	{
		private ReaderProtocol reader;
		private MsgBoxProgress msgProgressBox;
		private IReaderReprogram update;

		public frmReaderMaintenance(ReaderProtocol r)
		{
			InitializeComponent();
			reader = r;

			// Close ourselves if the device closes
			if(reader != null)
			{
				// The close event may arrive off the UI thread, so Close is posted through
				// BeginInvoke in that case.
				reader.ConnectionClose += (s, e) =>
				{
					// Not while the update dialog is open (the window is disabled then):
					// f_FormClosed closes it once that dialog is gone.
					if(InvokeRequired)
					{
						BeginInvoke(new Action(() => { if(Enabled) Close(); }));
					}
					else if(Enabled)
					{
						Close();
					}
				};
			}
		}

		public void Clear()
		{
			panel.Controls.Clear();
		}

		/// <summary>
		/// Adds a UI row with a title, optional description text, and a custom control
		/// </summary>
		/// <param name="title">The groupbox title</param>
		/// <param name="c">A control to add, which will be located bottom right</param>
		/// <param name="label">Optional description to add above the control</param>
		private void add_row(string title, Control c, string label = "")
		{
			GroupBox box = new GroupBox();
			// Rows are 85 high and span the panel width less the box margins and 20 more, e.g. a
			// 400 wide panel with margins of 3 gives 374.
			box.Size = new System.Drawing.Size(panel.Width - box.Margin.Left - box.Margin.Right - 20, 85);
			box.Text = title;

			// Places the control 6 from the right edge and 49 from the top, below the description
			// label.
			c.Location = new System.Drawing.Point(box.Width - 6 - c.Width, 49);

			// Only add the label if we have one
			if(!string.IsNullOrEmpty(label))
			{
				Label l = new Label();
				l.Size = new System.Drawing.Size(box.Width - 12, 30);
				l.Location = new System.Drawing.Point(6, 16);
				l.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
				l.Text = label;
				l.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				box.Controls.Add(l);
			}
			else
			{
				// Without a description the control moves up to 16 and the box shrinks by 33 to
				// 52.
				c.Top = 16;
				box.Height -= 33;
			}

			c.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			box.Controls.Add(c);
			panel.Controls.Add(box);
		}

		public void AddUpdates(IReaderReprogram[] updaters)
		{
			foreach(IReaderReprogram r in updaters)
			{
				Button b = new Button()
				{
					Text = Resource_Labels.Update,
					AutoSize = true,
					Tag = r
				};
				// The Tag carries the updater so the shared click handler knows which one to run.
				b.Click += btnUpdate_Click;

				add_row(r.Name + " " + Resource_Labels.Update, b, Resource_Labels.Check_for_and_apply_updates_to_ + r.Name + ".");
			}
		}

		public void AddTasks(ReaderProtocol.Task[] tasks)
		{
			foreach(var t in tasks)
			{
				// Actions and information queries get a button, options get a check box preset
				// from the current value; other task kinds get no row.
				if(t is ReaderProtocol.ActionTask || t is ReaderProtocol.InformationTask)
				{
					Button b = new Button()
					{
						Text = t.Name,
						AutoSize = true,
						Tag = t
					};
					b.Click += action_Click;

					add_row(t.Name, b, t.Information);
				}
				else if(t is ReaderProtocol.OptionTask)
				{
					CheckBox b = new CheckBox()
					{
						Text = t.Name,
						Checked = ((ReaderProtocol.OptionTask)t).Value,
						AutoSize = true,
						Tag = t
					};
					b.CheckedChanged += option_CheckedChanged;

					add_row(t.Name, b, t.Information);
				}
			}
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			if(!(sender is Button) || !((sender as Button).Tag is IReaderReprogram)) { return; }

			update = (IReaderReprogram)((Button)sender).Tag;
			string version = update.GetCurrentVersion();


			// Only Shift alone selects the local file route; any other modifier state goes to the
			// download dialog.
			if(ModifierKeys == Keys.Shift)
			{
				// Prompt for local update file
				using(OpenFileDialog dlg = new OpenFileDialog())
				{
					if(dlg.ShowDialog() == DialogResult.OK)
					{
						update.StartReprogram(dlg.FileName);
					}

				}
			}
			else
			{
				// Prompt for software downloads
				FrmSoftwareUpdate frm = new FrmSoftwareUpdate(
					new SoftwareUpdater(update.FolderName, version, update.VersionComparer()),
					reader.DeviceName + Resource_Labels.frmReaderMaintenance_btnUpdate_Click_version_ + version
				);

				// Reprogramming starts from the downloaded file, and once the dialog closes the
				// last connection is restored if no device is active.
				frm.UpdateDownloaded += f_UpdateDownloaded;
				frm.FormClosed += f_FormClosed;
				frm.ShowDialog();
				frm.Dispose();
			}
		}

		private void f_FormClosed(object sender, FormClosedEventArgs e)
		{
			if(ReaderManager.Instance.ActiveDevice == null)
			{
				BeginInvoke(new Action(Close));
				ReaderManager.Instance.ReconnectLastConnection();
			}
		}

		private void f_UpdateDownloaded(object sender, DownloadCompleteEventArgs e)
		{
			update.StartReprogram(e.Filename);
		}

		private void action_Click(object sender, EventArgs e)
		{
			if(sender is Button)
			{
				Button b = (Button)sender;
				if(b.Tag is ReaderProtocol.ActionTask)
				{
					ReaderProtocol.ActionTask task = (ReaderProtocol.ActionTask)b.Tag;

					// Reader messages feed the progress box while the task runs on a new thread,
					// keeping the UI responsive; task_complete marshals itself back.
					reader.TaskMessage += reader_TaskMessage;

					System.Threading.Thread t = new System.Threading.Thread(() =>
					{
						task.DoTask();
						task_complete();
					});
					t.Start();


				}
				else if(b.Tag is ReaderProtocol.InformationTask)
				{
					ReaderProtocol.InformationTask task = (ReaderProtocol.InformationTask)b.Tag;

					reader.TaskMessage += reader_TaskMessage;

					System.Threading.Thread t = new System.Threading.Thread(() =>
					{
						// The fetched text goes to get_info_complete, which marshals to the UI
						// thread before showing it.
						get_info_complete(task.Name, task.GetInformation());
					});
					t.Start();

				}
			}
		}

		private void reader_TaskMessage(string obj)
		{
			if(InvokeRequired)
			{
				BeginInvoke(new System.Windows.Forms.MethodInvoker(() => { reader_TaskMessage(obj); }));
				return;
			}

			// The progress box is created on the first message and again after it has been
			// disposed.
			if(msgProgressBox == null || msgProgressBox.IsDisposed)
			{
				msgProgressBox = new MsgBoxProgress(Resource_Labels.Reader_Config, "", false);
				msgProgressBox.SetMode(false, true);
				msgProgressBox.Show();
			}

			msgProgressBox.SetText(obj);
		}

		private void task_complete()
		{
			if(InvokeRequired)
			{
				BeginInvoke(new System.Windows.Forms.MethodInvoker(task_complete));
				return;
			}

			reader.TaskMessage -= reader_TaskMessage;

			// (Re)Close progress dialog
			if(msgProgressBox != null && !msgProgressBox.IsDisposed && msgProgressBox.Visible)
			{
				// Unlike an information query, which closes the box at once, a finished action
				// leaves the box up until its close timer fires.
				msgProgressBox.SetMode(false, false);
				msgProgressBox.SetCloseTimer(1000);
			}
		}

		private void get_info_complete(string title, string info)
		{
			if(InvokeRequired)
			{
				BeginInvoke(new System.Windows.Forms.MethodInvoker(() => { get_info_complete(title, info); }));
				return;
			}

			reader.TaskMessage -= reader_TaskMessage;

			// (Re)Close progress dialog
			if(msgProgressBox != null && !msgProgressBox.IsDisposed && msgProgressBox.Visible)
			{
				msgProgressBox.SetMode(false, false);
				msgProgressBox.Close();
			}

			if(info == null)
			{
				MessageBox.Show(this, "No information found.", title);
			}
			else
			{
				// Embedded NUL characters become spaces so the text after them still shows, e.g.
				// 'A\0B' shows as 'A B'.
				MessageBox.Show(this, info.Replace('\0', ' '), title);
			}
		}

		private void option_CheckedChanged(object sender, EventArgs e)
		{
			if(sender is CheckBox)
			{
				var c = (CheckBox)sender;
				// Writes the check state straight to the option task; there is no separate apply
				// step.
				if(c.Tag is ReaderProtocol.OptionTask)
				{
					((ReaderProtocol.OptionTask)c.Tag).Value = c.Checked;
				}
			}
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private Button btnClose;
		private FlowLayoutPanel panel;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmReaderMaintenance));
			this.btnClose = new Button();
			this.panel = new FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.Name = "btnClose";
			this.btnClose.UseVisualStyleBackColor = true;
			// 
			// panel
			// 
			resources.ApplyResources(this.panel, "panel");
			this.panel.Name = "panel";
			// 
			// frmReaderMaintenance
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.Controls.Add(this.panel);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "frmReaderMaintenance";
			this.ResumeLayout(false);
		}

		#endregion
	};
}

/*
 * Dialog that checks for a software update on a background thread, shows the result, and on
 * request downloads the update, reporting progress and raising UpdateDownloaded when it succeeds.
 * The constructor subscribes to the updater's Progress and DownloadComplete events and then starts
 * the check. The worker thread waits on handle_ready, which is set once a window handle exists or
 * the form is disposed, before it marshals its result back with BeginInvoke. Each updater callback
 * re-posts itself to the UI thread through InvokeRequired before touching controls.
 * available_update is filled only when an update was found, and the install path reads it.
 */
using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace TagManager
{
    public class FrmSoftwareUpdate : Form
    {
        public event EventHandler<DownloadCompleteEventArgs> UpdateDownloaded;

        SoftwareUpdater updater = null;
        Thread work_thread;
        /// <summary>
        /// Set in OnHandleCreated and in Dispose; the worker blocks on it because BeginInvoke needs
        /// a handle, and the Dispose signal keeps the worker from waiting forever if the form is
        /// closed without one.
        /// </summary>
        private readonly ManualResetEvent handle_ready = new ManualResetEvent(false);
        /// <summary>
        /// Assigned only in find_updates_complete when an update exists; start_update_download
        /// reads FileUri from it, so a download has to follow a successful check.
        /// </summary>
        private SoftwareUpdater.UpdateInformation available_update = null;

        private System.Windows.Forms.GroupBox ultraGroupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button mU_buttInstall;
        private System.Windows.Forms.Label lblLastestVersion;
        private System.Windows.Forms.Label lblUpdateMessage;
        private System.Windows.Forms.Label lblCurrentVersion;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.RichTextBox release_notes;
        private System.ComponentModel.IContainer components = null;

        public FrmSoftwareUpdate(SoftwareUpdater supdater, string info)
        {
            InitializeComponent();
            updater = supdater;
            lblCurrentVersion.Text = info;
            updater.Progress += new DownloadProgressChangedEventHandler(updater_Progress);
            updater.DownloadComplete += new EventHandler<DownloadCompleteEventArgs>(updater_DownloadComplete);
            // The check starts before the form has a handle, which is why the worker must wait on
            // handle_ready before marshalling back.
            start_update_check();
        }

        private void start_update_check() {
            lblProgress.Text = (Resource_Labels.Checking_for_updates___);
            progressBar1.Visible = true;
            progressBar1.Style = ProgressBarStyle.Marquee;
            mU_buttInstall.Enabled= false;
            label4.Visible = false;
            lblLastestVersion.Visible = false;
            lblUpdateMessage.Visible= false;
            okButton.Enabled = false;
            work_thread = new Thread(find_updates_thread);
            work_thread.IsBackground = true;
            work_thread.Start();
        }

        private void find_updates_thread() {
            SoftwareUpdater.UpdateInformation update;
            // FindUpdate runs off the UI thread so the dialog stays responsive; its result is
            // passed on whether or not an update was found.
            bool avail = updater.FindUpdate(out update);
            // wait until the form has a window handle (or is disposed) before marshalling back
            handle_ready.WaitOne();
            try {
                this.BeginInvoke(new MethodInvoker(() => {
                    find_updates_complete(avail, update);
                }));
            }
            catch (InvalidOperationException) {
                // the dialog was closed before the check finished
            }
        }

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            handle_ready.Set();
        }

        private void find_updates_complete(bool update_available, SoftwareUpdater.UpdateInformation update) {
            // called from work thread, get back to original thread to make ui updates
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(() => {
                    find_updates_complete(update_available, update);
                }));
                return;
            }
            // The install button is enabled in both cases but shown only when an update exists, so
            // it can be clicked only with available_update set.
            mU_buttInstall.Enabled = true;
            mU_buttInstall.Visible = update_available;// hide if nothing to update
            lblUpdateMessage.Visible= true;
            okButton.Enabled = true;
            label4.Visible = update_available;
            lblLastestVersion.Visible= update_available;
            progressBar1.Visible = false;
            lblProgress.Text = "";
            // Version and Message are read in both branches, so FindUpdate must hand back a
            // non-null object even when it returns false.
            lblLastestVersion.Text = update.Version;
            release_notes.Text = update.Message;
            if (update_available) {
                available_update = update;
                lblUpdateMessage.Text = Resource_Labels.MessageUpdateSoftware_new;
            }
            else {
                lblUpdateMessage.Text = Resource_Labels.MessageUpdateSoftware_without;
            }
        }

        private void start_update_download() {
            updater.StartDownload(available_update.FileUri);
        }

        void updater_DownloadComplete(object sender, DownloadCompleteEventArgs e) {
            // called from work thread, get back to original thread to make ui updates
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(() => {
                    updater_DownloadComplete(sender, e);
                }));
                return;
            }
            // OK is re-enabled on success and on failure, but the install button stays disabled,
            // so a second download attempt needs the check to run again.
            okButton.Enabled = true;
            if (e.Successful) {
                lblProgress.Text=(Resource_Labels.Download_complete_);
                // Raised on the UI thread, after the label shows completion.
                this.UpdateDownloaded(this,e);
            } else {
                // On failure the release-notes box is reused to show the error text.
                release_notes.Text = e.Error;
                lblProgress.Text=(Resource_Labels.Download_failed_);
            }
        }

        void updater_Progress(object sender, DownloadProgressChangedEventArgs e) {
            // called from work thread, get back to original thread to make ui updates
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(() => {
                    updater_Progress(sender, e);
                }));
                return;
            }
            if (e.TotalBytesToReceive < 0) {
                // total size unknown
                progressBar1.Style = ProgressBarStyle.Marquee;
                // Bytes are divided by 1000 with integer division, so 2,500 received bytes show as
                // "2 KB".
                lblProgress.Text = (e.BytesReceived / 1000).ToString() + " KB";
                return;
            }
            progressBar1.Style = ProgressBarStyle.Blocks;
            // A file over 2 GB is counted in KB, so its total still fits an int.
            long scale = e.TotalBytesToReceive > int.MaxValue ? 1000 : 1;
            // Example: 3,000,000,000 total bytes exceeds int.MaxValue (2,147,483,647), so Maximum
            // becomes 3,000,000 and 1,500,000,000 received becomes Value 1,500,000.
            progressBar1.Maximum = (int)(e.TotalBytesToReceive / scale);
            progressBar1.Value = (int)(e.BytesReceived / scale);
            // The text is always in KB whatever the scale; 512,000 of 1,024,000 bytes shows
            // "512/1024 KB".
            lblProgress.Text=(e.BytesReceived / 1000).ToString() + "/" + (e.TotalBytesToReceive / 1000).ToString() + " KB";
        }

        private void mU_buttInstall_Click(object sender, EventArgs e){
            okButton.Enabled = false;
            mU_buttInstall.Enabled = false;
            // Resets the bar before the download starts; updater_Progress replaces Maximum once
            // sizes arrive.
            progressBar1.Value = 0;
            progressBar1.Maximum = 100;
            progressBar1.Visible = true;
            lblProgress.Text = "";
            lblProgress.Visible = true;
            start_update_download();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            // Releases a worker still blocked on handle_ready, so it reaches BeginInvoke, whose
            // InvalidOperationException it catches.
            handle_ready.Set();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and positions come from the resource file through ApplyResources; okButton
        /// carries DialogResult.Cancel, and its click handler also closes the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSoftwareUpdate));
            this.ultraGroupBox1 = new System.Windows.Forms.GroupBox();
            this.release_notes = new System.Windows.Forms.RichTextBox();
            this.lblProgress = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.mU_buttInstall = new System.Windows.Forms.Button();
            this.lblLastestVersion = new System.Windows.Forms.Label();
            this.lblUpdateMessage = new System.Windows.Forms.Label();
            this.lblCurrentVersion = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.ultraGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.Controls.Add(this.release_notes);
            this.ultraGroupBox1.Controls.Add(this.lblProgress);
            this.ultraGroupBox1.Controls.Add(this.pictureBox1);
            this.ultraGroupBox1.Controls.Add(this.label4);
            this.ultraGroupBox1.Controls.Add(this.progressBar1);
            this.ultraGroupBox1.Controls.Add(this.mU_buttInstall);
            this.ultraGroupBox1.Controls.Add(this.lblLastestVersion);
            this.ultraGroupBox1.Controls.Add(this.lblUpdateMessage);
            resources.ApplyResources(this.ultraGroupBox1, "ultraGroupBox1");
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.TabStop = false;
            // 
            // release_notes
            // 
            this.release_notes.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.release_notes, "release_notes");
            this.release_notes.Name = "release_notes";
            this.release_notes.ReadOnly = true;
            this.release_notes.TabStop = false;
            // 
            // lblProgress
            // 
            resources.ApplyResources(this.lblProgress, "lblProgress");
            this.lblProgress.Name = "lblProgress";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Name = "label4";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // mU_buttInstall
            // 
            this.mU_buttInstall.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.mU_buttInstall, "mU_buttInstall");
            this.mU_buttInstall.Name = "mU_buttInstall";
            this.mU_buttInstall.UseVisualStyleBackColor = false;
            this.mU_buttInstall.Click += new System.EventHandler(this.mU_buttInstall_Click);
            // 
            // lblLastestVersion
            // 
            resources.ApplyResources(this.lblLastestVersion, "lblLastestVersion");
            this.lblLastestVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblLastestVersion.Name = "lblLastestVersion";
            // 
            // lblUpdateMessage
            // 
            resources.ApplyResources(this.lblUpdateMessage, "lblUpdateMessage");
            this.lblUpdateMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblUpdateMessage.Name = "lblUpdateMessage";
            // 
            // lblCurrentVersion
            // 
            resources.ApplyResources(this.lblCurrentVersion, "lblCurrentVersion");
            this.lblCurrentVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblCurrentVersion.Name = "lblCurrentVersion";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // FrmSoftwareUpdate
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.lblCurrentVersion);
            this.Controls.Add(this.ultraGroupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSoftwareUpdate";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ultraGroupBox1.ResumeLayout(false);
            this.ultraGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * A dialog that checks for a newer version on a background thread as soon as it is loaded,
 * then offers to download it. The check runs SoftwareUpdater.FindUpdate on work_thread and passes
 * the outcome to find_updates_complete. The install button starts the download, which reports back
 * through the updater's Progress and DownloadComplete events. All three callbacks can arrive off
 * the UI thread, so each re-posts itself with BeginInvoke before touching controls. The OK button
 * stays disabled while a check or download is running. A successful download is handed to the
 * owner through UpdateDownloaded.
 */
using System;
using System.Net;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;


namespace TagManager
{
	/// <summary>
	/// Software update dialog
	/// </summary>
    public class FrmSoftwareUpdate : System.Windows.Forms.Form
    {
        /// <summary>
        /// Raised on the UI thread with the updater's completion arguments once a download
        /// succeeds. It is not raised when a download fails.
        /// </summary>
        public event EventHandler<DownloadCompleteEventArgs> UpdateDownloaded;
        
        SoftwareUpdater updater;
		Thread work_thread;
        /// <summary>
        /// Set only when a check finds an update; the install button that leads to reading it is
        /// visible only in that case.
        /// </summary>
        SoftwareUpdater.UpdateInformation available_update;

		public FrmSoftwareUpdate(SoftwareUpdater supdater, string info)
		{
			InitializeComponent();

            this.updater = supdater;

            lblCurrentVersion.Text = info;

            // The handlers are attached to the updater passed in, so the download started later
            // reports back to this dialog.
            updater.Progress += new DownloadProgressChangedEventHandler(updater_Progress);
            updater.DownloadComplete += new EventHandler<DownloadCompleteEventArgs>(updater_DownloadComplete);
		}

        // The check starts once the window has its handle: before that InvokeRequired is false on
        // the worker thread too, and find_updates_complete would fill the controls from there.
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            start_update_check();
        }

		private void start_update_check()
		{
            lblProgress.Text = Resource_Labels.Checking_for_updates___;
			progressBar1.Visible = true;
			progressBar1.Style = ProgressBarStyle.Marquee;

            mU_buttInstall.Enabled = false;
			label4.Visible = false;
			lblLastestVersion.Visible = false;
			lblUpdateMessage.Visible = false;

            // Stays disabled until find_updates_complete runs, so this button cannot close the
            // dialog while the check thread is still working.
            okButton.Enabled = false;

			work_thread = new Thread(new ThreadStart(find_updates_thread));
			work_thread.Start();
		}

		private void find_updates_thread()
		{
            SoftwareUpdater.UpdateInformation update; 
            // FindUpdate runs on the worker thread. Its result and out value are passed straight
            // on, and find_updates_complete marshals them to the UI thread.
            find_updates_complete(updater.FindUpdate(out update), update);
		}

		private void find_updates_complete(bool update_available, SoftwareUpdater.UpdateInformation update)
		{
            // A dialog closed while the check ran has lost its handle: the answer is dropped.
            if (!IsHandleCreated)
                return;
			// Must invoke since this is called synchronously on a worker thread.
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(delegate { find_updates_complete(update_available, update); }));
                return;
            }
            // The install button is enabled in both cases but shown only when an update exists.
            mU_buttInstall.Enabled = true;
            mU_buttInstall.Visible = update_available;
			lblUpdateMessage.Visible = true;
            
            okButton.Enabled = true;
            
            label4.Visible = update_available;
			lblLastestVersion.Visible = update_available;
            progressBar1.Visible = false;
            lblProgress.Text = "";
            
            // The version text and release notes are filled in both cases; the version label
            // itself is hidden when there is no update.
            lblLastestVersion.Text = update.Version;
			release_notes.Text = update.Message;

            if (update_available)
            {
                available_update = update;
                lblUpdateMessage.Text = Resource_Labels.MessageUpdateSoftware_new;
            }
			else
                lblUpdateMessage.Text = Resource_Labels.MessageUpdateSoftware_without;
		}

        private void start_update_download()
        {
            updater.StartDownload(available_update.FileUri);
        }
        
        private void updater_DownloadComplete(object sender, DownloadCompleteEventArgs e)
		{
			// Must invoke since this is called synchronously on a worker thread.
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(delegate { updater_DownloadComplete(sender, e); }));
                return;
            }

            // OK is re-enabled whether or not the download worked. The install button stays
            // disabled, so a retry needs a new dialog.
            okButton.Enabled = true;

            if (e.Successful)
            {
                lblProgress.Text = Resource_Labels.Download_complete_;
                UpdateDownloaded(this, e);
            }
            else
            {
                // On failure, the release notes box is reused to show the error text.
                release_notes.Text = e.Error;
                lblProgress.Text = Resource_Labels.Download_failed_;
            }
		}
        
        private void updater_Progress(object sender, DownloadProgressChangedEventArgs e)
		{
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(delegate { updater_Progress(sender, e); }));
                return;
            }
            if (e.TotalBytesToReceive < 0)
            {
                // total size unknown
                progressBar1.Style = ProgressBarStyle.Marquee;
                lblProgress.Text = (e.BytesReceived / 1000).ToString() + " KB";
                return;
            }
			progressBar1.Style = ProgressBarStyle.Blocks;
			// Byte counts arrive as long and are cast to int for the bar, counted in KB for a file
			// over 2 GB. The label divides by 1000: 2,345,678 of 5,000,000 bytes reads "2345/5000 KB".
			long scale = e.TotalBytesToReceive > int.MaxValue ? 1000 : 1;
			progressBar1.Maximum = (int)(e.TotalBytesToReceive / scale);
			progressBar1.Value = (int)(e.BytesReceived / scale);
            lblProgress.Text = (e.BytesReceived / 1000).ToString() + "/" + (e.TotalBytesToReceive / 1000).ToString() + " KB";
		}

        private void mU_buttInstall_Click(object sender, System.EventArgs e)
        {
            okButton.Enabled = false;
            mU_buttInstall.Enabled = false;
            // The bar runs 0..100 until the first progress event replaces Maximum with the real
            // byte total.
            progressBar1.Value = 0;
            progressBar1.Maximum = 100;
            progressBar1.Visible = true;
            lblProgress.Text = "";
            lblProgress.Visible = true;

            start_update_download();
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        #region Code inserted by the designer

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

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
            // frmSoftwareUpdate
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
        #endregion
    }
}

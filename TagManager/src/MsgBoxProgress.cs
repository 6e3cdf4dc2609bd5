/*
 * A small always-on-top dialog that shows a message, an optional cancel button and a progress bar
 * that can be hidden, filled in blocks or run as a marquee. SetText, SetMode, SetProgress and
 * SetCloseTimer can be called from any thread: each one re-posts itself to the UI thread with
 * BeginInvoke and returns. SetProgress drives SetMode and switches to a marquee when the total is negative.
 * SetText cancels any close timer started by SetCloseTimer. When shown, the dialog centres itself
 * over the main form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TagManager
{
	/// <summary>
	/// Progress display dialog
	/// </summary>
    public class MsgBoxProgress : System.Windows.Forms.Form
    {
        // Events
        public event EventHandler CancelPressed;

        public MsgBoxProgress()
        {
            InitializeComponent();
        }

        public MsgBoxProgress(string title, string msg="", bool bCancelButton=false)
        {
            InitializeComponent();
            label1.Text = msg;
            Text = title;
            buttonCancel.Visible = bCancelButton;
        }

        public void SetText(string msg)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new Action(() => SetText(msg)));
                return;
            }

            // Stopping the timer means that new text keeps the dialog open, even if SetCloseTimer
            // was already counting down.
            if (timer1.Enabled)
                timer1.Stop();
            label1.Text = msg;
        }

        public void SetMode(bool progress, bool waiting = false)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new Action(() => SetMode(progress, waiting)));
                return;
            }

            if (progress)
            {
                progressBar1.Visible = true;
                progressBar1.Style = ProgressBarStyle.Blocks;
            }
            else if (waiting)
            {
                progressBar1.Visible = true;
                // Style and speed are left untouched when the bar is already a marquee, so
                // repeated waiting calls only keep it visible.
                if (progressBar1.Style != ProgressBarStyle.Marquee)
                {
                    progressBar1.Style = ProgressBarStyle.Marquee;
                    progressBar1.MarqueeAnimationSpeed = 50;
                }
            }
            else
                progressBar1.Visible = false;
        }

        public void SetProgress(int progress, int total)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new Action(() => SetProgress(progress, total)));
                return;
            }

            if (total < 0)
            {
                SetMode(false, true);
                return;
            }

            SetMode(true);

            // Maximum is one above total, so Value may equal total; e.g. total 10 and progress 10
            // give Maximum 11 and Value 10. Value must stay within 0..Maximum, or the ProgressBar
            // throws ArgumentOutOfRangeException.
            progressBar1.Maximum = total + 1;
            progressBar1.Value = progress;
        }

        public void SetCloseTimer(int length)
        {
            // Callers on worker threads (the end of a lookup fill) need the timer started on the UI
            // thread, where it ticks. The main window posts it: this box may be closed by then.
            if (InvokeRequired)
            {
                FrmMain.Instance.BeginInvoke(new Action(() => { if (!IsDisposed) SetCloseTimer(length); }));
                return;
            }

            // length is the timer interval in milliseconds. A value of zero or less closes the
            // dialog at once.
            if (length > 0)
            {
                timer1.Interval = length;
                timer1.Start();
            }
            else
                this.Close();
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            if (CancelPressed != null)
                CancelPressed(this, new EventArgs());
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            Form p = FrmMain.Instance;

            // Centres over FrmMain.Instance. A main form at (100,100) sized 800x600 has its centre
            // at (500,400), so a 300x120 dialog is placed at (350,340).
            Point offset = new Point(p.Location.X + p.Width / 2,
                                        p.Location.Y + p.Height / 2);
            
            offset.X -= Width / 2;
            offset.Y -= Height / 2;

            Location = offset;
        }

        #region Code inserted by the designer

        private System.ComponentModel.IContainer components;

		protected override void Dispose( bool disposing ) 
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button buttonCancel;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsgBoxProgress));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Name = "progressBar1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // MsgBoxProgress
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MsgBoxProgress";
            this.TopMost = true;
            this.ResumeLayout(false);

		}
		#endregion
	}
}

/*
 * A small top-most dialog that shows a message with an optional progress bar and cancel button,
 * and whose setters can be called from any thread. SetText, SetMode and SetProgress each re-post
 * themselves to the UI thread with BeginInvoke when called from another thread. SetCloseTimer
 * closes the form after a delay, or at once for a length of zero or less, and SetText stops a
 * pending timed close. Pressing Cancel only raises CancelPressed; the form stays open unless a
 * handler closes it. When first shown, the form centres itself over FrmMain.Instance.
 */
using System;
using System.Windows.Forms;

namespace TagManager {

    public class MsgBoxProgress : Form {

        public event EventHandler CancelPressed;

        ProgressBar progressBar1;
        Label label1;
        Timer timer1;
        Button buttonCancel;
        private System.ComponentModel.IContainer components=null;

        public MsgBoxProgress() {
            InitializeComponent();
        }

        public MsgBoxProgress(string title, string msg="", bool bCancelButton=false) {
            InitializeComponent();
            label1.Text = msg;
            this.Text = title;
            buttonCancel.Visible = bCancelButton;
        }

        public void SetText(string msg) {

            // sets text, can be called from any thread
            if (this.InvokeRequired) {
                this.BeginInvoke(new Action(() => {
                    this.SetText(msg);
                }));
            } else {
                // A new message stops a running close timer, so text set after SetCloseTimer keeps
                // the box open.
                if (this.timer1.Enabled== true) this.timer1.Stop();
                this.label1.Text = msg;
            }
        }

        public void SetMode(bool progress, bool waiting=false) {
            // sets progressbar, can be called from any thread
            if (this.InvokeRequired) {
                this.BeginInvoke(new Action(() => {
                    this.SetMode(progress, waiting);
                }));
            } else {
                if (progress) {
                    this.progressBar1.Visible = true;
                    this.progressBar1.Style = ProgressBarStyle.Blocks;
                } else if (waiting) {
                    this.progressBar1.Visible = true;
                    // Style and speed change only when the bar is not already marquee, so repeated
                    // waiting calls leave it as is.
                    if (this.progressBar1.Style != ProgressBarStyle.Marquee) {
                        this.progressBar1.Style = ProgressBarStyle.Marquee;
                        this.progressBar1.MarqueeAnimationSpeed = 50;
                    }
                } else {
                    this.progressBar1.Visible = false;
                }
            }
        }

        public void SetProgress(int progress, int total) {
            // updates progress, can be called from any thread
            if (this.InvokeRequired) {
                this.BeginInvoke(new Action(() => {
                    this.SetProgress(progress, total);
                }));
            } else {
                // A negative total means the size is unknown and switches to the marquee, as in
                // SetProgress(0, -1).
                if (total < 0) {
                    this.SetMode(false, true);
                } else {
                    this.SetMode(true, false);
                    // Maximum is set before Value, because ProgressBar throws
                    // ArgumentOutOfRangeException when Value is outside Minimum to Maximum, which
                    // also happens if progress exceeds total.
                    this.progressBar1.Maximum = total;
                    this.progressBar1.Value = progress;
                }
            }
        }

        public void SetCloseTimer(int length) {
            if (length> 0) {
                // The length is in milliseconds for the Forms timer, so 2000 closes the box
                // through timer1_Tick two seconds later.
                timer1.Interval = (int)length;
                timer1.Start();
            } else {
                this.Close();
            }
        }

        void timer1_Tick(object sender, EventArgs e) {
            this.Close();
        }

        void buttonCancel_Click(object sender, EventArgs e) {
            // Raised only if something has subscribed; the button itself does not close the form.
            if (this.CancelPressed != null) this.CancelPressed(this, new EventArgs());
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            Control f = FrmMain.Instance;
            // Example: main form at X 100 with width 800 and this form 300 wide gives X = 100 +
            // 400 - 150 = 350.
            Location = new System.Drawing.Point(f.Location.X + f.Width / 2 - Width / 2, f.Location.Y + f.Height / 2 - Height / 2);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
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
    }
}

/*
 * Shows a modal text prompt whose Response property reads and writes its text box. The constructor
 * can place an extra control in the input panel, and the dialog centres itself over
 * FrmMain.Instance when shown.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TagManager
{
    public class FrmInputBox : Form
    {
        public string Response
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        public FrmInputBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Centring happens in OnShown because the final Width and Height are known by then. For
        /// example, a main form at (100,100) sized 800×600 and a 300×150 box give X = 100+400−150 =
        /// 350 and Y = 100+300−75 = 325.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Control frm = FrmMain.Instance;
            this.Location = new Point((frm.Location.X + (frm.Width / 2)) - (this.Width / 2), (frm.Location.Y + (frm.Height / 2)) - (this.Height / 2));
        }

        public FrmInputBox(string name, string label, Control extra = null)
        {
            InitializeComponent();
            this.Text = name;
            label1.Text = label;
            // The panel is always emptied, and only a non-null extra control is added to fill it.
            pnlInput.Controls.Clear();
            
            if (extra != null)
            {
                pnlInput.Controls.Add(extra);
                extra.Dock = DockStyle.Fill;
            }
        }

        private void ctrlInputBox_Activated(object sender, EventArgs e)
        {
            textBox1.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmInputBox));
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.pnlInput = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // pnlInput
            // 
            resources.ApplyResources(this.pnlInput, "pnlInput");
            this.pnlInput.Name = "pnlInput";
            // 
            // frmInputBox
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.pnlInput);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmInputBox";
            this.Activated += new System.EventHandler(this.ctrlInputBox_Activated);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Panel pnlInput;
        private System.ComponentModel.IContainer components = null;
    }
}

namespace TagManager
{
    partial class frmMultiFileSave
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMultiFileSave));
            this.txtPrefix = new System.Windows.Forms.TextBox();
            this.txtSuffix = new System.Windows.Forms.TextBox();
            this.lstFiles = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.cmbFileExtension = new System.Windows.Forms.ComboBox();
            this.lblFileExtension = new System.Windows.Forms.Label();
            this.lblFilename1 = new System.Windows.Forms.Label();
            this.lblFilename2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtPrefix
            // 
            resources.ApplyResources(this.txtPrefix, "txtPrefix");
            this.txtPrefix.Name = "txtPrefix";
            this.txtPrefix.TextChanged += new System.EventHandler(this.txtPrefix_TextChanged);
            // 
            // txtSuffix
            // 
            resources.ApplyResources(this.txtSuffix, "txtSuffix");
            this.txtSuffix.Name = "txtSuffix";
            this.txtSuffix.TextChanged += new System.EventHandler(this.txtPrefix_TextChanged);
            // 
            // lstFiles
            // 
            resources.ApplyResources(this.lstFiles, "lstFiles");
            this.lstFiles.FormattingEnabled = true;
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // cmbFileExtension
            // 
            this.cmbFileExtension.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFileExtension.FormattingEnabled = true;
            this.cmbFileExtension.Items.AddRange(new object[] {
            resources.GetString("cmbFileExtension.Items"),
            resources.GetString("cmbFileExtension.Items1"),
            resources.GetString("cmbFileExtension.Items2"),
            resources.GetString("cmbFileExtension.Items3"),
            resources.GetString("cmbFileExtension.Items4")});
            resources.ApplyResources(this.cmbFileExtension, "cmbFileExtension");
            this.cmbFileExtension.Name = "cmbFileExtension";
            this.cmbFileExtension.SelectedIndexChanged += new System.EventHandler(this.cmbFileExtension_SelectedIndexChanged);
            // 
            // lblFileExtension
            // 
            resources.ApplyResources(this.lblFileExtension, "lblFileExtension");
            this.lblFileExtension.Name = "lblFileExtension";
            // 
            // lblFilename1
            // 
            resources.ApplyResources(this.lblFilename1, "lblFilename1");
            this.lblFilename1.Name = "lblFilename1";
            // 
            // lblFilename2
            // 
            resources.ApplyResources(this.lblFilename2, "lblFilename2");
            this.lblFilename2.Name = "lblFilename2";
            // 
            // frmMultiFileSave
            // 
            this.AcceptButton = this.btnSave;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.cmbFileExtension);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.lblFilename2);
            this.Controls.Add(this.lblFilename1);
            this.Controls.Add(this.lblFileExtension);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lstFiles);
            this.Controls.Add(this.txtSuffix);
            this.Controls.Add(this.txtPrefix);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmMultiFileSave";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtPrefix;
        private System.Windows.Forms.TextBox txtSuffix;
        private System.Windows.Forms.ListBox lstFiles;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox cmbFileExtension;
        private System.Windows.Forms.Label lblFileExtension;
        private System.Windows.Forms.Label lblFilename1;
        private System.Windows.Forms.Label lblFilename2;
    }
}

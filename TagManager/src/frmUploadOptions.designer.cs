using System.Windows.Forms;
namespace TagManager {
    partial class frmUploadOptions {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmUploadOptions));
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblFilename = new System.Windows.Forms.Label();
            this.chklistFields = new System.Windows.Forms.CheckedListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboAlert = new System.Windows.Forms.ComboBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnUpload = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtName
            // 
            resources.ApplyResources(this.txtName, "txtName");
            this.txtName.Name = "txtName";
            // 
            // lblFilename
            // 
            resources.ApplyResources(this.lblFilename, "lblFilename");
            this.lblFilename.Name = "lblFilename";
            // 
            // chklistFields
            // 
            resources.ApplyResources(this.chklistFields, "chklistFields");
            this.chklistFields.CheckOnClick = true;
            this.chklistFields.FormattingEnabled = true;
            this.chklistFields.Name = "chklistFields";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboAlert
            // 
            resources.ApplyResources(this.comboAlert, "comboAlert");
            this.comboAlert.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAlert.FormattingEnabled = true;
            this.comboAlert.Items.AddRange(new object[] {
            resources.GetString("comboAlert.Items"),
            resources.GetString("comboAlert.Items1"),
            resources.GetString("comboAlert.Items2"),
            resources.GetString("comboAlert.Items3")});
            this.comboAlert.Name = "comboAlert";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnUpload
            // 
            resources.ApplyResources(this.btnUpload, "btnUpload");
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // frmUploadOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btnUpload;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.btnUpload);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.comboAlert);
            this.Controls.Add(this.chklistFields);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblFilename);
            this.Controls.Add(this.txtName);
            this.Name = "frmUploadOptions";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblFilename;
        private System.Windows.Forms.CheckedListBox chklistFields;
        private System.Windows.Forms.Label label2;
        private ComboBox comboAlert;
        private Button btnCancel;
        private Button btnUpload;
        private Label label4;
    }
}

/*
 * Dialog that lets the user tick which read-file columns to upload and, depending on the reader's
 * IFileUpload capabilities, enter an upload name and pick a session-compare action. The
 * constructor sizes and hides controls from those capabilities and warns when there are more
 * columns than the reader accepts. Upload closes with OK only after the name check passes, while
 * Cancel closes through the button's own dialog result; the caller then reads Filename,
 * FieldsSelection and CompareAction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager
{
    /// <summary>
    /// Users select which fields from a given read file will be upload to the reader
    /// </summary>
    public class frmUploadOptions : Form
    {
        private int max_field;
        private TextBox txtName;
        private Label lblFilename;
        private CheckedListBox chklistFields;
        private Label label2;
        private ComboBox comboAlert;
        private Button btnCancel;
        private Button btnUpload;
        private Label label4;
        private System.ComponentModel.IContainer components = null;

        public frmUploadOptions(string[] fields, IFileUpload reader)
        {
            InitializeComponent();
            label4.Visible = reader.CanCompareSessions;
            comboAlert.Visible = reader.CanCompareSessions;
            // Shrinks the form when the compare controls are hidden.
            this.Height = reader.CanCompareSessions ? 370 : 320;
            txtName.MaxLength = reader.UploadFilenameMaxLength;
            // A reader reporting zero or fewer filename characters gets no name box, which also
            // skips the name check on upload.
            txtName.Visible = reader.UploadFilenameMaxLength > 0;
            max_field = reader.UploadUserfieldsMax;
            for (int i = 0; i < fields.Length; i++)
            {
                chklistFields.Items.Add(fields[i], false);
            }
            if (fields.Length > max_field)
            {
                MessageBox.Show(Resource_Labels.Only_
                                + max_field + Resource_Labels._user_fields_can_be_uploaded__
                                + Resource_Labels.Tick_the_columns_you_would_like_to_upload_, Resource_Labels.Upload);
            }
        }

        public string Filename
        {
            get { return txtName.Text; }
        }

        public bool[] FieldsSelection
        {
            get
            {
                List<bool> selection = new List<bool>();
                int countChecks = 0;
                for (int i = 0; i < chklistFields.Items.Count; i++)
                    if (chklistFields.GetItemChecked(i) && countChecks++ < max_field)
                        selection.Add(true);
                    else
                        selection.Add(false);
                return selection.ToArray();
            }
        }

        public CompareAction CompareAction
        {
            // Uses the combo item's position as the enum's numeric value.
            get { return (CompareAction)comboAlert.SelectedIndex; }
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            if (txtName.Visible && string.IsNullOrEmpty(Filename))
            {
                MessageBox.Show(Resource_Labels.A_name_must_be_entered_, Resource_Labels.Upload);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmUploadOptions));
            txtName = new TextBox();
            lblFilename = new Label();
            chklistFields = new CheckedListBox();
            label2 = new Label();
            comboAlert = new ComboBox();
            btnCancel = new Button();
            btnUpload = new Button();
            label4 = new Label();
            this.SuspendLayout();
            // 
            // txtName
            // 
            resources.ApplyResources(txtName, "txtName");
            txtName.Name = "txtName";
            // 
            // lblFilename
            // 
            resources.ApplyResources(lblFilename, "lblFilename");
            lblFilename.Name = "lblFilename";
            // 
            // chklistFields
            // 
            resources.ApplyResources(chklistFields, "chklistFields");
            chklistFields.CheckOnClick = true;
            chklistFields.FormattingEnabled = true;
            chklistFields.Name = "chklistFields";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // comboAlert
            // 
            resources.ApplyResources(comboAlert, "comboAlert");
            comboAlert.DropDownStyle = ComboBoxStyle.DropDownList;
            comboAlert.FormattingEnabled = true;
            comboAlert.Items.AddRange(new object[] {
                resources.GetString("comboAlert.Items"),
                resources.GetString("comboAlert.Items1"),
                resources.GetString("comboAlert.Items2"),
                resources.GetString("comboAlert.Items3")});
            comboAlert.Name = "comboAlert";
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnUpload
            // 
            resources.ApplyResources(btnUpload, "btnUpload");
            btnUpload.Name = "btnUpload";
            btnUpload.UseVisualStyleBackColor = true;
            btnUpload.Click += new EventHandler(btnUpload_Click);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // frmUploadOptions
            // 
            AcceptButton = btnUpload;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = btnCancel;
            ControlBox = false;
            this.Controls.Add(btnUpload);
            this.Controls.Add(btnCancel);
            this.Controls.Add(comboAlert);
            this.Controls.Add(chklistFields);
            this.Controls.Add(label4);
            this.Controls.Add(label2);
            this.Controls.Add(lblFilename);
            this.Controls.Add(txtName);
            this.Name = "frmUploadOptions";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}

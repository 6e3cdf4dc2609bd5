/*
 * Sets up an upload dialog from the target reader's capabilities and lists the workspace field
 * names, all unticked. Once the dialog closes with OK, it exposes the typed filename, a field
 * selection capped at the reader's field limit, and the chosen compare action.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager {
    public partial class frmUploadOptions : Form {
        private int max_field;

        public frmUploadOptions(string[] fields, IFileUpload reader) {
            InitializeComponent();
            // The compare-action row is shown only for readers that can compare sessions, and the
            // form is made taller to fit it.
            this.label4.Visible = reader.CanCompareSessions;
            this.comboAlert.Visible = reader.CanCompareSessions;
            this.Height = reader.CanCompareSessions ? 370 : 320;

            this.txtName.MaxLength = reader.UploadFilenameMaxLength;
            // A maximum length of zero or less hides the name box, which also turns off the
            // empty-name check in btnUpload_Click.
            this.txtName.Visible = (reader.UploadFilenameMaxLength > 0);
            this.max_field = reader.UploadUserfieldsMax;
            

            for (int i = 0; i < fields.Length; i++) {
                chklistFields.Items.Add(fields[i], false);
            }

            // Warns once when there are more fields than the reader accepts; FieldsSelection
            // enforces the limit.
            if (fields.Length > max_field) {
                MessageBox.Show(Resource_Labels.Only_ + max_field.ToString() + Resource_Labels._user_fields_can_be_uploaded__ + Resource_Labels.Tick_the_columns_you_would_like_to_upload_, Resource_Labels.Upload);
            }
        }

        public string Filename {
            get { return txtName.Text; }
        }

        /// <summary>
        /// Marks ticked items true in list order until max_field have been taken; later ticks
        /// become false. With max_field 2 and items 0, 1 and 3 ticked, the result is true, true,
        /// false, false.
        /// </summary>
        public bool[] FieldsSelection {
            get {               
                List<bool> ret = new List<bool>();
                int count = 0;
                for (int i = 0; i < chklistFields.Items.Count; i++) {
                    if (chklistFields.GetItemChecked(i)) {
                        if (count++ < max_field) {
                            ret.Add(true);
                            continue;
                        }
                    }
                    ret.Add(false);
                }
                return ret.ToArray();
            }
        }

        public CompareAction CompareAction {
            // The combo's item order maps directly onto CompareAction values by index.
            get { return comboAlert.SelectedIndex < 0 ? CompareAction.None : (CompareAction)comboAlert.SelectedIndex; }
        }

        private void btnUpload_Click(object sender, EventArgs e) {
            if (txtName.Visible && string.IsNullOrEmpty(Filename)) {
                MessageBox.Show(Resource_Labels.A_name_must_be_entered_, Resource_Labels.Upload);
                return;
            }
            DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}

/*
 * Builds output file names for saving several tag groups and previews them in lstFiles as the
 * prefix, suffix or file type changes. The first file type puts everything into one file, so the
 * preview shows a single name and the suffix box is hidden; the other types give one name per
 * loaded group. Callers read the names back through GetFilename after the dialog closes.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TagManager.Entities;

namespace TagManager
{
    public partial class frmMultiFileSave : Form
    {
        /// <summary>
        /// Indexed by the combo's SelectedIndex, so its order must match the combo items; entries 0
        /// and 1 both give ".csv", 0 being the combined mode.
        /// </summary>
        readonly string[] file_extensions = new[] { ".csv", ".csv", ".xls", ".xlsx", ".txt" };

        string[] filenames = null;

        public frmMultiFileSave()
        {
            InitializeComponent();

            apply_filetype_selection();
        }

        public bool DorlaviaCombinedCsv
        {
            get { return cmbFileExtension.SelectedIndex == 0; }
        }

        public void LoadFiles(TagGroup[] files)
        {
            filenames = files.Select(x => x.Name).ToArray();
            show_filenames();
        }

        public string GetFilename()
        {
            return build_filename("");
        }

        public string GetFilename(TagGroup file)
        {
            return build_filename(file.Name);
        }

        /// <summary>
        /// Joins prefix, name, suffix (only while visible) and extension: prefix "run_", name "A",
        /// suffix "_1" and the third type give "run_A_1.xls". With no type selected, no extension
        /// is added.
        /// </summary>
        private string build_filename(string name)
        {
            name = txtPrefix.Text + name;
            if (txtSuffix.Visible) name += txtSuffix.Text;
            if (cmbFileExtension.SelectedIndex >= 0) name += file_extensions[cmbFileExtension.SelectedIndex];
            return name;
        }

        private void apply_filetype_selection()
        {
            bool visible = cmbFileExtension.SelectedIndex >= 0;

            lblFilename1.Text = DorlaviaCombinedCsv ? Resource_Labels.Filename : Resource_Labels.Prefix;
            lblFilename1.Visible = visible;
            txtPrefix.Visible = visible;
            lblFilename2.Visible = visible && !DorlaviaCombinedCsv;
            txtSuffix.Visible = visible && !DorlaviaCombinedCsv;
        }

        private void show_filenames()
        {
            int i = 0;
            if (DorlaviaCombinedCsv)
            {
                lstFiles.Items.Clear();
                lstFiles.Items.Add(build_filename(""));
            }
            else
            {
                if (filenames != null)
                {
                    // Existing rows are overwritten in place and extra rows appended; rows past
                    // the new count are then removed, every row when filenames is null.
                    for (; i < filenames.Length; i++)
                    {
                        string item = build_filename(filenames[i]);
                        if (i < lstFiles.Items.Count)
                            lstFiles.Items[i] = item;
                        else
                            lstFiles.Items.Add(item);
                    }
                }

                while (i < lstFiles.Items.Count)
                {
                    lstFiles.Items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Also wired to the suffix box's TextChanged.
        /// </summary>
        private void txtPrefix_TextChanged(object sender, EventArgs e)
        {
            show_filenames();
        }

        private void cmbFileExtension_SelectedIndexChanged(object sender, EventArgs e)
        {
            apply_filetype_selection();
            show_filenames();
        }
    }
}

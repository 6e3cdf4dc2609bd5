/*
 * Reader profiles dialog: lists the profiles stored in the reader (lines of the form
 * index,"name"), opens the chosen one, saves the current settings under a new name and deletes a
 * profile.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager
{
    /// <summary>
    /// Lets the user manage profiles stored in the reader through IReaderProfiles. The list is read
    /// when the form is first shown and read again after each save or delete. Loading sends the
    /// index part of the selected line. Deleting sends its name part, but only after a Yes to the
    /// confirmation. Saving sends the trimmed text box contents, and each of the three reports the
    /// returned bool through show_result.
    /// </summary>
    public class frmProfiles : Form
    {
        private IReaderProfiles reader;
        private ListBox lstProfiles;
        private TextBox txtName;
        private Button btnLoad;
        private Button btnSave;
        private Button btnDelete;
        private Button btnClose;

        public frmProfiles(IReaderProfiles reader)
        {
            this.reader = reader;
            InitializeComponent();
        }

        /// <summary>
        /// The list is read only once the form appears, so any error box from list_profiles opens
        /// over the visible form.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            list_profiles();
        }

        private void list_profiles()
        {
            // Cleared before the read, so a failed or null read leaves the list empty rather than
            // showing old entries.
            lstProfiles.Items.Clear();
            try
            {
                string[] profiles = reader.GetProfileList();
                if (profiles != null)
                {
                    foreach (string p in profiles)
                    {
                        // Blank lines are skipped and kept entries are trimmed, so
                        // selected_profile always parses trimmed text.
                        if (p.Trim() != "") lstProfiles.Items.Add(p.Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Splits a listed line, e.g. 0,"Profile_1", into its index and its unquoted name.
        /// </summary>
        private bool selected_profile(out string index, out string name)
        {
            index = name = null;
            string line = lstProfiles.SelectedItem as string;
            if (line == null) return false;
            // With no comma, index and name are both the whole line. Otherwise the name loses
            // spaces and quotes around it, so 3, "A b" gives index 3 and name A b.
            int comma = line.IndexOf(',');
            index = comma < 0 ? line : line.Substring(0, comma).Trim();
            name = comma < 0 ? line : line.Substring(comma + 1).Trim().Trim('"');
            return true;
        }

        private void show_result(bool success)
        {
            if (success)
                MessageBox.Show(this, Resource_Labels.Settings_change_successful, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(this, Resource_Labels.Settings_change_failed, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            string index, name;
            if (!selected_profile(out index, out name)) return;
            // Loading is addressed by the index part, while deleting below uses the name part.
            show_result(reader.LoadProfile(index));
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            show_result(reader.SaveProfile(txtName.Text.Trim()));
            // The list is read again whatever the result, so it shows what the reader now reports.
            list_profiles();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            string index, name;
            if (!selected_profile(out index, out name)) return;
            // The confirmation shows the same unquoted name that is then passed to DeleteProfile.
            if (MessageBox.Show(this, Resource_Labels.Confirm_to_delete_ + " " + name, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            show_result(reader.DeleteProfile(name));
            list_profiles();
        }

        private void InitializeComponent()
        {
            lstProfiles = new ListBox() { Location = new Point(12, 12), Size = new Size(216, 160), IntegralHeight = false };
            btnLoad = new Button() { Location = new Point(236, 12), Size = new Size(92, 26), Text = Resource_Labels.ConfigRS420_Load };
            btnDelete = new Button() { Location = new Point(236, 44), Size = new Size(92, 26), Text = Resource_Labels.Delete };
            txtName = new TextBox() { Location = new Point(12, 182), Size = new Size(216, 22) };
            btnSave = new Button() { Location = new Point(236, 180), Size = new Size(92, 26), Text = Resource_Labels.Save };
            btnClose = new Button() { Location = new Point(236, 216), Size = new Size(92, 26), Text = Resource_Labels.OK, DialogResult = DialogResult.OK };
            btnLoad.Click += btnLoad_Click;
            btnSave.Click += btnSave_Click;
            btnDelete.Click += btnDelete_Click;
            Controls.AddRange(new Control[] { lstProfiles, btnLoad, btnDelete, txtName, btnSave, btnClose });
            CancelButton = btnClose;
            ClientSize = new Size(340, 254);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Text = Resource_Labels.Profile;
        }
    }
}

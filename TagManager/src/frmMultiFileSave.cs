/*
 * Previews and builds file names for batch-saving tag groups from a chosen file type plus a prefix
 * and suffix. The combo box index picks both the extension and the mode: index 0 yields one
 * combined file named by the prefix alone, other indices yield one name per group loaded through
 * LoadFiles. Every change to type, prefix or suffix rebuilds the preview through the same
 * build_filename the callers use.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using TagManager.Entities;

#endregion

namespace TagManager
{
	/// <summary>
	/// A dialog box for batch saving of data in various formats.
	/// </summary>
	public class frmMultiFileSave : System.Windows.Forms.Form
	{
		/// <summary>
		/// Indexed in step with the combo box items; the first two entries share an extension and
		/// differ only in the combined mode.
		/// </summary>
		private readonly string[] file_extensions = { ".csv", ".csv", ".xls", ".xlsx", ".txt" };
		private string[] filenames;

		public frmMultiFileSave()
		{
			InitializeComponent();
			apply_filetype_selection();
		}

		public bool DorlaviaCombinedCsv => cmbFileExtension.SelectedIndex == 0;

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

		private string build_filename(string name)
		{
			// Example: prefix 'A_', group 'Pen1', suffix '_x' and index 2 give 'A_Pen1_x.xls';
			// with no type selected no extension is added.
			name = txtPrefix.Text + name;
			if (txtSuffix.Visible)
			{
				name += txtSuffix.Text;
			}
			if (cmbFileExtension.SelectedIndex >= 0)
			{
				name += file_extensions[cmbFileExtension.SelectedIndex];
			}

			return name;
		}

		private void apply_filetype_selection()
		{
			var visible = cmbFileExtension.SelectedIndex >= 0;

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
				return;
			}

			if (filenames != null)
			{
				// Rewrites existing rows in place and appends new ones; with no groups loaded i
				// stays 0 and the loop below empties the list.
				for (i = 0; i < filenames.Length; i++)
				{
					var newname = build_filename(filenames[i]);
					if (i < lstFiles.Items.Count)
					{
						lstFiles.Items[i] = newname;
					}
					else
					{
						lstFiles.Items.Add(newname);
					}
				}
			}

			// Remove excess items
			while (i < lstFiles.Items.Count)
			{
				lstFiles.Items.RemoveAt(i);
			}
		}

		/// <summary>
		/// Also wired to the suffix box, so both fields refresh the preview.
		/// </summary>
		private void txtPrefix_TextChanged(object sender, System.EventArgs e)
		{
			show_filenames();
		}

		private void cmbFileExtension_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			apply_filetype_selection();
			show_filenames();
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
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

		#endregion
	};
}

/*
 * Edits one data entry list in a modal dialog: a name, a short name and up to ten entries shown as
 * editable list view rows. Empty entries are shown with a placeholder label and turned back into
 * empty strings on save, so the placeholder text never leaves the dialog. The OK handler validates
 * the fields, asks about duplicates, builds a fresh DataEntryList and sets DialogResult, after
 * which the caller reads it through GetDataEntryList. The row buttons are enabled from the current
 * selection, so their handlers can assume a valid neighbouring row.
 */
namespace TagManager
{
	public class frmEditDataEntryList : System.Windows.Forms.Form
	{
		/// <summary>
		/// The add handler appends rows only while the count is below this bound.
		/// </summary>
		private const int MAX_DATAENTRY_PER_LIST = 10;

		/// <summary>
		/// Holds the list passed in for editing until OK replaces it with a new instance built from
		/// the form.
		/// </summary>
		private GarlaFen.DataEntryList _de_list;
		private int _de_list_index;

		/// <summary>
		/// A new list starts with one placeholder row and all row buttons disabled until a row is
		/// selected.
		/// </summary>
		public frmEditDataEntryList(int index)
		{
			InitializeComponent();

			_de_list_index = index;

			txtName.Select();

			btDataEntryDel.Enabled = false;
			btDataEntryUp.Enabled = false;
			btDataEntryDown.Enabled = false;

			lvDataEntries.Items.Add(Resource_Labels.DataEntry_Empty);
		}

		/// <summary>
		/// Chains to the index constructor, then drops its placeholder row and loads the existing
		/// entries, showing each empty one as the placeholder.
		/// </summary>
		public frmEditDataEntryList(GarlaFen.DataEntryList de_list) : this(de_list.Index)
		{
			_de_list = de_list;

			lvDataEntries.Items.Clear();
			txtName.Text = _de_list.Name;
			txtShortName.Text = _de_list.ShortName;

			foreach (string buf in _de_list.DataEntries)
			{
				if (buf == "")
					lvDataEntries.Items.Add(Resource_Labels.DataEntry_Empty);
				else
					lvDataEntries.Items.Add(buf);
			}
		}

		/// <summary>
		/// Returns the rebuilt list only after OK; after Cancel the caller gets null even when an
		/// existing list was passed in.
		/// </summary>
		public GarlaFen.DataEntryList GetDataEntryList()
		{
			if (DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				return (_de_list != null ? _de_list : null);
			}

			return null;
		}

		private void btOk_Click(object sender, System.EventArgs e)
		{
			// Null/empty strings not allowed
			if (txtName.Text == "")
			{
				lblName.Font = new System.Drawing.Font(lblName.Font.Name, lblName.Font.Size, System.Drawing.FontStyle.Bold);
			}
			else
			{
				lblName.Font = new System.Drawing.Font(lblName.Font.Name, lblName.Font.Size, System.Drawing.FontStyle.Regular);
			}

			if (txtShortName.Text == "")
			{
				lblShortName.Font = new System.Drawing.Font(lblShortName.Font.Name, lblShortName.Font.Size, System.Drawing.FontStyle.Bold);
			}
			else
			{
				lblShortName.Font = new System.Drawing.Font(lblShortName.Font.Name, lblShortName.Font.Size, System.Drawing.FontStyle.Regular);
			}
			
			// The bold labels set above double as the missing-field markers, so either empty field
			// keeps the dialog open.
			if (lblName.Font.Bold || lblShortName.Font.Bold)
			{
				return;
			}
			
			// Check for duplicates
			System.Collections.Generic.List<string> compareList = new System.Collections.Generic.List<string>();
			foreach (System.Windows.Forms.ListViewItem item in lvDataEntries.Items)
			{
				// Each repeated text prompts once; Yes keeps the duplicate and moves on, No leaves
				// the dialog open. Several placeholder rows also count as duplicates.
				if (compareList.Contains(item.Text))
				{
					System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Resource_Labels.MessageBoxDataEntry_DuplicateValues, Resource_Labels.MessageBoxDataEntry_DuplicateValuesCaption,
																				System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
					if (result == System.Windows.Forms.DialogResult.No)
					{
						return;
					}
					continue;
				}

				compareList.Add(item.Text);
			}

			// Rows equal to the placeholder are stored as empty strings, in view order.
			_de_list = new GarlaFen.DataEntryList(_de_list_index, txtName.Text, txtShortName.Text);

			foreach (System.Windows.Forms.ListViewItem item in lvDataEntries.Items)
			{
				if (item.Text == Resource_Labels.DataEntry_Empty)
					_de_list.DataEntries.Add("");
				else
					_de_list.DataEntries.Add(item.Text);
			}

			DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void btDataEntryAdd_Click(object sender, System.EventArgs e)
		{
			btDataEntryDel.Enabled = true;
			// While fewer than ten rows exist, a placeholder row is appended, selected and opened
			// for editing; a click at ten disables the add button instead.
			if (lvDataEntries.Items.Count < MAX_DATAENTRY_PER_LIST)
			{
				lvDataEntries.Items.Add(Resource_Labels.DataEntry_Empty);
				lvDataEntries.Items[lvDataEntries.Items.Count - 1].Selected = true;
				lvDataEntries.SelectedItems[0].BeginEdit();
			}
			else
			{
				btDataEntryAdd.Enabled = false;
			}
		}

		/// <summary>
		/// Acts on a single selection and then selects the row before the removed one, or the new
		/// first row when row 0 went; e.g. deleting row 2 of four selects row 1.
		/// </summary>
		private void btDataEntryDel_Click(object sender, System.EventArgs e)
		{
			if (lvDataEntries.SelectedItems.Count == 1)
			{
				int index = lvDataEntries.SelectedItems[0].Index;

				lvDataEntries.Items.Remove(lvDataEntries.Items[index]);
				btDataEntryAdd.Enabled = true;

				if (index > 0)
					index--;
				if (lvDataEntries.Items.Count > 0)
					lvDataEntries.Items[index].Selected = true;
			}
		}

		private void lvDataEntries_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lvDataEntries.SelectedItems.Count == 1)
			{
				btDataEntryDel.Enabled = true;
				btDataEntryUp.Enabled = true;
				btDataEntryDown.Enabled = true;

				// Up is disabled on the first row and down on the last, which keeps the move
				// handlers' index arithmetic inside the list.
				if (lvDataEntries.SelectedItems[0].Index == 0)
					btDataEntryUp.Enabled = false;
				if (lvDataEntries.SelectedItems[0].Index == lvDataEntries.Items.Count - 1)
					btDataEntryDown.Enabled = false;
			}
			else
			{
				btDataEntryDel.Enabled = false;
				btDataEntryUp.Enabled = false;
				btDataEntryDown.Enabled = false;
			}
		}

		/// <summary>
		/// Moves the row up by removing it and reinserting the same item one position earlier; the
		/// down handler mirrors this.
		/// </summary>
		private void btDataEntryUp_Click(object sender, System.EventArgs e)
		{
			if (lvDataEntries.SelectedItems.Count == 1)
			{
				System.Windows.Forms.ListViewItem buf = lvDataEntries.SelectedItems[0];
				int index = lvDataEntries.SelectedItems[0].Index;

				lvDataEntries.Items.Remove(lvDataEntries.SelectedItems[0]);
				index--;
				lvDataEntries.Items.Insert(index, buf);
			}
		}

		private void btDataEntryDown_Click(object sender, System.EventArgs e)
		{
			if (lvDataEntries.SelectedItems.Count == 1)
			{
				System.Windows.Forms.ListViewItem buf = lvDataEntries.SelectedItems[0];
				int index = lvDataEntries.SelectedItems[0].Index;

				lvDataEntries.Items.Remove(lvDataEntries.SelectedItems[0]);
				index++;
				lvDataEntries.Items.Insert(index, buf);
			}
		}

		private void txtShortName_Enter(object sender, System.EventArgs e)
		{
			// Suggests a short name only when it is empty and a name exists: the first three
			// characters upper-cased, e.g. 'Sheep' gives 'SHE' and 'Ox' gives 'OX'.
			if (txtShortName.Text == "" && txtName.Text != "")
			{
				if (txtName.Text.Length > 3)
				{
					txtShortName.Text = txtName.Text.Substring(0, 3).ToUpper();
				}
				else
				{
					txtShortName.Text = txtName.Text.ToUpper();
				}
			}
		}

		private void lvDataEntries_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
		{
			if (lvDataEntries.SelectedItems.Count > 0)
			{
				// A null label means the edit ended without new text, so the row stays as it was.
				if (e.Label != null)
				{
					// Texts over 16 characters are rejected and editing restarts on the same row.
					if (e.Label.Length > 16)
					{
						System.Windows.Forms.MessageBox.Show(Resource_Labels.MessageBoxDataEntry_Characters, Resource_Labels.MessageBoxDataEntry_CharactersCaption,
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

						e.CancelEdit = true;
						lvDataEntries.SelectedItems[0].BeginEdit();
					}
					else if (e.Label.Length == 0)
					{
						// A cleared text becomes the placeholder; cancelling the edit keeps the
						// view from writing the empty label over it.
						lvDataEntries.Items[e.Item].Text = Resource_Labels.DataEntry_Empty;
						e.CancelEdit = true;
					}
				}
			}
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvDataEntries;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblShortName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtShortName;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Button btDataEntryDown;
		private System.Windows.Forms.Button btDataEntryUp;
		private System.Windows.Forms.Button btDataEntryDel;
		private System.Windows.Forms.Button btDataEntryAdd;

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEditDataEntryList));
			this.lvDataEntries = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.lblName = new System.Windows.Forms.Label();
			this.lblShortName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtShortName = new System.Windows.Forms.TextBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.btDataEntryDown = new System.Windows.Forms.Button();
			this.btDataEntryUp = new System.Windows.Forms.Button();
			this.btDataEntryDel = new System.Windows.Forms.Button();
			this.btDataEntryAdd = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvDataEntries
			// 
			this.lvDataEntries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1});
			this.lvDataEntries.FullRowSelect = true;
			this.lvDataEntries.GridLines = true;
			this.lvDataEntries.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvDataEntries.HideSelection = false;
			this.lvDataEntries.LabelEdit = true;
			resources.ApplyResources(this.lvDataEntries, "lvDataEntries");
			this.lvDataEntries.MultiSelect = false;
			this.lvDataEntries.Name = "lvDataEntries";
			this.lvDataEntries.Scrollable = false;
			this.lvDataEntries.UseCompatibleStateImageBehavior = false;
			this.lvDataEntries.View = System.Windows.Forms.View.Details;
			this.lvDataEntries.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvDataEntries_AfterLabelEdit);
			this.lvDataEntries.SelectedIndexChanged += new System.EventHandler(this.lvDataEntries_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// btOk
			// 
			resources.ApplyResources(this.btOk, "btOk");
			this.btOk.Name = "btOk";
			this.btOk.UseVisualStyleBackColor = true;
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btCancel, "btCancel");
			this.btCancel.Name = "btCancel";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// lblName
			// 
			resources.ApplyResources(this.lblName, "lblName");
			this.lblName.Name = "lblName";
			// 
			// lblShortName
			// 
			resources.ApplyResources(this.lblShortName, "lblShortName");
			this.lblShortName.Name = "lblShortName";
			// 
			// txtName
			// 
			resources.ApplyResources(this.txtName, "txtName");
			this.txtName.Name = "txtName";
			// 
			// txtShortName
			// 
			resources.ApplyResources(this.txtShortName, "txtShortName");
			this.txtShortName.Name = "txtShortName";
			this.txtShortName.Enter += new System.EventHandler(this.txtShortName_Enter);
			// 
			// imageList1
			// 
			for (int i = 0; i < 4; i++)
				this.imageList1.Images.Add((System.Drawing.Image)resources.GetObject("imageList1.Images" + (i == 0 ? "" : i.ToString())));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "11.png");
			this.imageList1.Images.SetKeyName(1, "10.png");
			this.imageList1.Images.SetKeyName(2, "6.png");
			this.imageList1.Images.SetKeyName(3, "7.png");
			// 
			// btDataEntryDown
			// 
			resources.ApplyResources(this.btDataEntryDown, "btDataEntryDown");
			this.btDataEntryDown.ImageList = this.imageList1;
			this.btDataEntryDown.Name = "btDataEntryDown";
			this.btDataEntryDown.UseVisualStyleBackColor = true;
			this.btDataEntryDown.Click += new System.EventHandler(this.btDataEntryDown_Click);
			// 
			// btDataEntryUp
			// 
			resources.ApplyResources(this.btDataEntryUp, "btDataEntryUp");
			this.btDataEntryUp.ImageList = this.imageList1;
			this.btDataEntryUp.Name = "btDataEntryUp";
			this.btDataEntryUp.UseVisualStyleBackColor = true;
			this.btDataEntryUp.Click += new System.EventHandler(this.btDataEntryUp_Click);
			// 
			// btDataEntryDel
			// 
			resources.ApplyResources(this.btDataEntryDel, "btDataEntryDel");
			this.btDataEntryDel.ImageList = this.imageList1;
			this.btDataEntryDel.Name = "btDataEntryDel";
			this.btDataEntryDel.UseVisualStyleBackColor = true;
			this.btDataEntryDel.Click += new System.EventHandler(this.btDataEntryDel_Click);
			// 
			// btDataEntryAdd
			// 
			resources.ApplyResources(this.btDataEntryAdd, "btDataEntryAdd");
			this.btDataEntryAdd.ImageList = this.imageList1;
			this.btDataEntryAdd.Name = "btDataEntryAdd";
			this.btDataEntryAdd.UseVisualStyleBackColor = true;
			this.btDataEntryAdd.Click += new System.EventHandler(this.btDataEntryAdd_Click);
			// 
			// frmEditDataEntryList
			// 
			this.AcceptButton = this.btOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ControlBox = false;
			this.Controls.Add(this.btDataEntryDown);
			this.Controls.Add(this.btDataEntryUp);
			this.Controls.Add(this.btDataEntryDel);
			this.Controls.Add(this.btDataEntryAdd);
			this.Controls.Add(this.txtShortName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblShortName);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOk);
			this.Controls.Add(this.lvDataEntries);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "frmEditDataEntryList";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	};
}

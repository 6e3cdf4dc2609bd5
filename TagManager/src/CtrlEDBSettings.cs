/*
 * Lets the user edit the current external database's remembered property values in a two-column
 * grid, and its connection parameters through a parameter control. Loaded takes the database from
 * ExternalDatabaseManager and fills both; Unload writes the grid rows back. The Save button only
 * validates the parameters and saves remembered values, so grid edits reach the store only when
 * the screen unloads. Right-clicking a cell opens a menu that deletes the selected row or every
 * row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TagManager.ExternalDB;

namespace TagManager
{
    public class CtrlEDBSettings : UserControl, ITagManagerForm
    {
        /// <summary>
        /// Captured in Loaded and null when no database is current; the grid is then disabled and
        /// Unload skips saving.
        /// </summary>
        IExternalDatabase database = null;

        public CtrlEDBSettings()
        {
            InitializeComponent();
        }

        public void Loaded()
        {
            FrmMain.Instance.DisplayTagWorkspace(false, false);

            gridSettings.Rows.Clear();

            database = ExternalDatabaseManager.Instance.CurrentDatabase;
            // With no current database the grid stays empty and disabled, but the checkbox below
            // is still loaded.
            gridSettings.Enabled = database != null;
            if (database != null)
            {
                load_properties_grid();
                groupBox1.Text = database.Property.Name;
                gridSettings.Columns[0].HeaderText = database.Property.Name;

                database.LoadRememberedValues();

                List<Parameter> ps = new List<Parameter>(database.Params);
                // The third argument is true only when Shift alone is held as the screen loads;
                // Shift combined with Ctrl or Alt gives false.
                ctrlParameters.LoadParameters(ps.ToArray(), false, ModifierKeys == Keys.Shift);
                ctrlParameters.ShowAdvanced(true);

                chkRememberProperties.Text = Resource_Labels.Automatically_remember + " " + database.Property.Name + "s";
            }

            // Set even when no database is current, because it reads an application setting and
            // not database state.
            chkRememberProperties.Checked = Properties.Settings.Default.EDB_Remember_Props;
        }

        public bool Unload()
        {
            // Always returns true, so this screen never blocks navigation away from it.
            if (database != null)
            {
                save_properties_grid();
                database.LoadRememberedValues();
            }

            return true;
        }


      
        /// <summary>
        /// Reloads the property's remembered values from the database's parameter store, then
        /// splits each stored string into a key for column 0 and a value for column 1, keeping
        /// stored order.
        /// </summary>
        private void load_properties_grid()
        {
            gridSettings.Rows.Clear();

            database.Property.LoadRememberedValues(database.GetParameterStore());

            foreach (string s in database.Property.RememberedValues)
            {
                KeyValuePair<string, string> kv = PropertyParameter.UnnamedValue(s);
                gridSettings.Rows.Add(new Object[] { kv.Key, kv.Value });
            }
        }

        /// <summary>
        /// Rebuilds the whole stored list from the grid in row order. Rows with an empty first
        /// cell, including the new-row placeholder, are dropped, so two filled rows give an array
        /// of two entries.
        /// </summary>
        private void save_properties_grid()
        {
            List<string> props = new List<string>();
            for (int i = 0; i < gridSettings.Rows.Count; i++)
            {
                DataGridViewRow dgvr = gridSettings.Rows[i];
                if (dgvr.Cells[0].Value!=null)
                {
                    string colno = dgvr.Cells[0].Value.ToString();
                    var dgvr1=dgvr.Cells[1].Value;
                    // A missing value in column 1 is stored as an empty string, not null.
                    props.Add(PropertyParameter.NamedValue(colno, dgvr1==null?string.Empty:dgvr1.ToString()));
                }
            }

            // Replaces rather than merges, so rows deleted from the grid also disappear from the
            // store.
            database.Property.ReplaceRememberedValues(database.GetParameterStore(), props.ToArray());
        }

        private void gridSettings_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only the first column is checked against the property's input rules.
            if (e.ColumnIndex != 0)
                return;

            // Skips the placeholder row at the bottom of the grid, which holds no committed value
            // yet.
            if (e.RowIndex >= gridSettings.NewRowIndex)
                return;

            // Only the cell's error mark changes; e.Cancel is never set, so an invalid value stays
            // in the cell and is saved by Unload.
            if (database.Property.ValidateInput(e.FormattedValue.ToString()))
                gridSettings.Rows[e.RowIndex].Cells[0].ErrorText = "";
            else
                gridSettings.Rows[e.RowIndex].Cells[0].ErrorText = Resource_Labels.Invalid;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Grid rows are not written here; they are written back only in Unload.
            ctrlParameters.ValidateAll();

            if (database != null)
                database.SaveRememberedValues();
        }

        private void chkRememberProperties_CheckedChanged(object sender, EventArgs e)
        {
            // Updated in memory on every toggle of the checkbox.
            Properties.Settings.Default.EDB_Remember_Props = chkRememberProperties.Checked;
        }

        private void gridSettings_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only a right-click on a real cell opens the menu; header clicks have a negative row
            // or column index.
            if (e.Button != MouseButtons.Right)
                return;

            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            gridSettings.ClearSelection();
            // The clicked row becomes the only selection, so the menu's Delete acts on that row.
            gridSettings.Rows[e.RowIndex].Selected = true;
            Point p = gridSettings.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true).Location;
            // e.X and e.Y are relative to the cell, so the cell's location is added; a cell at
            // (120, 44) clicked at (10, 5) shows the menu at (130, 49).
            menuProperties.Show(gridSettings, new Point(e.X + p.X, e.Y + p.Y));
        }

        private void gridSettings_MouseClick(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo h = gridSettings.HitTest(e.X, e.Y);
        }

        private void menuPropertyDelete_Click(object sender, EventArgs e)
        {
            if (gridSettings.SelectedRows.Count < 1)
                return;

            foreach (DataGridViewRow dgvr in gridSettings.SelectedRows)
                if (!dgvr.IsNewRow)
                    gridSettings.Rows.Remove(dgvr);
        }

        private void menuPropertyDeleteAll_Click(object sender, EventArgs e)
        {
            // Empties the grid; Unload then replaces the stored list with an empty one.
            gridSettings.Rows.Clear();
        }

        #region Designer
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlEDBSettings));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gridSettings = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chkRememberProperties = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.menuProperties = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuPropertyDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuPropertyDeleteAll = new System.Windows.Forms.ToolStripMenuItem();
            this.ctrlParameters = new TagManager.ctrlTransactionParameters();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSettings)).BeginInit();
            this.panel1.SuspendLayout();
            this.menuProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.gridSettings);
            this.groupBox1.Controls.Add(this.chkRememberProperties);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // gridSettings
            // 
            resources.ApplyResources(this.gridSettings, "gridSettings");
            this.gridSettings.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridSettings.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridSettings.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.gridSettings.Name = "gridSettings";
            this.gridSettings.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.gridSettings_CellMouseClick);
            this.gridSettings.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.gridSettings_CellValidating);
            this.gridSettings.MouseClick += new System.Windows.Forms.MouseEventHandler(this.gridSettings_MouseClick);
            // 
            // Column1
            // 
            this.Column1.FillWeight = 50F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            // 
            // chkRememberProperties
            // 
            resources.ApplyResources(this.chkRememberProperties, "chkRememberProperties");
            this.chkRememberProperties.Name = "chkRememberProperties";
            this.chkRememberProperties.UseVisualStyleBackColor = true;
            this.chkRememberProperties.CheckedChanged += new System.EventHandler(this.chkRememberProperties_CheckedChanged);
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.ctrlParameters);
            this.panel1.Name = "panel1";
            // 
            // menuProperties
            // 
            resources.ApplyResources(this.menuProperties, "menuProperties");
            this.menuProperties.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuPropertyDelete,
            this.menuPropertyDeleteAll});
            this.menuProperties.Name = "menuProperties";
            // 
            // menuPropertyDelete
            // 
            resources.ApplyResources(this.menuPropertyDelete, "menuPropertyDelete");
            this.menuPropertyDelete.Name = "menuPropertyDelete";
            this.menuPropertyDelete.Click += new System.EventHandler(this.menuPropertyDelete_Click);
            // 
            // menuPropertyDeleteAll
            // 
            resources.ApplyResources(this.menuPropertyDeleteAll, "menuPropertyDeleteAll");
            this.menuPropertyDeleteAll.Name = "menuPropertyDeleteAll";
            this.menuPropertyDeleteAll.Click += new System.EventHandler(this.menuPropertyDeleteAll_Click);
            // 
            // ctrlParameters
            // 
            resources.ApplyResources(this.ctrlParameters, "ctrlParameters");
            this.ctrlParameters.Name = "ctrlParameters";
            // 
            // ctrlEDBSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.groupBox1);
            this.Name = "ctrlEDBSettings";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSettings)).EndInit();
            this.panel1.ResumeLayout(false);
            this.menuProperties.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;

        private GroupBox groupBox1;
        private DataGridView gridSettings;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private ctrlTransactionParameters ctrlParameters;
        private Button btnSave;
        private Panel panel1;
        private CheckBox chkRememberProperties;
        private ContextMenuStrip menuProperties;
        private ToolStripMenuItem menuPropertyDelete;
        private ToolStripMenuItem menuPropertyDeleteAll;

        #endregion
    }
}

namespace TagManager
{
    partial class ctrlOpenTags
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlOpenTags));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tab1Reader = new System.Windows.Forms.TabPage();
            this.picReaderWaiting = new System.Windows.Forms.PictureBox();
            this.gridReaderFiles = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tab2Database = new System.Windows.Forms.TabPage();
            this.picDatabaseWaiting = new System.Windows.Forms.PictureBox();
            this.gridDatabaseFiles = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tab3Files = new System.Windows.Forms.TabPage();
            this.picFilesWaiting = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lstFilesRecent = new System.Windows.Forms.ListBox();
            this.btnImportBrowse = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tabControl1.SuspendLayout();
            this.tab1Reader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picReaderWaiting)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridReaderFiles)).BeginInit();
            this.tab2Database.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picDatabaseWaiting)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDatabaseFiles)).BeginInit();
            this.tab3Files.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFilesWaiting)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tab1Reader);
            this.tabControl1.Controls.Add(this.tab2Database);
            this.tabControl1.Controls.Add(this.tab3Files);
            this.tabControl1.ImageList = this.imageList1;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tab1Reader
            // 
            this.tab1Reader.Controls.Add(this.picReaderWaiting);
            this.tab1Reader.Controls.Add(this.gridReaderFiles);
            resources.ApplyResources(this.tab1Reader, "tab1Reader");
            this.tab1Reader.Name = "tab1Reader";
            this.tab1Reader.UseVisualStyleBackColor = true;
            // 
            // picReaderWaiting
            // 
            resources.ApplyResources(this.picReaderWaiting, "picReaderWaiting");
            this.picReaderWaiting.Image = global::TagManager.Properties.Resources.animierte_gifs_technik_2;
            this.picReaderWaiting.Name = "picReaderWaiting";
            this.picReaderWaiting.TabStop = false;
            // 
            // gridReaderFiles
            // 
            this.gridReaderFiles.AllowUserToAddRows = false;
            this.gridReaderFiles.AllowUserToDeleteRows = false;
            this.gridReaderFiles.AllowUserToResizeRows = false;
            this.gridReaderFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridReaderFiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.colUser});
            resources.ApplyResources(this.gridReaderFiles, "gridReaderFiles");
            this.gridReaderFiles.Name = "gridReaderFiles";
            this.gridReaderFiles.ReadOnly = true;
            this.gridReaderFiles.RowHeadersVisible = false;
            this.gridReaderFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridReaderFiles.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridReaderFiles_CellDoubleClick);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.FillWeight = 40F;
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.FillWeight = 20F;
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column3.FillWeight = 40F;
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // colUser
            // 
            this.colUser.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colUser.FillWeight = 30F;
            resources.ApplyResources(this.colUser, "colUser");
            this.colUser.Name = "colUser";
            this.colUser.ReadOnly = true;
            // 
            // tab2Database
            // 
            this.tab2Database.Controls.Add(this.picDatabaseWaiting);
            this.tab2Database.Controls.Add(this.gridDatabaseFiles);
            resources.ApplyResources(this.tab2Database, "tab2Database");
            this.tab2Database.Name = "tab2Database";
            this.tab2Database.UseVisualStyleBackColor = true;
            // 
            // picDatabaseWaiting
            // 
            resources.ApplyResources(this.picDatabaseWaiting, "picDatabaseWaiting");
            this.picDatabaseWaiting.Image = global::TagManager.Properties.Resources.animierte_gifs_technik_2;
            this.picDatabaseWaiting.Name = "picDatabaseWaiting";
            this.picDatabaseWaiting.TabStop = false;
            // 
            // gridDatabaseFiles
            // 
            this.gridDatabaseFiles.AllowUserToAddRows = false;
            this.gridDatabaseFiles.AllowUserToDeleteRows = false;
            this.gridDatabaseFiles.AllowUserToResizeRows = false;
            this.gridDatabaseFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridDatabaseFiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.colFUser});
            resources.ApplyResources(this.gridDatabaseFiles, "gridDatabaseFiles");
            this.gridDatabaseFiles.Name = "gridDatabaseFiles";
            this.gridDatabaseFiles.ReadOnly = true;
            this.gridDatabaseFiles.RowHeadersVisible = false;
            this.gridDatabaseFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridDatabaseFiles.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridDatabaseFiles_CellDoubleClick);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn1.FillWeight = 40F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn2.FillWeight = 20F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.FillWeight = 40F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // colFUser
            // 
            this.colFUser.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colFUser.FillWeight = 30F;
            resources.ApplyResources(this.colFUser, "colFUser");
            this.colFUser.Name = "colFUser";
            this.colFUser.ReadOnly = true;
            // 
            // tab3Files
            // 
            this.tab3Files.Controls.Add(this.picFilesWaiting);
            this.tab3Files.Controls.Add(this.label1);
            this.tab3Files.Controls.Add(this.lstFilesRecent);
            this.tab3Files.Controls.Add(this.btnImportBrowse);
            resources.ApplyResources(this.tab3Files, "tab3Files");
            this.tab3Files.Name = "tab3Files";
            this.tab3Files.UseVisualStyleBackColor = true;
            // 
            // picFilesWaiting
            // 
            resources.ApplyResources(this.picFilesWaiting, "picFilesWaiting");
            this.picFilesWaiting.Image = global::TagManager.Properties.Resources.animierte_gifs_technik_2;
            this.picFilesWaiting.Name = "picFilesWaiting";
            this.picFilesWaiting.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lstFilesRecent
            // 
            resources.ApplyResources(this.lstFilesRecent, "lstFilesRecent");
            this.lstFilesRecent.FormattingEnabled = true;
            this.lstFilesRecent.Name = "lstFilesRecent";
            this.lstFilesRecent.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
            // 
            // btnImportBrowse
            // 
            resources.ApplyResources(this.btnImportBrowse, "btnImportBrowse");
            this.btnImportBrowse.Name = "btnImportBrowse";
            this.btnImportBrowse.UseVisualStyleBackColor = true;
            this.btnImportBrowse.Click += new System.EventHandler(this.btnImportBrowse_Click);
            // 
            // imageList1
            // 
            this.imageList1.Images.AddRange(new System.Drawing.Image[] {
            ((System.Drawing.Image)(resources.GetObject("imageList1.Images"))),
            ((System.Drawing.Image)(resources.GetObject("imageList1.Images1"))),
            ((System.Drawing.Image)(resources.GetObject("imageList1.Images2")))});
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "filing-cabinet-64.png");
            this.imageList1.Images.SetKeyName(1, "notepad-64.png");
            this.imageList1.Images.SetKeyName(2, "readeradd.png");
            // 
            // ctrlOpenTags
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControl1);
            this.Name = "ctrlOpenTags";
            this.tabControl1.ResumeLayout(false);
            this.tab1Reader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picReaderWaiting)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridReaderFiles)).EndInit();
            this.tab2Database.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picDatabaseWaiting)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDatabaseFiles)).EndInit();
            this.tab3Files.ResumeLayout(false);
            this.tab3Files.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picFilesWaiting)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tab1Reader;
        private System.Windows.Forms.TabPage tab2Database;
        private System.Windows.Forms.TabPage tab3Files;
        private System.Windows.Forms.DataGridView gridReaderFiles;
        private System.Windows.Forms.DataGridView gridDatabaseFiles;
        private System.Windows.Forms.Button btnImportBrowse;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox lstFilesRecent;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.PictureBox picReaderWaiting;
        private System.Windows.Forms.PictureBox picDatabaseWaiting;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn colUser;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFUser;
        private System.Windows.Forms.PictureBox picFilesWaiting;
    }
}

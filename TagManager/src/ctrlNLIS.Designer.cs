namespace TagManager
{
    partial class ctrlNLIS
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
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Producer Transfer");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Tag Bucket");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Beast Report");
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Tag Replacement");
            this.lblSummary = new System.Windows.Forms.Label();
            this.listTransactions = new System.Windows.Forms.ListView();
            this.imagesTransaction = new System.Windows.Forms.ImageList(this.components);
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tab1Transaction = new System.Windows.Forms.TabPage();
            this.tab2Tags = new System.Windows.Forms.TabPage();
            this.tab3Details = new System.Windows.Forms.TabPage();
            this.pnlDetailsHolder = new System.Windows.Forms.Panel();
            this.tab4Submit = new System.Windows.Forms.TabPage();
            this.chkSave = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblTransactionName = new System.Windows.Forms.Label();
            this.openTags1 = new TagManager.ctrlOpenTags();
            this.parameters = new TagManager.ctrlTransactionParameters();
            this.tabControl1.SuspendLayout();
            this.tab1Transaction.SuspendLayout();
            this.tab2Tags.SuspendLayout();
            this.tab3Details.SuspendLayout();
            this.pnlDetailsHolder.SuspendLayout();
            this.tab4Submit.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblSummary
            // 
            this.lblSummary.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblSummary.BackColor = System.Drawing.Color.White;
            this.lblSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblSummary.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSummary.Location = new System.Drawing.Point(104, 50);
            this.lblSummary.Name = "lblSummary";
            this.lblSummary.Padding = new System.Windows.Forms.Padding(5);
            this.lblSummary.Size = new System.Drawing.Size(338, 154);
            this.lblSummary.TabIndex = 1;
            this.lblSummary.Text = "You are about to Transfer:\r\n86 animals\r\nFrom QAN9834\r\nTo NWE1235\r\nVen. 12345678" +
    "\r\nDate 31/01/2013";
            this.lblSummary.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listTransactions
            // 
            this.listTransactions.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.listTransactions.BackColor = System.Drawing.SystemColors.Control;
            this.listTransactions.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listTransactions.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            listViewItem1.Checked = true;
            listViewItem1.StateImageIndex = 1;
            this.listTransactions.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4});
            this.listTransactions.LargeImageList = this.imagesTransaction;
            this.listTransactions.Location = new System.Drawing.Point(-84, 90);
            this.listTransactions.Name = "listTransactions";
            this.listTransactions.Size = new System.Drawing.Size(714, 152);
            this.listTransactions.TabIndex = 8;
            this.listTransactions.TileSize = new System.Drawing.Size(100, 100);
            this.listTransactions.UseCompatibleStateImageBehavior = false;
            this.listTransactions.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listTransactions.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listTransactions_MouseDoubleClick);
            // 
            // imagesTransaction
            // 
            this.imagesTransaction.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imagesTransaction.ImageSize = new System.Drawing.Size(96, 96);
            this.imagesTransaction.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(204, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 26);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnBack
            // 
            this.btnBack.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBack.Location = new System.Drawing.Point(404, 4);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(75, 26);
            this.btnBack.TabIndex = 0;
            this.btnBack.Text = "Back";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnNext.BackColor = System.Drawing.Color.PaleGreen;
            this.btnNext.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNext.Location = new System.Drawing.Point(485, 4);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 26);
            this.btnNext.TabIndex = 0;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = System.Windows.Forms.TabAppearance.Buttons;
            this.tabControl1.Controls.Add(this.tab1Transaction);
            this.tabControl1.Controls.Add(this.tab2Tags);
            this.tabControl1.Controls.Add(this.tab3Details);
            this.tabControl1.Controls.Add(this.tab4Submit);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.ItemSize = new System.Drawing.Size(0, 1);
            this.tabControl1.Location = new System.Drawing.Point(3, 63);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(554, 295);
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl1.TabIndex = 11;
            // 
            // tab1Transaction
            // 
            this.tab1Transaction.AutoScroll = true;
            this.tab1Transaction.Controls.Add(this.listTransactions);
            this.tab1Transaction.Location = new System.Drawing.Point(4, 5);
            this.tab1Transaction.Name = "tab1Transaction";
            this.tab1Transaction.Padding = new System.Windows.Forms.Padding(3);
            this.tab1Transaction.Size = new System.Drawing.Size(546, 286);
            this.tab1Transaction.TabIndex = 0;
            this.tab1Transaction.Text = "tabPage1";
            this.tab1Transaction.UseVisualStyleBackColor = true;
            // 
            // tab2Tags
            // 
            this.tab2Tags.Controls.Add(this.openTags1);
            this.tab2Tags.Location = new System.Drawing.Point(4, 5);
            this.tab2Tags.Name = "tab2Tags";
            this.tab2Tags.Padding = new System.Windows.Forms.Padding(3);
            this.tab2Tags.Size = new System.Drawing.Size(546, 286);
            this.tab2Tags.TabIndex = 1;
            this.tab2Tags.Text = "tabPage2";
            this.tab2Tags.UseVisualStyleBackColor = true;
            // 
            // tab3Details
            // 
            this.tab3Details.Controls.Add(this.pnlDetailsHolder);
            this.tab3Details.Location = new System.Drawing.Point(4, 5);
            this.tab3Details.Name = "tab3Details";
            this.tab3Details.Size = new System.Drawing.Size(546, 286);
            this.tab3Details.TabIndex = 2;
            this.tab3Details.Text = "tabPage3";
            this.tab3Details.UseVisualStyleBackColor = true;
            // 
            // pnlDetailsHolder
            // 
            this.pnlDetailsHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlDetailsHolder.AutoScroll = true;
            this.pnlDetailsHolder.Controls.Add(this.parameters);
            this.pnlDetailsHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlDetailsHolder.Name = "pnlDetailsHolder";
            this.pnlDetailsHolder.Size = new System.Drawing.Size(546, 286);
            this.pnlDetailsHolder.TabIndex = 1;
            // 
            // tab4Submit
            // 
            this.tab4Submit.Controls.Add(this.chkSave);
            this.tab4Submit.Controls.Add(this.lblSummary);
            this.tab4Submit.Location = new System.Drawing.Point(4, 5);
            this.tab4Submit.Name = "tab4Submit";
            this.tab4Submit.Padding = new System.Windows.Forms.Padding(3);
            this.tab4Submit.Size = new System.Drawing.Size(546, 286);
            this.tab4Submit.TabIndex = 3;
            this.tab4Submit.Text = "tabPage4";
            this.tab4Submit.UseVisualStyleBackColor = true;
            // 
            // chkSave
            // 
            this.chkSave.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.chkSave.AutoSize = true;
            this.chkSave.Location = new System.Drawing.Point(104, 207);
            this.chkSave.Name = "chkSave";
            this.chkSave.Size = new System.Drawing.Size(198, 30);
            this.chkSave.TabIndex = 2;
            this.chkSave.Text = "Save transaction for later \r\n(e.g. if not connected to the internet)";
            this.chkSave.UseVisualStyleBackColor = true;
            this.chkSave.CheckedChanged += new System.EventHandler(this.chkSave_CheckedChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tabControl1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblTransactionName, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(560, 361);
            this.tableLayoutPanel1.TabIndex = 12;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.btnNext);
            this.panel1.Controls.Add(this.btnBack);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.lblTitle);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(554, 34);
            this.panel1.TabIndex = 9;
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lblTitle.BackColor = System.Drawing.Color.White;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(205, 34);
            this.lblTitle.TabIndex = 9;
            this.lblTitle.Text = "1. Transaction";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTransactionName
            // 
            this.lblTransactionName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTransactionName.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTransactionName.Location = new System.Drawing.Point(3, 40);
            this.lblTransactionName.Name = "lblTransactionName";
            this.lblTransactionName.Size = new System.Drawing.Size(554, 20);
            this.lblTransactionName.TabIndex = 9;
            this.lblTransactionName.Text = "1. Transaction";
            this.lblTransactionName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // openTags1
            // 
            this.openTags1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.openTags1.Location = new System.Drawing.Point(3, 3);
            this.openTags1.Name = "openTags1";
            this.openTags1.Size = new System.Drawing.Size(540, 280);
            this.openTags1.TabIndex = 0;
            // 
            // parameters
            // 
            this.parameters.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.parameters.AutoSize = true;
            this.parameters.Location = new System.Drawing.Point(-42, 3);
            this.parameters.Name = "parameters";
            this.parameters.Size = new System.Drawing.Size(631, 280);
            this.parameters.TabIndex = 0;
            // 
            // ctrlNLIS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.MinimumSize = new System.Drawing.Size(450, 100);
            this.Name = "ctrlNLIS";
            this.Size = new System.Drawing.Size(560, 361);
            this.Load += new System.EventHandler(this.ctrlNLIS_Load);
            this.tabControl1.ResumeLayout(false);
            this.tab1Transaction.ResumeLayout(false);
            this.tab2Tags.ResumeLayout(false);
            this.tab3Details.ResumeLayout(false);
            this.pnlDetailsHolder.ResumeLayout(false);
            this.pnlDetailsHolder.PerformLayout();
            this.tab4Submit.ResumeLayout(false);
            this.tab4Submit.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblSummary;
        private ctrlOpenTags openTags1;
        private System.Windows.Forms.ListView listTransactions;
        private System.Windows.Forms.ImageList imagesTransaction;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tab1Transaction;
        private System.Windows.Forms.TabPage tab2Tags;
        private System.Windows.Forms.TabPage tab3Details;
        private System.Windows.Forms.TabPage tab4Submit;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.CheckBox chkSave;

        private ctrlTransactionParameters parameters;
        private System.Windows.Forms.Label lblTransactionName;
        private System.Windows.Forms.Panel pnlDetailsHolder;

    }
}

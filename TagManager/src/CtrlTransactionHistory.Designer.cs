namespace TagManager
{
    partial class CtrlTransactionHistory
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTitle = new System.Windows.Forms.Label();
            this.listTransactions = new System.Windows.Forms.ListView();
            this.colDate = new System.Windows.Forms.ColumnHeader();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colTags = new System.Windows.Forms.ColumnHeader();
            this.colSuccessful = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.transaction_menu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.transaction_menu_resume = new System.Windows.Forms.ToolStripMenuItem();
            this.transaction_menu_print = new System.Windows.Forms.ToolStripMenuItem();
            this.transaction_menu_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.transaction_menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.White;
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(560, 34);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = Resource_Labels.History;
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // listTransactions
            // 
            this.listTransactions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDate,
            this.colName,
            this.colTags,
            this.colSuccessful,
            this.colStatus});
            this.listTransactions.ContextMenuStrip = this.transaction_menu;
            this.listTransactions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listTransactions.FullRowSelect = true;
            this.listTransactions.HideSelection = false;
            this.listTransactions.Location = new System.Drawing.Point(0, 34);
            this.listTransactions.MultiSelect = false;
            this.listTransactions.Name = "listTransactions";
            this.listTransactions.Size = new System.Drawing.Size(560, 327);
            this.listTransactions.TabIndex = 1;
            this.listTransactions.UseCompatibleStateImageBehavior = false;
            this.listTransactions.View = System.Windows.Forms.View.Details;
            // 
            // colDate
            // 
            this.colDate.Text = "Date";
            this.colDate.Width = 130;
            // 
            // colName
            // 
            this.colName.Text = "Transaction";
            this.colName.Width = 170;
            // 
            // colTags
            // 
            this.colTags.Text = "Tags";
            this.colTags.Width = 50;
            // 
            // colSuccessful
            // 
            this.colSuccessful.Text = Resource_Labels.Successful;
            this.colSuccessful.Width = 70;
            // 
            // colStatus
            // 
            this.colStatus.Text = "Status";
            this.colStatus.Width = 120;
            // 
            // transaction_menu
            // 
            this.transaction_menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.transaction_menu_resume,
            this.transaction_menu_print,
            this.transaction_menu_delete});
            this.transaction_menu.Name = "transaction_menu";
            this.transaction_menu.Size = new System.Drawing.Size(181, 70);
            this.transaction_menu.Opening += new System.ComponentModel.CancelEventHandler(this.transaction_menu_Opening);
            // 
            // transaction_menu_resume
            // 
            this.transaction_menu_resume.Name = "transaction_menu_resume";
            this.transaction_menu_resume.Size = new System.Drawing.Size(180, 22);
            this.transaction_menu_resume.Text = Resource_Labels.Resume_Transaction;
            this.transaction_menu_resume.Click += new System.EventHandler(this.transaction_menu_resume_Click);
            // 
            // transaction_menu_print
            // 
            this.transaction_menu_print.Name = "transaction_menu_print";
            this.transaction_menu_print.Size = new System.Drawing.Size(180, 22);
            this.transaction_menu_print.Text = Resource_Labels.Print;
            this.transaction_menu_print.Click += new System.EventHandler(this.transaction_menu_print_Click);
            // 
            // transaction_menu_delete
            // 
            this.transaction_menu_delete.Name = "transaction_menu_delete";
            this.transaction_menu_delete.Size = new System.Drawing.Size(180, 22);
            this.transaction_menu_delete.Text = Resource_Labels.Delete;
            this.transaction_menu_delete.Click += new System.EventHandler(this.transaction_menu_delete_Click);
            // 
            // CtrlTransactionHistory
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.listTransactions);
            this.Controls.Add(this.lblTitle);
            this.MinimumSize = new System.Drawing.Size(450, 100);
            this.Name = "CtrlTransactionHistory";
            this.Size = new System.Drawing.Size(560, 361);
            this.transaction_menu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ListView listTransactions;
        private System.Windows.Forms.ColumnHeader colDate;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colTags;
        private System.Windows.Forms.ColumnHeader colSuccessful;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.ContextMenuStrip transaction_menu;
        private System.Windows.Forms.ToolStripMenuItem transaction_menu_resume;
        private System.Windows.Forms.ToolStripMenuItem transaction_menu_print;
        private System.Windows.Forms.ToolStripMenuItem transaction_menu_delete;
    }
}

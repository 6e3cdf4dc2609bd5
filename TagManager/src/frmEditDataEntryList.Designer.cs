namespace TagManager
{
    partial class frmEditDataEntryList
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
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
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
    }
}

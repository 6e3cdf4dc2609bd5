namespace TagManager
{
    partial class frmCustomSessionNames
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCustomSessionNames));
            this.lvCustomNames = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.btNameDown = new System.Windows.Forms.Button();
            this.btNameUp = new System.Windows.Forms.Button();
            this.btNameDel = new System.Windows.Forms.Button();
            this.btNameAdd = new System.Windows.Forms.Button();
            this.btClearAll = new System.Windows.Forms.Button();
            this.lblNames = new System.Windows.Forms.Label();
            this.bgWorkerLoad = new System.ComponentModel.BackgroundWorker();
            this.bgWorkerApply = new System.ComponentModel.BackgroundWorker();
            this.lblDesc = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lvCustomNames
            // 
            this.lvCustomNames.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvCustomNames.FullRowSelect = true;
            this.lvCustomNames.GridLines = true;
            this.lvCustomNames.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvCustomNames.HideSelection = false;
            this.lvCustomNames.LabelEdit = true;
            resources.ApplyResources(this.lvCustomNames, "lvCustomNames");
            this.lvCustomNames.MultiSelect = false;
            this.lvCustomNames.Name = "lvCustomNames";
            this.lvCustomNames.UseCompatibleStateImageBehavior = false;
            this.lvCustomNames.View = System.Windows.Forms.View.Details;
            this.lvCustomNames.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvDataEntries_AfterLabelEdit);
            this.lvCustomNames.SelectedIndexChanged += new System.EventHandler(this.lvDataEntries_SelectedIndexChanged);
            this.lvCustomNames.DoubleClick += new System.EventHandler(this.lvCustomNames_DoubleClick);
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
            // btNameDown
            // 
            resources.ApplyResources(this.btNameDown, "btNameDown");
            this.btNameDown.ImageList = this.imageList1;
            this.btNameDown.Name = "btNameDown";
            this.btNameDown.UseVisualStyleBackColor = true;
            this.btNameDown.Click += new System.EventHandler(this.btDataEntryDown_Click);
            // 
            // btNameUp
            // 
            resources.ApplyResources(this.btNameUp, "btNameUp");
            this.btNameUp.ImageList = this.imageList1;
            this.btNameUp.Name = "btNameUp";
            this.btNameUp.UseVisualStyleBackColor = true;
            this.btNameUp.Click += new System.EventHandler(this.btDataEntryUp_Click);
            // 
            // btNameDel
            // 
            resources.ApplyResources(this.btNameDel, "btNameDel");
            this.btNameDel.ImageList = this.imageList1;
            this.btNameDel.Name = "btNameDel";
            this.btNameDel.UseVisualStyleBackColor = true;
            this.btNameDel.Click += new System.EventHandler(this.btDataEntryDel_Click);
            // 
            // btNameAdd
            // 
            resources.ApplyResources(this.btNameAdd, "btNameAdd");
            this.btNameAdd.ImageList = this.imageList1;
            this.btNameAdd.Name = "btNameAdd";
            this.btNameAdd.UseVisualStyleBackColor = true;
            this.btNameAdd.Click += new System.EventHandler(this.btDataEntryAdd_Click);
            // 
            // btClearAll
            // 
            resources.ApplyResources(this.btClearAll, "btClearAll");
            this.btClearAll.Name = "btClearAll";
            this.btClearAll.UseVisualStyleBackColor = true;
            this.btClearAll.Click += new System.EventHandler(this.btClearAll_Click);
            // 
            // lblNames
            // 
            resources.ApplyResources(this.lblNames, "lblNames");
            this.lblNames.Name = "lblNames";
            // 
            // bgWorkerLoad
            // 
            this.bgWorkerLoad.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorkerLoad_DoWork);
            // 
            // bgWorkerApply
            // 
            this.bgWorkerApply.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorkerApply_DoWork);
            this.bgWorkerApply.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorkerApply_RunWorkerCompleted);
            // 
            // lblDesc
            // 
            resources.ApplyResources(this.lblDesc, "lblDesc");
            this.lblDesc.Name = "lblDesc";
            // 
            // frmCustomSessionNames
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ControlBox = false;
            this.Controls.Add(this.lblDesc);
            this.Controls.Add(this.lblNames);
            this.Controls.Add(this.btClearAll);
            this.Controls.Add(this.btNameDown);
            this.Controls.Add(this.btNameUp);
            this.Controls.Add(this.btNameDel);
            this.Controls.Add(this.btNameAdd);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.lvCustomNames);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Name = "frmCustomSessionNames";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.frmCustomSessionNames_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCustomSessionNames_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView lvCustomNames;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button btNameDown;
        private System.Windows.Forms.Button btNameUp;
        private System.Windows.Forms.Button btNameDel;
        private System.Windows.Forms.Button btNameAdd;
        private System.Windows.Forms.Button btClearAll;
        private System.Windows.Forms.Label lblNames;
        private System.ComponentModel.BackgroundWorker bgWorkerLoad;
        private System.ComponentModel.BackgroundWorker bgWorkerApply;
        private System.Windows.Forms.Label lblDesc;
    }
}

namespace TagManager
{
    partial class ctrlTransactionParameters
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlTransactionParameters));
            this.linkAdvanced = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // linkAdvanced
            // 
            resources.ApplyResources(this.linkAdvanced, "linkAdvanced");
            this.linkAdvanced.Name = "linkAdvanced";
            this.linkAdvanced.TabStop = true;
            this.linkAdvanced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkAdvanced_LinkClicked);
            // 
            // ctrlTransactionParameters
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.linkAdvanced);
            this.Name = "ctrlTransactionParameters";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.LinkLabel linkAdvanced;
    }
}

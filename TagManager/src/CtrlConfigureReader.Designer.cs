namespace TagManager
{
    partial class CtrlConfigureReader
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlConfigureReader));
            this.btnApplySettings = new System.Windows.Forms.Button();
            this.btnSettingMode = new System.Windows.Forms.Button();
            this.grpConfigControls = new System.Windows.Forms.GroupBox();
            this.btnReaderClock = new System.Windows.Forms.Button();
            this.btnProfiles = new System.Windows.Forms.Button();
            this.btnDataEntry = new System.Windows.Forms.Button();
            this.btnSessionNames = new System.Windows.Forms.Button();
            this.btnMaintenance = new System.Windows.Forms.Button();
            this.btnLaunchConfigurator = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnApplySettings
            // 
            resources.ApplyResources(this.btnApplySettings, "btnApplySettings");
            this.btnApplySettings.Name = "btnApplySettings";
            this.btnApplySettings.Click += new System.EventHandler(this.m_buttApply_Click);
            // 
            // btnSettingMode
            // 
            resources.ApplyResources(this.btnSettingMode, "btnSettingMode");
            this.btnSettingMode.Name = "btnSettingMode";
            this.btnSettingMode.Click += new System.EventHandler(this.m_buttChange_Click);
            // 
            // grpConfigControls
            // 
            resources.ApplyResources(this.grpConfigControls, "grpConfigControls");
            this.grpConfigControls.Name = "grpConfigControls";
            this.grpConfigControls.TabStop = false;
            // 
            // btnReaderClock
            // 
            resources.ApplyResources(this.btnReaderClock, "btnReaderClock");
            this.btnReaderClock.Image = global::TagManager.Properties.Resources.time_date_64;
            this.btnReaderClock.Name = "btnReaderClock";
            this.btnReaderClock.Click += new System.EventHandler(this.m_buttDateTime_Click_1);
            // 
            // btnProfiles
            // 
            resources.ApplyResources(this.btnProfiles, "btnProfiles");
            this.btnProfiles.Image = global::TagManager.Properties.Resources.profiles_64;
            this.btnProfiles.Name = "btnProfiles";
            this.btnProfiles.Click += new System.EventHandler(this.m_ButtProfile_Click);
            // 
            // btnDataEntry
            // 
            resources.ApplyResources(this.btnDataEntry, "btnDataEntry");
            this.btnDataEntry.Image = global::TagManager.Properties.Resources.notepad2_64;
            this.btnDataEntry.Name = "btnDataEntry";
            this.btnDataEntry.Click += new System.EventHandler(this.btnDataEntry_Click);
            // 
            // btnSessionNames
            // 
            resources.ApplyResources(this.btnSessionNames, "btnSessionNames");
            this.btnSessionNames.Image = global::TagManager.Properties.Resources.letter_64;
            this.btnSessionNames.Name = "btnSessionNames";
            this.btnSessionNames.Click += new System.EventHandler(this.btnSessionNames_Click);
            // 
            // btnMaintenance
            // 
            resources.ApplyResources(this.btnMaintenance, "btnMaintenance");
            this.btnMaintenance.Image = global::TagManager.Properties.Resources.maintenance_64;
            this.btnMaintenance.Name = "btnMaintenance";
            this.btnMaintenance.Click += new System.EventHandler(this.btnMaintenance_Click);
            // 
            // btnLaunchConfigurator
            // 
            resources.ApplyResources(this.btnLaunchConfigurator, "btnLaunchConfigurator");
            this.btnLaunchConfigurator.Image = global::TagManager.Properties.Resources.readerConf;
            this.btnLaunchConfigurator.Name = "btnLaunchConfigurator";
            this.btnLaunchConfigurator.Click += new System.EventHandler(this.btnLaunchConfigurator_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.btnLaunchConfigurator);
            this.groupBox1.Controls.Add(this.btnMaintenance);
            this.groupBox1.Controls.Add(this.btnReaderClock);
            this.groupBox1.Controls.Add(this.btnSessionNames);
            this.groupBox1.Controls.Add(this.btnProfiles);
            this.groupBox1.Controls.Add(this.btnDataEntry);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnLoad
            // 
            resources.ApplyResources(this.btnLoad, "btnLoad");
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // ctrlConfigureReader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.btnSettingMode);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnApplySettings);
            this.Controls.Add(this.grpConfigControls);
            this.Name = "ctrlConfigureReader";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnApplySettings;
        private System.Windows.Forms.Button btnSettingMode;
        private System.Windows.Forms.Button btnReaderClock;
        private System.Windows.Forms.Button btnProfiles;
        private System.Windows.Forms.GroupBox grpConfigControls;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnDataEntry;
        private System.Windows.Forms.Button btnSessionNames;
        private System.Windows.Forms.Button btnMaintenance;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.Button btnLaunchConfigurator;
    }
}

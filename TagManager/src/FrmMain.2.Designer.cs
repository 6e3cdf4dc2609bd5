namespace TagManager
{
    partial class FrmMain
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.uiGroupBox1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.gridTags = new TagManager.ctrlTagGrid();
            this.btnTagsSave = new System.Windows.Forms.Button();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnTagWorkspace = new System.Windows.Forms.Button();
            this.btnClearAll = new System.Windows.Forms.Button();
            this.btnCombineTags = new System.Windows.Forms.Button();
            this.btnAddTag = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.connectiontoolstripButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.DisconnectiontoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuConnectLast = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuPortSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.menuConnectSerial = new System.Windows.Forms.ToolStripMenuItem();
            this.menuConnectUSB = new System.Windows.Forms.ToolStripMenuItem();
            this.menuConnectBluetooth = new System.Windows.Forms.ToolStripMenuItem();
            this.menuConnectOtherPort = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.menuBluetoothTool = new System.Windows.Forms.ToolStripMenuItem();
            this.menuWifiTool = new System.Windows.Forms.ToolStripMenuItem();
            this.menuCommsOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRemoteConnectAddress = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.helpTeamViewer = new System.Windows.Forms.ToolStripMenuItem();
            this.helpReinstallDrivers = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.menuCheckUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStripReader = new System.Windows.Forms.ToolStripLabel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBarConection = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelConnection = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ctrlMenuBar1 = new TagManager.Controls.CtrlMenuBar();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.uiGroupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridTags)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.uiGroupBox1);
            // 
            // uiGroupBox1
            // 
            this.uiGroupBox1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.uiGroupBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.uiGroupBox1.Controls.Add(this.label1);
            this.uiGroupBox1.Controls.Add(this.gridTags);
            this.uiGroupBox1.Controls.Add(this.btnTagsSave);
            this.uiGroupBox1.Controls.Add(this.btnPrint);
            this.uiGroupBox1.Controls.Add(this.btnTagWorkspace);
            this.uiGroupBox1.Controls.Add(this.btnClearAll);
            this.uiGroupBox1.Controls.Add(this.btnCombineTags);
            this.uiGroupBox1.Controls.Add(this.btnAddTag);
            resources.ApplyResources(this.uiGroupBox1, "uiGroupBox1");
            this.uiGroupBox1.Name = "uiGroupBox1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Name = "label1";
            // 
            // gridTags
            // 
            this.gridTags.AllowColumnDrag = false;
            resources.ApplyResources(this.gridTags, "gridTags");
            this.gridTags.BoundMode = Janus.Windows.GridEX.BoundMode.Bound;
            this.gridTags.DelayEditionOnClick = true;
            this.gridTags.GroupByBoxVisible = false;
            this.gridTags.Name = "gridTags";
            this.gridTags.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.False;
            this.gridTags.SelectionMode = Janus.Windows.GridEX.SelectionMode.MultipleSelection;
            // 
            // btnTagsSave
            // 
            resources.ApplyResources(this.btnTagsSave, "btnTagsSave");
            this.btnTagsSave.Name = "btnTagsSave";
            this.btnTagsSave.UseVisualStyleBackColor = true;
            this.btnTagsSave.Click += new System.EventHandler(this.btnTagsSave_Click);
            // 
            // btnPrint
            // 
            resources.ApplyResources(this.btnPrint, "btnPrint");
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // btnTagWorkspace
            // 
            resources.ApplyResources(this.btnTagWorkspace, "btnTagWorkspace");
            this.btnTagWorkspace.Name = "btnTagWorkspace";
            this.btnTagWorkspace.UseVisualStyleBackColor = true;
            this.btnTagWorkspace.Click += new System.EventHandler(this.btnTagWorkspace_Click);
            // 
            // btnClearAll
            // 
            resources.ApplyResources(this.btnClearAll, "btnClearAll");
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.UseVisualStyleBackColor = true;
            this.btnClearAll.Click += new System.EventHandler(this.btnClearAll_Click);
            // 
            // btnCombineTags
            // 
            resources.ApplyResources(this.btnCombineTags, "btnCombineTags");
            this.btnCombineTags.Name = "btnCombineTags";
            this.btnCombineTags.UseVisualStyleBackColor = true;
            this.btnCombineTags.Click += new System.EventHandler(this.btnCombineTags_Click);
            // 
            // btnAddTag
            // 
            resources.ApplyResources(this.btnAddTag, "btnAddTag");
            this.btnAddTag.Name = "btnAddTag";
            this.btnAddTag.UseVisualStyleBackColor = true;
            this.btnAddTag.Click += new System.EventHandler(this.btnAddTag_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectiontoolstripButton,
            this.toolStripDropDownButton2,
            this.menuStripReader});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // connectiontoolstripButton
            // 
            resources.ApplyResources(this.connectiontoolstripButton, "connectiontoolstripButton");
            this.connectiontoolstripButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.DisconnectiontoolStripMenuItem,
            this.menuConnectLast,
            this.toolStripSeparator1,
            this.menuPortSearch,
            this.menuConnectSerial,
            this.menuConnectUSB,
            this.menuConnectBluetooth,
            this.menuConnectOtherPort,
            this.toolStripSeparator3,
            this.menuBluetoothTool,
            this.menuWifiTool,
            this.menuCommsOptions,
            this.menuRemoteConnectAddress});
            this.connectiontoolstripButton.Image = global::TagManager.Properties.Resources.Connect;
            this.connectiontoolstripButton.Name = "connectiontoolstripButton";
            this.connectiontoolstripButton.ShowDropDownArrow = false;
            this.connectiontoolstripButton.Click += new System.EventHandler(this.connectiontoolstripButton_Click);
            // 
            // DisconnectiontoolStripMenuItem
            // 
            resources.ApplyResources(this.DisconnectiontoolStripMenuItem, "DisconnectiontoolStripMenuItem");
            this.DisconnectiontoolStripMenuItem.Image = global::TagManager.Properties.Resources.Disconnect;
            this.DisconnectiontoolStripMenuItem.Name = "DisconnectiontoolStripMenuItem";
            this.DisconnectiontoolStripMenuItem.Click += new System.EventHandler(this.DisconnectiontoolStripMenuItem_Click);
            // 
            // menuConnectLast
            // 
            resources.ApplyResources(this.menuConnectLast, "menuConnectLast");
            this.menuConnectLast.Name = "menuConnectLast";
            this.menuConnectLast.Click += new System.EventHandler(this.menuConnectLast_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // menuPortSearch
            // 
            this.menuPortSearch.Image = global::TagManager.Properties.Resources.ComPortConnect;
            this.menuPortSearch.Name = "menuPortSearch";
            resources.ApplyResources(this.menuPortSearch, "menuPortSearch");
            this.menuPortSearch.Click += new System.EventHandler(this.menuPortSearch_Click);
            // 
            // menuConnectSerial
            // 
            this.menuConnectSerial.Image = global::TagManager.Properties.Resources.ComPort;
            this.menuConnectSerial.Name = "menuConnectSerial";
            resources.ApplyResources(this.menuConnectSerial, "menuConnectSerial");
            this.menuConnectSerial.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuConnectSerial_DropDownItemClicked);
            // 
            // menuConnectUSB
            // 
            this.menuConnectUSB.Image = global::TagManager.Properties.Resources.USB_16x16;
            this.menuConnectUSB.Name = "menuConnectUSB";
            resources.ApplyResources(this.menuConnectUSB, "menuConnectUSB");
            this.menuConnectUSB.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuConnectUSB_DropDownItemClicked);
            // 
            // menuConnectBluetooth
            // 
            this.menuConnectBluetooth.Image = global::TagManager.Properties.Resources.bluetooth;
            this.menuConnectBluetooth.Name = "menuConnectBluetooth";
            resources.ApplyResources(this.menuConnectBluetooth, "menuConnectBluetooth");
            this.menuConnectBluetooth.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuConnectBluetooth_DropDownItemClicked);
            // 
            // menuConnectOtherPort
            // 
            this.menuConnectOtherPort.Name = "menuConnectOtherPort";
            resources.ApplyResources(this.menuConnectOtherPort, "menuConnectOtherPort");
            this.menuConnectOtherPort.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuConnectSerial_DropDownItemClicked);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // menuBluetoothTool
            // 
            this.menuBluetoothTool.Image = global::TagManager.Properties.Resources._001_32;
            this.menuBluetoothTool.Name = "menuBluetoothTool";
            resources.ApplyResources(this.menuBluetoothTool, "menuBluetoothTool");
            this.menuBluetoothTool.Click += new System.EventHandler(this.menuBluetoothTool_Click);
            // 
            // menuWifiTool
            // 
            this.menuWifiTool.Image = global::TagManager.Properties.Resources.WiFi_On;
            this.menuWifiTool.Name = "menuWifiTool";
            resources.ApplyResources(this.menuWifiTool, "menuWifiTool");
            this.menuWifiTool.Click += new System.EventHandler(this.menuWifiTool_Click);
            // 
            // menuCommsOptions
            // 
            this.menuCommsOptions.Image = global::TagManager.Properties.Resources.gnome_networktool_24x24;
            this.menuCommsOptions.Name = "menuCommsOptions";
            resources.ApplyResources(this.menuCommsOptions, "menuCommsOptions");
            this.menuCommsOptions.Click += new System.EventHandler(this.menuCommsOptions_Click);
            // 
            // menuRemoteConnectAddress
            // 
            resources.ApplyResources(this.menuRemoteConnectAddress, "menuRemoteConnectAddress");
            this.menuRemoteConnectAddress.Name = "menuRemoteConnectAddress";
            this.menuRemoteConnectAddress.Click += new System.EventHandler(this.menuRemoteConnectAddress_Click);
            // 
            // toolStripDropDownButton2
            // 
            resources.ApplyResources(this.toolStripDropDownButton2, "toolStripDropDownButton2");
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpTeamViewer,
            this.helpReinstallDrivers,
            this.toolStripSeparator5,
            this.menuCheckUpdates});
            this.toolStripDropDownButton2.Image = global::TagManager.Properties.Resources.Unknown;
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.ShowDropDownArrow = false;
            // 
            // helpTeamViewer
            // 
            this.helpTeamViewer.Name = "helpTeamViewer";
            resources.ApplyResources(this.helpTeamViewer, "helpTeamViewer");
            this.helpTeamViewer.Click += new System.EventHandler(this.helpTeamViewer_Click);
            // 
            // helpReinstallDrivers
            // 
            this.helpReinstallDrivers.Name = "helpReinstallDrivers";
            resources.ApplyResources(this.helpReinstallDrivers, "helpReinstallDrivers");
            this.helpReinstallDrivers.Click += new System.EventHandler(this.helpReinstallDrivers_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // menuCheckUpdates
            // 
            this.menuCheckUpdates.Name = "menuCheckUpdates";
            resources.ApplyResources(this.menuCheckUpdates, "menuCheckUpdates");
            this.menuCheckUpdates.Click += new System.EventHandler(this.menuCheckUpdates_Click);
            // 
            // menuStripReader
            // 
            this.menuStripReader.Name = "menuStripReader";
            resources.ApplyResources(this.menuStripReader, "menuStripReader");
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBarConection,
            this.toolStripStatusLabel2,
            this.toolStripStatusLabelConnection,
            this.toolStripStatusLabel3,
            this.toolStripStatusLabel4});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            // 
            // toolStripProgressBarConection
            // 
            this.toolStripProgressBarConection.Name = "toolStripProgressBarConection";
            resources.ApplyResources(this.toolStripProgressBarConection, "toolStripProgressBarConection");
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            resources.ApplyResources(this.toolStripStatusLabel2, "toolStripStatusLabel2");
            // 
            // toolStripStatusLabelConnection
            // 
            this.toolStripStatusLabelConnection.Name = "toolStripStatusLabelConnection";
            resources.ApplyResources(this.toolStripStatusLabelConnection, "toolStripStatusLabelConnection");
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            resources.ApplyResources(this.toolStripStatusLabel3, "toolStripStatusLabel3");
            // 
            // toolStripStatusLabel4
            // 
            this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            resources.ApplyResources(this.toolStripStatusLabel4, "toolStripStatusLabel4");
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ctrlMenuBar1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ctrlMenuBar1
            // 
            this.ctrlMenuBar1.BackColor = System.Drawing.SystemColors.InactiveBorder;
            resources.ApplyResources(this.ctrlMenuBar1, "ctrlMenuBar1");
            this.ctrlMenuBar1.Name = "ctrlMenuBar1";
            // 
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "FrmMain";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.uiGroupBox1.ResumeLayout(false);
            this.uiGroupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridTags)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region General_Form_Declarations
        private Controls.CtrlMenuBar ctrlMenuBar1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton connectiontoolstripButton;
        private System.Windows.Forms.ToolStripMenuItem DisconnectiontoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuConnectLast;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem menuPortSearch;
        private System.Windows.Forms.ToolStripMenuItem menuConnectSerial;
        private System.Windows.Forms.ToolStripMenuItem menuConnectUSB;
        private System.Windows.Forms.ToolStripMenuItem menuConnectBluetooth;
        private System.Windows.Forms.ToolStripMenuItem menuConnectOtherPort;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem menuBluetoothTool;
        private System.Windows.Forms.ToolStripMenuItem menuCommsOptions;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton2;
        private System.Windows.Forms.ToolStripMenuItem helpTeamViewer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem menuCheckUpdates;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBarConection;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelConnection;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnAddTag;
        private System.Windows.Forms.Panel uiGroupBox1;
        private System.Windows.Forms.Button btnTagWorkspace;
        private System.Windows.Forms.Panel panel1;
        private ctrlTagGrid gridTags;
        private System.Windows.Forms.Button btnCombineTags;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnTagsSave;
        private System.Windows.Forms.Button btnClearAll;
        private System.Windows.Forms.ToolStripLabel menuStripReader;
        private System.Windows.Forms.ToolStripMenuItem menuRemoteConnectAddress;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem helpReinstallDrivers;
        private System.Windows.Forms.ToolStripMenuItem menuWifiTool;
        #endregion

    }
}

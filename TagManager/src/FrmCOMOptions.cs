/*
 * Shows the five serial port settings in drop-down lists and writes them back to the application
 * settings. The constructor copies the stored values into the lists, and OK copies the lists back
 * and saves them. Cancel closes without writing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Text;


namespace TagManager
{
  /// <summary>
  /// Dialog that edits the serial port settings. The values are only written when the OK button
  /// handler runs.
  /// </summary>
  public class FrmCOMOptions : System.Windows.Forms.Form
  {
    #region Constructor

      /// <summary>
      /// The combos are DropDownList with items from resources, so the stored settings are shown
      /// only as far as they match those items.
      /// </summary>
      public FrmCOMOptions()
      {
        // Must run first: it creates the combos and fills their Items, and the assignments below
        // need both.
        InitializeComponent();
        // The bit rate is stored as an int, so it is shown as text here and turned back with
        // int.Parse on OK. That round trip only works while every item is a plain integer.
        cbBitRate.Text = TagManager.Properties.Settings.Default.COM_BitRate.ToString();
        cbDataBits.Text = TagManager.Properties.Settings.Default.COM_Databits;
        cbParaty.Text = TagManager.Properties.Settings.Default.COM_Paraty;
        cbStopBits.Text = TagManager.Properties.Settings.Default.COM_StopBits;
        cbFlowControl.Text = TagManager.Properties.Settings.Default.COM_FlowControl;
      }
    #endregion

    #region OTHER EVENT HANDLERS

      /// <summary>
      /// Closing here leaves the settings as they were. Changes made in the combos are dropped with
      /// the form.
      /// </summary>
      private void Comm_buttCancel_Click(object sender, EventArgs e)
      {
        this.Close();
      }

      /// <summary>
      /// int.Parse throws if no bit rate is selected. Save persists all five values together.
      /// </summary>
      private void ultraButton1_Click(object sender, EventArgs e)
      {
        // The parse comes first, so a failure throws before any of the five settings is changed.
        TagManager.Properties.Settings.Default.COM_BitRate = int.Parse(cbBitRate.Text);
        TagManager.Properties.Settings.Default.COM_Databits = cbDataBits.Text;
        TagManager.Properties.Settings.Default.COM_Paraty = cbParaty.Text;
        TagManager.Properties.Settings.Default.COM_StopBits = cbStopBits.Text;
        TagManager.Properties.Settings.Default.COM_FlowControl = cbFlowControl.Text;
        // Without Save, the changes last only for this run of the program.
        TagManager.Properties.Settings.Default.Save();
      }
      #endregion

    #region Auto-generated code
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Text, sizes and positions come from the form's resources through ApplyResources. The table
    /// puts labels in column 1 and combos in column 2. Rows 0 to 4 hold bit rate, data bits,
    /// parity, stop bits and flow control.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCOMOptions));
        this.m_groupEIDTag = new System.Windows.Forms.GroupBox();
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this.cbBitRate = new System.Windows.Forms.ComboBox();
        this.cbFlowControl = new System.Windows.Forms.ComboBox();
        this.m_lblEIDTag = new System.Windows.Forms.Label();
        this.cbStopBits = new System.Windows.Forms.ComboBox();
        this.ultraLabel4 = new System.Windows.Forms.Label();
        this.cbParaty = new System.Windows.Forms.ComboBox();
        this.ultraLabel1 = new System.Windows.Forms.Label();
        this.cbDataBits = new System.Windows.Forms.ComboBox();
        this.ultraLabel2 = new System.Windows.Forms.Label();
        this.ultraLabel3 = new System.Windows.Forms.Label();
        this.Comm_buttCancel = new System.Windows.Forms.Button();
        this.ultraButton1 = new System.Windows.Forms.Button();
        this.m_groupEIDTag.SuspendLayout();
        this.tableLayoutPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // m_groupEIDTag
        // 
        this.m_groupEIDTag.Controls.Add(this.tableLayoutPanel1);
        resources.ApplyResources(this.m_groupEIDTag, "m_groupEIDTag");
        this.m_groupEIDTag.Name = "m_groupEIDTag";
        this.m_groupEIDTag.TabStop = false;
        // 
        // tableLayoutPanel1
        // 
        this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
        this.tableLayoutPanel1.Controls.Add(this.cbBitRate, 2, 0);
        this.tableLayoutPanel1.Controls.Add(this.cbFlowControl, 2, 4);
        this.tableLayoutPanel1.Controls.Add(this.m_lblEIDTag, 1, 0);
        this.tableLayoutPanel1.Controls.Add(this.cbStopBits, 2, 3);
        this.tableLayoutPanel1.Controls.Add(this.ultraLabel4, 1, 4);
        this.tableLayoutPanel1.Controls.Add(this.cbParaty, 2, 2);
        this.tableLayoutPanel1.Controls.Add(this.ultraLabel1, 1, 1);
        this.tableLayoutPanel1.Controls.Add(this.cbDataBits, 2, 1);
        this.tableLayoutPanel1.Controls.Add(this.ultraLabel2, 1, 2);
        this.tableLayoutPanel1.Controls.Add(this.ultraLabel3, 1, 3);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // cbBitRate
        // 
        resources.ApplyResources(this.cbBitRate, "cbBitRate");
        this.cbBitRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbBitRate.FormattingEnabled = true;
        this.cbBitRate.Items.AddRange(new object[] {
            resources.GetString("cbBitRate.Items"),
            resources.GetString("cbBitRate.Items1"),
            resources.GetString("cbBitRate.Items2"),
            resources.GetString("cbBitRate.Items3"),
            resources.GetString("cbBitRate.Items4"),
            resources.GetString("cbBitRate.Items5"),
            resources.GetString("cbBitRate.Items6"),
            resources.GetString("cbBitRate.Items7")});
        this.cbBitRate.Name = "cbBitRate";
        // 
        // cbFlowControl
        // 
        resources.ApplyResources(this.cbFlowControl, "cbFlowControl");
        this.cbFlowControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbFlowControl.FormattingEnabled = true;
        this.cbFlowControl.Items.AddRange(new object[] {
            resources.GetString("cbFlowControl.Items"),
            resources.GetString("cbFlowControl.Items1")});
        this.cbFlowControl.Name = "cbFlowControl";
        // 
        // m_lblEIDTag
        // 
        resources.ApplyResources(this.m_lblEIDTag, "m_lblEIDTag");
        this.m_lblEIDTag.Name = "m_lblEIDTag";
        // 
        // cbStopBits
        // 
        resources.ApplyResources(this.cbStopBits, "cbStopBits");
        this.cbStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbStopBits.FormattingEnabled = true;
        this.cbStopBits.Items.AddRange(new object[] {
            resources.GetString("cbStopBits.Items")});
        this.cbStopBits.Name = "cbStopBits";
        // 
        // ultraLabel4
        // 
        resources.ApplyResources(this.ultraLabel4, "ultraLabel4");
        this.ultraLabel4.Name = "ultraLabel4";
        // 
        // cbParaty
        // 
        resources.ApplyResources(this.cbParaty, "cbParaty");
        this.cbParaty.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbParaty.FormattingEnabled = true;
        this.cbParaty.Items.AddRange(new object[] {
            resources.GetString("cbParaty.Items"),
            resources.GetString("cbParaty.Items1"),
            resources.GetString("cbParaty.Items2")});
        this.cbParaty.Name = "cbParaty";
        // 
        // ultraLabel1
        // 
        resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
        this.ultraLabel1.Name = "ultraLabel1";
        // 
        // cbDataBits
        // 
        resources.ApplyResources(this.cbDataBits, "cbDataBits");
        this.cbDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cbDataBits.FormattingEnabled = true;
        this.cbDataBits.Items.AddRange(new object[] {
            resources.GetString("cbDataBits.Items")});
        this.cbDataBits.Name = "cbDataBits";
        // 
        // ultraLabel2
        // 
        resources.ApplyResources(this.ultraLabel2, "ultraLabel2");
        this.ultraLabel2.Name = "ultraLabel2";
        // 
        // ultraLabel3
        // 
        resources.ApplyResources(this.ultraLabel3, "ultraLabel3");
        this.ultraLabel3.Name = "ultraLabel3";
        // 
        // Comm_buttCancel
        // 
        this.Comm_buttCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.Comm_buttCancel, "Comm_buttCancel");
        this.Comm_buttCancel.Name = "Comm_buttCancel";
        this.Comm_buttCancel.Click += new System.EventHandler(this.Comm_buttCancel_Click);
        // 
        // ultraButton1
        // 
        this.ultraButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this.ultraButton1, "ultraButton1");
        this.ultraButton1.Name = "ultraButton1";
        this.ultraButton1.Click += new System.EventHandler(this.ultraButton1_Click);
        // 
        // frmCOMOptions
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.ultraButton1);
        this.Controls.Add(this.Comm_buttCancel);
        this.Controls.Add(this.m_groupEIDTag);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "frmCOMOptions";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.m_groupEIDTag.ResumeLayout(false);
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.ResumeLayout(false);

    }

      private System.Windows.Forms.GroupBox m_groupEIDTag;
      private System.Windows.Forms.Label m_lblEIDTag;
      private System.Windows.Forms.Label ultraLabel1;
      private System.Windows.Forms.ComboBox cbFlowControl;
      private System.Windows.Forms.Label ultraLabel4;
      private System.Windows.Forms.ComboBox cbStopBits;
      private System.Windows.Forms.Label ultraLabel3;
      private System.Windows.Forms.ComboBox cbParaty;
      private System.Windows.Forms.Label ultraLabel2;
      private System.Windows.Forms.ComboBox cbDataBits;
      private System.Windows.Forms.ComboBox cbBitRate;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
      private System.Windows.Forms.Button Comm_buttCancel;
      private System.Windows.Forms.Button ultraButton1;      private System.ComponentModel.IContainer components = null;

    #endregion
  }
}

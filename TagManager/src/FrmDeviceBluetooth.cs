/*
 * Shows a dialog that lists Bluetooth devices and lets the user pair a device, unpair it, or
 * connect a reader to its serial port. Every slow step runs on one BackgroundWorker. A click
 * handler stores a command string in CommCmd and starts the worker. DoWork branches on that
 * string, and RunWorkerCompleted branches on the same string to update the controls. Clicking a
 * list row copies its port and address into _PortCom and _address, which the later commands read.
 * Pairing writes back the port it obtains. The discovered list is cached in devicenames until the
 * Discovery button discards it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager
{
  public class FrmDeviceBluetooth : System.Windows.Forms.Form
  {
    #region Constructor

      /// <summary>
      /// CurrentPort is kept so that unpairing can tell whether the device being removed uses the
      /// port the caller had open.
      /// </summary>
      public FrmDeviceBluetooth(string CurrentPort)
      {
        InitializeComponent();
        int BaudrateDevice = TagManager.Properties.Settings.Default.COM_BitRate;
        int Databits = int.Parse(TagManager.Properties.Settings.Default.COM_Databits);
        string Paraty = TagManager.Properties.Settings.Default.COM_Paraty;
        string StopBits = TagManager.Properties.Settings.Default.COM_StopBits;
        string FlowControl = TagManager.Properties.Settings.Default.COM_FlowControl;
        
        this.FormCurrentPort = CurrentPort;
      }
    #endregion
  
    #region Private Fields

      private string FormCurrentPort;
      /// <summary>
      /// Holds "discover_devices", "pair_device" or "connect_reader". DoWork and RunWorkerCompleted
      /// both read it, so it is set only while the worker is idle.
      /// </summary>
      private string CommCmd;
      /// <summary>
      /// PIN typed by the user. The worker thread passes it to Pairbluetooth.
      /// </summary>
      private string btpin;
      /// <summary>
      /// Address of the selected row with its colons removed, as BlueToothClass takes it.
      /// </summary>
      private string _address = string.Empty;
      /// <summary>
      /// Port of the selected row. An empty value means the device has no serial port yet. After
      /// pairing it holds the port returned by GetBluetoothSerialPort.
      /// </summary>
      public string _PortCom = string.Empty;
      /// <summary>
      /// Cached result of GetDevicesBluetooth. When it is null, the next scan queries again. Each
      /// entry holds name, port and address separated by 'µ'.
      /// </summary>
      private IList<string> devicenames = null;
    #endregion

    #region Event Methods

      /// <summary>
      /// A scan starts as soon as the dialog opens.
      /// </summary>
      public void frmBluetooth_Load(object sender, System.EventArgs e)
      {
        DiscoverBluetooth();
      }

      public void m_buttDiscovery_Click(object sender, System.EventArgs e)
      {
          // Dropping the cache forces DoWork to query the devices again. Without this, a rescan
          // would only redraw the old list.
          if (devicenames != null)
          {
              devicenames.Clear();
              devicenames = null;
          }
          DiscoverBluetooth();
      }

      /// <summary>
      /// Every action is disabled during the scan. On completion only Discovery and the list come
      /// back, and the other buttons wait for a row click. If the worker is already busy, nothing
      /// starts and the controls stay as they are.
      /// </summary>
      private void DiscoverBluetooth()
      {
          if (BGW_Connection.IsBusy)
              return;
          m_buttPair.Enabled = false;
          m_buttDiscovery.Enabled = false;
          m_buttDisconnect.Enabled = false;
          m_buttProtocol.Enabled = false;
          this.listBlutooth.Enabled = false;
          try
          {
              if (!(BGW_Connection.IsBusy))	//if background worker has finished it's job
              {
                  CommCmd = "discover_devices";
                  System.Windows.Forms.Application.UseWaitCursor = true;
                  // Pumping messages here lets the wait cursor appear before the worker starts.
                  Application.DoEvents();
                  BGW_Connection.RunWorkerAsync();
              }
          }
          catch (Exception Excep)
          {
              Console.WriteLine(Excep.ToString());
          }

      }
      /// <summary>
      /// Trims the input, then puts a colon before every pair of characters after the first pair.
      /// CountCar reaches 3 on the third character, so a colon is added and the count restarts at
      /// 1. For example, "001122AABBCC" becomes "00:11:22:AA:BB:CC", "ABC" becomes "AB:C", and an
      /// empty string stays empty.
      /// </summary>
      private string FormatAddressBluetooth(string  AdddressBlutooth)
      {
          char[] ArrayChar = AdddressBlutooth.Trim().ToCharArray();
          string stringConcat = string.Empty;
          int CountCar = 0;
          foreach (char item in ArrayChar)
          {
                CountCar ++;
                if (CountCar > 2)
                {
                    stringConcat += ":";
                    CountCar = 1;
                }
                stringConcat += item.ToString();
          }
          return stringConcat;
      }

      private void ultraButton2_Click(object sender, System.EventArgs e)
      {
        this.Close();
      }
    
      private void m_buttPair_Click(object sender, System.EventArgs e)
      {
        btpin = Microsoft.VisualBasic.Interaction.InputBox(Resource_Labels.MessageBoxBlueTooth_PIN, Resource_Labels.MessageBoxBlueTooth_title, "1234", 200, 200);
        // Cancelling the VB InputBox returns an empty string, so nothing starts and the Pair
        // button stays enabled.
        if (btpin.Length > 0 )
        {
          m_buttPair.Enabled = false;
          if (!(BGW_Connection.IsBusy))	//if background worker has finished it's job
          {
            CommCmd = "pair_device";
            BGW_Connection.RunWorkerAsync();
          }
        }
      }
    

      private void listBlutooth_Click(object sender, System.EventArgs e)
      {
          // Column 1 holds the port and column 2 the address. The colons are removed to undo
          // FormatAddressBluetooth before the address is passed to BlueToothClass.
          this._PortCom = this.listBlutooth.SelectedItems[0].SubItems[this.listBlutooth.Columns[1].Index].Text.Trim();
          this._address = this.listBlutooth.SelectedItems[0].SubItems[this.listBlutooth.Columns[2].Index].Text.Replace(":","");

          // A non-empty port means the device is paired with a serial port, so Connect and Unpair
          // apply. An empty port offers only Pair.
          if (this._PortCom.Length > 0)
          {
              this.m_buttProtocol.Enabled = true;
              this.m_buttPair.Enabled = false;
              this.m_buttDisconnect.Enabled = true;
          }
          else
          {
              this.m_buttProtocol.Enabled = false;
              this.m_buttPair.Enabled = true;
              this.m_buttDisconnect.Enabled = false;
          }
      
      }
      #region Background Worker
      //============================================================
      #region User Controls (Connect, Config & SW_Version)
      //============================================================
      private void BGW_Connection_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
      {
        {
          // DoWork runs on a pool thread, so every control access is marshalled to the UI thread
          // through Invoke.
          this.Invoke((MethodInvoker)delegate()
          {
              System.Windows.Forms.Application.UseWaitCursor = true;
              this.UseWaitCursor = true;
          });
          Application.DoEvents();
          // The default result of 0 means success for pairing. Pairing sets 1 when it is refused
          // and 2 when it succeeds but Connect fails. The connect_reader case replaces the result
          // with a bool.
          e.Result = 0;
          //Switch the command to be done by the background worker
          switch (CommCmd)
          {
            case "discover_devices":
              try
              {
                  // If the query throws, the worker returns with result 0. The completion handler
                  // still enables Discovery and the list again.
                  if (devicenames == null) devicenames = (IList<string>)GarlaFen.BlueToothClass.GetDevicesBluetooth();
              }
              catch
              {
                  return;
              }
              //Add liste devices one by one
              this.Invoke((MethodInvoker)delegate()
              {
                    // The list is emptied first so that a repeated scan does not add duplicate
                    // rows.
                    listBlutooth.Items.Clear();
              });
              foreach (string device in devicenames)
              {
                  ListViewItem item = new ListViewItem();
                  // Index 7 is the image with key "bluetooth.png" in m_imageList_Bluetooth.
                  item.ImageIndex = 7;
                  item.Text = device;
                  // Fields: ta[0] is the device name, ta[1] the port and ta[2] the address without
                  // separators, which is formatted for display.
                  string[] ta = device.Split(new Char[] { 'µ' });
                  item.Text = ta[0];
                  item.SubItems.Add(ta[1]);
                  item.SubItems.Add(this.FormatAddressBluetooth(ta[2]));
                  ListViewItem.ListViewSubItem subitem = new ListViewItem.ListViewSubItem();
                  subitem.Text = "";
                  item.UseItemStyleForSubItems = false;
                        this.Invoke((MethodInvoker)delegate()
                        {
                            listBlutooth.Items.Add(item);
                        });
              }
              break;
            case "pair_device":
                  if (GarlaFen.BlueToothClass.Pairbluetooth(_address, btpin))
                {
                      if (!GarlaFen.BlueToothClass.Connect(_address))
                    {
                        e.Result = 2;
                    }
                }
                  else
                  {
                      e.Result = 1;
                  }
                  // The port is looked up whatever the pairing outcome, but it reaches the row
                  // only when the result is 0.
                  _PortCom = GarlaFen.BlueToothClass.GetBluetoothSerialPort(_address);
                  break;
              
            case "connect_reader":
              e.Result = ReaderManager.Instance.TestNewConnection(new ReaderBluetooth(_PortCom));
              break;
          }
        }
      }

      /// <summary>
      /// Runs on the UI thread after DoWork. CommCmd still holds the command that was started.
      /// </summary>
      private void BGW_Connection_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
      {
          switch (CommCmd)
          {
              case "pair_device":
                  if ((int)e.Result == 0)
                  {
                      // The selection is cleared, so the user must click the row again. That click
                      // is what enables Connect and Unpair through listBlutooth_Click.
                      listBlutooth.SelectedItems[0].SubItems[this.listBlutooth.Columns[1].Index].Text = _PortCom;
                      listBlutooth.SelectedItems[0].Selected = false;
                      listBlutooth.Invalidate();
                  }
                  else
                  {
                      if ((int)e.Result == 1)
                      {
                          MessageBox.Show(this, Resource_Labels.MessageBoxBlueTooth_NoPair, Resource_Labels.MessageBoxBlueTooth_title, MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                      }
                      else
                      {
                          MessageBox.Show(this, Resource_Labels.MessageBoxBlueTooth_noport, Resource_Labels.MessageBoxBlueTooth_title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                      }                  
                  }
                  break;
              case "connect_reader":
                  if (!(bool)e.Result)
                  {
                      MessageBox.Show(this, Resource_Labels.MessageBoxVersionFailure_text, Resource_Labels.MessageBoxVersionFailure_title, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                  }
                  else
                  {
                      // A successful reader connection closes the dialog.
                      this.Close();
                  }
                  break;
              case "discover_devices":
                  // After a scan only Discovery and the list come back. The other buttons wait for
                  // a row click.
                  listBlutooth.Enabled = true;
                  this.m_buttDiscovery.Enabled = true;
                  break;
          }
          this.Cursor = Cursors.Default;
          this.UseWaitCursor = false;
          System.Windows.Forms.Application.UseWaitCursor = false;
          this.UseWaitCursor = false;
          Application.DoEvents();

      }
      #endregion
      #endregion

      /// <summary>
      /// Runs synchronously on the UI thread. If RemoveDevice succeeds and the row's port equals
      /// the port the form was opened with, ReaderManager drops its device. The port cell is then
      /// blanked, which matches the rule in listBlutooth_Click that an empty port means unpaired.
      /// </summary>
      private void m_buttUnpair_Click(object sender, System.EventArgs e)
      {
        System.Windows.Forms.Application.UseWaitCursor = true;
        Application.DoEvents();

        this.m_buttDisconnect.Enabled = false;
        this.m_buttProtocol.Enabled = false;
        if (GarlaFen.BlueToothClass.RemoveDevice(_address))
        {
          if (this.listBlutooth.SelectedItems[0].SubItems[this.listBlutooth.Columns[1].Index].Text == this.FormCurrentPort)
            ReaderManager.Instance.RemoveDevice(null);

          this.listBlutooth.SelectedItems[0].SubItems[this.listBlutooth.Columns[1].Index].Text = "";
          this.listBlutooth.SelectedItems[0].Selected = false;
          this.listBlutooth.Invalidate();
        }
        System.Windows.Forms.Application.UseWaitCursor = false;
      }

      /// <summary>
      /// Wired to m_buttProtocol. The worker tests a new ReaderBluetooth on _PortCom, and
      /// RunWorkerCompleted either closes the form or shows the failure. The wait cursor is reset
      /// as soon as the worker starts.
      /// </summary>
      private void m_buttConnect_Click(object sender, System.EventArgs e)
      {
        if (_PortCom != "")
        {
          System.Windows.Forms.Application.UseWaitCursor = true;
          Application.DoEvents();
          this.m_buttProtocol.Enabled = false;
          this.m_buttDisconnect.Enabled = false;
          try
          {
            if (!(BGW_Connection.IsBusy))	//if background worker has finished it's job
            {
              this.CommCmd = "connect_reader";
              BGW_Connection.RunWorkerAsync(_PortCom);
            }
          }
          catch (Exception Excep)
          {
            Console.WriteLine(Excep.ToString());
          }
          System.Windows.Forms.Application.UseWaitCursor = false;
          this.UseWaitCursor = false;
        }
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
    /// The column order Devices, Port, Address gives the indices 0, 1 and 2 that the handlers read
    /// through Columns[1] and Columns[2]. The eight images load from the resource keys
    /// "m_imageList_Bluetooth.Images" and "m_imageList_Bluetooth.Images1" through
    /// "m_imageList_Bluetooth.Images7".
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDeviceBluetooth));
        this.listBlutooth = new System.Windows.Forms.ListView();
        this.Devices = new System.Windows.Forms.ColumnHeader();
        this.Port = new System.Windows.Forms.ColumnHeader();
        this.Address = new System.Windows.Forms.ColumnHeader();
        this.m_imageList_Bluetooth = new System.Windows.Forms.ImageList(this.components);
        this.ultraButton2 = new System.Windows.Forms.Button();
        this.m_groupEIDTag = new System.Windows.Forms.GroupBox();
        this.m_buttProtocol = new System.Windows.Forms.Button();
        this.m_buttDisconnect = new System.Windows.Forms.Button();
        this.m_buttPair = new System.Windows.Forms.Button();
        this.m_buttDiscovery = new System.Windows.Forms.Button();
        this.bg_Devices = new System.ComponentModel.BackgroundWorker();
        this.BGW_Connection = new System.ComponentModel.BackgroundWorker();
        this.m_groupEIDTag.SuspendLayout();
        this.SuspendLayout();
        // 
        // listBlutooth
        // 
        resources.ApplyResources(this.listBlutooth, "listBlutooth");
        this.listBlutooth.BackColor = System.Drawing.SystemColors.Window;
        this.listBlutooth.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Devices,
            this.Port,
            this.Address});
        this.listBlutooth.FullRowSelect = true;
        this.listBlutooth.Name = "listBlutooth";
        this.listBlutooth.SmallImageList = this.m_imageList_Bluetooth;
        this.listBlutooth.UseCompatibleStateImageBehavior = false;
        this.listBlutooth.View = System.Windows.Forms.View.Details;
        this.listBlutooth.Click += new System.EventHandler(this.listBlutooth_Click);
        // 
        // Devices
        // 
        resources.ApplyResources(this.Devices, "Devices");
        // 
        // Port
        // 
        resources.ApplyResources(this.Port, "Port");
        // 
        // Address
        // 
        resources.ApplyResources(this.Address, "Address");
        // 
        // m_imageList_Bluetooth
        // 
        for (int i = 0; i < 8; i++)
            this.m_imageList_Bluetooth.Images.Add((System.Drawing.Image)resources.GetObject("m_imageList_Bluetooth.Images" + (i == 0 ? "" : i.ToString())));
        this.m_imageList_Bluetooth.Tag = "0";
        this.m_imageList_Bluetooth.TransparentColor = System.Drawing.Color.Transparent;
        this.m_imageList_Bluetooth.Images.SetKeyName(0, "DownloadTagFromRead.png");
        this.m_imageList_Bluetooth.Images.SetKeyName(1, "bluetoothFind.png");
        this.m_imageList_Bluetooth.Images.SetKeyName(2, "SaveTagFromRead.png");
        this.m_imageList_Bluetooth.Images.SetKeyName(3, "SaveTagToFile.png");
        this.m_imageList_Bluetooth.Images.SetKeyName(4, "SearchReader.png");
        this.m_imageList_Bluetooth.Images.SetKeyName(5, "EditTableHS.png");
        this.m_imageList_Bluetooth.Images.SetKeyName(6, "ComPortConnect.png");
        this.m_imageList_Bluetooth.Images.SetKeyName(7, "bluetooth.png");
        // 
        // ultraButton2
        // 
        resources.ApplyResources(this.ultraButton2, "ultraButton2");
        this.ultraButton2.Name = "ultraButton2";
        this.ultraButton2.Click += new System.EventHandler(this.ultraButton2_Click);
        // 
        // m_groupEIDTag
        // 
        resources.ApplyResources(this.m_groupEIDTag, "m_groupEIDTag");
        this.m_groupEIDTag.Controls.Add(this.m_buttProtocol);
        this.m_groupEIDTag.Controls.Add(this.m_buttDisconnect);
        this.m_groupEIDTag.Controls.Add(this.m_buttPair);
        this.m_groupEIDTag.Controls.Add(this.m_buttDiscovery);
        this.m_groupEIDTag.Controls.Add(this.listBlutooth);
        this.m_groupEIDTag.Name = "m_groupEIDTag";
        this.m_groupEIDTag.TabStop = false;
        // 
        // m_buttProtocol
        // 
        resources.ApplyResources(this.m_buttProtocol, "m_buttProtocol");
        this.m_buttProtocol.Image = global::TagManager.Properties.Resources.DownloadTagFromRead;
        this.m_buttProtocol.Name = "m_buttProtocol";
        this.m_buttProtocol.Click += new System.EventHandler(this.m_buttConnect_Click);
        // 
        // m_buttDisconnect
        // 
        resources.ApplyResources(this.m_buttDisconnect, "m_buttDisconnect");
        this.m_buttDisconnect.Name = "m_buttDisconnect";
        this.m_buttDisconnect.Click += new System.EventHandler(this.m_buttUnpair_Click);
        // 
        // m_buttPair
        // 
        resources.ApplyResources(this.m_buttPair, "m_buttPair");
        this.m_buttPair.Name = "m_buttPair";
        this.m_buttPair.Click += new System.EventHandler(this.m_buttPair_Click);
        // 
        // m_buttDiscovery
        // 
        resources.ApplyResources(this.m_buttDiscovery, "m_buttDiscovery");
        this.m_buttDiscovery.Image = global::TagManager.Properties.Resources.bluetoothFind;
        this.m_buttDiscovery.Name = "m_buttDiscovery";
        this.m_buttDiscovery.Click += new System.EventHandler(this.m_buttDiscovery_Click);
        // 
        // BGW_Connection
        // 
        this.BGW_Connection.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BGW_Connection_DoWork);
        this.BGW_Connection.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BGW_Connection_RunWorkerCompleted);
        // 
        // frmDeviceBluetooth
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.Controls.Add(this.m_groupEIDTag);
        this.Controls.Add(this.ultraButton2);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmDeviceBluetooth";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.frmBluetooth_Load);
        this.m_groupEIDTag.ResumeLayout(false);
        this.ResumeLayout(false);

    }


      private System.Windows.Forms.ListView listBlutooth;
      private System.Windows.Forms.Button ultraButton2;
      private System.Windows.Forms.ColumnHeader Devices;
      private System.Windows.Forms.ColumnHeader Port;
      private System.Windows.Forms.ColumnHeader Address;
      private System.Windows.Forms.GroupBox m_groupEIDTag;
      private System.Windows.Forms.Button m_buttPair;
      private System.Windows.Forms.Button m_buttDiscovery;
      private System.Windows.Forms.ImageList m_imageList_Bluetooth;
      private System.ComponentModel.BackgroundWorker bg_Devices;
      private System.ComponentModel.BackgroundWorker BGW_Connection;
      private System.Windows.Forms.Button m_buttProtocol;
      private System.Windows.Forms.Button m_buttDisconnect;      private System.ComponentModel.IContainer components = null;

    #endregion
  }
}

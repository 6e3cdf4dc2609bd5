/*
 * The main window of the tag application, created once as a static singleton, hosts a side button
 * bar, a content panel, a tag grid workspace, a connection toolbar and a status bar. The
 * constructor opens the database, subscribes to reader events and maps each button-bar item key to
 * a user control; Load restores the window and menu, and Shown sets the disconnected state and may
 * open the connection or update window. Menu clicks go through open_menu and display_control,
 * which swap the single control in the content panel after asking the old one to unload. Reader
 * events arrive from other threads and are re-posted to the UI thread before connection_created or
 * connection_disconnected update the menus and labels. Printing is split between start_print,
 * which gathers columns, rows and the printer, and the PrintDocument handlers, which share page
 * and row counters across pages.
 */
using GarlaFen;
using Janus.Windows.ButtonBar;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Windows.Forms;
using TagManager.Entities;
using TagManager.ExternalDB;

namespace TagManager
{
    public partial class frmMain : Form
    {
        #region ===== SINGLETON =====

        /// <summary>
        /// Built when the class is first touched, so the splash screen, database setup and
        /// first-run dialog in the constructor run at that point and only once per process.
        /// </summary>
        private static readonly frmMain instance = new frmMain();

        public static frmMain Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion
        #region ==== PRIVATE MEMBERS ====

        /// <summary>
        /// One connection window is reused by every connect action; each caller shows it and brings
        /// it to front before starting, so progress and errors appear in the same window.
        /// </summary>
        private frmConnection connect_window = new frmConnection();

        // Menu Items
        private ctrlNLIS nlis = new ctrlNLIS();
        private ctrlTransactionHistory history = new ctrlTransactionHistory();
        private ctrlEDBSettings settings = new ctrlEDBSettings();
        private ctrlReaderMemory reader = new ctrlReaderMemory();
        private ctrlLocalDatabase localdb = new ctrlLocalDatabase();
        private ctrlConfigureReader config = new ctrlConfigureReader();
        private ctrlFileStorage fileman = new ctrlFileStorage();
        private ctrlSortMode sortmode = new ctrlSortMode();
        private ctrlVirtualKeyboard virtualKey = new ctrlVirtualKeyboard();
        private ctrlPredefined predeifned = new ctrlPredefined();
        private ctrlOptions options = new ctrlOptions();
        /// <summary>
        /// Keys must match the ButtonBarItem keys set in InitializeComponent ("Transaction",
        /// "Reader", "Options" and so on); open_menu indexes this dictionary directly, so a key
        /// missing here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Control> menu_items = new Dictionary<string, Control>();

        /// <summary>
        /// Set only when the initial options dialog ran; frmMain_Shown then opens the update window
        /// even though Updates_LastCheck was just set to now and the time check alone would not.
        /// </summary>
        private bool first_time_run = false;

        #endregion
        #region ==== INITIALISATION ====
        //
        // Initalise the main application window.
        // Open the database.
        //
        // This constructor holds the code executed each time the main windows is opened.  
        private frmMain()
        {
            // The splash is shown before InitializeComponent and the database setup block the UI
            // thread; DoEvents lets it paint first.
            frmSplashScreen splash = new frmSplashScreen();
            splash.Show();
            Application.DoEvents();
            
            InitializeComponent();

            Text = Resource_Labels.frmMain_frmMain_Tag_Manager___Version + Application.ProductVersion;

            // A failed database start only shows a message; construction goes on and the form
            // still opens.
            if (!DatabaseManager.Instance.Initialise())
            {
                MessageBox.Show(Resource_Labels.frmMain_frmMain_Msg, Text);
            }

            // Both handlers may be raised from a background thread, which is why each checks
            // InvokeRequired before touching controls.
            ReaderManager.Instance.ActiveDeviceChange += Instance_ActiveDeviceChange;
            ReaderManager.Instance.ConnectionError += Instance_ConnectionError;

            // Initialise main menu value list
            menu_items.Add("Transaction", nlis);
            menu_items.Add("History", history);
            menu_items.Add("Settings", settings);
            menu_items.Add("Reader", reader);
            menu_items.Add("Database", localdb);
            menu_items.Add("Files", fileman);
            menu_items.Add("ReaderConfig", config);
            menu_items.Add("Sort", sortmode);
            menu_items.Add("VirtualKeyboard", virtualKey);
            menu_items.Add("Predefined", predeifned);
            menu_items.Add("Options", options);

            // The splash is closed before the first-run dialog so it does not sit over that modal
            // window.
            splash.Close();
            // The first time the the program is run, lead the user through some initial set up options
            if (Properties.Settings.Default.IsDefaultSettings)
            {
                // ShowDialog blocks the constructor until the initial options are closed; the
                // settings saved below then stop this branch from running again on later starts.
                new frmInitialOptions("EN").ShowDialog() ;
                Properties.Settings.Default.IsDefaultSettings = false;
                // By definition, a new release was downloaded so don't check for the first time the program is run.
                Properties.Settings.Default.Updates_LastCheck = DateTime.Now;
                Properties.Settings.Default.Save();
                first_time_run = true;

            }

            // One PrintDocument with its handlers attached here is reused for every print job;
            // start_print only changes its printer settings.
            printdoc = new PrintDocument();
            printdoc.BeginPrint += new PrintEventHandler(printdoc_BeginPrint);
            printdoc.PrintPage += new PrintPageEventHandler(printdoc_PrintPage);
        }

        
        // Load the main form.
        private void frmMain_Load(object sender, EventArgs e)
        {
            // Initialise the form size and location
            if (IsVisibleOnAnyScreen(Properties.Settings.Default.MainPosition))
                Location = Properties.Settings.Default.MainPosition;
            // OnClosing stores (-1,-1) when the window was not in the Normal state, so a negative
            // height here means the window reopens maximized instead of taking a saved size.
            if (Properties.Settings.Default.MainSize.Height < 0)
                WindowState = FormWindowState.Maximized;
            else
                Size = Properties.Settings.Default.MainSize;

            // Must run before open_menu: with no external database it hides the ExternalDB group
            // and rewrites a saved "Transaction" to "Reader", so the hidden control is not opened.
            initialise_menu();

            show_menu(Properties.Settings.Default.MenuExpanded);
            // Reopens the control that was showing when the program last closed; open_menu also
            // records it again as MenuLastOpen.
            open_menu(Properties.Settings.Default.MenuLastOpen);
            // Later database changes rebuild the ExternalDB group and the grid columns through
            // ExternalDatabaseChanged.
            ExternalDatabaseManager.Instance.DatabaseChanged += ExternalDatabaseChanged;

            gridTags.initRootTable();


        }

        // Show the connection form window. and update the software, if necessary
        private void frmMain_Shown(object sender, EventArgs e)
        {
            // Starts from the disconnected state so the status label, reader label and connection
            // menu items agree before any reader is attached.
            connection_disconnected();

            // If this is the first time the program has been run, then drop down the connection window
            if (Properties.Settings.Default.First_Search)
            {
                // When the First_Search setting is on, the connection window opens at once and
                // begins its setup without the user choosing a port.
                connect_window.Show();
                connect_window.StartConnnectionSetup(true, true, false);
            }

            // If there are new software releases, or its been a while since we checked, open the download window
            if (SoftwareUpdater.TimeToCheck() || first_time_run)
                open_software_update();
        }

        // Close down any reader.
        // Save the user specific windows.
        protected override void OnClosing(CancelEventArgs e)
        {
            // The active reader is removed before the form closes so its connection is released.
            if (ReaderManager.Instance.ActiveDevice != null)
                ReaderManager.Instance.RemoveDevice();

            // Position and size are stored only in the Normal state; for maximized or minimized
            // the size becomes (-1,-1) and the earlier saved position is kept.
            if( WindowState == FormWindowState.Normal )
            {
                Properties.Settings.Default.MainPosition = Location;
                Properties.Settings.Default.MainSize = Size;
            }
            else {
                Properties.Settings.Default.MainSize = new Size(-1, -1);
            }

            Properties.Settings.Default.MenuExpanded = barMenu.Visible;
            Properties.Settings.Default.Save();

            // Passing null lets the current control run its Unload before the panel is cleared;
            // the return value there does not cancel the close.
            display_control(null);

            base.OnClosing(e);
        }
        /// <summary>
        /// Tests the saved point against each screen's working area, so a position left on a
        /// monitor that is no longer attached is ignored and the form keeps its default location.
        /// </summary>
        bool IsVisibleOnAnyScreen(Point pt)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if(screen.WorkingArea.Contains(pt))
                {
                    return true;
                }
            }
            return false;
        }
        
        #endregion

        #region ==== MENUING ====

        enum MenuType { ExternalDatabase, TagManagement };
        /// <summary>
        /// The ExternalDB group is visible only when a current external database exists; its
        /// caption and the Transaction item's icon come from that database.
        /// </summary>
        private void initialise_menu()
        {
            IExternalDatabase database = ExternalDatabaseManager.Instance.CurrentDatabase;

            if (database != null)
            {
                barMenu.Groups["ExternalDB"].Visible = true;
                barMenu.Groups["ExternalDB"].Text = database.Name;
                barMenu.Groups["ExternalDB"].Items["Transaction"].Image = database.Icon;
            }
            else
            {
                barMenu.Groups["ExternalDB"].Visible = false ;
                if (Properties.Settings.Default.MenuLastOpen == "Transaction")
                    Properties.Settings.Default.MenuLastOpen = "Reader";
            }
        }

        private void barMenu_ItemClick(object sender, ItemEventArgs e)
        {
            open_menu(e.Item.Key);
        }

        /// <summary>
        /// Shows the control for the key, records the key as the last opened menu, then walks every
        /// group to highlight the matching item, stopping at the first match.
        /// </summary>
        private void open_menu(string menu_key)
        {
            display_control(menu_items[menu_key]);
            Properties.Settings.Default.MenuLastOpen = menu_key;
            foreach (ButtonBarGroup bbg in barMenu.Groups)
                foreach (ButtonBarItem bbi in bbg.Items)
                {
                    if (bbi.Key == menu_key)
                    {
                        barMenu.SelectedGroup = bbg;
                        barMenu.SelectedItem = bbi;
                        return;
                    }
                }

        }
        // Displays a user control in the main window
        private void display_control(Control c)
        {
            // The panel holds at most one control because it is cleared before each add, so only
            // index 0 needs the Unload check.
            if (splitContainer1.Panel1.Controls.Count > 0)
            {
                Control cc = splitContainer1.Panel1.Controls[0];
                // A control implementing ITagManagerForm can refuse to unload; display_control
                // then returns, leaving the old control shown and the new one not added.
                if (cc is ITagManagerForm)
                    if (!((ITagManagerForm)cc).Unload())
                        return;
            }
            // Clear removes but does not dispose; the menu controls are form fields and are added
            // again on the next visit.
            splitContainer1.Panel1.Controls.Clear();

            if (c != null)
            {
                splitContainer1.Panel1.Controls.Add(c);
                c.Dock = DockStyle.Fill;
                // Loaded is called only after the control is in the panel and docked, so it sees
                // its final parent.
                if (c is ITagManagerForm)
                    ((ITagManagerForm)c).Loaded();
            }
        }

        // Show or hide the manu bar
        private void btnMenuExpand_Click(object sender, EventArgs e)
        {
            show_menu(!barMenu.Visible);
        }
        /// <summary>
        /// Collapsed, the first layout column shrinks to the expand button's width plus 5 pixels;
        /// expanded, it is set to 170 pixels to fit the button bar.
        /// </summary>
        private void show_menu(bool expand)
        {
            if (!expand)
            {
                barMenu.Visible = false;
                btnMenuExpand.Text = Resource_Labels.Go_To_Advanced;
                tableLayoutPanel1.ColumnStyles[0].Width = btnMenuExpand.Width + 5;
            }
            else
            {
                barMenu.Visible = true;
                btnMenuExpand.Text = Resource_Labels.Go_to_Basic;

                tableLayoutPanel1.ColumnStyles[0].Width = 170;
            }


        }

        #endregion



        /// <summary>
        /// Gives other parts of the program the workspace grid through the ITagGrid interface only.
        /// </summary>
        public ITagGrid TagGrid
        {
            get { return gridTags; }
        }


        /// <summary>
        /// Callable from any thread: off the UI thread it re-posts itself with BeginInvoke and
        /// returns before the change is made.
        /// </summary>
        public void DisplayTagWorkspace(bool visible, bool resize = true)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() =>
                {
                    DisplayTagWorkspace(visible, resize);
                }));
                return;
            }

            // The grid and its five action buttons are shown or hidden together; the toggle button
            // itself always stays visible.
            gridTags.Visible = btnAddTag.Visible = btnCombineTags.Visible = btnClearAll.Visible = btnTagsSave.Visible = btnPrint.Visible = visible;

            if (visible)
            {
                // The button text also holds the state: "--" while shown, "+" while hidden, and
                // btnTagWorkspace_Click reads it back to decide the next toggle.
                btnTagWorkspace.Text = "--";
                if (resize)
                {
                    splitContainer1.Panel2MinSize = 100;
                    // With resize on, shown splits the container in half (height 400 gives a
                    // splitter at 200) and hidden leaves a 25 pixel strip (splitter at 375) for
                    // the toggle button.
                    splitContainer1.SplitterDistance = splitContainer1.Height / 2;
                }
            }
            else
            {
                btnTagWorkspace.Text = "+"; 
                if (resize)
                {
                    splitContainer1.Panel2MinSize = 25;
                    splitContainer1.SplitterDistance = splitContainer1.Height - 25;
                }
            }
        }
        private void btnAddTag_Click(object sender, EventArgs e)
        {
            TagGrid.AddManualTag("Workspace");
        }

        private void btnTagWorkspace_Click(object sender, EventArgs e)
        {
            // Text starting with "+" means the workspace is hidden, so the click shows it; any
            // other text hides it.
            DisplayTagWorkspace(btnTagWorkspace.Text.StartsWith("+"), true);
        }

        #region ==== CONNECTION ====

        private void connectiontoolstripButton_Click(object sender, EventArgs e)
        {
            fill_connection_menu_items();
        }

        /// <summary>
        /// Refills the serial, Bluetooth, other-port and USB submenus each time the connection
        /// button is clicked; nothing is refilled while a reader is connected.
        /// </summary>
        private void fill_connection_menu_items()
        {
            if (ReaderManager.Instance.ActiveDevice != null)
                return; 

            // Entry i of this array fills submenu i of port_menu_items, so the two arrays must
            // keep the same order.
            IList<string>[] port_list =
                new IList<string>[] { 
                    ReaderCom.AvailableConnections(), 
                    ReaderBluetooth.AvailableConnections(),
                    ReaderOthers.AvailableConnections(),
                    AllflexRS420USB.AvailableConnections() }; 

            ToolStripMenuItem[] port_menu_items =
                new ToolStripMenuItem[] { 
                    menuConnectSerial, 
                    menuConnectBluetooth, 
                    menuConnectOtherPort,
                    menuConnectUSB}; 


            int count = 0;
            for (int i = 0; i < port_list.Length; i++)
            {
                // Old entries are cleared first so ports that disappeared since the last click are
                // not offered.
                port_menu_items[i].DropDownItems.Clear();
                count += port_list[i].Count;
                foreach (string p in port_list[i])
                    port_menu_items[i].DropDownItems.Add(p);

                // A submenu with no ports is disabled rather than opening empty.
                port_menu_items[i].Enabled = port_menu_items[i].DropDownItems.Count > 0;
                port_menu_items[i].Invalidate();
            }

        }

        /// <summary>
        /// Shared by the serial and other-port submenus; the port name decides whether a USB reader
        /// or a COM reader is created.
        /// </summary>
        private void menuConnectSerial_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string port = e.ClickedItem.Text;
            
            connect_window.Show();
            connect_window.BringToFront();
            if (AllflexRS420USB.IsPortTypeAllflexUSB(port))
            {
                connect_window.StartConnection(new AllflexRS420USB(e.ClickedItem.Text));

            }
            else
            {

                // COM readers take their bit rate from the saved COM_BitRate setting.
                connect_window.StartConnection(new ReaderCom(port, Properties.Settings.Default.COM_BitRate));
            }


        }

        private void menuConnectBluetooth_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            connect_window.Show();
            connect_window.BringToFront();
            connect_window.StartConnection(new ReaderBluetooth(e.ClickedItem.Text));
        }
        private void menuConnectUSB_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
                connect_window.Show();
                connect_window.BringToFront();
                connect_window.StartConnection(new AllflexRS420USB(e.ClickedItem.Text));
          }

        private void DisconnectiontoolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReaderManager.Instance.RemoveDevice();
       }

        private void menuConnectLast_Click(object sender, EventArgs e)
        {
            connect_window.Show();
            connect_window.BringToFront();
            connect_window.StartConnnectionSetup(true, false);
        }

        private void menuPortSearch_Click(object sender, EventArgs e)
        {
            connect_window.Show();
            connect_window.BringToFront();
            connect_window.StartConnnectionSetup(true,true,true);
        }

        /// <summary>
        /// The Bluetooth tool gets the active connection's name when a reader is attached,
        /// otherwise null.
        /// </summary>
        private void menuBluetoothTool_Click(object sender, EventArgs e)
        {
            string address = null;

            if (ReaderManager.Instance.ActiveDevice != null)
                address = ReaderManager.Instance.ActiveDevice.Connection.Name;

            new frmDeviceBluetooth(address).ShowDialog();
        }
        

        private void menuCommsOptions_Click(object sender, EventArgs e)
        {
            new frmCOMOptions().ShowDialog();
        }

        /// <summary>
        /// Toggles a remote connection on a Dorlavia9000 reader; the current state is read from
        /// RemoteConnected, and the menu text is switched to offer the opposite action.
        /// </summary>
        private void menuRemoteConnectAddress_Click(object sender, EventArgs e)
        {
            // Remote connection exists only on Dorlavia9000 readers, which is also the only case
            // where the menu item is shown.
            if (!(ReaderManager.Instance.ActiveDevice is Dorlavia9000))
                    return;

            Dorlavia9000 reader = (Dorlavia9000) ReaderManager.Instance.ActiveDevice;

            if (reader.RemoteConnected) // disconnect
            { 
                // RemoteConnect(null) ends the remote link; on success connection_created
                // refreshes the status and reader labels.
                if (reader.RemoteConnect( null ))
                {
                    MessageBox.Show(Resource_Labels.Remote_address_disconnected);
                    menuRemoteConnectAddress.Text = Resource_Labels.Remote_connect;
                    connection_created();
                }
                else
                {
                    MessageBox.Show(Resource_Labels.Remote_disconnect_failed_Try_again );
                }
            }
            else // connect
            {
                // Starts at -1 so the value is set only by a successful parse inside the OK
                // branch.
                int address = -1;
                var df = new frmInputBox(Resource_Labels.Remote_connect, Resource_Labels.RNet_address, null);
                
                if (df.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // A non-numeric reply makes int.Parse throw and an out-of-range number is
                        // thrown on purpose, so both reach the same invalid-address message. For
                        // example "12" is accepted, while "255", "-1" and "abc" are rejected.
                        address = int.Parse(df.Response);
                        if (address < 0 || address> 254)
                            throw new Exception();
                    }
                    catch (Exception) {
                        MessageBox.Show(this, Resource_Labels.RNet_address_was_not_valid, Resource_Labels.Remote_connect);
                        return;
                    }


                    // The range check above keeps the value within 0 to 254, so the byte cast does
                    // not wrap.
                    if (reader.RemoteConnect((byte) address))
                    {
                        menuRemoteConnectAddress.Text = Resource_Labels.Disconnect_remote_connection;
                        MessageBox.Show(this, Resource_Labels.Remote_address_ + address + Resource_Labels._is_connected, Resource_Labels.Remote_connect);
                        connection_created();
                    }
                    else
                    {
                        MessageBox.Show(this, Resource_Labels.Remote_address_ + address + Resource_Labels._Connection_failed, Resource_Labels.Remote_connect);
                    }

                }
            }

        }

        // Invoked when the background connection thread has an error.  In this system the only 
        // error is an inability to connect.
        private void Instance_ConnectionError(object sender, StatusEventArgs e)
        {
            // Re-posts the same handler with the same arguments onto the UI thread; on the UI
            // thread it only brings the connection window forward.
            if( this.InvokeRequired)
            {
                this.BeginInvoke(new StatusEventHandler(Instance_ConnectionError), new Object[] { sender, e });
            }
            else
            {
                connect_window.Show();
                connect_window.BringToFront();
            }
            
        }

        // Invoked when the active reader device changes.
        private void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            // Same marshalling as the error handler: the call is re-posted and the UI is updated
            // only on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(Instance_ActiveDeviceChange),new Object[] { sender, e });
            }
            else 
            {
                if (ReaderManager.Instance.ActiveDevice == null)
                    connection_disconnected();
                else
                {
                    // Each newly active device gets the Activity handler so the status icon
                    // follows that device's traffic.
                    ReaderManager.Instance.ActiveDevice.Connection.Activity += new EventHandler<GarlaFen.ReaderConnectionActivityEventArgs>(Connection_Activity);
                    connection_created();
                }

            }


        
    }

        // When a serial activity a color coded picture is displayed to indicate the connection state.
        void Connection_Activity(object sender, GarlaFen.ReaderConnectionActivityEventArgs e)
        {
            // Runs on the UI thread; while a device is attached the icon turns "on" only for
            // activity that is not busy, and with no device it turns "off".
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<GarlaFen.ReaderConnectionActivityEventArgs>(Connection_Activity), new Object[] { sender, e });
            }
            else
            {
                // Display if taking new command but not in the middle of an operation 
                if (ReaderManager.Instance.ActiveDevice != null)
                {
                    if (!e.Busy)
                        toolStripStatusLabelConnection.Image = Properties.Resources.on;
                }
                else
                {
                    toolStripStatusLabelConnection.Image = Properties.Resources.off;
                }
            }
        }

        // Display the correct connection menus
        public void connection_created()
        {
            // Reads ActiveDevice without a null check; callers reach this only after a device
            // became active or after a remote connect on the active reader.
            toolStripStatusLabelConnection.Text = Resource_Labels.toolStripStatusLabel1_connected2 + " " + ReaderManager.Instance.ActiveDevice.Connection.Name;
            toolStripStatusLabelConnection.Image = Properties.Resources.on;
            toolStripStatusLabel3.Enabled = true;
            menuStripReader.Text = "        " + Resource_Labels.Reader + ": " + ReaderManager.Instance.ActiveDevice.DeviceName;

            // The Predefined tool is offered only when the reader implements IReaderConfig.
            barMenu.Groups["Tools"].Items["Predefined"].Visible = ReaderManager.Instance.ActiveDevice is IReaderConfig;

            update_connection_menu(true);
            Properties.Settings.Default.Save();
        }


        // Display the correct connection menus
        public void connection_disconnected()
        {
            // Clears the reader name and shows the not-connected text and icon, then switches the
            // menu to the connect options.
            toolStripStatusLabelConnection.Text = Resource_Labels.toolStripStatusLabel1_notConnected;
            toolStripStatusLabelConnection.Image = Properties.Resources.off;
            toolStripStatusLabel3.Enabled = true;
            menuStripReader.Text = "";
            update_connection_menu(false);
        }

        /// <summary>
        /// While connected only Disconnect is usable and the connect, port search and tool items
        /// are disabled; when disconnected it is the reverse, and "connect last" is hidden while
        /// connected.
        /// </summary>
        private void update_connection_menu(bool connected)
        {
            DisconnectiontoolStripMenuItem.Enabled = connected;
            menuConnectBluetooth.Enabled = !connected;
            menuConnectUSB.Enabled = !connected;
            menuPortSearch.Enabled = !connected;
            menuConnectSerial.Enabled = !connected;
            menuConnectOtherPort.Enabled = !connected;
            menuBluetoothTool.Enabled = !connected;
            menuWifiTool.Enabled = !connected;
            menuCommsOptions.Enabled = !connected;
            menuConnectLast.Visible = !connected;

            // The remote-connect item is shown only for a connected Dorlavia9000 reader.
            if (connected)
                menuRemoteConnectAddress.Visible = ReaderManager.Instance.ActiveDevice is Dorlavia9000;
            else
                menuRemoteConnectAddress.Visible = false;
                    
        }

        #endregion


        #region ==== HELP ====

        private void helpTeamViewer_Click(object sender, EventArgs e)
        {
            // Started by a bare file name, so it is looked up relative to the process's working
            // directory; a missing file throws here, as it is not wrapped in RunApplication.
            System.Diagnostics.Process.Start("TeamViewerQS_en.exe");            
        }

        private void helpReinstallDrivers_Click(object sender, EventArgs e)
        {
            // The three installers run in sequence because RunApplication waits for each to exit;
            // the "runas" verb asks Windows for elevation before each one starts.
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(".\\driver\\FTDI\\dp-chooser.exe");
            startInfo.Verb = "runas"; // required for admin rights, but not needed for dp-chooser
            RunApplication(startInfo);
            
            startInfo = new System.Diagnostics.ProcessStartInfo(".\\driver\\Aten\\UC232A_Windows_Setup_V1.0.081.exe");
            startInfo.Verb = "runas"; // required for admin rights
            RunApplication(startInfo);

            startInfo = new System.Diagnostics.ProcessStartInfo(".\\driver\\RS420\\RS420_Driver_Install.exe");
            startInfo.Verb = "runas"; // required for admin rights
            RunApplication(startInfo);
        }

        /// <summary>
        /// Any start failure, such as a missing file or a declined elevation prompt, is shown in a
        /// message box and the caller goes on to the next installer.
        /// </summary>
        private void RunApplication (System.Diagnostics.ProcessStartInfo startInfo )
        {
            try
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.Start(startInfo);
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                string msg = string.Format(Resource_Labels.Error_opening_file + startInfo.FileName + " : " + ex.Message);
                MessageBox.Show(this, msg, Resource_Labels.Error );
            }

        }

        #endregion

        #region ==== SOFTWARE UPDATE ====

        //
        // Called by menu option.  Always checks update and if already upto date tells user. 
        // Bypasses the check interval.
        //

        private void menuCheckUpdates_Click(object sender, EventArgs e)
        {
            // Opens the update window directly, without consulting SoftwareUpdater.TimeToCheck.
            open_software_update();
        }

        #endregion

        #region ==== TAGS ====

        private void btnCombineTags_Click(object sender, EventArgs e)
        {
            TagGrid.CombineTagGroups("Workspace");
        }

        private void buttonPrint_Click(object sender, EventArgs e)
        {
            PrintWorkspace();
        }
        
        private void btnClearAll_Click(object sender, EventArgs e)
        {
            TagGrid.ClearTagsGrid(true, true);
        }

        private void btnTagsSave_Click(object sender, EventArgs e)
        {
            // A popup with two choices routes to SaveToFile or SaveToDatabase; it opens at the
            // centre of the save button.
            ContextMenu menu = new ContextMenu(
                new MenuItem[] { new MenuItem("To File", menu_save_file),
                                 new MenuItem("To Filing Cabinet", menu_save_database) 
            });

            menu.Show(btnTagsSave, new Point(btnTagsSave.Width / 2, btnTagsSave.Height / 2));
        }

        private void menu_save_file(object sender, EventArgs e)
        {
            SaveToFile();
        }
       
        private void menu_save_database(object sender, EventArgs e)
        {
            SaveToDatabase();
        }

        #endregion
        #region ==== PRINT ===

        /// <summary>
        /// The fonts are created once with the form and reused for every printed page.
        /// </summary>
        readonly Font title_font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold | FontStyle.Underline);
        readonly Font bold_font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
        readonly Font data_font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
        Font titlefont { get { return title_font; } }
        Font boldfont { get { return bold_font; } }
        Font datafont { get { return data_font; } }

        /// <summary>
        /// Prepares a print job: column names, widths and default visibility come from the grid,
        /// the user chooses the printer, rows and columns, and the chosen printer is stored for
        /// next time.
        /// </summary>
        void start_print()
        {
            column_names = TagGrid.GetColumnNames(false);
            column_widths = new int[column_names.Length];
            // The first two printed columns are relabelled; tag_row_to_cells fills them with the
            // row count and the Selected flag.
            column_names[0] = "Count";
            column_names[1] = "Tick Boxes";
            pOptions = new bool[column_names.Length];

            for (int i = 0; i < pOptions.Length; i++)
            {
                // Print column i maps to grid column i+1; column 1 (tick boxes) starts unticked,
                // and the others follow the grid's visibility.
                pOptions[i] = i != 1 && gridTags.RootTable.Columns[i + 1].Visible;
                column_widths[i] = gridTags.RootTable.Columns[i + 1].Width;
            }

            PrintDialog pd = new PrintDialog();

            // Set the printer to the user previously selected.
            Entities.Settings printersetting = DatabaseManager.Instance.GetParameterValues("Application", "Printer");

            // A null list is replaced so the Clear and Add after the dialog work; otherwise the
            // first stored value is taken as the printer name.
            if (printersetting.UserValues == null)
                printersetting.UserValues = new List<string>();
            else if (printersetting.UserValues.Count > 0)
            {
                pd.PrinterSettings.PrinterName = printersetting.UserValues[0];
                printdoc.PrinterSettings = pd.PrinterSettings;
            }

            frmPrintOptions form = new frmPrintOptions(pd, column_names, pOptions);
            DialogResult result = form.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                // The rows are captured now, and the page handlers read only print_data, so later
                // grid edits do not change this job.
                print_data = gridTags.GetRows(form.TickedOnlyTags);
                pOptions = form.ColumnSelection;

                // Save the printer settings
                printersetting.UserValues.Clear();
                printersetting.UserValues.Add(pd.PrinterSettings.PrinterName);
                DatabaseManager.Instance.SaveParameterValues(printersetting);

                printdoc.PrinterSettings = pd.PrinterSettings;

                // Print raises BeginPrint, which resets the counters, then PrintPage for each page
                // until HasMorePages is false.
                printdoc.Print();
            }
            form.Dispose();
            pd.Dispose();
        }
        private PrintDocument printdoc;
        
        private void printdoc_BeginPrint(object sender, PrintEventArgs e)
        {
            // Reset per job so each print starts at the first row and page one.
            pagenum = 0;
            rowprintind = 0;
        }

        /// <summary>
        /// Each page draws the column headings, then rows until the next one would cross the bottom
        /// margin, then the vertical grid lines and a centred page number below the margin.
        /// </summary>
        private void printdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            int xpos = e.MarginBounds.X;
            float ypos = e.MarginBounds.Y;

            if (pagenum == 0)
            {
                // Runs only on page one because it may scale column_widths in place; later pages
                // reuse those widths, and a refusal cancels the whole job.
                if (!check_page_size(e.MarginBounds))
                {
                    e.Cancel = true;
                    return;
                }


                // A transaction header, set through PrintWorkspace, replaces the plain "Report"
                // title and printed time.
                if (print_header != null)
                {
                    ypos = print_page_header(print_header, e.Graphics, e.MarginBounds, ypos);
                }
                else
                {
                    ypos += draw_centred_text(e.Graphics, "Report", titlefont, e.MarginBounds, ypos).Height + 2;
                    ypos += draw_centred_text(e.Graphics, "Printed on " + DateTime.Now, datafont, e.MarginBounds, ypos).Height + 2;
                }
            }


            // Print the headers
            int header_xpos;
            float heading_ypos = ypos;
            header_xpos = xpos;
            // Only selected columns are drawn, and each advances x by its width, so hidden columns
            // leave no gap.
            for (int i = 0; i < column_names.Length; i++)
            {
                string s = column_names[i];
                if (pOptions[i])
                {
                    e.Graphics.DrawString(s, datafont, Brushes.Gray, header_xpos + header_pad, ypos + header_pad);
                    header_xpos += column_widths[i];
                }
            }
            e.Graphics.DrawLine(Pens.Gray, xpos, ypos, header_xpos, ypos);
            // The page-count estimate that follows uses this y, the position after the heading row
            // on page one.
            ypos += cellHeight;

            // Print the Data
            if( pagenum == 0 )
                totalp = CalcTotalPages(e.MarginBounds, ypos, print_data.Count);

            // A row is printed only while ypos + 16 is below the bottom margin; with the bottom at
            // 1000, a row at y 980 prints (996) and one at 990 moves to the next page.
            while (rowprintind < print_data.Count && ypos + cellHeight  < e.MarginBounds.Bottom)
            {
                header_xpos = xpos;
                // The index is incremented before the cells are built, so the Count column is
                // 1-based: the first row prints "1".
                ctrlTagGrid.GridTagRead tag = print_data[rowprintind++];
                string[] row = tag_row_to_cells(rowprintind, tag);

                for (int i = 0; i < pOptions.Length; i++)
                {
                    if (!pOptions[i])
                        continue;

                    // Column 1 is drawn as a 10 by 10 box, with a three-point tick when the tag is
                    // Selected, instead of its text.
                    if (i == 1)     // Selected tick boxes
                    {
                        PointF pt = new PointF(header_xpos + cellpadx, ypos + cellpady);
                        e.Graphics.DrawRectangle(Pens.Black, pt.X, pt.Y, 10, 10);
                        if (tag.Selected)
                        {
                            PointF[] line = new PointF[] { new PointF(pt.X + 2, pt.Y + 3), new PointF(pt.X + 4, pt.Y + 7), new PointF(pt.X + 8, pt.Y + 1) };
                            e.Graphics.DrawLines(Pens.Black, line);
                        }
                    }
                    else if (i < row.Length && row[i] != null)
                    {
                        // Cells past the end of the row or null are left blank while the column
                        // still takes its width.
                        e.Graphics.DrawString(row[i], datafont, Brushes.Black, header_xpos + cellpadx, ypos + cellpady);
                    }


                    header_xpos += column_widths[i];
                }
                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, header_xpos, ypos);
                ypos += cellHeight;
            }
            // Vertical lines run from the top of the heading row to the last row on this page, one
            // at the left edge and one after each selected column.
            e.Graphics.DrawLine(Pens.Gray, xpos, heading_ypos, xpos, ypos);
            header_xpos = xpos;
            for (int i = 0; i < column_names.Length; i++)
            {
                if (pOptions[i])
                {
                    header_xpos += column_widths[i];
                    e.Graphics.DrawLine(Pens.Gray, header_xpos, heading_ypos, header_xpos, ypos);
                }
            }

            // Setting HasMorePages makes the PrintDocument call PrintPage again, continuing from
            // rowprintind.
            e.HasMorePages = rowprintind < print_data.Count;


            if (!e.HasMorePages)
            {
                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, header_xpos, ypos);
            }
            else
            {
                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, header_xpos, ypos);
            }

            pagenum++;

            // totalp was fixed on page one, so every page shows the same total.
            string pagenostr = "Page " + pagenum + " of " + totalp;
            SizeF textsize = e.Graphics.MeasureString(pagenostr, SystemFonts.DefaultFont);
            int pageNoStart = e.MarginBounds.Left + e.MarginBounds.Width / 2;
            pageNoStart -= (int)(textsize.Width / 2);
            e.Graphics.DrawString(pagenostr, SystemFonts.DefaultFont, Brushes.Black, pageNoStart, e.MarginBounds.Bottom + 2);

        }

        /// <summary>
        /// Sums the widths of the selected columns; indices 0 to 3 are kept at full width and only
        /// later columns are scaled when the total is wider than the page.
        /// </summary>
        bool check_page_size(Rectangle bounds)
        {
            int total_width = 0;
            int frozen_width = 0;
            for (int i = 0; i < pOptions.Length; i++)
            {
                if (!pOptions[i])
                    continue;
                total_width += column_widths[i];
                if (i < 4)
                    frozen_width += column_widths[i];
            }





            // Resize columns to fit page
            if (total_width > bounds.Width)
            {
                if (MessageBox.Show(Resource_Labels.frmMain_check_page_size_Msg,
                    Resource_Labels.Print, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return false;
                }
                // Example: page width 700, selected total 900, kept width 300 gives scale
                // (700-300)/(900-300) = 0.667, so a 150 pixel column becomes 100 and the columns
                // fill exactly 700.
                double scale = (double)(bounds.Width - frozen_width) / (total_width - frozen_width);
                for (int i = 4; i < column_widths.Length; i++)
                {
                    column_widths[i] = (int)(scale * column_widths[i]);
                }
            }


            return true;
        }

        /// <summary>
        /// Draws the title and transaction name and date, then, if the external database knows this
        /// transaction, a centred two-column table of its parameters that the transaction holds;
        /// returns the y below it plus 16.
        /// </summary>
        float print_page_header(Entities.Transaction tr, Graphics g, Rectangle bounds, float ypos)
        {
            ypos += draw_centred_text(g, "Transaction Log", titlefont, bounds, ypos).Height + 2;
            ypos += draw_centred_text(g, print_header.Name + " at " + print_header.SaveDate, datafont, bounds, ypos).Height + 2;
            ypos += 16;

            ITransaction ext_tr = ExternalDatabaseManager.Instance.LookupTransaction(tr);
            
            if (ext_tr == null)
                return ypos;

            List<string[]> lines = new List<string[]>();
            float[] atts = new float[2];
            atts.Initialize();

            foreach (TagManager.ExternalDB.Parameter p in ext_tr.Params)
            {
                // Only parameters the transaction actually has are listed; the widest name and
                // widest value set the two column widths.
                if (tr.HasParam(p))
                {
                    string[] line = new string[] { p.Name, tr.GetParamAsString(p) };
                    lines.Add(line);
                    for (int i = 0; i < line.Length; i++)
                    {
                        SizeF s = g.MeasureString(line[i], datafont);
                        if (s.Width > atts[i])
                            atts[i] = s.Width;
                    }
                }
            }

            float width = 0;
            for (int i = 0; i < atts.Length; i++)
            {
                // Each column gets 4 pixels extra so text sits 2 pixels in from each line.
                atts[i] += 4; // leave space at each side
                width += atts[i];
            }
            float start = (float)(bounds.X + (bounds.Width - width) / 2);
            // Keeps the table's top y so the vertical lines can be drawn from there after the
            // rows.
            float status = ypos;

            for (int i = 0; i < lines.Count; i++)
            {
                g.DrawLine(Pens.Gray, start, ypos, start + width, ypos);
                g.DrawString(lines[i][0], datafont, Brushes.Gray, start + 2, ypos + 2);
                g.DrawString(lines[i][1], datafont, Brushes.Black, start + atts[0] + 2, ypos + 2);
                ypos += 16;
            }

            g.DrawLine(Pens.Gray, start, ypos, start + width, ypos);
            g.DrawLine(Pens.Gray, start, status, start, ypos);
            g.DrawLine(Pens.Gray, start + atts[0], status, start + atts[0], ypos);
            g.DrawLine(Pens.Gray, start + width, status, start + width, ypos);


            // With no matching external transaction the method returned after the two title lines
            // and 16 pixels of space.
            return ypos + 16;
        }

        /// <summary>
        /// Returns the measured size so callers can move y down by the text height plus 2.
        /// </summary>
        SizeF draw_centred_text(Graphics g, string text, Font font, Rectangle bounds, float ypos)
        {
            SizeF s = g.MeasureString(text, font);
            float xpos = (float)(bounds.X + (bounds.Width - s.Width) / 2);
            g.DrawString(text, font, Brushes.Black, xpos, ypos);
            return s;
        }

        /// <summary>
        /// Estimates the page count by stepping 16 pixels per row; on overflow a new page starts
        /// with y at the top plus one heading row, and that step places the heading, not the row,
        /// so the count is put back.
        /// </summary>
        int CalcTotalPages(Rectangle bounds, float start_loc, int count)
        {
            float ypos = start_loc;
            int estimated_height = cellHeight;
            int total_pages = 1;

            // Example: top 100, bottom 200, start 132, 5 rows: y reaches 148, 164, 180, 196 for
            // rows 1 to 4, then 212 overflows, page 2 begins at 116, and row 5 ends at 132, giving
            // 2 pages.
            for (int i = 0; count > 0; i++)
            {
                ypos += estimated_height;
                if (ypos > bounds.Bottom)
                {
                    total_pages++;
                    ypos = bounds.Y + estimated_height;
                    count++;        // add in the repeated header
                }

                count--;
            }


            return total_pages;
        }


        /// <summary>
        /// Shared by BeginPrint and PrintPage across the pages of one job; pagenum 0 marks the
        /// first page.
        /// </summary>
        int pagenum = 0;
        int rowprintind = 0;
        int totalp = 1;

        /// <summary>
        /// Builds cells in column order: count, Selected, the tag in the display format from
        /// settings, the grid lookup value, the timestamp or empty, then one cell per field value.
        /// </summary>
        string[] tag_row_to_cells(int count, ctrlTagGrid.GridTagRead tag)
        {
            List<string> cells = new List<string>();
            cells.Add(count.ToString());
            cells.Add(tag.Selected.ToString());
            cells.Add(((RFIDTag)tag.RFID).ToString(Properties.Settings.Default.Tag_Display_Format));
            cells.Add(gridTags.GetLookupValue(tag));
            cells.Add(tag.Timestamp.HasValue ? tag.Timestamp.ToString() : "");

            for (int i = 0; i < tag.FieldData.Count; i++)
            {
                cells.Add(tag.FieldData[i]);
            }

            return cells.ToArray();
        }


        int[] column_widths;
        bool[] pOptions;
        string[] column_names;
        const int header_pad = 2;
        const int cellHeight = 16;
        const int cellpadx = 2;
        const int cellpady = 2;
        /// <summary>
        /// Set by start_print for the current job and read page by page by printdoc_PrintPage.
        /// </summary>
        IList<ctrlTagGrid.GridTagRead> print_data = null;
        /// <summary>
        /// Null for a plain workspace print; a transaction here switches page one to the
        /// transaction header.
        /// </summary>
        Entities.Transaction print_header = null;

        #endregion

        //
        // External Database Interface
        //

        public void PrintWorkspace(Entities.Transaction transaction = null )
        {
            // Stored in the field so printdoc_PrintPage picks the header on page one.
            print_header = transaction;
            start_print();
        }

        /// <summary>
        /// Restores a saved transaction only if the external database recognises it: the tags go
        /// into the grid, then the transaction control loads that database's transactions and
        /// resumes this one.
        /// </summary>
        public void ResumeTransaction(Entities.Transaction transaction)
        {
            ITransaction resumetr = ExternalDatabaseManager.Instance.LookupTransaction(transaction);

            if (resumetr == null)
            {
                MessageBox.Show(Resource_Labels.frmMain_ResumeTransaction_Msg, Resource_Labels.Resume_Transaction);
                return;
            }

            // Tags are loaded before the transaction control is shown so the workspace already
            // holds them.
            TagGrid.LoadTags(transaction, true);

            nlis.LoadTransactions(resumetr.Database);
            nlis.ResumeTransaction(transaction);
            display_control(nlis);

        }
        
        public void SaveToFile()
        {
            // The button bar is moved to the Files item by hand because display_control does not
            // change the bar's selection.
            barMenu.SelectedGroup = barMenu.Groups["TagManagement"];
            barMenu.SelectedItem = barMenu.SelectedGroup.Items["Files"];
            display_control(fileman);
            fileman.Save();
        }

        public void SaveToDatabase()
        {
            barMenu.SelectedGroup = barMenu.Groups["TagManagement"];
            barMenu.SelectedItem = barMenu.SelectedGroup.Items["Database"];
            // Same pattern as SaveToFile, but for the local database control.
            display_control(localdb);
            localdb.Save();
        }

        /// <summary>
        /// Rebuilds the ExternalDB menu group and the grid columns when the external database
        /// changes.
        /// </summary>
        private void ExternalDatabaseChanged(object sender, EventArgs e)
        {
            initialise_menu();
            gridTags.initRootTable();
        }



        /// <summary>
        /// The updater gets the product name, the running version and a numeric version comparer;
        /// the download handler is attached before the modal window opens.
        /// </summary>
        private void open_software_update()
        {
            SoftwareUpdater p = new SoftwareUpdater("TagManager", Application.ProductVersion, new VersionStringCompare());
            frmSoftwareUpdate f = new frmSoftwareUpdate(p, "Tag Manager Version: " + Application.ProductVersion);
            f.UpdateDownloaded += f_UpdateDownloaded;
            f.ShowDialog();
        }

        /// <summary>
        /// Runs the downloaded file, then closes the main form, which saves settings in OnClosing,
        /// and exits the application.
        /// </summary>
        void f_UpdateDownloaded(object sender, DownloadCompleteEventArgs e)
        {
            System.Diagnostics.Process.Start(e.Filename);
            Instance.Close();
            Application.Exit();
        }


        private class VersionStringCompare : System.Collections.Generic.IComparer<string>
        {
            #region IComparer<string> Members

            /// <summary>
            /// For strings with the same number of dot-separated parts, compares the parts
            /// numerically from left to right: "1.10.0" against "1.9.0" returns 1 because 10 &gt;
            /// 9, where plain string order would put it first. A non-numeric part makes int.Parse
            /// throw FormatException.
            /// </summary>
            public int Compare(string x, string y)
            {
                string[] xp = x.Split(new char[] { '.' });
                string[] yp = y.Split(new char[] { '.' });

                if (xp.Length != yp.Length)
                    return 1;

                for (int i = 0; i < xp.Length; i++)
                {
                    int xi = int.Parse(xp[i]);
                    int yi = int.Parse(yp[i]);
                    if (xi > yi)
                        return 1;
                    else if (xi < yi)
                        return -1;
                }
                return 0;
            }

            #endregion
        }

        /// <summary>
        /// One Wi-Fi dialog is created with the form and shown modally each time the menu item is
        /// clicked.
        /// </summary>
        private frmDeviceWifi wWifi = new frmDeviceWifi();

        private void menuWifiTool_Click(object sender, EventArgs e)
        {
            wWifi.ShowDialog();
        }

    }
}

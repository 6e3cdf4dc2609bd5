/*
 * Runs the application's main window as one shared instance. The constructor wires ReaderManager
 * events, a one-second timer and a WMI device-change watcher, so that whenever no reader is active
 * the connection window's setup is started on the UI thread. The left menu bar picks a page
 * control from MenuItemsLookup, and display_control swaps it into the upper panel of the split
 * container after asking the old page to unload. Connection menus and status labels follow
 * ReaderManager's active device. Printing is a chain: PrintWorkspace stores an optional
 * transaction header, start_print gathers the columns, printer and rows, and the PrintPage handler
 * draws pages from those shared fields.
 */
using GarlaFen;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TagManager.ExternalDB;
using TagManager.Properties;
using GarlaFen.Comms;
using TagManager.Controls;
using System.Management;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Timers;

namespace TagManager
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Built by the static initializer the first time Instance is read, so the private
        /// constructor runs once at that point, with its splash screen and dialogs. Every other
        /// part of the program reaches this form through this property.
        /// </summary>
        public static FrmMain Instance { get; } = new FrmMain();

        /// <summary>
        /// Created once in the constructor with its BeginPrint and PrintPage handlers attached;
        /// start_print only swaps its printer settings and calls Print.
        /// </summary>
        private PrintDocument printdoc;
        /// <summary>
        /// Held in a field so the watcher started in the constructor stays referenced, and so does
        /// its EventArrived subscription.
        /// </summary>
        private ManagementEventWatcher watcher;

        
        /// <summary>
        /// Raised by a System.Timers.Timer on a pool thread. It stops the timer first, so each
        /// Start gives at most one run. If a reader is already active it does nothing; otherwise it
        /// re-posts itself to the UI thread before calling StartConnnectionSetup(true, true, true),
        /// the same call that menuPortSearch_Click makes.
        /// </summary>
        private void OnTimedEventShowConnectionWindow(Object source, ElapsedEventArgs e)
        {
            // Stopping before the InvokeRequired check means the marshalled second call finds the
            // timer already stopped and cannot trigger a repeat.
            aTimer.Stop();
            if (ReaderManager.Instance.ActiveDevice != null)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { OnTimedEventShowConnectionWindow(source, e); }));
                return;
            }

            connect_window.StartConnnectionSetup(true, true, true); 
        }

        /// <summary>
        /// Maps each menu-bar entry to the page control it shows. Both transaction entries share
        /// one control. open_menu indexes it directly, so every value passed there must be a key
        /// here.
        /// </summary>
        private Dictionary<CtrlMenuBar.MenuItem, Control> MenuItemsLookup;

        /// <summary>
        /// A single connection window is reused by every connect action, the timer and the error
        /// handler. Its Show and BringToFront calls re-display the same instance.
        /// </summary>
        private FrmConnection connect_window = new FrmConnection(); //No need to create new forms everytime.
        /// <summary>
        /// Each page control is created once along with the form and kept, so a page keeps its
        /// state when the user switches away and back.
        /// </summary>
        private CtrlTransactions transactions = new CtrlTransactions();
        private CtrlTransactionHistory history = new CtrlTransactionHistory();
        private CtrlEDBSettings settings = new CtrlEDBSettings();
        private CtrlReaderMemory reader = new CtrlReaderMemory();
        private CtrlLocalDatabase localdb = new CtrlLocalDatabase();
        private CtrlConfigureReader config = new CtrlConfigureReader();
        private CtrlFileStorage fileman = new CtrlFileStorage();
        private CtrlSortMode sortmode = new CtrlSortMode();
        private CtrlVirtualKeyboard virtualKey = new CtrlVirtualKeyboard();
        private CtrlPredefined predeifned = new CtrlPredefined();
        private CtrlOptions options = new CtrlOptions();

        /// <summary>
        /// Set only when the first-run options dialog was shown, so that frmMain_Shown opens the
        /// update check regardless of the update schedule.
        /// </summary>
        private bool first_time_run = false;
        FrmDeviceWifi wWifi=new FrmDeviceWifi();

        /// <summary>
        /// Interval and Enabled are set in the constructor, so it also fires once about a second
        /// after construction, not only after a device arrives.
        /// </summary>
        private System.Timers.Timer aTimer = new System.Timers.Timer();


        /// <summary>
        /// Private, so the static Instance is the only way to build the form. The order matters:
        /// InitializeComponent must run before any control field is used, and the splash screen is
        /// pumped with DoEvents so it paints before the slow setup work.
        /// </summary>
        private FrmMain()
        {
            FrmSplashScreen splash = new FrmSplashScreen();
            splash.Show();
            Application.DoEvents();

            InitializeComponent();

            this.Text = Resource_Labels.frmMain_frmMain_Tag_Manager___Version + Application.ProductVersion;

            // A failed database initialisation only shows a message. Construction goes on, so
            // later database calls run against whatever state Initialise left.
            if (!DatabaseManager.Instance.Initialise())
            {
                MessageBox.Show(Resource_Labels.frmMain_frmMain_Msg, this.Text);
            }

            // hook up the active device change
            ReaderManager.Instance.ActiveDeviceChange += Instance_ActiveDeviceChange;
            // Both reader-manager events can arrive off the UI thread; their handlers marshal
            // themselves with BeginInvoke.
            ReaderManager.Instance.ConnectionError += Instance_ConnectionError;

            // Keys are CtrlMenuBar.MenuItem values. Settings.Default.MenuLastOpen stores the same
            // values as ints, and frmMain_Load casts the stored int back to a key.
            MenuItemsLookup = new Dictionary<CtrlMenuBar.MenuItem, Control>
            {
                {CtrlMenuBar.MenuItem.NlisTransaction, transactions },
                {CtrlMenuBar.MenuItem.NaitTransactions, transactions },
                {CtrlMenuBar.MenuItem.History, history},
                {CtrlMenuBar.MenuItem.Settings, settings},
                {CtrlMenuBar.MenuItem.Reader, reader },
                {CtrlMenuBar.MenuItem.Database, localdb },
                {CtrlMenuBar.MenuItem.Files, fileman },
                {CtrlMenuBar.MenuItem.ReaderConfig, config },
                {CtrlMenuBar.MenuItem.Sort, sortmode },
                {CtrlMenuBar.MenuItem.VirtualKeyboard, virtualKey },
                {CtrlMenuBar.MenuItem.Predefined, predeifned },
                {CtrlMenuBar.MenuItem.Options, options }
            };

            splash.Close();


            // First-run path: the options dialog is modal, then the flag is cleared and the update
            // check time is stamped, both saved at once so the dialog is not shown again on the
            // next start.
            if (Settings.Default.IsDefaultSettings)
            {
                FrmInitialOptions f = new FrmInitialOptions("EN");
                f.ShowDialog();
                Settings.Default.IsDefaultSettings = false;
                Settings.Default.Updates_LastCheck = DateTime.Now;
                Settings.Default.Save();
                first_time_run = true;
            }


            printdoc = new PrintDocument();
            printdoc.BeginPrint += printdoc_BeginPrint;
            printdoc.PrintPage += printdoc_PrintPage;
           
            // Elapsed is handled by OnTimedEventShowConnectionWindow, which stops the timer each
            // time; DeviceInsertedEvent restarts it.
            aTimer.Elapsed += OnTimedEventShowConnectionWindow;
            aTimer.Interval = 1000;
            aTimer.Enabled = true; 

            // The WQL query limits the watcher to device-change events of one event type. Each
            // matching event arrives on a watcher thread and only restarts the one-second timer,
            // leaving the UI work to the timer handler.
            WqlEventQuery usbInsertQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
           watcher = new ManagementEventWatcher(usbInsertQuery);
            watcher.EventArrived += new EventArrivedEventHandler(DeviceInsertedEvent);
            watcher.Start();

            ctrlMenuBar1.MenuItemSelected += OpenSelectedMenuItem;

            // Language or database changes in the options page rebuild the menu bar's entries
            // through UpdateMenus.
            options.LangaugeChanged += (object sender, EventArgs e) => ctrlMenuBar1.UpdateMenus();
            options.DatabaseChanged += (object sender, EventArgs e) => ctrlMenuBar1.UpdateMenus();

            toolStripStatusLabelConnection.ImageScaling = ToolStripItemImageScaling.None;
        }

        /// <summary>
        /// Bridges the menu bar's selection event to open_menu, so a user selection also records
        /// the menu as last opened.
        /// </summary>
        private void OpenSelectedMenuItem(object sender, CtrlMenuBar.MenuItem selectedMenu)
        {
            open_menu(selectedMenu);
        }
       
        /// <summary>
        /// Runs on the WMI watcher's thread and touches no controls; starting the timer is its only
        /// action.
        /// </summary>
        private void DeviceInsertedEvent(object sender, EventArrivedEventArgs e)
        {
            aTimer.Start();
           
        }

        /// <summary>
        /// Load order: the tag grid's root table is built first, then the saved window geometry is
        /// applied, then initialise_menu may adjust the stored menu before open_menu reads it.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            gridTags.initRootTable();

            // The saved top-left corner is applied only if it falls inside some screen's working
            // area, so a window saved on a monitor that is no longer attached opens at its default
            // place.
            if (IsVisibleOnAnyScreen(Settings.Default.MainPosition))
            {
                Location = Settings.Default.MainPosition;
            }

            // A negative height is the marker OnClosing writes when the window was not in the
            // normal state, so it reopens maximized instead of taking a size.
            if (Settings.Default.MainSize.Height < 0)
            {
                WindowState = FormWindowState.Maximized;
            }
            else
            {
                Size = Settings.Default.MainSize;
            }

            initialise_menu();
            // Fixes the menu bar column of the layout table at 170 units after resources have
            // applied their own layout.
            tableLayoutPanel1.ColumnStyles[0].Width = 170;
            open_menu((CtrlMenuBar.MenuItem)Settings.Default.MenuLastOpen);

            ExternalDatabaseManager.Instance.DatabaseChanged += ExternalDatabaseChanged;
        }

        /// <summary>
        /// Runs after the window is visible. It first puts the status bar and menus into the
        /// disconnected state, and then may start a first search and an update check, both of which
        /// open further windows over it.
        /// </summary>
        private void frmMain_Shown(object sender, EventArgs e)
        {
            connection_disconnected();

            if (Settings.Default.First_Search)
            {
                connect_window.Show();
                connect_window.StartConnnectionSetup(true, true, false);
            }

            if (SoftwareUpdater.TimeToCheck() || first_time_run)
            {
                open_software_update();
            }
        }

        /// <summary>
        /// Disconnects any active reader, saves window geometry, then passes null to
        /// display_control so the current page gets its Unload call before the base closing logic.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (ReaderManager.Instance.ActiveDevice != null)
                ReaderManager.Instance.RemoveDevice();


            // Only a normal-state window stores its real location and size; a maximized or
            // minimized one stores the (-1, -1) size that frmMain_Load reads as maximized.
            if (WindowState == FormWindowState.Normal)
            {
                Settings.Default.MainPosition = Location;
                Settings.Default.MainSize = Size;
            }
            else
            {
                Settings.Default.MainSize = new Size(-1, -1); //inform size is maximise for next load.
            }

            Settings.Default.Save();

            display_control(null);

            base.OnClosing(e);
        }

        /// <summary>
        /// Returns true as soon as one screen's working area contains the point, and false when
        /// none does, for example a corner left on a monitor that has since been detached.
        /// </summary>
        private bool IsVisibleOnAnyScreen(Point pt)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains(pt))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When no external database is current, two particular stored values of MenuLastOpen are
        /// replaced with another menu value, so that the call to open_menu in frmMain_Load lands on
        /// a different page. With a current database the stored value is kept.
        /// </summary>
        private void initialise_menu()
        {
            IExternalDatabase current_db = ExternalDatabaseManager.Instance.CurrentDatabase;
            if (current_db == null)
            {
                if (Settings.Default.MenuLastOpen == 11 ||  Settings.Default.MenuLastOpen == 0)
                {
                    Settings.Default.MenuLastOpen = 3;
                }
            }
        }

       
        /// <summary>
        /// Shows the mapped control, highlights the entry and stores its int value in settings. The
        /// value is written to disk on the next Settings.Default.Save, such as in OnClosing or
        /// connection_created.
        /// </summary>
        private void open_menu(CtrlMenuBar.MenuItem selectedMenu)
        {
            display_control(MenuItemsLookup[selectedMenu]);
            ctrlMenuBar1.SetSelectedMenuItem(selectedMenu);
            Settings.Default.MenuLastOpen = (int)selectedMenu;
        } 


        /// <summary>
        /// Only the first child of the upper panel is treated as the current page. If that page
        /// implements ITagManagerForm and its Unload returns false, the switch is abandoned and
        /// nothing changes. Otherwise the panel is cleared, the new control is docked to fill it
        /// and told Loaded. A null argument just empties the panel.
        /// </summary>
        private void display_control(Control c)
        {
            if (splitContainer1.Panel1.Controls.Count > 0)
            {
                Control old = splitContainer1.Panel1.Controls[0];
                if (old is ITagManagerForm)
                    if (!((ITagManagerForm)old).Unload())
                        return;
            }

            splitContainer1.Panel1.Controls.Clear();
            if (c != null)
            {
                splitContainer1.Panel1.Controls.Add(c);
                c.Dock = DockStyle.Fill;
                if (c is ITagManagerForm)
                    ((ITagManagerForm)c).Loaded();
            }
        }

        /// <summary>
        /// Exposes the workspace grid through the ITagGrid interface; the button handlers below
        /// also go through this property.
        /// </summary>
        public ITagGrid TagGrid { get { return gridTags; } }



        /// <summary>
        /// Can be called from any thread; it re-posts itself to the UI thread. The toggle button
        /// stays visible in both states, and its text doubles as the state marker that
        /// btnTagWorkspace_Click reads.
        /// </summary>
        public void DisplayTagWorkspace(bool visible, bool hideMinMaxWorkSpaceBtn = false)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { DisplayTagWorkspace(visible, hideMinMaxWorkSpaceBtn); }));
                return;
            }

            gridTags.Visible = visible;

            btnAddTag.Visible = visible;
            btnCombineTags.Visible = visible;
            btnClearAll.Visible = visible;
            btnPrint.Visible = visible;
            btnTagsSave.Visible = visible;
            btnTagWorkspace.Visible = true;

            // Shown: the lower panel gets a 100-unit minimum and the splitter is placed at half
            // the height, e.g. 300 for a 600-high container.
            if (visible)
            {
                btnTagWorkspace.Text = "--";
                splitContainer1.Panel2Collapsed = false;
                splitContainer1.Panel2MinSize = 100;
                splitContainer1.SplitterDistance = (splitContainer1.Height / 2);
            }
            else
            {
                // Hidden: the splitter sits 25 units above the bottom, e.g. at 575 for a 600-high
                // container, leaving a strip for the "+" button. Passing hideMinMaxWorkSpaceBtn
                // collapses the lower panel entirely.
                btnTagWorkspace.Text = "+";
                splitContainer1.Panel2MinSize = 25;
                splitContainer1.SplitterDistance = (splitContainer1.Height - 25);

                if(hideMinMaxWorkSpaceBtn)
                {
                    splitContainer1.Panel2Collapsed = true;
                }
            }
        }

        private void btnAddTag_Click(object sender, EventArgs e)
        {
            TagGrid.AddManualTag("Workspace");
        }

        /// <summary>
        /// A "+" label means the workspace is currently hidden, so clicking it shows the workspace;
        /// a "--" label hides it.
        /// </summary>
        private void btnTagWorkspace_Click(object sender, EventArgs e)
        {
            DisplayTagWorkspace(btnTagWorkspace.Text.StartsWith("+"));
        }


        #region SERIAL PORT STRIP COMMANDS






        /// <summary>
        /// Refreshes the port sub-menus each time the connection button is clicked, so the lists
        /// match the ports found at that moment.
        /// </summary>
        private void connectiontoolstripButton_Click(object sender, EventArgs e)
        {
            fill_connection_menu_items();
        }

        /// <summary>
        /// Leaves the menus untouched while a reader is active, because update_connection_menu has
        /// already disabled the connect entries. The two arrays are paired by index, so the order
        /// of ports must match the order of menu items.
        /// </summary>
        private void fill_connection_menu_items()
        {
            if (ReaderManager.Instance.ActiveDevice != null)
                return; 

            IList<string>[] ports = new IList<string>[] { ReaderCom.AvailableConnections(), ReaderBluetooth.AvailableConnections(), ReaderOthers.AvailableConnections(), AllflexRS420USB.AvailableConnections() };
            ToolStripMenuItem[] menu = new ToolStripMenuItem[] { menuConnectSerial, menuConnectBluetooth, menuConnectOtherPort, menuConnectUSB };

            int count = 0;

            for (int i = 0; i < ports.Length; ++i)
            {
                menu[i].DropDownItems.Clear();

                count += ports[i].Count;
                foreach (string s in ports[i])
                    menu[i].DropDownItems.Add(s);

                // A sub-menu with no ports found is disabled, so an empty list cannot be opened.
                menu[i].Enabled = (menu[i].DropDownItems.Count > 0);
                menu[i].Invalidate();
            }
        }

        /// <summary>
        /// Also handles the other-port sub-menu. The clicked item's text is the port name; a name
        /// that the USB reader class recognises gets that class, and any other name opens a serial
        /// reader at the configured COM bit rate.
        /// </summary>
        private void menuConnectSerial_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var portname = e.ClickedItem.Text;
            connect_window.Show();
                connect_window.BringToFront();

            if (AllflexRS420USB.IsPortTypeAllflexUSB(portname))
                connect_window.StartConnection(new AllflexRS420USB(e.ClickedItem.Text));
            else
            {
                connect_window.StartConnection(new ReaderCom(portname, Settings.Default.COM_BitRate));
            }

        }

        /// <summary>
        /// Each connect handler shows the shared connection window in front and hands it a new
        /// reader object; the connection window runs the connection itself.
        /// </summary>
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

        /// <summary>
        /// Disconnecting goes through ReaderManager; the resulting ActiveDeviceChange event is what
        /// switches the UI back to the disconnected state.
        /// </summary>
        private void DisconnectiontoolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReaderManager.Instance.RemoveDevice();           
        }

        /// <summary>
        /// Same setup call as the timer and port search except for the last two flags; only the
        /// first flag is true here.
        /// </summary>
        private void menuConnectLast_Click(object sender, EventArgs e)
        {
            connect_window.Show();
            connect_window.BringToFront();
            connect_window.StartConnnectionSetup(true, false, false); 
        }

        private void menuPortSearch_Click(object sender, EventArgs e)
        {
            connect_window.Show();
            connect_window.BringToFront();
            connect_window.StartConnnectionSetup(true, true, true);
        }

        /// <summary>
        /// Passes the active connection's name, or null when no reader is active, to the modal
        /// Bluetooth dialog.
        /// </summary>
        private void menuBluetoothTool_Click(object sender, EventArgs e)
        {
            string current = null;
            if(ReaderManager.Instance.ActiveDevice != null)
                current = ReaderManager.Instance.ActiveDevice.Connection.Name; 

            FrmDeviceBluetooth f = new FrmDeviceBluetooth(current);
            f.ShowDialog();
        }

        private void menuCommsOptions_Click(object sender, EventArgs e)
        {
            FrmCOMOptions f = new FrmCOMOptions();
            f.ShowDialog();
        }

        /// <summary>
        /// Works only while the active device is a Dorlavia9000; for any other device, or none, the
        /// click does nothing. The item toggles: when already remote-connected it calls the
        /// parameterless RemoteConnect; otherwise it asks for an address and connects to it.
        /// </summary>
        private void menuRemoteConnectAddress_Click(object sender, EventArgs e)
        {
            // Remote addressing applies only to an Dorlavia9000 reader.
            if (!(ReaderManager.Instance.ActiveDevice is Dorlavia9000))
                return;
            Dorlavia9000 r = (Dorlavia9000)ReaderManager.Instance.ActiveDevice;

            // On success the item's text goes back to the connect label and connection_created
            // refreshes the status bar and menus.
            if (r.RemoteConnected)
            {
                if (r.RemoteConnect())
                {
                    MessageBox.Show(Resource_Labels.Remote_address_disconnected);
                    menuRemoteConnectAddress.Text = Resource_Labels.Remote_connect;
                    connection_created();
                }
                else
                {
                    MessageBox.Show(Resource_Labels.Remote_disconnect_failed_Try_again);
                }
            }
            else
            {
                // The starting value of -1 is never used, because every path that reaches
                // RemoteConnect assigns a parsed value first.
                int r_addr = -1;

                FrmInputBox f = new FrmInputBox(Resource_Labels.Remote_connect, Resource_Labels.RNet_address);
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // Parse errors and out-of-range values both end in the same catch and the same
                    // message. For example "300" or "abc" shows the invalid-address message and
                    // returns, while "12" passes and is sent as byte 12.
                    try
                    {
                        r_addr = int.Parse(f.Response);

                        // Accepts 0 to 254 inclusive, so the cast to byte below cannot wrap.
                        if (r_addr < 0 || r_addr > 254)
                            throw new Exception();
                    }
                    catch (System.Exception)
                    {
                        MessageBox.Show(this, Resource_Labels.RNet_address_was_not_valid, Resource_Labels.Remote_connect);
                        return;
                    }

                    if (r.RemoteConnect((byte)r_addr))
                    {
                        menuRemoteConnectAddress.Text = Resource_Labels.Disconnect_remote_connection;
                        MessageBox.Show(this, Resource_Labels.Remote_address_ + r_addr + Resource_Labels._is_connected, Resource_Labels.Remote_connect);
                        connection_created();
                    }
                    else
                    {
                        MessageBox.Show(this, Resource_Labels.Remote_address_ + r_addr + Resource_Labels._Connection_failed, Resource_Labels.Remote_connect);
                    }
                }
            }
        }

        /// <summary>
        /// Marshals itself to the UI thread, then shows the shared connection window in front so
        /// the user sees the connection state.
        /// </summary>
        void Instance_ConnectionError(object sender, StatusEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new StatusEventHandler(Instance_ConnectionError), new object[] { sender, e });
                return;
            }

            connect_window.Show();
            connect_window.BringToFront();
        }

        /// <summary>
        /// Runs on the UI thread after marshalling. With no active device the UI switches to
        /// disconnected; otherwise it subscribes to the new connection's Activity event and shows
        /// the connected state. Any exception while doing so is also shown as disconnected.
        /// </summary>
        void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(Instance_ActiveDeviceChange), new object[] { sender, e});
                return;
            }

            try
            {
                if (ReaderManager.Instance.ActiveDevice == null)
                {
                    connection_disconnected();
                }
                else
                {
                    ReaderManager.Instance.ActiveDevice.Connection.Activity += Connection_Activity;
                    connection_created();
                }
            }
            catch
            {
                connection_disconnected();
            }
        }

        /// <summary>
        /// Activity can be raised off the UI thread, so the handler re-posts itself and returns. On
        /// the UI thread, the status icon shows "off" when no device is active and "on" after a
        /// non-busy activity report.
        /// </summary>
        private void Connection_Activity(object sender, ReaderConnectionActivityEventArgs e)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<ReaderConnectionActivityEventArgs>(Connection_Activity), new object[] { sender, e });
            }
            else
            {
                if (ReaderManager.Instance.ActiveDevice != null)
                {
                    if (e.Busy)
                    {
                    }
                    else
                        toolStripStatusLabelConnection.Image = Resources.on;
                }
                else
                {
                    toolStripStatusLabelConnection.Image = Resources.off;
                }
            }
        }

        /// <summary>
        /// Requires ReaderManager.Instance.ActiveDevice to be non-null, because both labels read
        /// its connection name and device name. It also rebuilds the menu bar, switches the
        /// connection menus to the connected state and saves settings.
        /// </summary>
        public void connection_created()
        {
            toolStripStatusLabelConnection.Text = Resource_Labels.toolStripStatusLabel1_connected2 + " " + ReaderManager.Instance.ActiveDevice.Connection.Name;
            toolStripStatusLabelConnection.Image = Resources.on;
            toolStripStatusLabel3.Enabled = true;
            menuStripReader.Text = "        " + Resource_Labels.Reader + ": " + ReaderManager.Instance.ActiveDevice.DeviceName;
            ctrlMenuBar1.UpdateMenus();
            update_connection_menu(true);
            Settings.Default.Save();
        }

        /// <summary>
        /// Resets the status label, icon and reader caption and switches the connection menus to
        /// the disconnected state; unlike connection_created it does not save settings.
        /// </summary>
        public void connection_disconnected()
        {
            toolStripStatusLabelConnection.Text = Resource_Labels.toolStripStatusLabel1_notConnected;
            toolStripStatusLabelConnection.Image = Resources.off;
            toolStripStatusLabel3.Enabled = true;
            menuStripReader.Text = "";
            update_connection_menu(false);
        }

        /// <summary>
        /// Keeps two groups opposite: disconnect is enabled only while connected, and every connect
        /// entry and tool only while disconnected. The remote-address item is visible only when a
        /// connected device is a Dorlavia9000.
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
            // The remote address item is shown only for a connected Dorlavia9000.
            if (connected)
                menuRemoteConnectAddress.Visible = (ReaderManager.Instance.ActiveDevice is Dorlavia9000);
            else
                menuRemoteConnectAddress.Visible = false;
        } 

        #endregion SERIAL PORT COMMANDS


        private void helpTeamViewer_Click(object sender, EventArgs e)
        {
            Process.Start("TeamViewerQS_en.exe");
        }

        /// <summary>
        /// restablish the interface
        /// </summary>
        private void helpReinstallDrivers_Click(object sender, EventArgs e)
        {
            // Starts three installers one after another, each with the "runas" verb so Windows
            // asks for elevation. The relative paths resolve against the process's current
            // directory.
            ProcessStartInfo startInfo;
            // FTDI drivers
            startInfo = new ProcessStartInfo(".\\driver\\FTDI\\dp-chooser.exe"); // ftdi
            startInfo.Verb = "runas";
            RunApplication(startInfo);
            // aten drivers
            startInfo = new ProcessStartInfo(".\\driver\\Aten\\UC232A_Windows_Setup_V1.0.081.exe"); //aten
            startInfo.Verb = "runas";
            RunApplication(startInfo);
            // RS420 drivers
            startInfo = new ProcessStartInfo(".\\driver\\RS420\\RS420_Driver_Install.exe"); //rs420
            startInfo.Verb = "runas";
            RunApplication(startInfo);
        
        }

        /// <summary>
        /// Blocks the UI thread until the started process exits, which is what keeps the installers
        /// running in sequence. Any exception, such as a missing file or a declined elevation
        /// prompt, is reported in a message box, and the caller goes on to the next installer.
        /// </summary>
        private void RunApplication(ProcessStartInfo startInfo)
        {
            try
            {
                var process = Process.Start(startInfo);
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                // The message is built by concatenation before string.Format is called, so the
                // file name and error text are passed to Format as part of the format string.
                string msg = string.Format(Resource_Labels.Error_opening_file + startInfo.FileName + " : " + ex.Message);

                MessageBox.Show(this, msg, Resource_Labels.Error);
            }
        }

        private void menuCheckUpdates_Click(object sender, EventArgs e)
        {
            open_software_update();
        }


        private void btnCombineTags_Click(object sender, EventArgs e)
        {
            TagGrid.CombineTagGroups("Workspace");
        }

        /// <summary>
        /// Prints the workspace with no transaction, so the first page gets the generic "Report"
        /// header.
        /// </summary>
        private void buttonPrint_Click(object sender, EventArgs e)
        {
            PrintWorkspace();
        }

        private void btnClearAll_Click(object sender, EventArgs e)
        {
            TagGrid.ClearTagsGrid(true, true);
        }

        /// <summary>
        /// Offers a small context menu at the centre of the button; the two entries route to
        /// SaveToFile and SaveToDatabase, which switch pages before saving.
        /// </summary>
        private void btnTagsSave_Click(object sender, EventArgs e)
        {
            ContextMenu menu = new ContextMenu(new MenuItem[]
            {
                new MenuItem(Resource_Labels.ToFile,new EventHandler(menu_save_file)),
                new MenuItem(Resource_Labels.ToFilingCabinet, new EventHandler(menu_save_database))
            });

            menu.Show(btnTagsSave, new System.Drawing.Point(btnTagsSave.Width / 2, btnTagsSave.Height / 2));
        }

        private void menu_save_file(object sender, EventArgs e)
        {
            SaveToFile();
        }
        private void menu_save_database(object sender, EventArgs e)
        {
            SaveToDatabase();
        }

        #region PRINTING
        // Fonts used in printed document
        private static readonly Font titlefont_value = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold | FontStyle.Underline);
        /// <summary>
        /// Static and read-only, so these fonts are created once and shared by every print job and
        /// page rather than built per page.
        /// </summary>
        private static readonly Font boldfont_value = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
        private static readonly Font datafont_value = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
        /// <summary>
        /// Title font used for the large centred headings on the first page.
        /// </summary>
        private Font titlefont { get { return titlefont_value; } }
        /// <summary>
        /// These font properties return fonts created once and shared by every print.
        /// </summary>
        private Font boldfont { get { return boldfont_value; } }
        /// <summary>
        /// Regular font for column headers, cell text and the transaction parameter table.
        /// </summary>
        private Font datafont { get { return datafont_value; } }

        /// <summary>
        /// Filled by start_print and read by the print handlers. Index i of these three arrays
        /// matches grid column i + 1, since the grid's column 0 is skipped.
        /// </summary>
        private string[] column_names;
        private int[] column_widths;
        /// <summary>
        /// pOptions[i] says whether printed column i is drawn. It starts from grid column
        /// visibility and is then replaced by the choice made in the print options dialog.
        /// </summary>
        private bool[] pOptions;
        // note that the first element on a row is the count
        // the second is the selected, which we should handle specially

        private void start_print()
        {
            // The first two names are overwritten, so the count and tick-box columns print with
            // fixed headings whatever the grid calls them.
            column_names = TagGrid.GetColumnNames(false);
            column_widths = new int[column_names.Length];

            column_names[0] = "Count";
            column_names[1] = "Tick Boxes";

            pOptions = new bool[column_names.Length];

            for (int i = 0; i < pOptions.Length; i++)
            {
                // Column 1, the tick boxes, starts unselected; every other column starts selected
                // only if its grid column is visible.
                pOptions[i] = (i != 1 && gridTags.RootTable.Columns[i + 1].Visible);
                column_widths[i] = gridTags.RootTable.Columns[i + 1].Width;
            }

            PrintDialog pdlg = new PrintDialog();
            // The printer name from the last print is stored as the first user value of the
            // Application/Printer parameter and is preselected in the dialog. A null list is
            // replaced with an empty one so it can be refilled below.
            Entities.Settings prntinfo = DatabaseManager.Instance.GetParameterValues("Application", "Printer");
            if (prntinfo.UserValues == null)
            {
                prntinfo.UserValues = new List<string>();
            }
            else if (prntinfo.UserValues.Count > 0)
            {
                pdlg.PrinterSettings.PrinterName = prntinfo.UserValues[0];
                printdoc.PrinterSettings = pdlg.PrinterSettings;
            }

            // The print options dialog decides whether only ticked tags are printed and which
            // columns appear. Cancelling it prints nothing and leaves the stored printer
            // unchanged.
            frmPrintOptions print_options = new frmPrintOptions(pdlg, column_names, pOptions);
            DialogResult result = print_options.ShowDialog(this);
            if (result == DialogResult.OK)
            {
                print_data = gridTags.GetRows(print_options.TickedOnlyTags);
                pOptions = print_options.ColumnSelection;


                // The chosen printer name replaces the stored list so the next print starts with
                // it.
                prntinfo.UserValues.Clear();
                prntinfo.UserValues.Add(pdlg.PrinterSettings.PrinterName);
                DatabaseManager.Instance.SaveParameterValues(prntinfo);

                printdoc.PrinterSettings = pdlg.PrinterSettings;
                // Print raises BeginPrint and then PrintPage once per page, each reading the
                // print_data, pOptions and column_widths set just above.
                printdoc.Print();
            }
        }

        /// <summary>
        /// Resets the page and row counters at the start of every job, so a second print starts
        /// again from the first row.
        /// </summary>
        private void printdoc_BeginPrint(object sender, PrintEventArgs e)
        {
            pagenum = 0;
            rowprintind = 0;
        }

        /// <summary>
        /// pagenum counts pages already drawn in the current job; rowprintind is the index of the
        /// next row in print_data, shared across PrintPage calls.
        /// </summary>
        private int pagenum = 0;
        private int rowprintind = 0;
        // Do work within printdoc.PrintPage routine
        private void printdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            int xpos = e.MarginBounds.X;
            float ypos = e.MarginBounds.Y;
            int cellpadx = 2;
            int cellpady = 2;
            int cellHeight = 16;
            int header_pad = 2;

            // First page only: column widths are checked against the margin width, where the user
            // may cancel or let the later columns shrink, and the transaction header or the
            // generic title is drawn above the table.
            if (pagenum == 0)
            {
                if (!check_page_size(e.MarginBounds))
                {
                    e.Cancel = true;
                    return;
                }

                if (print_header != null)
                {
                    ypos = print_page_header(print_header, e.Graphics, e.MarginBounds, ypos);
                }
                else
                {
                    ypos += draw_centred_text(e.Graphics, "Report", titlefont, e.MarginBounds, ypos).Height + cellpady;
                    ypos += draw_centred_text(e.Graphics, "Printed on " + DateTime.Now.ToString(), datafont, e.MarginBounds, ypos).Height + cellpady;
                }
            }

            int tmp;

            float top = ypos;

            // column headers
            tmp = xpos;
            // Headers are redrawn on every page. Only selected columns advance the x position, so
            // unselected columns take no width.
            for (int col = 0; col < column_names.Length; ++col)
            {
             
                string content = column_names[col];

                if (pOptions[col])
                {
                    e.Graphics.DrawString(content, datafont, Brushes.Gray, tmp + cellpadx, ypos + header_pad);

                    tmp += column_widths[col];
                }
            }
            e.Graphics.DrawLine(Pens.Gray, xpos, ypos, tmp, ypos);

            ypos += cellHeight;

            // The page total is computed once, on the first page, starting from the y position
            // just below the first page's column header row.
            if (pagenum == 0)
                totalp = CalcTotalPages(e.MarginBounds, ypos, print_data.Count);

            // Rows are drawn while the next 16-unit row still ends above the bottom margin. For
            // example, with rows starting at 132 and a bottom margin of 200, rows go at 132, 148,
            // 164 and 180, and the row at 196 moves to the next page.
            while (rowprintind < print_data.Count && ypos + cellHeight < e.MarginBounds.Bottom)
            {
                tmp = xpos;
                ctrlTagGrid.GridTagRead val = print_data[rowprintind++];
                // rowprintind was already advanced, so the count cell is 1-based: the first
                // printed row shows 1.
                string[] data = tag_row_to_cells(rowprintind, val);

                for (int col = 0; col < pOptions.Length; ++col)
                {
                    if (!pOptions[col]) //Don't print this column. 
                    { 

                    }
                    else
                    {
                        // Column 1 is drawn as a 10-unit box, with a three-point tick line inside
                        // it when the tag is selected. The other columns print their text when
                        // tag_row_to_cells gave a non-null value for that index.
                        if (col == 1)
                        {
                            PointF pos = new PointF(tmp + cellpadx + 2, ypos + cellpady + 2);
                            e.Graphics.DrawRectangle(Pens.Black, pos.X, pos.Y, 10, 10);
                            if (val.Selected)
                            {
                                PointF[] pts = new PointF[3];
                                pts[0] = new PointF(pos.X + 2, pos.Y + 3);
                                pts[1] = new PointF(pos.X + 4, pos.Y + 7);
                                pts[2] = new PointF(pos.X + 8, pos.Y + 1);

                                e.Graphics.DrawLines(Pens.Black, pts);
                            }
                        }
                        else if (col < data.Length && data[col] != null)
                        {
                            e.Graphics.DrawString(data[col], datafont, Brushes.Black, tmp + cellpadx, ypos + cellpady);
                        }

                        tmp += column_widths[col];
                    }
                }
                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, tmp, ypos);
                ypos += cellHeight;
                //no reset here as column header is always drawn for each page.
            }

            // Draws the left border and one vertical line at the right edge of each selected
            // column, from the top of the header row to the last row drawn.
            e.Graphics.DrawLine(Pens.Gray, xpos, top, xpos, ypos);

            tmp = xpos;
            for (int col = 0; col < column_names.Length; ++col)
            {
                if (pOptions[col])
                {
                    tmp += column_widths[col];
                    e.Graphics.DrawLine(Pens.Gray, tmp, top, tmp, ypos);
                }
            }

            // More pages are requested only while rows remain after this page's last drawn row.
            if (rowprintind >= print_data.Count) //Reached End Assume
                e.HasMorePages = false;
            else
                e.HasMorePages = true;

            //Draw last surrounding line for last item.
            if (!e.HasMorePages)
            {
                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, tmp, ypos);
            }
            else
            {
                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, tmp, ypos);
            }

            // The footer is centred under the bottom margin: with a margin from 50 to 750 and a
            // footer 80 wide, it starts at 400 - 40 = 360.
            pagenum++;
            string page = "Page " + pagenum + " of " + totalp;
            SizeF status_width = e.Graphics.MeasureString(page, SystemFonts.DefaultFont);
            int center = e.MarginBounds.Left + (e.MarginBounds.Width / 2); 
            center -= (int)(status_width.Width/2); 
            e.Graphics.DrawString(page, SystemFonts.DefaultFont, Brushes.Black, center, e.MarginBounds.Bottom + 2);
        }

        /// <summary>
        /// Sums the selected widths into s, and the selected widths among the first four columns
        /// into s2. If s exceeds the page width and the user agrees, every column from index 4 is
        /// scaled so that the first four keep their widths. Example: width 600, s = 800, s2 = 200
        /// gives f = 400 / 600, so a 150-unit column becomes 100.
        /// </summary>
        private bool check_page_size(RectangleF bounds)
        {
            int s = 0;
            int s2 = 0;
            for (int i = 0; i < pOptions.Length; ++i)
            {
                if (!pOptions[i])
                {
                    continue; 
                }

                s += column_widths[i];
                if (i < 4)
                    s2 += column_widths[i];
            }

            if ((float)s > bounds.Width)
            {
                if (MessageBox.Show(Resource_Labels.frmMain_check_page_size_Msg, Resource_Labels.Print, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return false;
                }

                double f = (double)(bounds.Width - s2) / (s - s2);

                // The scaled widths are written back into column_widths and are used by every page
                // of this job; start_print rebuilds them from the grid before the next one.
                for (int i = 4; i < column_widths.Length; ++i)
                {
                    column_widths[i] = (int)(f * (double)column_widths[i]);
                }
            }

            return true;
        }

        // print the transaction header
        private float print_page_header(Entities.Transaction tr, Graphics g, RectangleF bounds, float ypos)
        {
            // Draws the title and the transaction name and save date, then looks up the
            // transaction type. If no type is found, the y position is returned after these lines
            // with no parameter table.
            ypos += draw_centred_text(g, "Transaction Log", titlefont, bounds, ypos).Height + 2;
            ypos += draw_centred_text(g, print_header.Name + " at " + print_header.SaveDate.ToString(), datafont, bounds, ypos).Height + 2;
            ypos += 16; // line skip
            ITransaction trans = ExternalDatabaseManager.Instance.LookupTransaction(tr);
            if (trans == null) return ypos;
            List<string[]> text = new List<string[]>();
            float[] colw = new float[2];
            colw.Initialize();
            // Only parameters the saved transaction has are listed. Each column is as wide as its
            // widest measured text plus 4 units of padding, and the two-column table is centred in
            // the bounds.
            foreach (Parameter p in trans.Params)
            {
                if (!tr.HasParam(p)) continue;
                string[] t = new string[] { p.Name, tr.GetParamAsString(p) };
                text.Add(t);

                for (int i = 0; i < t.Length; ++i)
                {
                    SizeF si = g.MeasureString(t[i], datafont);
                    if (si.Width > colw[i])
                        colw[i] = si.Width;
                }
            }

            float tablew = 0;
            for (int i = 0; i < colw.Length; ++i)
            {
                colw[i] += 4;
                tablew += colw[i];
            }

            float hcenter = (bounds.X + (bounds.Width - tablew) / 2);
            float top = ypos;

            for (int i = 0; i < text.Count; ++i)
            {
                g.DrawLine(Pens.Gray, hcenter, ypos, hcenter + tablew, ypos);
                g.DrawString(text[i][0], datafont, Brushes.Gray, hcenter + 2, ypos + 2);
                g.DrawString(text[i][1], datafont, Brushes.Black, hcenter + colw[0] + 2, ypos + 2);
                ypos += 16;
            }

            g.DrawLine(Pens.Gray, hcenter, ypos, hcenter + tablew, ypos);
            g.DrawLine(Pens.Gray, hcenter, top, hcenter, ypos);
            g.DrawLine(Pens.Gray, hcenter + colw[0], top, hcenter + colw[0], ypos);
            g.DrawLine(Pens.Gray, hcenter + tablew, top, hcenter + tablew, ypos);

            // The extra 16 units leave a blank line between the parameter table and the tag
            // columns that follow it.
            return ypos+16;
        }

        /// <summary>
        /// Centres the text horizontally and returns its measured size, so callers can move their y
        /// position down by its height. Example: X = 50, width 700, text 100 wide starts at 350.
        /// </summary>
        private SizeF draw_centred_text(Graphics g, string text, Font font, RectangleF bounds, float ypos)
        {
            SizeF size = g.MeasureString(text, font);
            float center = bounds.X + (bounds.Width - size.Width) / 2;
            g.DrawString(text, font, Brushes.Black, center, ypos);
            return size;
        }
        /// <summary>
        /// Simulates the row layout to count pages. Each row adds 16; when a row passes the bottom,
        /// a new page starts one header row below the top and the count is raised by one, so the
        /// row that overflowed is counted again on the new page. Example: top 100, bottom 200,
        /// start 132, 5 rows: rows end at 148, 164, 180 and 196, the fifth passes 200 and moves to
        /// page 2, giving 2.
        /// </summary>
        private int CalcTotalPages(RectangleF bounds, float start_loc, int count)
        {
            float ypos = start_loc;
            int cellHeight = 16;
            int ret = 1;

            for (int i = 0; count > 0; ++i)
            {
                ypos += cellHeight;
                if (ypos > bounds.Bottom)
                {
                    ret++;
                    ypos = bounds.Y + cellHeight;
                    count++; //compensate for that page of headers.

                }
                count--;
            }

            return ret;
        }



        /// <summary>
        /// Groups the FDX types under one label and the HDX types under another; any other type
        /// gives null, which the print loop leaves as an empty cell.
        /// </summary>
        private string TagTypeToString(eTagType type)
        {
            string str = null;

            switch (type)
            {
                case eTagType.FDXA:
                case eTagType.FDXB_UK:
                case eTagType.FDX_Other:
                    str = "FDX";
                    break;
                case eTagType.HDX:
                case eTagType.HDX_Other:
                    str = "HDX";
                    break;
            }

            return str;
        }

        /// <summary>
        /// Builds the cells in the same order as the printed column indexes: count, selected flag,
        /// formatted RFID, lookup value, timestamp or empty, tag type, then each extra field in
        /// order. Cell 1 is not drawn as text, because PrintPage draws a tick box there.
        /// </summary>
        private string[] tag_row_to_cells(int count, ctrlTagGrid.GridTagRead tag)
        {
            List<string> row = new List<string>();
            row.Add(count.ToString());
            row.Add(tag.Selected.ToString());
            row.Add(tag.RFID.ToString(Settings.Default.Tag_Display_Format));
            row.Add(gridTags.GetLookupValue(tag));
            row.Add(tag.Timestamp.HasValue ? tag.Timestamp.ToString() : "");
            row.Add(TagTypeToString(tag.TagType));

            for (int i = 0; i < tag.FieldData.Count; ++i)
            {
                row.Add(tag.FieldData[i]);
            }

            return row.ToArray();
        }

        /// <summary>
        /// Set by PrintWorkspace. When non-null, the first page prints the transaction header
        /// instead of the generic report title.
        /// </summary>
        Entities.Transaction print_header = null;
        private IList<ctrlTagGrid.GridTagRead> print_data = null;
        /// <summary>
        /// Written once per job on the first page and shown in every page's footer.
        /// </summary>
        private int totalp = 1;

        /// <summary>
        /// Public entry for printing. A null transaction prints the generic header; any other
        /// transaction prints its details on the first page.
        /// </summary>
        public void PrintWorkspace(Entities.Transaction transaction = null)
        {
            print_header = transaction;
            start_print();
        }

        #endregion
        /// <summary>
        /// Loads the transaction's tags into the grid and its transaction type's database into the
        /// transactions page, then shows that page and highlights the transaction menu entry. It
        /// does not go through open_menu, so MenuLastOpen is not updated. An unknown transaction
        /// type only shows a message.
        /// </summary>
        public void ResumeTransaction(Entities.Transaction transaction)
        {
            ITransaction trans = ExternalDatabaseManager.Instance.LookupTransaction(transaction);
            if (trans == null)
            {
                MessageBox.Show(Resource_Labels.frmMain_ResumeTransaction_Msg, Resource_Labels.Resume_Transaction);
                return;
            }

            TagGrid.LoadTags(transaction);
            transactions.LoadTransactions(trans.Database);
            transactions.ResumeTransaction(transaction);
            display_control(transactions);
            ctrlMenuBar1.SetSelectedMenuItem(CtrlMenuBar.MenuItem.NlisTransaction);
        }

        /// <summary>
        /// Switches to the file page and highlights its menu entry before asking it to save.
        /// </summary>
        public void SaveToFile()
        {
            display_control(fileman);
            ctrlMenuBar1.SetSelectedMenuItem(CtrlMenuBar.MenuItem.Files);
            fileman.Save();
        }

        public void SaveToDatabase()
        {
            display_control(localdb);
            ctrlMenuBar1.SetSelectedMenuItem(CtrlMenuBar.MenuItem.Database);
            localdb.Save();
        }

        /// <summary>
        /// A change of external database can change which menus apply and how the grid is laid out,
        /// so both the menu setup and the grid's root table are rebuilt.
        /// </summary>
        private void ExternalDatabaseChanged(object sender, EventArgs e)
        {
            initialise_menu();
            gridTags.initRootTable();
        }

        /// <summary>
        /// Uses the product name, the running version and the dotted version comparer below to
        /// decide whether a newer build exists. The dialog is modal, and a finished download is
        /// handled by f_UpdateDownloaded.
        /// </summary>
        private void open_software_update()
        {
            var updater = new SoftwareUpdater("TagManager", Application.ProductVersion, new VersionStringCompare());
            FrmSoftwareUpdate f = new FrmSoftwareUpdate(updater, "Tag Manager Version: " + Application.ProductVersion);
            f.UpdateDownloaded += f_UpdateDownloaded;
            f.ShowDialog();
        }

        /// <summary>
        /// Starts the downloaded file, then closes this form and exits the application so the
        /// running program does not stay open alongside it.
        /// </summary>
        private void f_UpdateDownloaded(object sender, DownloadCompleteEventArgs e)
        {
            Process.Start(e.Filename);
            this.Close();
            Application.Exit();
        }

        /// <summary>
        /// Reuses the single Wi-Fi dialog created with the form.
        /// </summary>
        private void menuWifiTool_Click(object sender, EventArgs e)
        {
            wWifi.ShowDialog();
        }

        private class VersionStringCompare : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                string[] xparts = x.Split('.');
                string[] yparts = y.Split('.');

                int n = Math.Max(xparts.Length, yparts.Length);

                for (int i = 0; i < n; ++i)
                {
                    int xval = i < xparts.Length ? int.Parse(xparts[i]) : 0;
                    int yval = i < yparts.Length ? int.Parse(yparts[i]) : 0;

                    if (xval > yval)
                        return 1;
                    if (xval < yval)
                        return -1;
                }

                return 0;
            }
        }
    }
}

/*
 * Builds the program's main window as a single shared form: a left menu bar that swaps one page
 * control at a time into the upper split panel, a tag workspace grid below it, a reader-connection
 * toolbar and a status strip. Reader attach, detach and error events from ReaderManager arrive on
 * other threads, so each handler re-posts itself to the UI thread before it touches controls. A
 * WMI device-arrival watcher and a one-shot timer start an automatic connection search. The
 * workspace can be printed in pages: start_print fills shared print fields, and the BeginPrint and
 * PrintPage handlers then read them on every page.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Management;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using System.Diagnostics;

using GarlaFen;
using TagManager.Controls;
using TagManager.ExternalDB;
using TagManager.Entities;
using TagManager.Properties;
using Settings = TagManager.Properties.Settings;

using System.Timers;

namespace TagManager
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Grid model shared by the workspace control (tagGridControl) and every caller of TagGrid;
        /// it is created at the end of the constructor, so TagGrid returns null before that point.
        /// </summary>
        private TagGridModel _tagGridModel;

        /// <summary>
        /// One connection window reused by every connect, search and error path, so a search that
        /// is running stays visible when another path calls Show and BringToFront on it.
        /// </summary>
        FrmConnection connect_window = new FrmConnection();

        /// <summary>
        /// Page controls are created once and handed back by MenuItemsLookup, so each page keeps
        /// its state while the user switches between pages.
        /// </summary>
        CtrlTransactions transactions = new CtrlTransactions();
        CtrlTransactionHistory history = new CtrlTransactionHistory();
        CtrlEDBSettings settings = new CtrlEDBSettings();
        CtrlReaderMemory reader = new CtrlReaderMemory();
        CtrlLocalDatabase localdb = new CtrlLocalDatabase();
        CtrlConfigureReader config = new CtrlConfigureReader();
        CtrlFileStorage fileman = new CtrlFileStorage();
        CtrlSortMode sortmode = new CtrlSortMode();
        CtrlVirtualKeyboard virtualKey = new CtrlVirtualKeyboard();
        CtrlPredefined predeifned = new CtrlPredefined();
        CtrlOptions options = new CtrlOptions();
        FrmDeviceWifi wWifi = new FrmDeviceWifi();

        /// <summary>
        /// One-shot delay timer: OnTimedEventShowConnectionWindow stops it on each tick, and
        /// DeviceInsertedEvent starts it again.
        /// </summary>
        private System.Timers.Timer aTimer = new System.Timers.Timer();
        /// <summary>
        /// Total page count shown in the page footer, recalculated on the first page of every print
        /// job.
        /// </summary>
        private int totalp = 1;
        private PrintDocument printdoc;
        /// <summary>
        /// Set only when the first-run options dialog was shown, so frmMain_Shown opens the update
        /// check even if SoftwareUpdater.TimeToCheck says no.
        /// </summary>
        Boolean first_time_run = false;

        //This triggers when a device is inserted - if signalled we start the connection search after a short delay
        private ManagementEventWatcher watcher;

        /// <summary>
        /// The static initializer calls the private constructor on first access to
        /// FrmMain.Instance, so the whole start-up sequence below runs at that moment and only
        /// once.
        /// </summary>
        public static FrmMain Instance { get; } = new FrmMain();

        /// <summary>
        /// Order matters here: the splash stays up during designer setup and database start-up, the
        /// first-run dialog runs after the splash closes, and the grid model is attached last.
        /// </summary>
        private FrmMain()
        {
            //Initialize form
            FrmSplashScreen splash = new FrmSplashScreen();
            // DoEvents lets the splash paint before the slow start-up work blocks the UI thread.
            splash.Show();
            Application.DoEvents();

            InitializeComponent();
            Text = Resource_Labels.frmMain_frmMain_Tag_Manager___Version + Application.ProductVersion;
            // If the local database fails to start, the user gets a message and start-up still
            // carries on.
            if (!DatabaseManager.Instance.Initialise()) {
                MessageBox.Show(Resource_Labels.frmMain_frmMain_Msg, Text);
            }

            ReaderManager.Instance.ActiveDeviceChange += new EventHandler(Instance_ActiveDeviceChange);
            ReaderManager.Instance.ConnectionError += new StatusEventHandler(Instance_ConnectionError);

            // Both transaction menu items map to the same control, and open_menu throws
            // KeyNotFoundException for any menu value missing from this table.
            MenuItemsLookup = new Dictionary<CtrlMenuBar.MenuItem, Control>() {
                { CtrlMenuBar.MenuItem.NlisTransaction, transactions },
                { CtrlMenuBar.MenuItem.NaitTransactions, transactions },
                { CtrlMenuBar.MenuItem.History, history },
                { CtrlMenuBar.MenuItem.Settings, settings },
                { CtrlMenuBar.MenuItem.Reader, reader },
                { CtrlMenuBar.MenuItem.Database, localdb },
                { CtrlMenuBar.MenuItem.Files, fileman },
                { CtrlMenuBar.MenuItem.ReaderConfig, config },
                { CtrlMenuBar.MenuItem.Sort, sortmode },
                { CtrlMenuBar.MenuItem.VirtualKeyboard, virtualKey },
                { CtrlMenuBar.MenuItem.Predefined, predeifned },
                { CtrlMenuBar.MenuItem.Options, options }
            };

            splash.Close();

            // First run: the initial options dialog is shown, the defaults flag is cleared and the
            // last update check is stamped as now, all saved at once so the dialog does not appear
            // again.
            if (Settings.Default.IsDefaultSettings) {
                FrmInitialOptions f = new FrmInitialOptions("EN");
                f.ShowDialog();
                Settings.Default.IsDefaultSettings = false;
                Settings.Default.Updates_LastCheck = DateTime.Now;
                Settings.Default.Save();
                first_time_run = true;
            }

            printdoc = new PrintDocument();
            printdoc.BeginPrint += new PrintEventHandler(printdoc_BeginPrint);
            printdoc.PrintPage += new PrintPageEventHandler(printdoc_PrintPage);

            // Enabled = true also starts the timer here, so one connection search is tried about a
            // second after start-up unless a reader is already active by then.
            aTimer.Elapsed += new ElapsedEventHandler(OnTimedEventShowConnectionWindow);
            aTimer.Interval = 1000;
            aTimer.Enabled = true;
            // Only device-arrival change events are selected; the watcher raises them on a WMI
            // thread, and the handler only restarts the timer. Where WMI is missing (Mono) the
            // start goes on without it: the timer search above still runs.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                WqlEventQuery query = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
                watcher = new ManagementEventWatcher(query);
                watcher.EventArrived += new EventArrivedEventHandler(DeviceInsertedEvent);
                watcher.Start();
            }

            ctrlMenuBar1.MenuItemSelected += OpenSelectedMenuItem;

            // A change of language or database alters which menu entries the bar should show, so
            // both events rebuild the bar.
            options.LangaugeChanged += (sender, e) => { ctrlMenuBar1.UpdateMenus(); };
            options.DatabaseChanged += (sender, e) => { ctrlMenuBar1.UpdateMenus(); };
            //display main form tag aggregation tool
            _tagGridModel = new TagGridModel(this);
            // The workspace control reads and edits tags through this model; DisplayTagWorkspace
            // controls how much of the control can be seen.
            tagGridControl.setModel(_tagGridModel);
            // This handler only writes to the console; grid behaviour does not depend on it.
            _tagGridModel.headerDataTable.ColumnChanged += new DataColumnChangeEventHandler((ee, ea) => { Console.WriteLine("Data source changed"); });
            toolStripStatusLabelConnection.ImageScaling = ToolStripItemImageScaling.None;
        }

        private void OpenSelectedMenuItem(object sender, CtrlMenuBar.MenuItem selectedMenu)
        {
            open_menu(selectedMenu);
        }

        //this handles the event and will allow time for the USB serial port to be ready
        private void DeviceInsertedEvent(object sender, EventArrivedEventArgs e) {
            // The delay gives a newly inserted USB serial port time to become usable before the
            // search starts.
            aTimer.Start();
        }

        //this function starts the connection search after an insert has been detected in the DeviceInsertedEvent
        private void OnTimedEventShowConnectionWindow(Object source, ElapsedEventArgs e)
        {
            // Stopping first makes the timer one-shot, and an existing connection means no search
            // is needed.
            aTimer.Stop();
            if (ReaderManager.Instance.ActiveDevice is not null)
                return;

            // Elapsed fires on a thread-pool thread, so the call re-posts itself to the UI thread;
            // the active-device check then runs a second time on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() =>
                {
                    OnTimedEventShowConnectionWindow(source, e);
                }
                ));
                return;
            }

            // Full automatic search; the same three-true form is used by menuPortSearch_Click.
            connect_window.StartConnnectionSetup(true, true, true);
        }

        /// <summary>
        /// Restores window placement, then opens the menu page used in the previous session.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            //set location of window if the window will be visible on a screen
            if (IsVisibleOnAnyScreen(Settings.Default.MainPosition))
                this.Location = Settings.Default.MainPosition;
            // A negative height is the marker OnClosing saves for a maximized window.
            if (Settings.Default.MainSize.Height < 0)
                WindowState = FormWindowState.Maximized;
            else
                Size = Settings.Default.MainSize;

            // Must run before open_menu so that a stored menu page needing an external database is
            // swapped for the Reader page.
            initialise_menu();
            // Column 0 holds the panel with the menu bar.
            tableLayoutPanel1.ColumnStyles[0].Width = 170;
            // The stored integer is cast back to the menu enum; a value missing from
            // MenuItemsLookup throws.
            open_menu((CtrlMenuBar.MenuItem)Settings.Default.MenuLastOpen);
            ExternalDatabaseManager.Instance.DatabaseChanged += ExternalDatabaseChanged;
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {
            // Puts the toolbar and status strip in their disconnected state before any search
            // runs.
            connection_disconnected();
            //display connection options
            if (Settings.Default.First_Search)
            {
                connect_window.Show();
                connect_window.StartConnnectionSetup(true, true, false);
            }

            //check for updates
            if (SoftwareUpdater.TimeToCheck() || first_time_run) {
                // Opens the update dialog modally, so the main window waits until it is closed.
                open_software_update();
            }
        }

        /// <summary>
        /// Removes the device, stores the window geometry, then clears the page panel so the
        /// current page gets its Unload call.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Detaches the reader before settings are saved, so the device is released on every
            // close path, including the exit after an update download.
            if (ReaderManager.Instance.ActiveDevice is not null) {
                ReaderManager.Instance.RemoveDevice();
            }

            // Position and size are stored only for a normal window; any other state stores (-1,
            // -1), which frmMain_Load reads as maximized.
            if (this.WindowState == FormWindowState.Normal) {
                Settings.Default.MainPosition = this.Location;
                Settings.Default.MainSize = this.Size;
            }
            else {
                Settings.Default.MainSize = new Size(-1, -1);
            }

            Settings.Default.Save();
            // If the current page's Unload returns false, display_control leaves the page in
            // place; the close still goes on.
            display_control(null);
            base.OnClosing(e);
        }

        //Check if point pt is visible on any screen
        private bool IsVisibleOnAnyScreen(Point pt)
        {
            // Only the stored top-left point is tested, so a window partly off-screen is still
            // restored to its old place.
            foreach (Screen srn in Screen.AllScreens)
            {
                if (srn.WorkingArea.Contains(pt))
        {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The Settings, History and both transaction pages are tied to an external database; with
        /// none configured, the stored last page falls back to Reader.
        /// </summary>
        private void initialise_menu()
        {
            //Check the last menu opened.  If the last menu opened was a menu that doesn't exist select a different menu
            if (ExternalDatabaseManager.Instance.CurrentDatabase == null)
            {
                if (Settings.Default.MenuLastOpen == (int)CtrlMenuBar.MenuItem.Settings 
                    || Settings.Default.MenuLastOpen == (int)CtrlMenuBar.MenuItem.NlisTransaction
                    || Settings.Default.MenuLastOpen == (int)CtrlMenuBar.MenuItem.NaitTransactions
                    || Settings.Default.MenuLastOpen == (int)CtrlMenuBar.MenuItem.History)
                {
                    Settings.Default.MenuLastOpen = (int)CtrlMenuBar.MenuItem.Reader;
                }
            }
        }

        /// <summary>
        /// Shows the page, highlights the menu item and records the page for the next session; the
        /// last two steps run even when the current page refuses to unload.
        /// </summary>
        private void open_menu(CtrlMenuBar.MenuItem selectedMenu)
        {
            display_control(MenuItemsLookup[selectedMenu]);
            ctrlMenuBar1.SetSelectedMenuItem(selectedMenu);
            Settings.Default.MenuLastOpen = (int)selectedMenu;
        }

        private Dictionary<CtrlMenuBar.MenuItem, Control> MenuItemsLookup;

        /// <summary>
        /// Panel1 holds at most one page at a time; passing null just removes the current page.
        /// </summary>
        private void display_control(Control c)
        {
            if (splitContainer1.Panel1.Controls.Count > 0)
            {
                //before we remove control check it's ok to close it
                Control current_page = splitContainer1.Panel1.Controls[0];
                // A page that implements ITagManagerForm can veto being replaced by returning
                // false from Unload, and then nothing changes.
                if (current_page is ITagManagerForm mgmt && !mgmt.Unload())
                    return;
            }
            splitContainer1.Panel1.Controls.Clear();
            if (c != null)
            {
                splitContainer1.Panel1.Controls.Add(c);
                c.Dock = DockStyle.Fill;
                // Loaded is called only after the control is added and docked, so the page can
                // rely on its final size.
                if (c is ITagManagerForm mgmt2)
                {
                    mgmt2.Loaded();
                }
            }
        }

        /// <summary>
        /// Outside callers reach the workspace grid only through this interface.
        /// </summary>
        public ITagGrid TagGrid => _tagGridModel;
#region Buttons Events
        //tag window controls
        public void DisplayTagWorkspace(bool visible, bool hideMinMaxWorkSpaceBtn = false)
        {
            // May be called from reader or model threads, so the call re-posts itself to the UI
            // thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() =>
                {
                    DisplayTagWorkspace(visible, hideMinMaxWorkSpaceBtn);
                }
                ));
                return;
            }
            btnAddTag.Visible = visible;
            btnCombineTags.Visible = visible;
            btnClearAll.Visible = visible;
            btnPrint.Visible = visible;
            btnTagsSave.Visible = visible;
            // The toggle button always stays visible; it is the only way to expand the workspace
            // again.
            btnTagWorkspace.Visible = true;

            // Expanded: the lower panel takes half the split height with a 100 px minimum.
            // Minimized: it shrinks to a 25 px strip holding the "+" button, or it is collapsed
            // completely when hideMinMaxWorkSpaceBtn is set.
            if (visible)
            {
                btnTagWorkspace.Text = "--";
                splitContainer1.Panel2Collapsed = false;
                splitContainer1.Panel2MinSize = 100;
                splitContainer1.SplitterDistance = splitContainer1.Height / 2;
            }
            else
            {
                btnTagWorkspace.Text = "+";
                splitContainer1.Panel2MinSize = 25;
                splitContainer1.SplitterDistance = splitContainer1.Height - 25;
                if (hideMinMaxWorkSpaceBtn)
                    splitContainer1.Panel2Collapsed = true;
            }
        }

        //main menu button pressed to add tag manually
        private void btnAddTag_Click(object sender, EventArgs e)
        {
            TagGrid.AddManualTag("Workspace");
        }

        //part of workspace in the main menu display
        private void btnTagWorkspace_Click(object sender, EventArgs e)
        {
            // The button text is the state flag: "+" means the workspace is minimized, so a click
            // on "+" expands it and a click on "--" minimizes it.
            DisplayTagWorkspace(btnTagWorkspace.Text.StartsWith("+"), false);
        }

        //connection strip
        private void connectiontoolstripButton_Click(object sender, EventArgs e)
        {
            fill_connection_menu_items();
        }

        //form menu event to select reader and connection
        private void fill_connection_menu_items()
        {
            // While a reader is connected, the port lists are not refreshed;
            // update_connection_menu keeps these items disabled at that time.
            if (ReaderManager.Instance.ActiveDevice is not null)
            {
                // Disable options when connected
                return;
            }

            // The six port lists line up by index with the six menu items below; the three USB
            // reader kinds all feed menuConnectUSB.
            var readers = new IList<string>[] {
                ReaderCom.AvailableConnections(),
                ReaderBluetooth.AvailableConnections(),
                ValbelioLprUSB.AvailableConnections(),
                ValbelioRS420USB.AvailableConnections(),
                ValbelioRS420PlusUSB.AvailableConnections(),
                ReaderOthers.AvailableConnections()
            };
            // Every item starts disabled. The Enabled flag then marks whether a group has already
            // filled a shared item, so that item is cleared only before its first non-empty group.
            var readerMenuConnections = new ToolStripMenuItem[] { menuConnectSerial, menuConnectBluetooth, menuConnectUSB, menuConnectUSB, menuConnectUSB, menuConnectOtherPort };


            foreach (var menuConnection in readerMenuConnections)
                menuConnection.Enabled = false;

            var count = 0;
            for (var group = 0; group < readers.Length; ++group)
            {
                // Example: the LPR USB group lists one port, so menuConnectUSB is cleared, gets
                // one entry and is enabled; the two RS420 groups then append without clearing. If
                // LPR lists none, the item stays disabled, and the next USB group clears it again
                // harmlessly.
                if (!readerMenuConnections[group].Enabled)
                {
                    readerMenuConnections[group].DropDownItems.Clear();
                }
                count += readers[group].Count;
                foreach (var item in readers[group])
                {
                    readerMenuConnections[group].DropDownItems.Add(item);
                }

                if (!readerMenuConnections[group].Enabled)
                {
                    readerMenuConnections[group].Enabled = readerMenuConnections[group].DropDownItems.Count > 0;
                }
                readerMenuConnections[group].Invalidate();
            }
        }

        /// <summary>
        /// Also handles menuConnectOtherPort (wired in the designer). The port name picks the
        /// reader class: the LPR USB test first, then the RS420 USB test, and otherwise a plain COM
        /// reader at the configured bit rate.
        /// </summary>
        private void menuConnectSerial_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string reader = e.ClickedItem.Text;
            connect_window.Show();
            connect_window.BringToFront();
            if (ValbelioLprUSB.IsPortTypeValbelioUSB(reader))
            {
                connect_window.StartConnection(new ValbelioLprUSB(e.ClickedItem.Text));
            }
            else if (ValbelioRS420USB.IsPortTypeValbelioUSB(reader))
            {
                connect_window.StartConnection(new ValbelioRS420USB(e.ClickedItem.Text));
            }
            else
            {
                connect_window.StartConnection(new ReaderCom(reader, Settings.Default.COM_BitRate));
            }
        }

        private void menuConnectBluetooth_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            connect_window.Show();
            connect_window.BringToFront();
            connect_window.StartConnection(new ReaderBluetooth(e.ClickedItem.Text));
        }

        /// <summary>
        /// Any USB entry that the LPR test does not recognise is opened as ValbelioRS420USB.
        /// </summary>
        private void menuConnectUSB_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string reader = e.ClickedItem.Text;
            connect_window.Show();
            connect_window.BringToFront();
            if (ValbelioLprUSB.IsPortTypeValbelioUSB(reader))
            {
                connect_window.StartConnection(new ValbelioLprUSB(e.ClickedItem.Text));
            }
            else
            {
                connect_window.StartConnection(new ValbelioRS420USB(e.ClickedItem.Text));
            }
        }

        //disconnect reader
        private void DisconnectiontoolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReaderManager.Instance.RemoveDevice();
        }

        //the following are specific connect type reader connection event handler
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

        //form menu event to display bluetooth  tool
        private void menuBluetoothTool_Click(object sender, EventArgs e)
        {
            // Passes the active connection name, or null when no reader is connected, to the
            // Bluetooth dialog.
            string connection = null;
            if (ReaderManager.Instance.ActiveDevice is not null)
              connection = ReaderManager.Instance.ActiveDevice.Connection.Name;

            FrmDeviceBluetooth f = new FrmDeviceBluetooth(connection);
            f.ShowDialog();
        }

        private void menuCommsOptions_Click(object sender, EventArgs e)
        {
            FrmCOMOptions f = new FrmCOMOptions();
            f.ShowDialog();
        }

        private void menuRemoteConnectAddress_Click(object sender, EventArgs e)
        {
            // Remote addressing applies only to an Dorlavia9000 reader; for any other reader or none,
            // the click does nothing.
            if(!(ReaderManager.Instance.ActiveDevice is Dorlavia9000))
                return; 

            //check if connected first - if so we disconnect
            Dorlavia9000 r9 = (Dorlavia9000)ReaderManager.Instance.ActiveDevice;
            // When a remote link is already open, the click acts as a disconnect: RemoteConnect
            // with no argument, then the label and status are restored on success.
            if (r9.RemoteConnected)
            {
                if (r9.RemoteConnect(null))
                {
                    MessageBox.Show(Resource_Labels.Remote_address_disconnected);
                    menuRemoteConnectAddress.Text = Resource_Labels.Remote_connect;
                    connection_created();
                }
                else
                    MessageBox.Show(Resource_Labels.Remote_disconnect_failed_Try_again);
                return;
            }

            // Example: "17" passes and is sent as byte 17. "255", "-1" and "abc" all end in the
            // same invalid-address message, because range failures are thrown into the same catch
            // that handles parse errors.
            int ra = -1;
            FrmInputBox f = new FrmInputBox(Resource_Labels.Remote_connect, Resource_Labels.RNet_address);

            if (f.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    ra = int.Parse(f.Response);
                    if (ra < 0 || ra > 254)
                        throw new Exception();
                }
                catch (Exception)
                {
                    MessageBox.Show(this, Resource_Labels.RNet_address_was_not_valid, Resource_Labels.Remote_connect);
                    return;
                }
                // The range check above guarantees Convert.ToByte cannot overflow.
                if (r9.RemoteConnect(Convert.ToByte(ra)))
                {
                    menuRemoteConnectAddress.Text = Resource_Labels.Disconnect_remote_connection;
                    MessageBox.Show(this, Resource_Labels.Remote_address_ + ra + Resource_Labels._is_connected, Resource_Labels.Remote_connect);
                    connection_created();

                }
                else
                    MessageBox.Show(this, Resource_Labels.Remote_address_ + ra + Resource_Labels._Connection_failed,Resource_Labels.Remote_connect);
            }
        }
#endregion

        //main program reader connection event
        private void Instance_ConnectionError(object sender, StatusEventArgs e)
        {
            // Raised from the reader side; re-posted to the UI thread, then the connection window
            // is brought forward so the user sees the error state.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new StatusEventHandler(Instance_ConnectionError), new object[] { sender, e });
                return;
            }
            connect_window.Show();
            connect_window.BringToFront();
        }

        private void Instance_ActiveDeviceChange(object sender, EventArgs e)
        {
            // Runs for both connect and disconnect. A newly active device gets its Activity event
            // wired to the busy indicator, and any exception while updating is shown as
            // disconnected.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(Instance_ActiveDeviceChange), new object[] { sender, e });
                return;
            }
            try
            {
                if (ReaderManager.Instance.ActiveDevice is null)
                {
                    //display disconnection symbol
                    connection_disconnected();
                }
                else
                {
                    //display connection symbol
                    ReaderManager.Instance.ActiveDevice.Connection.Activity += new EventHandler<ReaderConnectionActivityEventArgs>(Connection_Activity);
                    // Needs ActiveDevice to be non-null; connection_created reads its connection
                    // name and device name.
                    connection_created();
                }
            }
            catch
            {
                connection_disconnected();
            }
        }

        //Busy indicator
        private void Connection_Activity(object sender, ReaderConnectionActivityEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<ReaderConnectionActivityEventArgs>(Connection_Activity), new object[] { sender, e });
                return;
            }
            // The icon is set to on only when activity ends (Busy false), and a busy notice leaves
            // it unchanged; with no device, it shows off.
            if (ReaderManager.Instance.ActiveDevice is not null)
            {
                if (!e.Busy)
                    toolStripStatusLabelConnection.Image = Resources.on;
            }
            else
                toolStripStatusLabelConnection.Image = Resources.off;
        }

        //connection event handler
        public void connection_created()
        {
            // Called on connect and after a remote link changes; the status text and toolbar label
            // show the connection name and the device name.
            toolStripStatusLabelConnection.Text = Resource_Labels.toolStripStatusLabel1_connected2 + " " + ReaderManager.Instance.ActiveDevice.Connection.Name;
            toolStripStatusLabelConnection.Image = Resources.on;
            toolStripStatusLabel3.Enabled = true;
            menuStripReader.Text = "        " + Resource_Labels.Reader + ": " + ReaderManager.Instance.ActiveDevice.DeviceName;
            ctrlMenuBar1.UpdateMenus();
            update_connection_menu(true);
            // Persists settings at each connection, so connection details held in Settings are
            // saved even if the program is not closed normally.
            Settings.Default.Save();
        }

        //disconnection event handler
        public void connection_disconnected()
        {
            // Also used at start-up and on any failure in Instance_ActiveDeviceChange, so it
            // touches no device state.
            toolStripStatusLabelConnection.Text = Resource_Labels.toolStripStatusLabel1_notConnected;
            toolStripStatusLabelConnection.Image = Resources.off; ;
            toolStripStatusLabel3.Enabled = true;
            menuStripReader.Text = "";
            update_connection_menu(false);
        }

        /// <summary>
        /// While connected, only Disconnect and (for Dorlavia9000) the remote item can be used; every
        /// connect and tool item is disabled, and Connect Last is hidden.
        /// </summary>
        private void update_connection_menu(Boolean connected)
        {
            DisconnectiontoolStripMenuItem.Enabled = connected;
            menuConnectBluetooth.Enabled = !connected;
            menuConnectUSB.Enabled = !connected;
            menuPortSearch.Enabled = !connected;
            menuConnectSerial.Enabled = !connected;
            menuConnectOtherPort.Enabled = !connected;
            menuConnectLast.Visible = !connected;
            menuBluetoothTool.Enabled = !connected;
            menuWifiTool.Enabled = !connected;
            menuCommsOptions.Enabled = !connected;
            
            if (connected)
                menuRemoteConnectAddress.Visible = ReaderManager.Instance.ActiveDevice is Dorlavia9000;
            else
                menuRemoteConnectAddress.Visible = false;
        }

        //Menu event to start the remote support tool
        private void helpTeamViewer_Click(object sender, EventArgs e)
        {
            // The tool exists only in a Windows install; a missing file is reported, not fatal.
            try
            {
                Process.Start("TeamViewerQS_en.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, Resource_Labels.Error_opening_file + "TeamViewerQS_en.exe : " + ex.Message, Resource_Labels.Error);
            }
        }

        //Menu event handler to re-install drivers
        private void helpReinstallDrivers_Click(object sender, EventArgs e)
        {
            // The three driver installers run one after another from paths relative to the working
            // directory; RunApplication waits for each to exit before starting the next.
            ProcessStartInfo s = new ProcessStartInfo(@".\driver\FTDI\dp-chooser.exe");
            // The "runas" verb asks Windows to start the installer with elevation.
            s.Verb = "runas";
            RunApplication(s);

            s = new ProcessStartInfo(@".\driver\Aten\UC232A_Windows_Setup_V1.0.081.exe");
            s.Verb = "runas";
            RunApplication(s);
            
            s = new ProcessStartInfo(@".\driver\RS420\RS420_Driver_Install.exe");
            s.Verb = "runas";
            RunApplication(s);
            
        }

        /// <summary>
        /// Blocks the UI thread until the started program exits. Any start failure, such as a
        /// missing file or a declined elevation prompt, is shown to the user and does not stop the
        /// installers that follow.
        /// </summary>
        private void RunApplication(ProcessStartInfo startInfo)
        {
            try
            {
                using (Process p = Process.Start(startInfo))
                {
                    p.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format(Resource_Labels.Error_opening_file + startInfo.FileName + " : " + ex.Message);
                MessageBox.Show(this, errorMessage, Resource_Labels.Error);
            }
        }

        //menu event handler to check for updates
        private void menuCheckUpdates_Click(object sender, EventArgs e)
        {
            open_software_update();
        }

        //tag collate button
        private void btnCombineTags_Click(object sender, EventArgs e)
        {
            TagGrid.CombineTagGroups("Workspace");
        }

        //print button pressed from workspace
        private void buttonPrint_Click(object sender, EventArgs e)
        {
            PrintWorkspace();
        }

        //button press handler to clear all tags from the grid
        private void btnClearAll_Click(object sender, EventArgs e)
        {
            TagGrid.ClearTagsGrid();
        }

        //button event handler to save file
        private void btnTagsSave_Click(object sender, EventArgs e)
        {
            // Offers two save targets in a small context menu; each one switches to the matching
            // page before saving.
            ContextMenu cmenu = new ContextMenu(new MenuItem[] { 
                new MenuItem(Resource_Labels.ToFile, new EventHandler(menu_save_file)),
                new MenuItem(Resource_Labels.ToFilingCabinet, new EventHandler(menu_save_database))
            });
            // The menu opens at the centre of the save button.
            cmenu.Show(btnTagsSave, new Point(btnTagsSave.Width / 2, btnTagsSave.Height / 2));
        }

        //context menu event
        private void menu_save_file(object sender, EventArgs e)
        {
            SaveToFile();
        }

        //context menu event
        private void menu_save_database(object sender, EventArgs e)
        {
            SaveToDatabase();
        }

        /// <summary>
        /// Print fonts, made once and shared by every print. titlefont is used for the report and
        /// transaction-log titles, datafont for headings, cells and the date line.
        /// </summary>
        static readonly Font titlefont_value = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold | FontStyle.Underline);
        static readonly Font boldfont_value = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
        static readonly Font datafont_value = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
        Font titlefont {
            get{
                return titlefont_value; 
            }
        }
        Font boldfont
        {
            get
            {
                return boldfont_value;
            }
        }
        Font datafont
        {
            get
            {
                return datafont_value;
            }
        }

        /// <summary>
        /// Print layout, filled by start_print; check_page_size may shrink column_widths for the
        /// current job, and the next start_print reloads them from the grid.
        /// </summary>
        string[] column_names;
        int[] column_widths;

        /// <summary>
        /// Collects columns, widths and the saved printer, shows the print-options dialog, and on
        /// OK fixes the rows and columns and starts the print job.
        /// </summary>
        private void start_print()
        { 
            // Column names come from the grid; the first two are renamed for the printed header,
            // and index 1 is the tick-box column drawn as a graphic.
            column_names = TagGrid.GetColumnNames(false);
            column_widths = new int[column_names.Length];
            column_names[0] = "Count";
            column_names[1] = "Tick Boxes";
            pOptions = new bool[column_names.Length];

            // By default, every column visible in the grid prints except the tick boxes; the width
            // of each column is copied from the on-screen grid.
            for (int i=0; i < pOptions.Length; i++)
            {
                pOptions[i] = i != 1 && !_tagGridModel.IsColumnHidden(i);
                column_widths[i] = tagGridControl.getColumnWidth(i);
            }

            PrintDialog printdialog = new PrintDialog();
            // The last printer used is stored as the first user value of the
            // "Application"/"Printer" parameter and is set as the default printer in the dialog.
            TagManager.Entities.Settings s = DatabaseManager.Instance.GetParameterValues("Application", "Printer");
            // A null list is replaced so that the Clear and Add after a confirmed dialog always
            // work.
            if (s.UserValues == null)
                s.UserValues = new List<string>();
            // Only a printer still installed is set: Mono throws on a name it doesn't know.
            else if (s.UserValues.Count > 0 && PrinterSettings.InstalledPrinters.Cast<string>().Contains(s.UserValues[0]))
            {
                printdialog.PrinterSettings.PrinterName = s.UserValues[0];
                printdoc.PrinterSettings = printdialog.PrinterSettings;
            }

            frmPrintOptions fprnoptions = new frmPrintOptions(printdialog, column_names, pOptions);
            if (fprnoptions.ShowDialog(this) == DialogResult.OK)
            {
                // Rows are fixed when the dialog closes with OK: all rows, or only ticked ones, as
                // the dialog chose.
                print_data = _tagGridModel.GetRows(fprnoptions.TickedOnlyTags);
                pOptions = fprnoptions.ColumnSelection;

                // Stores the chosen printer as the only value, then prints with the same settings
                // the dialog returned.
                s.UserValues.Clear();
                s.UserValues.Add(printdialog.PrinterSettings.PrinterName);
                DatabaseManager.Instance.SaveParameterValues(s);
                printdoc.PrinterSettings = printdialog.PrinterSettings;
                // With no printer installed Print throws; the user is told and the program goes on.
                try
                {
                    printdoc.Print();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, Resource_Labels.Print);
                }
            }
            fprnoptions.Dispose();
            printdialog.Dispose();
        }

        /// <summary>
        /// Print state shared across PrintPage calls: an optional transaction for the header, the
        /// fixed rows, the pages done, the next row to print and the selected columns.
        /// </summary>
        TagManager.Entities.Transaction print_header = null;
        IList<GridTagRead> print_data;
        int pagenum = 0;
        int rowprintind = 0;
        bool[] pOptions;

        /// <summary>
        /// Resets the counters at the start of every print job, including a reprint with the same
        /// data.
        /// </summary>
        void printdoc_BeginPrint(object sender, PrintEventArgs e)
        {
            pagenum = 0;
            rowprintind = 0;
        }

        /// <summary>
        /// Called once per page. The first page checks the width and draws the report or
        /// transaction header. Every page draws the column headings, then as many rows as fit from
        /// rowprintind onward, the grid lines and a "Page n of m" footer.
        /// </summary>
        void printdoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            int xpos = e.MarginBounds.X;
            float ypos = e.MarginBounds.Y;
            int cellHeight = 16;
            int cellpadx = 2;
            int cellpady = 2;
            int header_pad = 2;
            // Only the first page can cancel the job; if the user declines the width shrink,
            // nothing is printed.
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
                    // With no transaction: a centred "Report" title and a print-time line, each
                    // followed by 2 px of padding.
                    ypos += header_pad + (draw_centred_text(e.Graphics, "Report", titlefont, e.MarginBounds, ypos).Height);
                    ypos += header_pad + (draw_centred_text(e.Graphics, "Printed on " + DateTime.Now.ToString(), datafont, e.MarginBounds, ypos).Height);
                }
            }

            // The top of the headings row is kept so that vertical grid lines run from the
            // headings to the last row.
            float rectsTopY = ypos;
            int rectLeftX = xpos;


            //draw column headings
            for (int i = 0; i < column_names.Length; i++)
            {
                string s = column_names[i];
                // Unselected columns take up no width, so the selected columns close up to the
                // left.
                if (pOptions[i])
                {
                    e.Graphics.DrawString(s, datafont, Brushes.Gray, rectLeftX + cellpadx, ypos + cellpady);
                    rectLeftX += column_widths[i];
                }
            }
            e.Graphics.DrawLine(Pens.Gray, xpos, ypos, rectLeftX, ypos);
            // Rows start one cell height (16) below the headings.
            ypos += cellHeight;
            // The page total is worked out once, from where the first page's rows start.
            if (pagenum == 0)
                totalp = CalcTotalPages(e.MarginBounds, ypos, print_data.Count);

            //draw data
            while(rowprintind < print_data.Count)
            {
                //if there is not enough room for another full row on the page exit this loop
                if (ypos + cellHeight >= e.MarginBounds.Bottom)
                    break;

                // rowprintind is advanced before the cells are built, so the Count cell is 1-based
                // and printing resumes on the next page at the first row not yet printed.
                rectLeftX = xpos;
                GridTagRead tag = print_data[rowprintind++];
                string[] row = tag_row_to_cells(rowprintind, tag);
                for (int i = 0; i < pOptions.Length; i++)
                {
                    if (!pOptions[i])
                        continue;

                    // Column 1 draws a 10×10 box, with a three-point tick when the tag is
                    // selected, instead of the "True"/"False" text in the cell.
                    if (i == 1)  // This is the tick box column - not a string
                    {
                        PointF tickboxpos = new PointF(rectLeftX + cellpadx+cellpadx, ypos + cellpady + cellpady);
                        e.Graphics.DrawRectangle(Pens.Black, tickboxpos.X, tickboxpos.Y, 10, 10);
                        if (tag.Selected)
                        {
                            PointF[] points = {
                                new PointF(tickboxpos.X + 2, tickboxpos.Y + 3),
                                new PointF(tickboxpos.X + 4, tickboxpos.Y + 7),
                                new PointF(tickboxpos.X + 8, tickboxpos.Y + 1)    
                            };

                            e.Graphics.DrawLines(Pens.Black, points);
                        }
                    }
                    else
                    {
                        // Rows with fewer cells, and null cells such as an unknown tag type, leave
                        // that column blank.
                        if (i < row.Length && row[i] != null)
                            e.Graphics.DrawString(row[i], datafont, Brushes.Black, rectLeftX + cellpadx, ypos + cellpady);
                    }
                    rectLeftX += column_widths[i];
                }

                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, rectLeftX, ypos);
                ypos += cellHeight;
            }

            // Vertical lines: one at the left edge, then one at the right edge of each selected
            // column.
            e.Graphics.DrawLine(Pens.Gray, xpos, rectsTopY, xpos, ypos);
            rectLeftX = xpos;
            for (int i = 0; i < column_names.Length; i++)
            {
                if (pOptions[i])
                {
                    rectLeftX += column_widths[i];
                    e.Graphics.DrawLine(Pens.Gray, rectLeftX, rectsTopY, rectLeftX, ypos);
                }
            }

            // When rows remain, the framework calls PrintPage again, and pagenum > 0 skips the
            // header, so later pages start at the top margin with the headings.
            e.HasMorePages = (rowprintind < print_data.Count);
            if (!e.HasMorePages)
            {
                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, rectLeftX, ypos);
            }
            else
            {
                e.Graphics.DrawLine(Pens.Gray, xpos, ypos, rectLeftX, ypos);
            }
            // pagenum is advanced before the footer, so the first page reads "Page 1 of totalp".
            pagenum++;
            string pagestr = "Page " + pagenum + " of " + totalp;
            SizeF pageStrSize = e.Graphics.MeasureString(pagestr, SystemFonts.DefaultFont);
            // The footer is centred under the margin area, just below MarginBounds.Bottom.
            int cx = e.MarginBounds.Left + (e.MarginBounds.Width / 2);
            cx -= (int)(pageStrSize.Width / 2);
            e.Graphics.DrawString(pagestr, SystemFonts.DefaultFont, Brushes.Black, cx, e.MarginBounds.Bottom + cellpady);
        }

        /// <summary>
        /// Returns false only if the user refuses to shrink. When selected widths exceed the
        /// printable width, columns 0–3 keep their size and columns from index 4 onward are scaled
        /// to fill the space left.
        /// </summary>
        private bool check_page_size(RectangleF bounds)
        {
            int width = 0;
            int variable_width = 0;
            for (int i = 0; i < pOptions.Length; i++)
            {
                if (pOptions[i])
                {
                    width += column_widths[i];
                    // Only selected columns below index 4 count as fixed width.
                    if (i < 4)
                        variable_width += column_widths[i];
                }
            }
            if (width > bounds.Width)
            {
                if (MessageBox.Show(Resource_Labels.frmMain_check_page_size_Msg,
                    Resource_Labels.Print, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return false;
                // Example: printable width 600; selected fixed columns total 300; two selected
                // extra columns of 200 make 700. scale = (600−300)/(700−300) = 0.75, so each extra
                // column becomes 150 and the total is 600.
                double scale = ((double)(bounds.Width - variable_width)
                    / (double)(width - variable_width));
                for (int i = 4; i < column_widths.Length; i++)
                {
                    column_widths[i] = (int)(scale * (double)(column_widths[i]));
                }
            }
            return true;
        }

        /// <summary>
        /// Draws the transaction title and the name with save date, then, if the external database
        /// knows the transaction, a centred two-column table of the parameters it holds. Returns
        /// the y position for the column headings.
        /// </summary>
        private float print_page_header(TagManager.Entities.Transaction tr, Graphics g, RectangleF bounds, float ypos)
        {
            int cellHeight = 16;
            int header_pad = 2;

            ypos += header_pad + (draw_centred_text(g, "Transaction Log", titlefont, bounds, ypos).Height);
            ypos += header_pad + (draw_centred_text(g, print_header.Name + " at " + print_header.SaveDate.ToString(), datafont, bounds, ypos).Height);
            ypos += cellHeight;

            // If the transaction lookup returns null, only the two title lines are printed.
            ITransaction t = ExternalDatabaseManager.Instance.LookupTransaction(tr);
            if (t == null)
                return ypos;

            List<string[]> lst = new List<string[]>();
            float[] col_width = new float[2];
            col_width.Initialize();
            // Only parameters set on this transaction are listed; each column's width is its
            // widest measured string.
            foreach (Parameter p in t.Params)
            {
                if (tr.HasParam(p))
                {
                    string[] vals = new string[] { p.Name, tr.GetParamAsString(p) };
                    lst.Add(vals);
                    for (int i = 0; i < vals.Length; i++)
                    {
                        SizeF sz = g.MeasureString(vals[i], datafont);
                        if (sz.Width > col_width[i])
                            col_width[i] = sz.Width;
                    }
                }
            }

            // 4 px is added to each column (2 px padding on each side of the text) before the
            // table width is totalled.
            float width = 0;
            for (int i = 0; i < col_width.Length; i++)
            {
                col_width[i] += 4;
                width += col_width[i];
            }

            // Centres the table horizontally in the printable area.
            float x = bounds.X + (bounds.Width - width) / 2.0f;
            float tab = ypos;
            for (int i = 0; i < lst.Count; i++)
            {
                g.DrawLine(Pens.Gray, x, ypos, x + width, ypos);
                g.DrawString(lst[i][0], datafont, Brushes.Gray, x + 2, ypos + 2);
                g.DrawString(lst[i][1], datafont, Brushes.Black, x + col_width[0] + 2, ypos + 2);
                ypos += cellHeight;
            }

            //graph lines
            g.DrawLine(Pens.Gray, x, ypos, x + width, ypos);
            // Left, middle and right vertical lines span from the table top (tab) to its bottom.
            g.DrawLine(Pens.Gray, x, tab, x, ypos);
            g.DrawLine(Pens.Gray, x + col_width[0], tab, x + col_width[0], ypos);
            g.DrawLine(Pens.Gray, x + width, tab, x + width, ypos);
            return ypos + cellHeight;
        }

        /// <summary>
        /// Returns the measured size so callers can move ypos down by the text height.
        /// </summary>
        private SizeF draw_centred_text(Graphics g, string text, Font font, RectangleF bounds, float ypos)
        {
            SizeF sz = g.MeasureString(text, font);
            float x = bounds.X + (bounds.Width - sz.Width) / 2.0f;
            g.DrawString(text, font, Brushes.Black, x, ypos);
            return sz;
        }

        /// <summary>
        /// Counts pages by walking the rows in 16 px steps: when a step passes the bottom margin, a
        /// new page starts at the top margin plus one heading row, and that row is counted again.
        /// Example: Y 100, bottom 164, start 132, three rows: steps 148, 164, then 180 overflows;
        /// the row moves to page 2 at 132, and the result is 2.
        /// </summary>
        int CalcTotalPages(RectangleF bounds, float start_loc, int count)
        {
            float ypos = start_loc;
            int inc = 16; // cellHeight
            // Starts at one page, so zero rows still give "Page 1 of 1".
            int count2 = 1;
            while (count > 0)
            {
                ypos += inc;
                if (ypos > bounds.Bottom)
                {
                    count2 += 1;
                    ypos = bounds.Y + inc;
                    count += 1;
                }
                count--;
            }
            return count2;
        }
        /// <summary>
        /// Maps tag types to the printed type. The grid's FDX and reader formats 03 and 61 print as
        /// "FDX", while the grid's HDX and HDXIND, format 01 and unknown print as "HDX". Any other
        /// value returns null, and that cell is left blank.
        /// </summary>
        string TagTypeToString(GarlaFen.eTagType type)
        {
            string typestr = null;
            switch (type)
            {
                case eTagType.FDX:
                case eTagType.Format03FDXB:
                case eTagType.Format61Avid:
                    typestr = "FDX";
                    break;

                case eTagType.HDX:
                case eTagType.HDXIND:
                case eTagType.Format01FDXA:
                case eTagType.FormatUnknown:
                    typestr = "HDX";
                    break;
            }
            return typestr;
        }

        /// <summary>
        /// Builds the cells in print-column order: count, selected flag, formatted tag number,
        /// lookup value, timestamp, tag type, then each extra field.
        /// </summary>
        private string[] tag_row_to_cells(int count, GridTagRead tag)
        {
            List<string> lst = new List<string>();
            lst.Add(count.ToString());
            lst.Add(tag.Selected.ToString());
            // The RFID value must be an RFIDTag; it is formatted with the tag display format from
            // settings.
            RFIDTag rfidtag = (RFIDTag)tag.RFID;
            lst.Add(rfidtag.ToString(Settings.Default.Tag_Display_Format));
            lst.Add(_tagGridModel.GetLookupValue(tag));
            // A missing timestamp prints as an empty cell.
            lst.Add(tag.Timestamp.HasValue ? tag.Timestamp.ToString() : "");
            lst.Add(TagTypeToString(tag.TagType));
            for (int i = 0; i < tag.FieldData.Count; i++)
            {
                lst.Add(tag.FieldData[i]);
            }
            return lst.ToArray();
        }

#region Control public methods
        /// <summary>
        /// A non-null transaction prints the transaction-log header; null prints the plain "Report"
        /// header.
        /// </summary>
        public void PrintWorkspace(TagManager.Entities.Transaction transaction = null)
        {
            print_header = transaction;
            start_print();
        }

        /// <summary>
        /// The transaction must be known to an external database. The grid is then loaded with its
        /// tags, the transactions page loads that database and resumes the transaction, and the
        /// page is shown with the NLIS item highlighted.
        /// </summary>
        public void ResumeTransaction(TagManager.Entities.Transaction transaction)
        {
            // A failed lookup leaves the grid and pages unchanged.
            ITransaction iTransaction = ExternalDatabaseManager.Instance.LookupTransaction(transaction);
            if (iTransaction == null)
            {
                MessageBox.Show(Resource_Labels.frmMain_ResumeTransaction_Msg, Resource_Labels.Resume_Transaction);
                return;
            }

            TagGrid.LoadTags(transaction, true);

            transactions.LoadTransactions(iTransaction.Database);
            transactions.ResumeTransaction(transaction);
            display_control(transactions);
            // Unlike open_menu, this does not update MenuLastOpen.
            ctrlMenuBar1.SetSelectedMenuItem(iTransaction.Database is NAIT ? CtrlMenuBar.MenuItem.NaitTransactions : CtrlMenuBar.MenuItem.NlisTransaction);
        }

        //button event handler
        public void SaveToFile()
        {
            // The file page is shown first so that Save runs on the visible, docked page.
            display_control(fileman);
            ctrlMenuBar1.SetSelectedMenuItem(CtrlMenuBar.MenuItem.Files);
            fileman.Save();
        }

        //button event handler
        public void SaveToDatabase()
        {
            // Same order as SaveToFile: the local database page is shown, then saved to.
            display_control(localdb);
            ctrlMenuBar1.SetSelectedMenuItem(CtrlMenuBar.MenuItem.Database);
            localdb.Save();
        }

#endregion
        /// <summary>
        /// When the external database changes, the stored last page is checked again, so the next
        /// start does not open a page that is no longer available, and the lookup column is filled
        /// from the new database's animal key.
        /// </summary>
        private void ExternalDatabaseChanged(object sender, EventArgs e)
        {
            initialise_menu();
            // The lookup column follows the new database's animal key.
            IExternalDatabase database = ExternalDatabaseManager.Instance.CurrentDatabase;
            if (database != null && database.AnimalIDKey != null)
                _tagGridModel.SetLookupField(database.AnimalIDKey);
        }

        private void open_software_update() {
            // The updater is given the product name, the running version and VersionStringCompare
            // for version checks.
            FrmSoftwareUpdate f = new FrmSoftwareUpdate(new SoftwareUpdater("TagManager", Application.ProductVersion, new VersionStringCompare()), "Tag Manager Version: " + Application.ProductVersion);
            f.UpdateDownloaded += f_UpdateDownloaded;
            f.ShowDialog();
        }

        /// <summary>
        /// Starts the downloaded file, then closes the main form (running OnClosing, which detaches
        /// the reader and saves settings) and exits the application.
        /// </summary>
        private void f_UpdateDownloaded(object sender, DownloadCompleteEventArgs e) {
            Process.Start(e.Filename);
            Instance.Close();
            Application.Exit();
        }

        private void menuWifiTool_Click(object sender, EventArgs e)
        {
            // The same Wi-Fi dialog instance is reused on each open.
            wWifi.ShowDialog();
        }

        /// <summary>
        /// Compares dotted numeric versions part by part, as integers.
        /// </summary>
        class VersionStringCompare : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                string[] xparts = x.Split('.');
                string[] yparts = y.Split('.');
                // A missing part counts as 0, so "1.2" against "1.2.0" returns 0.
                for(int i = 0; i < Math.Max(xparts.Length, yparts.Length); i++)
                {
                    // Each part goes through int.Parse, so a non-numeric part throws
                    // FormatException. Example: "1.10.0" against "1.9.3" returns 1, because 10 > 9
                    // in the second part.
                    int xpart = i < xparts.Length ? int.Parse(xparts[i]) : 0;
                    int ypart = i < yparts.Length ? int.Parse(yparts[i]) : 0;
                    if(xpart > ypart)
                        return 1;
                    else if(xpart < ypart)
                        return -1;
                }
                return 0;
            }
        }
    }
}

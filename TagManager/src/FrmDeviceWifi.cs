/*
 * Finds readers on the local network with WifiDeviceDiscovery and connects the chosen one through
 * ReaderManager as a ReaderWifi link. The discovery object is made the first time the dialog is
 * shown, not in the constructor, because it binds TCP port 321 and this form is built while the
 * main form starts. Found readers arrive on the search thread and are listed on the UI thread.
 */
using System;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager
{
    public class FrmDeviceWifi : Form
    {
        private Label lblStatus;
        private ListBox lstDevices;
        private Button btnSearch;
        private Button btnConnect;
        private Button btnClose;

        private WifiDeviceDiscovery discovery = null;
        private bool searching = false;

        /// <summary>
        /// One found reader: the name it answered to "rid" and its open connection.
        /// </summary>
        private class FoundDevice
        {
            public string Name;
            public TcpClient Client;
            public override string ToString() { return Name; }
        }

        public FrmDeviceWifi()
        {
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            lstDevices.Items.Clear();
            lblStatus.Text = "";
            search(true);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            search(false);
            base.OnFormClosing(e);
        }

        private void search(bool on)
        {
            try
            {
                if (discovery == null)
                {
                    if (!on) return;
                    discovery = new WifiDeviceDiscovery();
                    discovery.DeviceDiscovered += discovery_DeviceDiscovered;
                }
                discovery.SearchDevices(on);
                searching = on;
                lblStatus.Text = on ? Resource_Labels.Scanning_ports___ : "";
            }
            catch (Exception ex)
            {
                // The listener can't bind (port in use, or no right to a port below 1024).
                searching = false;
                lblStatus.Text = ex.Message;
            }
            btnSearch.Text = searching ? Resource_Labels.Stop : Resource_Labels.Start;
        }

        private void discovery_DeviceDiscovered(object sender, DeviceDiscoverdEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<DeviceDiscoverdEventArgs>(discovery_DeviceDiscovered), sender, e);
                return;
            }
            lstDevices.Items.Add(new FoundDevice { Name = e.DeviceName.Trim(), Client = e.Client });
            if (lstDevices.SelectedIndex < 0) lstDevices.SelectedIndex = 0;
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            FoundDevice device = lstDevices.SelectedItem as FoundDevice;
            if (device == null) return;

            search(false);
            btnConnect.Enabled = false;
            lblStatus.Text = Resource_Labels.toolStripStatusLabel1_connectings;
            Thread t = new Thread(() =>
            {
                bool connected = false;
                try
                {
                    connected = ReaderManager.Instance.TestNewConnection(new ReaderWifi(device.Client));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                connect_complete(device, connected);
            });
            t.IsBackground = true;
            t.Start();
        }

        private void connect_complete(FoundDevice device, bool connected)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => connect_complete(device, connected)));
                return;
            }
            btnConnect.Enabled = true;
            if (connected)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // The link was closed by the failed test, so the reader has to be found again.
                lstDevices.Items.Remove(device);
                lblStatus.Text = Resource_Labels.ConnectionNoReader;
            }
        }

        private void InitializeComponent()
        {
            lblStatus = new Label() { Location = new Point(12, 12), Size = new Size(316, 20) };
            lstDevices = new ListBox() { Location = new Point(12, 38), Size = new Size(316, 150), IntegralHeight = false };
            btnSearch = new Button() { Location = new Point(12, 198), Size = new Size(95, 26), Text = Resource_Labels.Start };
            btnConnect = new Button() { Location = new Point(132, 198), Size = new Size(95, 26), Text = Resource_Labels.m_buttConnect_Text_Connect };
            btnClose = new Button() { Location = new Point(233, 198), Size = new Size(95, 26), Text = Resource_Labels.Cancel, DialogResult = DialogResult.Cancel };
            btnSearch.Click += (s, e) => search(!searching);
            btnConnect.Click += btnConnect_Click;
            lstDevices.DoubleClick += btnConnect_Click;
            Controls.AddRange(new Control[] { lblStatus, lstDevices, btnSearch, btnConnect, btnClose });
            CancelButton = btnClose;
            ClientSize = new Size(340, 236);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Text = "WiFi";
        }
    }
}

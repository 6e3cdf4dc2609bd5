/*
 * The connection window shared by every connect path of the main form. StartConnnectionSetup
 * tries the last serial port and/or every listed port in turn on a worker thread through
 * ReaderManager.TestNewConnection; StartConnection tests one given link through
 * TestNewConnectionAsync. ReaderManager's ConnectionMessage and ConnectionResult events arrive off
 * the UI thread and are shown in the message list. While a test runs, another start is ignored.
 * Closing the window only hides it, so it can be shown again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GarlaFen;

namespace TagManager
{
    public class FrmConnection : Form
    {
        private Label lblStatus;
        private ListBox lstMessages;
        private ProgressBar progress;
        private Button btnConnect;
        private Button btnClose;

        /// <summary>
        /// Set on the UI thread when a test starts and cleared when its result is shown.
        /// </summary>
        private bool searching = false;
        /// <summary>
        /// Set while StartConnection waits for ConnectionResult; results of tests started
        /// elsewhere (ReconnectLastConnection) are shown only while no test of its own runs.
        /// </summary>
        private bool waiting_result = false;

        public FrmConnection()
        {
            InitializeComponent();
            ReaderManager.Instance.ConnectionMessage += Instance_ConnectionMessage;
            ReaderManager.Instance.ConnectionResult += Instance_ConnectionResult;
            ReaderManager.Instance.ConnectionError += (s, e) => { if (IsHandleCreated) end_test(false); };
        }

        /// <summary>
        /// Searches for a reader: first on the last serial port that worked (try_last), then on
        /// every listed serial port (scan_ports), the Bluetooth serial ports included only when
        /// search_bluetooth is set, because opening them is slow.
        /// </summary>
        public void StartConnnectionSetup(bool try_last, bool scan_ports, bool search_bluetooth = true)
        {
            if (!begin_test()) return;

            int baud = Properties.Settings.Default.COM_BitRate;
            string last_port = Properties.Settings.Default.COM_Port;
            Thread t = new Thread(() =>
            {
                List<ReaderConnection> links = new List<ReaderConnection>();
                try
                {
                    if (try_last && !string.IsNullOrEmpty(last_port))
                    {
                        links.Add(new ReaderCom(last_port, baud));
                    }
                    if (scan_ports)
                    {
                        show_message(Resource_Labels.Scanning_ports___);
                        foreach (string port in ReaderCom.AvailableConnections())
                        {
                            if (port != last_port) links.Add(new ReaderCom(port, baud));
                        }
                        if (search_bluetooth)
                        {
                            foreach (string port in ReaderBluetooth.AvailableConnections())
                            {
                                if (port != last_port) links.Add(new ReaderBluetooth(port));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    show_message(ex.Message);
                }

                if (links.Count == 0)
                {
                    show_message(Resource_Labels.No_ports_found_);
                }

                bool connected = false;
                foreach (ReaderConnection link in links)
                {
                    try
                    {
                        connected = ReaderManager.Instance.TestNewConnection(link);
                    }
                    catch (Exception ex)
                    {
                        show_message(ex.Message);
                    }
                    if (connected) break;
                }
                end_test(connected);
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Tests the one link the user chose; the result comes back through ConnectionResult.
        /// </summary>
        public void StartConnection(ReaderConnection connection)
        {
            if (!begin_test()) return;
            waiting_result = true;
            ReaderManager.Instance.TestNewConnectionAsync(connection);
        }

        private bool begin_test()
        {
            if (searching) return false;
            searching = true;
            // The handle must exist before a worker thread posts messages to it, also when the
            // window is not shown.
            if (!IsHandleCreated) CreateHandle();
            lstMessages.Items.Clear();
            lblStatus.Text = Resource_Labels.toolStripStatusLabel1_connectings;
            progress.Style = ProgressBarStyle.Marquee;
            btnConnect.Enabled = false;
            return true;
        }

        private void end_test(bool connected)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => end_test(connected)));
                return;
            }
            searching = false;
            progress.Style = ProgressBarStyle.Blocks;
            progress.Value = 0;
            if (connected && ReaderManager.Instance.ActiveDevice != null)
            {
                lblStatus.Text = Resource_Labels.Connected_to_Reader_ + " " + ReaderManager.Instance.ActiveDevice.DeviceName;
                btnConnect.Text = Resource_Labels.m_buttConnect_Text_Connected;
            }
            else
            {
                lblStatus.Text = Resource_Labels.frmConnection_display_not_connected_Msg;
                btnConnect.Text = Resource_Labels.m_buttConnect_Text_Connect;
                btnConnect.Enabled = true;
            }
            lstMessages.Items.Add(lblStatus.Text);
        }

        private void show_message(string message)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => show_message(message)));
                return;
            }
            lstMessages.Items.Add(message);
            lstMessages.TopIndex = lstMessages.Items.Count - 1;
        }

        private void Instance_ConnectionMessage(object sender, StatusEventArgs e)
        {
            if (IsHandleCreated) show_message(e.Message);
        }

        private void Instance_ConnectionResult(object sender, ResultEventArgs e)
        {
            if (!IsHandleCreated) return;
            BeginInvoke(new Action(() =>
            {
                if (!waiting_result && searching) return;
                waiting_result = false;
                end_test(e.Successful);
            }));
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            StartConnnectionSetup(true, true, true);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The one shared window is hidden instead of disposed, so every path can show it
            // again.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            lblStatus = new Label() { Location = new Point(12, 12), Size = new Size(396, 20), Text = Resource_Labels.frmConnection_display_not_connected_Msg };
            lstMessages = new ListBox() { Location = new Point(12, 38), Size = new Size(396, 134), IntegralHeight = false };
            progress = new ProgressBar() { Location = new Point(12, 180), Size = new Size(396, 16), MarqueeAnimationSpeed = 30 };
            btnConnect = new Button() { Location = new Point(212, 206), Size = new Size(95, 26), Text = Resource_Labels.m_buttConnect_Text_Connect };
            btnClose = new Button() { Location = new Point(313, 206), Size = new Size(95, 26), Text = Resource_Labels.OK };
            btnConnect.Click += btnConnect_Click;
            btnClose.Click += (s, e) => Hide();
            Controls.AddRange(new Control[] { lblStatus, lstMessages, progress, btnConnect, btnClose });
            ClientSize = new Size(420, 244);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Text = Resource_Labels.connectiontoolstripButton;
        }
    }
}

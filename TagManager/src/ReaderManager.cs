/*
 * Keeps the single shared list of connected readers and which one is active, and turns a raw link
 * into a connected reader. TestNewConnection opens the link and probes it with each known reader
 * protocol in turn. It then saves the port name of a working serial link, optionally sets the
 * reader clock, adds the reader and makes it active. TestNewConnectionAsync and
 * ReconnectLastConnection run the same test on a new thread, so ConnectionMessage and
 * ConnectionResult are raised off the UI thread and subscribers must marshal. A reader that closes
 * its link is dropped from the list, and the last working link is kept for reconnecting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using GarlaFen;
using System.Media;

namespace TagManager
{
    /// <summary>
    /// Singleton class
    /// Manage multiple readers.
    /// Send ConnectionMessage and ConnectionResult events while connecting.
    /// Thus, main form will be able to update UI accordingly.
    /// </summary>
    public sealed class ReaderManager
    {
        #region Singleton implementation
        /// <summary>
        /// Created once when the type is initialised; the private constructor prevents any other
        /// instance.
        /// </summary>
        private static readonly ReaderManager instance = new ReaderManager();

        public static ReaderManager Instance
        {
            get { return instance; }
        }
        #endregion

        // Events for UI update
        public event StatusEventHandler ConnectionMessage;
        public event ResultEventHandler ConnectionResult;
        public event StatusEventHandler ConnectionError;
        public event EventHandler ActiveDeviceChange;

        // List of all readers connected
        private List<ReaderProtocol> devices = new List<ReaderProtocol>();

        // Current reader
        private int active_device = -1;

        private ReaderManager()
        {
        }

        // Return current reader(last reader if no reader selected)
        public ReaderProtocol ActiveDevice
        {
            get
            {
                // An out-of-range index falls back to the most recently added reader; e.g. with
                // three readers and active_device -1, the reader at index 2 is returned.
                if(active_device >= 0 && active_device < devices.Count)
                    return devices[active_device];
                
                if (devices.Count > 0)
                    return devices[devices.Count - 1];
                
                return null;
            }
        }

        // Total number of readers
        public int DeviceCount
        {
            get
            {
                return devices.Count;
            }
        }

        // Remove a reader
        public void RemoveDevice(ReaderProtocol device = null)
        {
            // A null argument means the active reader, so a call with no argument removes whatever
            // ActiveDevice currently returns.
            if (device == null) device = ActiveDevice;

            if (device != null)
            {
                device.Disconnect(false);
                devices.Remove(device);

                // After a removal the last remaining reader becomes active. With no readers left
                // this passes -1, which leaves active_device at -1.
                change_active(devices.Count - 1);
            }
        }

        private void change_active(int index)
        {
            // -1 always passes this test and yields no active reader; an index at or past the end
            // also becomes -1. ActiveDeviceChange is raised even when the index is unchanged.
            if (index < devices.Count)
                active_device = index;
            else
                active_device = -1;

            if (ActiveDeviceChange != null)
                ActiveDeviceChange(this, new EventArgs());
        }

        #region New Connection Handling

        // Last reader, used for reconnecting
        private ReaderConnection last_connection = null;

        public void ReconnectLastConnection()
        {
            if (last_connection != null)
                TestNewConnectionAsync(last_connection);
        }

        // Async connection
        public void TestNewConnectionAsync(ReaderConnection connection)
        {
            // Require UI update -> Need thread
            Thread t = new Thread(new_connection_thread);
            // The connection is passed as the thread argument. The thread ends after raising
            // ConnectionResult with the outcome.
            t.Start(connection);
        }

        private void new_connection_thread(object o_connection)
        {
            ReaderConnection connection = (ReaderConnection)o_connection;

            bool result = TestNewConnection(connection);

            connection_result(result);

            return;
        }

        // Testing connection using a link
        public Boolean TestNewConnection(ReaderConnection connection)
        {
            // Update current work
            connection_message(Resource_Labels.Testing + " " + connection.Name + "... ");
            // Open connection
            if (!connection.Open())
            {
                connection_message(Resource_Labels.ConnectionBusy);
                return false;
            }

            // Search device that match connection
            ReaderProtocol device;

            device = find_device_on_link(connection);

            // Closing the link when no protocol answers leaves the port free for another test.
            if (device == null)
            {
                // Disconnect to avoid IO errors
                connection.Close();

                connection_message(Resource_Labels.ConnectionNoReader);
                return false;
            }

            if (connection is ReaderSerial)
            {
                // Store valid com port
                TagManager.Properties.Settings.Default.COM_Port = connection.Name;
                // Only serial links are remembered, under their Name, and the setting is saved
                // straight away.
                TagManager.Properties.Settings.Default.Save();
            }

            // Add device to cache
            devices.Add(device);
            // The clock is set before change_active, so its messages come before
            // ActiveDeviceChange. A clock failure still leaves the reader connected and added.
            initialise_device(device);
            change_active(devices.Count - 1);

            device.ConnectionClose += new EventHandler<ReaderConnectionChangeEventArgs>(Reader_ConnectionClose);
            last_connection = connection;
            return true;
        }

        // In case reader suddenly disconnect or lost power
        private void Reader_ConnectionClose(object sender, ReaderConnectionChangeEventArgs e)
        {
            ReaderProtocol closed = sender as ReaderProtocol;

            // Close the reader if it's not already closed
            if (closed != null && devices.Contains(closed))
            {
                // Send a connection error message
                if (e.Error)
                    connection_error(Resource_Labels.Connection_lost);

                // Remove reader without closing connection
                RemoveDevice(closed);
            }
        }

        // Message for UI update(Connection progress)
        private void connection_message(string message)
        {
            if (ConnectionMessage != null)
                ConnectionMessage(this, new StatusEventArgs(message));
        }

        // Message for UI update(Connection result)
        private void connection_result(bool result)
        {
            if (ConnectionResult != null)
                ConnectionResult(this, new ResultEventArgs(result));
        }

        private void connection_error(string message)
        {
            if (ConnectionError != null)
                ConnectionError(this, new StatusEventArgs(message));
        }

        // For each recognised reader, try connecting on link
        private ReaderProtocol find_device_on_link(ReaderConnection connection)
        {
            // Each test creates a fresh instance of every protocol, and this local array hides the
            // devices field. Order matters: the first protocol whose Connect succeeds claims the
            // link, and the rest are not tried.
            ReaderProtocol[] devices ={new ValbelioRS420(),
                                      new ValbelioRS420Plus(),
                                      new ValbelioRS320(),
                                      new ValbelioLpr(),
                                      new Dorlavia9000(),
                                      new DorlaviaNXM(),
                                      new HPR(),
                                      new HPRLogger()
                                      };

            // Check all devices
            foreach(ReaderProtocol d in devices)
            {   
                if (d.Connect(connection))
                    return d;

            }

            return null;
        }

        private void initialise_device(ReaderProtocol device)
        {
            // Runs only when the clock-sync setting is on and the reader implements IReaderClock.
            // The reader receives the PC's local time, and a failure is only reported as a
            // message.
            if (Properties.Settings.Default.APP_sync_clock &&
                device is IReaderClock)
            {
                connection_message(Resource_Labels.Setting_clock);
                DateTime new_time = DateTime.Now;
                if (!((IReaderClock)device).SetClock(new_time))
                {
                    connection_message(Resource_Labels.Failed_to_set_Reader_clock);
                }
            }
        }
        #endregion
    }
}

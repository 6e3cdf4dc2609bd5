/*
 * Keeps one shared list of connected readers and an index of the active one, adding a reader when
 * a connection test finds one on the link and removing it when its connection closes. A test opens
 * the connection and tries each known protocol's Connect in turn. On success it saves a serial
 * port name for later, adds the device, optionally sets its clock, makes it active and listens for
 * its close event. TestNewConnectionAsync runs the same test on a new thread, so
 * ConnectionMessage, ConnectionError and ConnectionResult for that test are raised on that thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using GarlaFen;
using TagManager.Properties;
using TagManager;

namespace TagManager {
    /**
     * Singleton class manages reader connection, reconnection, management 
     * and local storage.
     */
    public sealed class ReaderManager {
        // Singleton functions
        private static readonly ReaderManager instance = new ReaderManager();
        public static ReaderManager Instance { get { return instance; } }

        #region Class_events
        public event StatusEventHandler ConnectionMessage;
        public event ResultEventHandler ConnectionResult;
        public event StatusEventHandler ConnectionError;
        public event EventHandler ActiveDeviceChange;
        #endregion

        // Local data ---------------------------------------------------------
        private List<ReaderProtocol> devices = new List<ReaderProtocol>();
        /// <summary>
        /// -1 means no explicit choice. ActiveDevice then falls back to the newest device.
        /// </summary>
        private int active_device = -1;
        /// <summary>
        /// Set only after a successful test, so ReconnectLastConnection retries the last connection
        /// that found a reader.
        /// </summary>
        private ReaderConnection last_connection = null;

        // Constructor
        private ReaderManager() {
        }

        // Currently active device
        public ReaderProtocol ActiveDevice { 
            get {
                // The index can point past the end after removals. For example, with 2 devices and
                // index 5 the getter returns devices[1], and with 0 devices it returns null.
                if (active_device >= 0 && (active_device < devices.Count))
                    return devices[active_device];
                /* If that device gone, activate newest */
                else if (devices.Count > 0)
                    return devices[devices.Count - 1];
                else
                    return null;
            }
        }
        public int DeviceCount { get { return devices.Count; } }

        // Remove active device from local list -------------------------------
        public void RemoveDevice(ReaderProtocol device = null) {
            // A null argument means remove whichever device ActiveDevice currently reports.
            if (device == null)
                device = ActiveDevice;
            if (device != null) {
                device.Disconnect(false);
                devices.Remove(device);
                // The newest remaining device becomes active. With an empty list this passes -1,
                // which leaves the index at -1.
                change_active(devices.Count - 1);
            }
        }

        // Switch to a new device ---------------------------------------------
        private void change_active(int index) {
            // A negative index passes this check and is stored as-is; ActiveDevice treats any
            // out-of-range value as no choice.
            if (index < devices.Count)
                active_device = index;
            else
                active_device = -1;

            // Raised even when the index value has not changed, because the device behind it may
            // have.
            if (ActiveDeviceChange != null)
                ActiveDeviceChange(this, new EventArgs());
        }

        // Restore last  ------------------------------------------------------
        public void ReconnectLastConnection() {
            // Reuses the same connection object, so the test opens it again.
            if (last_connection != null)
                TestNewConnectionAsync(last_connection);
        }

        // Launch asynchronous connection test ---------------------------------
        public void TestNewConnectionAsync(ReaderConnection connection) {
            // Each call starts its own thread, and overlapping calls run their tests in parallel.
            Thread thr = new Thread(new ParameterizedThreadStart(new_connection_thread));
            thr.Start(connection);
        }

        private void new_connection_thread(object o_connection) {
            ReaderConnection connection = (ReaderConnection)o_connection;
            bool success = TestNewConnection(connection);
            // Only the async path reports through ConnectionResult; direct callers of
            // TestNewConnection get the bool instead.
            connection_result(success);
        }

        // Test new connection (must set address first) ------------------------
        public bool TestNewConnection(ReaderConnection connection) {
            
            connection_message(Resource_Labels.Testing + " " + connection.Name + "... ");

            // Port could be busy with another operation?
            if (! connection.Open()) {
                // If the port cannot be opened, the test stops here and no protocol is tried.
                connection_message(Resource_Labels.ConnectionBusy);
                return false;
            }

            // Broadcast for reader ?
            ReaderProtocol new_device = find_device_on_link(connection);
            if (new_device == null) {
                // Closed so the port is free for the next attempt.
                connection.Close();
                connection_message(Resource_Labels.ConnectionNoReader);
                return false;
            }
                        
            // Remember the good setting for next time
            if (connection is ReaderSerial) {
                // Only serial connections store their name as the remembered COM port.
                Settings.Default.COM_Port = connection.Name;
                Settings.Default.Save();
            }
        
            // New device, switch active and add to list
            devices.Add(new_device);
            // Runs before change_active, so clock messages appear before listeners learn of the
            // new active device.
            initialise_device(new_device);
            change_active(devices.Count - 1);
            // Without this handler, a reader that drops would stay in the list.
            new_device.ConnectionClose += new EventHandler<ReaderConnectionChangeEventArgs>(Reader_ConnectionClose);
            last_connection = connection;
            return true;
        }

        /** Clean-up: If any reader dies in use, it is removed */
        void Reader_ConnectionClose(object sender, ReaderConnectionChangeEventArgs e) {
            // With no devices left there is nothing to remove, and no error is reported.
            if (ActiveDevice != null) {

                // Only notify errors
                if (e.Error) {
                    // A normal close is not reported; only a close flagged as an error is.
                    connection_error(Resource_Labels.Connection_lost);
                }

                // This removes the device that closed.
                RemoveDevice(sender as ReaderProtocol); 
            }
        }

        // Events and responses ------------------------------------------------
        private void connection_message(string message) {
                if (ConnectionMessage != null)
                    ConnectionMessage(this, new StatusEventArgs(message));
        }

        private void connection_result(bool result) {
                if (ConnectionResult != null)
                    ConnectionResult(this, new ResultEventArgs(result));
        }

        private void connection_error(string message) {
            if (ConnectionError != null)
                ConnectionError(this, new StatusEventArgs(message));
        }

        // Ask for device info until we find that................................
        private ReaderProtocol find_device_on_link(ReaderConnection connection) {

            // Fresh instances are made on every test, so each added device is a separate object.
            // The order matters, because the first protocol that answers wins.
            ReaderProtocol[] broadcasters = new ReaderProtocol[] {
                new AllflexRS420(), 
                new AllflexRS430(), 
                new AllflexRS320(),
                new AllflexLpr(), 
                new Dorlavia9000(), 
                new DorlaviaStocky(),
                new DorlaviaNXM(), 
                new HPR(),
                new HPRLogger()
            };

            // Each protocol has a "connect" broadcast
            foreach (ReaderProtocol newdevice in broadcasters) {
                // The remaining protocols are not tried once one connects.
                if (newdevice.Connect(connection)) {
                    return newdevice;
                }
            }

            // No protocol answered; the caller closes the connection.
            return null;
        }

        // Synchronise device clock with computer
        private void initialise_device(ReaderProtocol device) {
            
            // Optionally synchronise reader to local time
            if (Settings.Default.APP_sync_clock) {
                // Readers without IReaderClock are skipped silently.
                if (device is IReaderClock) {
                    connection_message(Resource_Labels.Setting_clock);
                    // Local time is sent, not UTC.
                    DateTime now = DateTime.Now;
                    if (!((IReaderClock)device).SetClock(now)) {
                        // A failed clock set only produces a message; the device stays connected
                        // and is still added.
                        connection_message(Resource_Labels.Failed_to_set_Reader_clock);
                    }
                }
            }

        }

    }

}

using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Net.Security;
using InTheHand.Net.Sockets;
using System.Runtime.ExceptionServices;

namespace GarlaFen
{
    /// <summary>
    /// Base for all communication protocols supported (BM/RS4, BM/RS3 & RD75).
    /// </summary>
    public abstract class ReaderProtocol
    {
        /// <summary>
        /// Null whenever no reader is connected; Disconnect and a failed Connect both clear it.
        /// </summary>
        protected ReaderConnection _connection = null;
        protected Thread ping_thread = null;
        /// <summary>
        /// Guards listen_thread and abort_thread between the calling thread and the listener
        /// thread.
        /// </summary>
        private object thread_lock = new object();
        /// <summary>
        /// Serializes Disconnect, so only one caller closes the connection and raises
        /// ConnectionClose.
        /// </summary>
        private object disconnect_lock = new object();

        public ReaderProtocol()
        {
        }

        /// <summary>
        /// Name for the Protocol: "RS4" "RS3" "RD7" or "Unknown"
        /// </summary>
        public abstract string ProtocolName { get; }

        /// <summary>
        /// The device name, not the actual model name of the Reader.
        /// </summary>
        public abstract string DeviceID { get; }

        /// <summary>
        /// The Model name of the Reader
        /// </summary>
        public abstract string DeviceName { get; }

        /// <summary>
        /// The firmware version of the Reader. Cannot be null. Use String.Empty if not available.
        /// </summary>
        public abstract string SoftwareVersion { get; }


        /// <summary>
        /// The string version of the reader's internal memory capacity; null if not supported.
        /// </summary>
        public virtual string MemoryLevel { get { return null; } }
        /// <summary>
        /// The hardware version identification of the reader.
        /// </summary>
        public virtual string HardwareVersion { get { return null; } }
        /// <summary>
        /// The Bluetooth module hardware version identification, if available.
        /// </summary>
        public virtual string BluetoothVersion { get { return null; } }
        /// <summary>
        /// The Bluetooth module hardware identification, if available; empty otherwise.
        /// </summary>
        public virtual string BluetoothHardware { get { return string.Empty; } }


        /// <summary>
        /// Make internal checks and throw an Exception if not compatible
        /// </summary>
        /// <returns></returns>
        protected abstract bool test_connection( ReaderConnection connection );

        /// <summary>
        /// Disconnect from live reader
        /// </summary>
        /// <param name="error">If true, desconnect happend because we were unable to comunicate</param>
        public void Disconnect( bool error=false )
        {
            // The listener is stopped first so it does not keep reading from a connection that is
            // about to close.
            if(LiveRecording) StopLiveRecording();
            // A thread that finds another one disconnecting returns at once, so it never waits on
            // the port lock that the other holds.
            if(!Monitor.TryEnter(disconnect_lock)) return;
            try
            {
                if(_connection!=null)
                {
                    if(_connection.Connected)
                    {
                        // Runs while the link is still open, so a derived protocol can still send a
                        // last command.
                        closing_connection();
                        _connection.Close();
                    }
                    // Cleared before raising ConnectionClose, and the event fires only when a
                    // connection existed, so repeated calls raise it once. Clearing it also makes the
                    // ping thread end on its next pass.
                    _connection = null;
                    if(ConnectionClose!=null) ConnectionClose(this, new ReaderConnectionChangeEventArgs(false, error));
                }
            }
            finally { Monitor.Exit(disconnect_lock); }
        }
        
        protected virtual void closing_connection()
        {
        }


        /// <summary>
        /// Happens when an explicit Disconnect is called, or when something goes wrong and
        /// a cable is simply unplugged
        /// </summary>
        public event EventHandler<ReaderConnectionChangeEventArgs> ConnectionClose;


        public ReaderConnection Connection { get { return _connection; } }

        /// <summary>
        /// Test if the specified connection is supported by the Reader. If it is, set the reader to that connection
        /// </summary>
        /// <param name="connection">Connection to the reader</param>
        /// <returns>True if port successfully opened</returns>
        public bool Connect( ReaderConnection connection )
        {
            // test_connection may throw instead of returning false; the exception reaches the
            // caller and _connection is left as it was.
            if (test_connection( connection ))
            {
                _connection = connection;
                // Resets the idle timer. On the first connect ping_thread is still null, so this
                // does nothing and start_ping_thread sets the timer instead.
                activity();
                start_ping_thread();
                return true;
            }
            else
            {
                _connection = null;
                return false;
            }
        }


        /// <summary>
        /// True if Reader is locked by another command
        /// </summary>
        public bool Busy { get { return _connection != null && _connection.IsLocked(); } }


        /// <summary>
        /// This is used to show progress
        /// </summary>
        /// <param name="progress">Current count % 10000 (0-9999)</param>
        /// <param name="total">Total count % 10000</param>
        public delegate void ProgressDel( int progress, int total );

        public event ProgressDel Progress;

        protected void send_progress(int progress, int total)
        {
            if(Progress!=null) Progress(progress, total);
        }


        /// <summary>
        /// Port Connection
        /// </summary>
        public virtual string PortName
        {
            get
            {
                if(_connection!=null) return _connection.Name;
                else return "";
            }
        }


        /// <summary>
        /// Raised with each tag string received while live recording.
        /// </summary>
        public delegate void TagReadDel( string tag_str );
        public event TagReadDel LiveTag;

        protected void send_live_tag( string tag )
        {
            if (LiveTag != null) LiveTag( tag );
        }

        /// <summary>
        /// True if port is open and a live data listener thread is active
        /// </summary>
        public bool LiveRecording { get { lock( thread_lock ) { return listen_thread != null && listen_thread.IsAlive; } } }

        Thread listen_thread = null;
        bool abort_thread = false;

        /// <summary>
        /// Starts the LiveTag event and makes it listen to the serial port active until connection closes, or
        /// user calls StopLiveRecording
        /// </summary>
        public void StartLiveRecording()
        {
            lock( thread_lock )
            {
                // listen_thread is cleared only by StopLiveRecording, so a repeated start is
                // ignored until then, even if the previous thread has ended.
                if( listen_thread != null ) return;

                this.abort_thread = false;
                listen_thread = new Thread( new ThreadStart( this.listen_to_port) );
                listen_thread.Name = "listen_reader_thread";
                listen_thread.IsBackground = true;
                listen_thread.Start();
                Console.WriteLine("StartLiveRecording");
            }
        }
        /// <summary>
        /// Stops the LiveTag thread and stops listening to the serial port
        /// </summary>
        public void StopLiveRecording()
        {
            Thread t;
            lock (thread_lock)
            {
                // Only the flag is set under the lock; the listener checks it once per pass.
                this.abort_thread = true;
                t = listen_thread;
            }
            // Joined outside the lock, because the listener takes thread_lock on every pass. Waits
            // at most 2 seconds, then drops the reference anyway. Nothing is joined if no listener
            // thread is set.
            if (t != null) t.Join(2000);
            listen_thread = null;
            Console.WriteLine("StopLiveRecording");
        }


        /// <summary>
        /// This receives data asynchronously from the serial port and signals 
        /// the LiveTag event.
        /// This will run as a separate thread until the port is open, or shutdown
        /// is requested 
        /// </summary>
        protected virtual void listen_to_port()
        {
            // Holds received text across passes until a carriage return completes a tag.
            string s = "";
            int received_length=0;
            _connection.ReceivedBytes(-1);

            while (_connection.Connected)
            {
                lock (thread_lock)
                {
                    if (this.abort_thread) return;
                }

                try
                {
                    // Reads are skipped while another command holds the connection lock, so its
                    // reply is not taken for a tag.
                    if( !_connection.IsLocked() )
                    {
                        received_length = _connection.ReceivedLength();
                        if(received_length > 0)
                        {
                            using(_connection.LockAccess())
                            {
                                s += _connection.ReceivedString(-1);
                                Console.Write("thread listen: ");
                                Console.WriteLine(s);
                                // Counts as activity, so the ping thread does not test the link
                                // while tags are arriving.
                                last_activity = DateTime.Now;
                            }
                        }
                        else if(received_length == -1) throw new Exception("Wrong length");
                    }
                }
                catch
                {
                    // Any read error, including a reported length of -1, disconnects with error
                    // set and ends this thread.
                    connection_error();
                    return;
                }

                // Only one tag is sent per pass. The sleep is skipped while a complete line is
                // buffered, so queued tags follow each other without delay. Example: "999
                // 000012345678\r99" sends "999 000012345678" and keeps "99".
                int i = s.IndexOf('\r');
                if (i >= 0)
                {
                    send_live_tag(s.Substring(0, i).Trim());
                    s = s.Remove(0, i + 1);
                }
                else
                {
                    try
                    {
                        Thread.Sleep(50);
                    }
                    catch (ThreadInterruptedException e)
                    {
                        throw new ThreadInterruptedException(e.Message);
                    }
                }
            }
        }




        #region countdown sleep

        private DateTime last_activity;
        /// <summary>
        /// activity() and the ping thread both lock on the ping_thread object to update
        /// last_activity.
        /// </summary>
        protected void activity()
        {
            if( ping_thread == null ) return;

            lock( ping_thread )
            {
                last_activity = DateTime.Now;
            }
        }

        protected void connection_error()
        {
            Disconnect(true);
        }

        #endregion


        #region Ping thread

        private void start_ping_thread()
        {
            last_activity = DateTime.Now;
            ping_thread = new Thread(new ThreadStart(ping_thread_routine));
            ping_thread.Name = "ping_reader_thread";
            ping_thread.IsBackground = true;
            ping_thread.Start();
        }

        /// <summary>
        /// Checks once a second. A link held by a command counts as busy, not idle. After more than
        /// 10 seconds without activity, pending input is read and discarded and the link is tested
        /// up to three times. Three failures, or a missing connection, disconnect with error set
        /// and end this thread.
        /// </summary>
        private void ping_thread_routine()
        {
            while( true )
            {
                lock( ping_thread )
                {
                    if( ping_thread != Thread.CurrentThread ) return;
                    try
                    {
                        if(_connection==null || !_connection.Connected)
                        {
                            throw new Exception("No connection");
                        }

                        // While live recording the listener owns the link: a ping would empty
                        // the receive buffer and drop the reads waiting in it.
                        if(_connection.IsLocked() || LiveRecording)
                        {
                            last_activity = DateTime.Now;
                        }
                        else if( (DateTime.Now.Subtract( last_activity )).TotalSeconds > 10 )
                        {
                            _connection.ReceivedString(-1);

                            if(!test_connection(_connection))
                            {
                                if(!test_connection(_connection))
                                {
                                    if(!test_connection(_connection))
                                    {
                                        throw new Exception("ping failed");
                                    }
                                }
                            }

                            last_activity = DateTime.Now;
                        }
                    }
                    catch
                    {
                        connection_error();
                        return;
                    }
                }

                Thread.Sleep(1000);
            }
        }

        #endregion






        public virtual Task[] ReaderTasks()
        {
            return new Task[0];
        }
        public virtual IReaderReprogram[] Updateables()
        {
            return new IReaderReprogram[] { };
        }
        public event Action<string> TaskMessage;
        protected void send_task_message(string msg)
        {
            if(TaskMessage != null) TaskMessage(msg);
        }
        #region ReaderTasks
        public class Task
        {
            public string Name { get; protected set; }
            public string Information { get; protected set; }
            public Task(string name, string info = "")
            {
                this.Name = name;
                this.Information = info;
            }

        }
        public class ActionTask : Task
        {
            public CustomTaskDel DoTask { get; protected set; }
            public ActionTask(CustomTaskDel func, string name, string info = "") : base(name, info)
            {
                this.DoTask = func;
            }

        }
        public delegate void CustomOptionChangeDel(bool on);
        /// <summary>
        /// Setting Value always calls Change, even with an unchanged value. The constructor sets
        /// _value directly, so the initial value does not call it.
        /// </summary>
        public class OptionTask : Task
        {
            private bool _value;
            public bool Value
            {
                get { return _value; }
                set
                {
                    _value = value;
                    if(Change != null) Change(value);
                }
            }
            private CustomOptionChangeDel Change;
            public OptionTask(CustomOptionChangeDel change, string name, bool initial_value, string info = "") : base(name, info)
            {
                this.Change = change;
                this._value = initial_value;
            }
        }
        public delegate string InformationTaskDel();
        public class InformationTask : Task
        {
            private InformationTaskDel task;
            public InformationTask(InformationTaskDel get_info, string name, string info = "") : base(name, info)
            {
                this.task = get_info;
            }
            public string GetInformation()
            {
                return task();
            }
        }
        #endregion ReaderTasks

        #region CUSTOM
        public delegate void CustomTaskDel();

        public enum CustomTasks
        {
            Action,
            Option
        }
        #endregion CUSTOM


        #region protocol query implementation methods

        /// <summary>
        /// Retrive the reader current ID enconding mechanism
        /// </summary>
        public abstract object CurrentFileID();

        // file management

        /// <summary>
        /// Fetch a list of all available databases
        /// </summary>
        /// <returns>List of all databases available to the reader</returns>
        public abstract ReaderFile[] GetFileList();

        /// <summary>
        ///  Retrives a full list of readings from a database
        /// </summary>
        /// <param name="file">Database ID to fetch</param>
        /// <returns>List of tag readings</returns>
        public abstract TagRead[] GetFile(ReaderFile file);

        /// <summary>
        /// Tells the reader to delete all of its internal files/databases
        /// </summary>
        /// <returns></returns>
        public abstract bool ClearMemory();
        #endregion

        #region IDisposable destructor

        /// <summary>
        /// Clean up everything before this class gets collected
        /// </summary>
        ~ReaderProtocol()
        {
            // Disconnect clears _connection, so the ping thread finds no connection within about a
            // second and ends; Join waits for that.
            Disconnect(false);
            if(ping_thread != null && ping_thread.IsAlive) ping_thread.Join();
        }

        #endregion
    }
}

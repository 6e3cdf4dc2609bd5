/*
 * Base class for reader links that exchange commands and replies over a byte stream, with
 * subclasses supplying the raw connect, send and receive operations. Every public operation takes
 * a per-connection mutex through LockAccess, which also hands out a Guid key and raises the
 * Activity event with busy true on lock and false on unlock. Command sends bytes, polls until a
 * reply starts, then keeps collecting until the line has been quiet for min_quiet_time, and strips
 * a leading echo of the sent bytes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Diagnostics;

namespace GarlaFen
{
    // parent class defining common functions for connection engine
    // the class supports command-response style exchange
    //
    public abstract class IReaderConnection
    {
        public abstract bool Connected {
            get; }

        public abstract string Name {
            get; }

        protected abstract bool do_connect();
        protected abstract bool do_disconnect();
        protected abstract bool do_send(byte[] tx, int offset, int lenght);
        public abstract int ReceivedLength();
        public abstract string ReceivedString(int length  = -1);
        public abstract byte[] ReceivedBytes(int lenght = -1);
        public abstract byte ReadByte();

        public bool Open()
        {
            using (LockAccess())
            {
                if (do_connect())
                    return true;
            }

            return false;
        }

        public void Close()
        {
            using(LockAccess())
            {
                do_disconnect();
            }
        }

        public bool Send(string tx)
        {
            // ASCII encoding turns any non-ASCII character into '?'.
            return Send(Encoding.ASCII.GetBytes(tx), 0);
        }

        public bool Send(byte[] tx, int offset = 0, int length = -1)
        {
            using (LockAccess())
            {
                // A negative length means the whole array; offset is not subtracted, so with a
                // nonzero offset a length should be given explicitly.
                return do_send(tx, offset, (length < 0 ? tx.Length : length));
            }
        }


        public bool Command(string tx, int timeout, out string rx, int min_quiet_time = 250)
        {
            List<byte> rx_byte = new List<byte>();
            rx = "";
            // Code page 28591 (ISO-8859-1) maps each received byte to exactly one char, so binary
            // replies survive the conversion to a string.
            if(!Command(Encoding.ASCII.GetBytes(tx), timeout, rx_byte, min_quiet_time))
                return false;

            rx = Encoding.GetEncoding(28591).GetString(rx_byte.ToArray());
            return true;
        }

        /// <summary>
        /// Calls do_send and the wait helpers directly because the lock is already held here; going
        /// through Send would call LockAccess again while lock_id is set.
        /// </summary>
        public bool Command(byte[] tx, int timeout, List<byte> rx, int min_quiet_time = 250)
        {
            using (LockAccess())
            {
                if (!do_send(tx, 0, tx.Length))
                {
                    Console.WriteLine("Command failed to send");
                    return false;
                }

                if (wait_for_data(timeout, rx))
                {
                    wait_for_quiet(min_quiet_time, rx);

                    // Some links echo the command before the reply; when rx begins with the exact
                    // tx bytes they are removed.
                    if (detect_echo(tx, rx))
                    {
                        rx.RemoveRange(0, tx.Length);

                        if(rx.Count < 1) // no reply received after echo, try again
                        {
                            // The second wait gets timeout minus min_quiet_time, for example 1000
                            // - 250 = 750 ms; the method still returns true if nothing arrives
                            // then.
                            if(wait_for_data(timeout - min_quiet_time, rx))
                            {
                                wait_for_quiet(min_quiet_time, rx);
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Timed out!");
                    return false;
                }
            }
            
            return true;
        }

        private bool detect_echo(byte[] tx, List<byte> rx)
        {
            if (rx.Count < tx.Length)
                return false;

            for(int i = 0; i < tx.Length; i++)
            {
                if (tx[i] != rx[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Polls every 10 ms until bytes are pending or timeout ms pass, then appends one
        /// ReceivedBytes batch; a timeout of zero or less checks only once.
        /// </summary>
        private bool wait_for_data(int timeout, List<byte> rx)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();

            int lenght = ReceivedLength();
            while (lenght <= 0 && watch.ElapsedMilliseconds < timeout)
            {
                Thread.Sleep(10);
                lenght = ReceivedLength();
            }

            if (lenght > 0)
            {
                rx.AddRange(ReceivedBytes());
                return true;
            }

            return false;
        }

        /// <summary>
        /// The stopwatch restarts on each arrival, so this returns timeout ms after the last byte;
        /// with 250 ms and bytes at 0, 100 and 180 ms it returns near 430 ms.
        /// </summary>
        private void wait_for_quiet(int timeout, List<byte> rx)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();

            while (watch.ElapsedMilliseconds < timeout)
            {
                if(ReceivedLength() > 0)
                {
                    Console.WriteLine("Wait time passed: {0}", watch.ElapsedMilliseconds);
                    rx.AddRange(ReceivedBytes());
                    watch.Reset();
                    watch.Start();
                }
                else
                {
                    Thread.Sleep(10);
                }
            }

            return;
        }

        // used to control bluetooth access
        public ConnectionLock LockAccess()
        {
            // Blocks with no timeout until the mutex is free.
            port_lock.WaitOne();
            Debug.WriteLine(this.Name + " LOCKED");
            Debug.Assert(lock_id == Guid.Empty);
            lock_id = Guid.NewGuid();
            send_activity(true);
            // The returned object holds this connection and the fresh key, the value UnlockAccess
            // checks before releasing.
            return new ConnectionLock(this, lock_id);
        }

        public void UnlockAccess(Guid key)
        {
            // A stale or wrong key leaves the lock held and only writes a debug message.
            if(lock_id == key)
            {
                lock_id = Guid.Empty;
                try
                {
                    // ReleaseMutex throws when called from a thread that does not own the mutex;
                    // that exception is swallowed, but lock_id has already been cleared.
                    port_lock.ReleaseMutex();
                }
                catch
                {
                }
                Debug.WriteLine(this.Name + " UN-LOCKED");
                send_activity(false);
            }
            else
            {
                Debug.WriteLine("attempt to unlock " + this.Name + " with wrong lock key");
            }
        }

        public bool IsLocked()
        {
            return lock_id != Guid.Empty;
        }

        public event EventHandler<ReaderConnectionActivityEventArgs> Activity;

        protected void send_activity(bool busy)
        {
            if (Activity != null)
                Activity(this, new ReaderConnectionActivityEventArgs(busy));
        }

        private Mutex port_lock = new Mutex();
        private Guid lock_id = Guid.Empty;
    }
}

/*
 * Base for reader links that serializes all port access through a mutex and tags each hold with a
 * fresh Guid key. Derived classes supply connect, send, receive and encoding. Open, Close, Send
 * and Command each take the lock around those hooks. Command sends, waits for the first reply
 * bytes, and keeps reading until the line goes quiet. It then strips an echo of the request.
 * Activity fires when the lock is taken and again when it is released.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace GarlaFen
{
    public abstract class ReaderConnection
    {
        /// <summary>
        /// Mutex is reentrant for its owning thread, so a nested LockAccess on that thread would
        /// pass WaitOne but trip the lock_id assert.
        /// </summary>
        private Mutex port_lock = new Mutex();
        /// <summary>
        /// Guid.Empty means unheld; any other value is the key the current holder must present to
        /// UnlockAccess.
        /// </summary>
        private Guid lock_id = Guid.Empty;

        protected ReaderConnection()
        {
        }

        public abstract bool Connected { get; }
        public abstract string Name { get; }
        protected abstract bool do_connect();
        protected abstract bool do_disconnect();
        protected abstract bool do_send(byte[] tx, int offset, int lenght);
        protected abstract System.Text.Encoding get_encoding();

        public abstract int ReceivedLength();
        public abstract string ReceivedString(int length = -1);
        public abstract byte[] ReceivedBytes(int lenght = -1);
        public abstract byte ReadByte();

        /// <summary>
        /// Returns do_connect's result; the lock keeps connecting from overlapping a Send or
        /// Command.
        /// </summary>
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
            using (LockAccess())
            {
                do_disconnect();
            }
        }

        public bool Send(string tx)
        {
            // The string is encoded with the derived class's encoding; length -1 means the whole
            // array.
            return Send(get_encoding().GetBytes(tx), 0, -1);
        }

        public bool Send(byte[] tx, int offset = 0, int length = -1)
        {
            using (LockAccess())
            {
                // A negative length is replaced by tx.Length before do_send sees it.
                return do_send(tx, offset, length < 0 ? tx.Length : length);
            }
        }

        /// <summary>
        /// rx is set to "" first, so it is never left unassigned when the byte-level Command fails.
        /// </summary>
        public bool Command(string tx, int timeout, out string rx, int min_quiet_time = 250)
        {
            List<byte> buf = new List<byte>();

            rx = "";
            if (!Command(get_encoding().GetBytes(tx), timeout, buf, min_quiet_time))
                return false;

            rx = get_encoding().GetString(buf.ToArray());
            return true;
        }

        public bool Command(byte[] tx, int timeout, List<byte> rx, int min_quiet_time = 250)
        {
            using (LockAccess())
            {
                // Sending and reading happen under one lock, so no other caller's traffic can land
                // in this reply.
                if (!do_send(tx, 0, tx.Length))
                {
                    Trace.WriteLine("Command failed to send");
                    return false;
                }

                // Waits up to timeout ms for the first bytes; if none arrive, the command fails.
                if (wait_for_data(timeout, rx))
                {
                    wait_for_quiet(min_quiet_time, rx);

                    // check for remote port echoing what we sent
                    if (detect_echo(tx, rx))
                    {
                        // Drops the echoed request so rx holds only the device's answer.
                        rx.RemoveRange(0, tx.Length);
                        // if we have no response, then respond to rest of time
                        if (rx.Count < 1)
                        {
                            // Gives the remaining budget, e.g. timeout 1000 and quiet 250 leave up
                            // to 750 ms for the real reply.
                            if (wait_for_data(timeout - min_quiet_time, rx))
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

            // Always decodes as ISO-8859-1 for the debug log, whatever get_encoding returns.
            System.Diagnostics.Debug.WriteLine(System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(rx.ToArray()));
            return true;
        }

        /// <summary>
        /// True only when rx begins with every byte of tx; an empty tx counts as an echo but
        /// removes nothing.
        /// </summary>
        private bool detect_echo(byte[] tx, List<byte> rx)
        {
            if (rx.Count < tx.Length)
                return false;

            for (int i = 0; i < tx.Length; ++i)
                if (tx[i] != rx[i])
                    return false;

            return true;
        }

        /// <summary>
        /// Polls every 10 ms; it appends ReceivedBytes() with its default argument once any data is
        /// reported.
        /// </summary>
        private bool wait_for_data(int timeout, List<byte> rx)
        {
            Stopwatch sw = new Stopwatch();

            sw.Start();

            int length;

            while (((length = ReceivedLength()) <= 0) && (sw.ElapsedMilliseconds < timeout))
                Thread.Sleep(10);

            if (length > 0)
            {
                rx.AddRange(ReceivedBytes());
                return true;
            }

            return false;
        }

        /// <summary>
        /// The stopwatch restarts whenever data arrives, so this returns only after timeoutMs of
        /// silence. With 250 ms and bytes at 100 ms, the earliest return is 350 ms; a steady stream
        /// never returns.
        /// </summary>
        private void wait_for_quiet(int timeoutMs, List<byte> rx)
        {
            Stopwatch sw = new Stopwatch();

            sw.Start();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                if (ReceivedLength() > 0)
                {
                    rx.AddRange(ReceivedBytes());
                    sw.Reset();
                    sw.Start();
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Blocks until the mutex is free, then raises Activity(busy) while holding it; callers
        /// here wrap it in using.
        /// </summary>
        public ConnectionLock LockAccess()
        {
            port_lock.WaitOne();
            System.Diagnostics.Debug.Assert(lock_id == Guid.Empty, "lock access", "lock_id = {0}", lock_id);

            System.Diagnostics.Debug.Assert(lock_id == Guid.Empty);
            lock_id = Guid.NewGuid();
            send_activity(true);

            return new ConnectionLock(this, lock_id);
        }

        public void UnlockAccess(Guid key)
        {
            // A mismatched key changes nothing and only logs, so the mutex stays held.
            if (lock_id == key)
            {
                lock_id = Guid.Empty;

                // lock_id is already cleared before release; any exception from ReleaseMutex is
                // swallowed, and Activity(false) still fires.
                try
                {
                    port_lock.ReleaseMutex();
                }
                catch { }

                send_activity(false);
            }
            else
            {
                // port_lock stuffed up, unlocking with another id!
                System.Diagnostics.Debug.WriteLine("attempt to unlock " + Name + " with wrong lock key");
            }
        }

        /// <summary>
        /// Reports whether any holder has the lock, not whether the calling thread owns it.
        /// </summary>
        public bool IsLocked()
        {
            return lock_id != Guid.Empty;
        }

        public event EventHandler<ReaderConnectionActivityEventArgs> Activity;

        /// <summary>
        /// Handlers run synchronously on the thread taking or releasing the lock.
        /// </summary>
        protected void send_activity(bool busy) { if (Activity != null) Activity(this, new ReaderConnectionActivityEventArgs(busy)); }
    }

    public class ReaderConnectionChangeEventArgs : EventArgs
    {
        bool _connected;
        bool _error;

        public bool Connected { get { return _connected; } }
        public bool Error { get { return _error; } }

        public ReaderConnectionChangeEventArgs(bool connected, bool error)
        {
            _connected = connected;
            _error = error;
        }
    }

    public class ReaderConnectionActivityEventArgs : EventArgs
    {
        bool _busy;

        public bool Busy { get { return _busy; } }

        public ReaderConnectionActivityEventArgs(bool busy)
        {
            _busy = busy;
        }
    }
}

/*
 * Provides the shared base for every reader transport. Its public calls (Open, Close, Send and
 * Command) take a per-connection mutex through LockAccess, then call the abstract do_ methods that
 * each transport implements. Command sends bytes, then polls ReceivedLength and ReceivedBytes
 * until data appears. It keeps collecting until the line stays silent for the quiet time, and
 * drops a leading copy of the sent bytes when the reader echoes them. Taking the lock raises
 * Activity with busy true and releasing it raises busy false, so a listener can show when the link
 * is in use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Diagnostics;

namespace GarlaFen
{
   public abstract class ReaderConnection
   {
      /// <summary>
      /// Held from LockAccess until UnlockAccess. The do_ methods are called only while it is held,
      /// so one thread's command and reply cannot interleave with another's.
      /// </summary>
      private Mutex port_lock = new Mutex();
      /// <summary>
      /// Key of the current holder. Guid.Empty means unlocked; IsLocked reads this, and
      /// UnlockAccess releases only for a matching key.
      /// </summary>
      private Guid lock_id = Guid.Empty;

      /// <summary>
      /// Returns true only if do_connect succeeds while the lock is held. The using block releases
      /// the lock on every path.
      /// </summary>
      public bool Open()
      {
         using( LockAccess() )
         {
            if( do_connect() )
               return true;
         }
         return false;
      }

      public void Close()
      {
         using( LockAccess() )
         {
            do_disconnect();
         }
      }

      public abstract bool Connected { get; }
      public abstract string Name { get; }

      protected abstract bool do_connect();
      protected abstract bool do_disconnect();
      /// <summary>
      /// Receives a resolved byte count, because Send turns a negative length into the full array
      /// length before calling it.
      /// </summary>
      protected abstract bool do_send( byte[] tx, int offset, int lenght );
      protected abstract Encoding get_encoding();

      public abstract int ReceivedLength();
      public abstract string ReceivedString( int length = -1 );
      public abstract byte[] ReceivedBytes( int lenght = -1 );
      public abstract byte ReadByte();

      /// <summary>
      /// Encodes with the transport's own encoding and sends the whole result.
      /// </summary>
      public bool Send( string tx )
      {
         return Send( get_encoding().GetBytes( tx ), 0, -1 );
      }

      public bool Send( byte[] tx, int offset = 0, int length = -1 )
      {
         using( LockAccess() )
         {
            // For example, Send(buf) on a 12-byte buffer with the default length -1 sends bytes 0
            // through 11.
            return do_send( tx, offset, length < 0 ? tx.Length : length );
         }
      }

      /// <summary>
      /// rx stays empty unless the byte overload succeeds. On success the collected bytes are
      /// decoded with the same encoding used to send.
      /// </summary>
      public bool Command( string tx, int timeout, out string rx, int min_quiet_time = 250 )
      {
         List<byte> list = new List<byte>();
         rx = "";
         if( Command( get_encoding().GetBytes( tx ), timeout, list, min_quiet_time ) )
         {
            rx = get_encoding().GetString( list.ToArray() );
            return true;
         }

         return false;
      }

      /// <summary>
      /// Holds the lock for the whole exchange so no other thread can write between the command and
      /// its reply. Returns false if the send fails or nothing arrives within timeout ms. Otherwise
      /// it returns true, even if the reply was only an echo and nothing else followed.
      /// </summary>
      public bool Command( byte[] tx, int timeout, List<byte> rx, int min_quiet_time = 250 )
      {
         using( LockAccess() )
         {
            if( !do_send( tx, 0, tx.Length ) )
            {
               Trace.WriteLine( "Command failed to send" );
               return false;
            }

            if( wait_for_data( timeout, rx ) )
            {
               // Keeps reading until min_quiet_time ms pass with no new bytes, so a reply that
               // arrives in several chunks is gathered whole.
               wait_for_quiet( min_quiet_time, rx );
               // check for echo from transceiver
               // test for echo
               if( detect_echo( tx, rx ) )
               {
                  // Removes the echoed prefix: sending 5 bytes and receiving 9 whose first 5 match
                  // leaves the last 4. If the echo was all there was, it waits again with the time
                  // left after the quiet wait; with timeout 1000 and quiet time 250 that is 750
                  // ms.
                  rx.RemoveRange( 0, tx.Length );

                  // wait and get new data
                  if( rx.Count < 1 && wait_for_data( timeout - min_quiet_time, rx ) )
                  {
                     wait_for_quiet( min_quiet_time, rx );
                  }
               }
            }
            else
            {
               Console.WriteLine( "Timed out!" );
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// True only when rx holds at least tx.Length bytes and its first tx.Length bytes equal tx. A
      /// reply shorter than the command is never treated as an echo.
      /// </summary>
      private bool detect_echo( byte[] tx, List<byte> rx )
      {
         if( rx.Count >= tx.Length )
         {
            // test for echo
            for( int i = 0; i < tx.Length; ++i )
            {
               if( tx[i] != rx[i] )
                  return false;
            }
            return true;
         }
         return false;
      }

      /// <summary>
      /// Polls every 10 ms until ReceivedLength reports bytes or timeout ms pass, then appends
      /// everything readable in one call. A negative ReceivedLength counts as no data. With a
      /// timeout of zero or less, it checks only once.
      /// </summary>
      private bool wait_for_data( int timeout, List<byte> rx )
      {
         Stopwatch sw = new Stopwatch();
         sw.Start();
         int available;
         for( available = ReceivedLength() ; ( available <= 0 ) && ( sw.ElapsedMilliseconds < timeout ) ; available = ReceivedLength() )
         {
            Thread.Sleep( 10 );
         }

         if( available > 0 )
         {
            rx.AddRange( ReceivedBytes() );
            return true;
         }

         return false;
      }

      /// <summary>
      /// The stopwatch restarts whenever bytes arrive, so this returns only after timeoutMs of
      /// continuous silence. A device that keeps sending keeps it looping.
      /// </summary>
      private void wait_for_quiet( int timeoutMs, List<byte> rx )
      {
         Stopwatch sw = new Stopwatch();
         sw.Start();

         while( sw.ElapsedMilliseconds < timeoutMs )
         {
            if( ReceivedLength() > 0 )
            {
               rx.AddRange( ReceivedBytes() );

               sw.Reset();
               sw.Start();
            }
            else
            {
               Thread.Sleep( 10 );
            }
         }
      }

      /// <summary>
      /// Blocks until the mutex is free, then issues a fresh key and reports busy. The returned
      /// ConnectionLock carries this connection and that key, and every caller here wraps it in a
      /// using block.
      /// </summary>
      public ConnectionLock LockAccess()
      {
         Console.WriteLine( "{0} is requesting the mutex", Thread.CurrentThread.Name );
         port_lock.WaitOne();
         lock_id = System.Guid.NewGuid();
         send_activity( true );
         return new ConnectionLock( this, lock_id );
      }

      /// <summary>
      /// A key that does not match the current holder is ignored, so a stale or repeated release
      /// does nothing. On a match the key is cleared, the mutex is released and idle is reported.
      /// The key is cleared first: cleared after the release, it would wipe the key of a thread
      /// that took the mutex in between, whose release would then be ignored.
      /// </summary>
      public void UnlockAccess( Guid key )
      {
         if( lock_id == key )
         {
            try {
               lock_id = Guid.Empty;
               port_lock.ReleaseMutex();
            } catch( Exception ) {
            }
            send_activity( false );
         }
      }

      /// <summary>
      /// Reports whether any thread holds the lock, not whether the calling thread does.
      /// </summary>
      public bool IsLocked()
      {
         return lock_id != Guid.Empty;
      }


      #region activity events and support

      public event EventHandler<ReaderConnectionActivityEventArgs> Activity;

      /// <summary>
      /// Raises Activity synchronously on the thread that is taking or releasing the lock.
      /// </summary>
      protected void send_activity( bool busy )
      {
         if( this.Activity != null )
         {
            Activity( this, new ReaderConnectionActivityEventArgs( busy ) );
         }
      }
      #endregion
   }


   /// <summary>
   /// Carries a connected flag and an error flag for connection change notices. Both are fixed when
   /// the object is built.
   /// </summary>
   public class ReaderConnectionChangeEventArgs : EventArgs
   {
      private bool _connected;
      private bool _error;

      public bool Connected
      {
         get { return _connected; }
      }

      public bool Error
      {
         get { return _error; }
      }

      public ReaderConnectionChangeEventArgs( bool connected, bool error ) : base()
      {
         _connected = connected;
         _error = error;
      }
   }

   /// <summary>
   /// Busy is true when access was taken and false when it was released.
   /// </summary>
   public class ReaderConnectionActivityEventArgs : EventArgs
   {
      private bool _busy;

      public bool Busy
      {
         get { return _busy; }
      }

      public ReaderConnectionActivityEventArgs( bool busy )
      {
         _busy = busy;
      }
   }
}

/*
 * Finds network readers by broadcasting a UDP datagram on port 7755 from each local IPv4 address,
 * then accepting TCP connections on a listener at port 321. Each accepted connection is sent an
 * "rid" line, and the first chunk of the reply becomes the device name. DeviceDiscovered then
 * hands the still-open TcpClient to subscribers, which can wrap it in a ReaderWifi. The search
 * runs on its own thread and rebroadcasts after about two seconds with no new connection.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Text;

namespace GarlaFen
{
   /// <summary>
   /// Client is the accepted, open connection. DeviceName is the raw ASCII text of the reply,
   /// including any line ending.
   /// </summary>
   public class DeviceDiscoverdEventArgs : EventArgs
   {
      public TcpClient Client { get; set; }
      public string DeviceName { get; set; }
   }

   /// <summary>
   /// This class is used to identify any RFID readers that may be on the local wifi network
   /// </summary>
   public class WifiDeviceDiscovery
   {
      private TcpListener listener;
      private Thread searchThread;

      /// <summary>
      /// default class constructor
      /// </summary>
      public WifiDeviceDiscovery()
      {
         // Listens on all interfaces from construction onward, so connections can queue before a
         // search starts.
         listener = new TcpListener( IPAddress.Any, 321 );
         listener.Start();
      }

      /// <summary>
      /// class destructor
      /// </summary>
      ~WifiDeviceDiscovery()
      {
         if( searchThread != null && searchThread.IsAlive )
         {
            searchThread.Abort();
         }
      }

      /// <summary>
      /// event handler that lets the main program know that a device was discovered
      /// </summary>
      public event EventHandler<DeviceDiscoverdEventArgs> DeviceDiscovered;

      /// <summary>
      /// performs a udp broadcast out the local network 
      /// </summary>
      /// <param name="address">local address to use to find network to broadcast to</param>
      private void sendUdpBroadcast( IPAddress address )
      {
         // Binds the sending socket to the given local address so the broadcast leaves on that
         // address's network. Port 7755 is both the bound local port and the destination port.
         UdpClient client = new UdpClient( new IPEndPoint( address, 7755 ) );
         try
         {
            IPEndPoint ip = new IPEndPoint( IPAddress.Broadcast, 7755 );
            byte[] buf = Encoding.ASCII.GetBytes( "Wazzaup rm4 bitces!!!!!" );
            client.Send( buf, buf.Length, ip );
         }
         finally
         {
            client.Close();
         }
      }

      /// <summary>
      /// method to send broadcast to all available local networks
      /// </summary>
      private void Broadcast()
      {
         // Uses only IPv4 addresses, because a broadcast address exists only in IPv4.
         foreach( IPAddress localIP in Dns.GetHostEntry( Dns.GetHostName() ).AddressList )
         {
            if( localIP.AddressFamily == AddressFamily.InterNetwork )
            {
               sendUdpBroadcast( localIP );
            }
         }
      }

      /// <summary>
      /// Call this method to start or stop searching for wifi readers
      /// </summary>
      /// <param name="on">Set to true to start search, false to stop search</param>
      public void SearchDevices( bool on )
      {
         // Aborts any running search first, so true restarts with a fresh broadcast and false just
         // stops.
         if( searchThread != null )
         {
            searchThread.Abort();
         }

         if( on )
         {
            searchThread = new Thread( () => SearchDevices() );
            searchThread.Start();
         }
      }

      /// <summary>
      /// Runs until it is aborted. Each idle check sleeps 100 ms, and the broadcast repeats once
      /// the counter passes 20, which is about 2.1 s without a pending connection.
      /// </summary>
      private void SearchDevices()
      {
         Broadcast();
         int timesEmpty = 0;

         while( true )
         {
            while( !listener.Pending() )
            {
               if( timesEmpty++ > 20 ) // wait 2 seconds (with a 100 millisecond sleep) after no reply then resend broadcast
               {
                  Broadcast();
                  timesEmpty = 0;
               }
               Thread.Sleep( 100 );
            }

            // Resets the counter after each connection, so the next rebroadcast waits a full
            // interval.
            timesEmpty = 0;
            TcpClient tcpClient = listener.AcceptTcpClient();
            Console.WriteLine( "[Client connected]" );

            NetworkStream stream = tcpClient.GetStream();
            string data = null;
            Byte[] bytes = new Byte[1024];
            string cmd = "rid\r\n";
            Byte[] newline = System.Text.Encoding.ASCII.GetBytes( cmd );
            // Asks the reader to identify itself. The single Read takes whatever arrives first, up
            // to 1024 bytes, and blocks until data comes or the socket closes.
            stream.Write( newline, 0, newline.Length );
            int i;
            // Receive the data sent by the client.
            i = stream.Read( bytes, 0, bytes.Length );
            // Translate data bytes to a ASCII string.
            data = System.Text.Encoding.ASCII.GetString( bytes, 0, i );
            Console.WriteLine( "Received: {0}", data );

            // The open client passes to the subscriber, and the event is raised on the search
            // thread.
            DeviceDiscoverdEventArgs evt = new DeviceDiscoverdEventArgs { Client = tcpClient, DeviceName = data };

            if( DeviceDiscovered != null )
            {
               DeviceDiscovered( this, evt );
            }
         }
      }
   }
}

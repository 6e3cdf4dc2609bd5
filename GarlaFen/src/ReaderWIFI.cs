/*
 * Wraps an already accepted TcpClient, such as one from WifiDeviceDiscovery, as a reader
 * connection that sends UTF-8 over its network stream. It never dials out: do_connect only reports
 * whether the socket is still connected, and do_disconnect closes the client, which cannot be
 * reopened afterwards. Reads check Available or DataAvailable first, so they return empty results
 * instead of blocking. Every socket access goes through lock_obj, and errors become 0, null, -1,
 * an empty string or false.
 */
using System;
using System.Net.Sockets;
using System.Management;

namespace GarlaFen
{
   public class ReaderWifi : ReaderConnection
   {
      private TcpClient port;
      private NetworkStream stream;
      private object lock_obj = new object();


      /// <summary>
      /// Takes over the client and caches its stream, so the client must already be connected when
      /// passed in.
      /// </summary>
      public ReaderWifi( TcpClient client )
      {
         port = client;
         stream = port.GetStream();
      }

      protected override System.Text.Encoding get_encoding()
      {
         return System.Text.Encoding.UTF8;
      }


      public override bool Connected
      {
         get
         {
            lock( lock_obj )
            {
               return port.Connected;
            }
         }
      }

      public override string Name
      {
         get
         {
            return "WiFi Port";
         }
      }

      /// <summary>
      /// Remote IP address of the reader, without the port number.
      /// </summary>
      public string Address
      {
         get
         {
            lock( lock_obj )
            {
               return ( (System.Net.IPEndPoint)port.Client.RemoteEndPoint ).Address.ToString();
            }
         }
      }

      /// <summary>
      /// Returns 0 instead of blocking when no data is waiting.
      /// </summary>
      public override byte ReadByte()
      {
         try {
            lock( lock_obj )
            {
               byte b = 0;
               if( stream.DataAvailable )
               {
                  b = (byte)stream.ReadByte();
               }

               return b;
            }
         } catch( Exception ) {
            return 0;
         }
      }

      /// <summary>
      /// Caps the length at the bytes already available: asking for 64 with 10 waiting reads 10.
      /// Returns null when nothing is waiting or the read fails.
      /// </summary>
      public override byte[] ReceivedBytes( int length = -1 )
      {
         try {
            lock( lock_obj )
            {
               if( !stream.DataAvailable )
               {
                  return null;
               }

               if( length <= 0 || port.Available < length )
               {
                  length = port.Available;
               }

               byte[] temp = new byte[length];

               if( stream.DataAvailable && length > 0 && stream.Read( temp, 0, length ) > 0 )
               {
                  return temp;
               }
            }
         } catch( Exception ) {
         }

         return null;
      }


      public override int ReceivedLength()
      {
         try {
            lock( lock_obj )
            {
               return port.Available;
            }
         } catch( System.Exception ) {
            return -1;
         }
      }

      /// <summary>
      /// Takes the same length cap as ReceivedBytes and decodes with get_encoding(). Returns an
      /// empty string when nothing is available or the read throws.
      /// </summary>
      public override string ReceivedString( int length = -1 )
      {
         string str = "";
         try {
            lock( lock_obj )
            {
               if( length <= 0 || port.Available < length )
               {
                  length = port.Available;
               }

               if( length <= 0 )
               {
                  return "";
               }

               byte[] b = new byte[length];
               stream.Read( b, 0, length );

               return get_encoding().GetString( b );
            }
         } catch( Exception ) {
         }
         return str;
      }

      /// <summary>
      /// Opens nothing, so Open succeeds only while the socket passed to the constructor is still
      /// connected.
      /// </summary>
      protected override bool do_connect()
      {
         try {
            lock( lock_obj )
            {
               return port.Connected;
            }
         } catch {
            return false;
         }

      }

      /// <summary>
      /// Closing the TcpClient also closes the cached stream, so this instance cannot talk to the
      /// reader again.
      /// </summary>
      protected override bool do_disconnect()
      {
         lock( lock_obj )
         {
            port.Close();
            return true;
         }
      }

      /// <summary>
      /// Refuses to write once the socket reports it is disconnected. A write error also returns
      /// false.
      /// </summary>
      protected override bool do_send( byte[] tx, int offset, int lenght )
      {
         lock( lock_obj )
         {
            if( !port.Connected )
               return false;

            try {
               stream.Write( tx, offset, lenght );
            } catch( Exception ) {
               return false;
            }
            return true;
         }
      }
   }
}

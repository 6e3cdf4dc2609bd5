/*
 * Implements the connection contract on a SerialPort for cabled, USB and Bluetooth virtual ports,
 * and provides the registry scan that the serial subclasses filter. Every member also takes a
 * private object lock, so property reads such as Connected are serialized with reads and writes.
 * Port errors are caught and turned into return values: 0 from ReadByte, null from ReceivedBytes,
 * -1 from ReceivedLength, an empty string from ReceivedString and false from do_send.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Management;

namespace GarlaFen
{
   /// <summary>
   /// For RS232, USB and Bluetooth with virtual port connection
   /// </summary>
   public abstract class ReaderSerial : ReaderConnection
   {
      /// <summary>
      /// Construct port with settings
      /// </summary>
      /// <param name="portName">Name of the serial port</param>
      /// <param name="baud">Baud rate to be used with the port</param>
      public ReaderSerial( string portName, int baud, string encoding )
      {
         // Uses 8 data bits, no parity, one stop bit and no flow control. The 500 ms timeouts
         // bound each blocking read or write, and the 16 KiB buffer holds replies while Command
         // polls.
         port = new SerialPort( portName, baud, Parity.None, 8, StopBits.One );
         port.NewLine = "\r\n";
         port.DataBits = 8;
         port.Handshake = Handshake.None;
         port.ReadTimeout = 500;
         port.WriteTimeout = 500;
         port.ReadBufferSize = 16 * 1024;
         // Falls back to UTF-8 when the named encoding cannot be found, so an unknown name does
         // not stop construction.
         try {
            port.Encoding = Encoding.GetEncoding( encoding );
         } catch( Exception ) {
            port.Encoding = Encoding.UTF8;
         }
      }

      protected override Encoding get_encoding()
      {
         return port.Encoding;
      }


      public override bool Connected
      {
         get
         {
            lock( mutex_lock )
            {
               return port.IsOpen;
            }
         }
      }

      public override string Name
      {
         get
         {
            lock( mutex_lock )
            {
               return port.PortName;
            }
         }
      }

      /// <summary>
      /// Blocks for up to ReadTimeout. A timeout or a closed port returns 0, which looks the same
      /// as a real zero byte.
      /// </summary>
      public override byte ReadByte()
      {
         lock( mutex_lock )
         {
            try {
               return  (byte)port.ReadByte();
            } catch( System.Exception ) {
               return 0;
            }
         }
      }

      /// <summary>
      /// A length below 1 means everything currently buffered. Returns null when the read yields
      /// nothing, as with an empty buffer, or when it throws.
      /// </summary>
      public override byte[] ReceivedBytes( int length )
      {
         lock( mutex_lock )
         {
            try {
               if( length < 1 )
               {
                  length = port.BytesToRead;
               }
               byte[] halfByte = new byte[length];

               int read = port.Read( halfByte, 0, length );
               if( read > 0 )
               {
                  if( read < length )
                     Array.Resize( ref halfByte, read );
                  return halfByte;
               }
            } catch( Exception ) {
            }
            return null;
         }
      }

      public override int ReceivedLength()
      {
         lock( mutex_lock )
         {
            try {
               return port.BytesToRead;
            } catch( System.Exception ) {
               return -1;
            }
         }
      }

      /// <summary>
      /// Reads exactly length chars only when at least length bytes are waiting. A negative length
      /// returns everything buffered. Every other case returns an empty string, including length 0.
      /// </summary>
      public override string ReceivedString( int length )
      {
         lock( mutex_lock )
         {
            try {
               if( length > 0 && port.BytesToRead >= length )
               {
                  char[] data = new char[length];
                  port.Read( data, 0, length );
                  return new string( data );
               }
               else if( length < 0 )
               {
                  return port.ReadExisting();
               }
            } catch( Exception ) {
            }
            return "";
         }
      }

      /// <summary>
      /// Closes the port first so it always reopens fresh, and gives up if closing throws while the
      /// port stays open. Open errors are caught, and the result comes from IsOpen.
      /// </summary>
      protected override bool do_connect()
      {
         lock( mutex_lock )
         {
            try {
               if( port.IsOpen )
                  port.Close();
            } catch {
               if( port.IsOpen )
                  return false;
            }

            try {
               port.Open();
            } catch( Exception ) {
            }
            if( port.IsOpen )
               return true;
         }

         return false;
      }

      /// <summary>
      /// Returns false only if Close throws; a port that is already closed counts as success.
      /// </summary>
      protected override bool do_disconnect()
      {
         lock( mutex_lock )
         {
            try {
               if( port.IsOpen )
                  port.Close();
            } catch {
               return false;
            }
            return true;
         }
      }

      /// <summary>
      /// Returns false at once when the port is closed. A write that exceeds WriteTimeout also
      /// returns false.
      /// </summary>
      protected override bool do_send( byte[] tx, int offset, int length )
      {
         lock( mutex_lock )
         {
            if( !port.IsOpen )
               return false;

            try {
               port.Write( tx, offset, length );
            } catch( Exception ) {
               return false;
            }
            return true;
         }
      }



      /// <summary>
      /// Guards every SerialPort access in this class, apart from the caller's mutex in the base
      /// class.
      /// </summary>
      private Object mutex_lock = new Object();
      private SerialPort port;


      /// <summary>
      /// Reads HKLM\HARDWARE\DEVICEMAP\SERIALCOMM, whose value names are device paths and whose
      /// values are COM names. A path like \Device\BthModem0 splits into "", "Device" and
      /// "BthModem0", and the third segment is tested. When defs is given, the segment must start
      /// with one of them; otherwise it must not start with Bth, Ser or Pro.
      /// </summary>
      public static void GetAllPortList( List<string> listPort, string[] defs = null )
      {
         String strComName = string.Empty;

         try {
            Microsoft.Win32.RegistryKey rkLocalMachine = Microsoft.Win32.Registry.LocalMachine;

            Microsoft.Win32.RegistryKey rkHardware = rkLocalMachine.OpenSubKey( "HARDWARE" );
            Microsoft.Win32.RegistryKey rkDeviceMap = rkHardware.OpenSubKey( "DEVICEMAP" );
            rkHardware.Close();
            rkLocalMachine = rkDeviceMap.OpenSubKey( "SERIALCOMM" );
            rkDeviceMap.Close();

            foreach( string strNamePort in rkLocalMachine.GetValueNames() )
            {
               string partialComName = "";
               Microsoft.Win32.RegistryKey rkValue = rkLocalMachine.OpenSubKey((string)rkLocalMachine.GetValue(strNamePort));
               if( rkValue != null )
                  rkValue.Close();

               rkLocalMachine.Flush();

               strComName = (string)rkLocalMachine.GetValue( strNamePort );

               int ilastSlash = strNamePort.IndexOf( "\\" );

               // Requires a second backslash so that Split has a third segment to index.
               if( ilastSlash != -1 && strNamePort.Substring( ilastSlash + 1 ).Contains( "\\" ) )
               {
                  partialComName = strNamePort.Split( new char[] { '\\' } )[2];

                  bool test = false;
                  if( defs == null )
                  {
                     if( !partialComName.StartsWith( "Bth" ) && !partialComName.StartsWith( "Ser" ) && !partialComName.StartsWith( "Pro" ) )
                     {
                        test = true;
                     }
                  }
                  else
                  {
                     foreach( string def in defs )
                     {
                        if( partialComName.StartsWith( def ) )
                        {
                           test = true;
                           break;
                        }
                     }
                  }
                  if( test )
                  {
                     // Only values starting with COM are kept, and any non-digit after that prefix
                     // is dropped, so COM7 followed by a stray character becomes COM7.
                     if( strComName.StartsWith( "COM" ) )
                     {
                        char[] chaine = strComName.Substring( 3 ).ToCharArray();
                        strComName = "COM";

                        foreach( char caractere in chaine )
                        {
                           if( char.IsDigit( caractere ) )
                           {
                              strComName += caractere.ToString();
                           }
                        }

                       	listPort.Add(strComName);
                     }
                  }
               }
            }

            // Sorts by string. Any registry error ends the scan silently, leaving the names added
            // so far unsorted.
            rkLocalMachine.Close();
            listPort.Sort();
         } catch { }
      }
   }
}

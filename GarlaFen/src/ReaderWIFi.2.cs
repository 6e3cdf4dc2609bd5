/*
 * Adapts an already connected TcpClient to the reader connection contract, sending and receiving
 * over its cached NetworkStream and decoding text as UTF-8. It never dials out: connecting only
 * reports whether the socket is still up. Reads check for waiting data first, so they return 0,
 * null or an empty string instead of blocking, and every socket access except Name takes lock_obj.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GarlaFen
{
    public class ReaderWifi : ReaderConnection
    {
        private TcpClient port;
        private NetworkStream stream;
        private object lock_obj = new object();
        
        public ReaderWifi(TcpClient client)
        {
            port = client;
            // GetStream throws unless the client is already connected, so the caller must pass an
            // open socket.
            stream = port.GetStream();
        }

        protected override System.Text.Encoding get_encoding()
        {
            return System.Text.Encoding.UTF8;
        }

        public override bool Connected { get { lock (lock_obj) { return port.Connected; } } }

        public override string Name { get { return "WiFi Port"; } }
        /// <summary>
        /// Gives the remote IP address without the port number; exceptions from a closed client
        /// reach the caller.
        /// </summary>
        public string Address { get { lock (lock_obj) { return ((IPEndPoint)port.Client.RemoteEndPoint).Address.ToString(); } } }

        public override byte ReadByte()
        {
            try
            {
                lock (lock_obj)
                {
                    byte ret = 0;
                    // With nothing waiting the result is 0 without blocking, the same value as a
                    // received zero byte.
                    if (stream.DataAvailable)
                        ret = (byte)stream.ReadByte();
                    return ret;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Receive Bytes error " + e.Message);
                return 0;
            }
        }

        public override byte[] ReceivedBytes(int length = -1)
        {
            try
            {
                lock (lock_obj)
                {
                    if (!stream.DataAvailable)
                        return null;

                    // Caps the request at what is waiting: asking for 64 with 10 available reads
                    // at most 10, and a length of 0 or less takes all of it.
                    if (length <= 0 || port.Available < length)
                        length = port.Available;

                    byte[] inData = new byte[length];
                    if (stream.DataAvailable && length > 0)
                    {
                        if (stream.Read(inData, 0, length) > 0)
                        {
                            return inData;
                        }
                    }
                }
            }
            catch (Exception e) { Debug.WriteLine("Receive Bytes error " + e.Message); }

            return null;
        }

        public override int ReceivedLength()
        {
            try
            {
                lock (lock_obj)
                {
                    return port.Available;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Receive Length error " + e.Message);
                return -1;
            }
        }

        public override string ReceivedString(int length = -1)
        {
            try
            {
                lock (lock_obj)
                {
                    if (length <= 0 || port.Available < length)
                    {
                        length = port.Available;
                    }

                    // Returns empty when nothing is waiting rather than blocking in Read.
                    if (length <= 0)
                        return "";

                    byte[] inData = new byte[length];
                    stream.Read(inData, 0, length);

                    return get_encoding().GetString(inData);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("Receive String error " + e.Message);
            }

            return "";
        }

        protected override bool do_connect()
        {
            try
            {
                lock (lock_obj)
                {
                    // Opens nothing; success only means the socket handed to the constructor is
                    // still connected.
                    return port.Connected;
                }
            }
            catch
            {
                return false;
            }
        }

        protected override bool do_disconnect()
        {
            lock (lock_obj)
            {
                // Closing the TcpClient also closes the cached stream, so this instance cannot
                // reach the reader again.
                port.Close();
                return port.Connected;
            }
        }

        protected override bool do_send(byte[] tx, int offset, int lenght)
        {
            lock (lock_obj)
            {
                // Connected reflects the socket as of its last operation, so a dropped link may
                // pass this check and only show up when Write throws and false is returned.
                if (!port.Connected)
                {
                    System.Diagnostics.Debug.WriteLine("Connection not open");
                    return false;
                }

                try
                {
                    stream.Write(tx, offset, lenght);
                }
                catch (Exception e)
                {
                    Debug.WriteLine("do_send error " + e.Message);
                    return false;
                }

                return true;
            }
        }
    }
}

/*
 * Drives a serial link to a reader through an RJCP SerialPortStream, giving the base connection
 * class its byte and string reads, writes and open and close steps, plus a static scan of the
 * Windows registry for COM port names. One private lock object guards every port access, so
 * property reads such as Connected wait behind reads and writes in progress. Port exceptions are
 * caught, logged to the debug output and turned into return values: 0, null, -1, an empty string
 * or false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using RJCP.IO.Ports;

namespace GarlaFen
{
    public abstract class ReaderSerial : ReaderConnection
    {
        private SerialPortStream port;
        private object mutex_lock = new object();

        public ReaderSerial(string portName, int baud, string encoding)
        {
            // Sets 8 data bits, no parity, one stop bit and no handshake; each blocking read or
            // write gives up after 500 ms, and the receive buffer holds 16384 bytes.
            port = new SerialPortStream(portName, baud, 8, Parity.None, StopBits.One);
            port.NewLine = "\r\n";
            port.DataBits = 8;
            port.Handshake = Handshake.None;
            port.ReadTimeout = 500;
            port.WriteTimeout = 500;
            port.ReadBufferSize = 16384;

            // GetEncoding throws for an unknown or null name, and the catch falls back to UTF-8 so
            // construction still succeeds.
            try
            {
                port.Encoding = System.Text.Encoding.GetEncoding(encoding);
            }
            catch (Exception)
            {
                port.Encoding = System.Text.Encoding.UTF8;
            }
        }

        protected override System.Text.Encoding get_encoding()
        {
            return port.Encoding;
        }
        
        public override bool Connected { get { lock (mutex_lock) { return port.IsOpen; } } }
        public override string Name { get { lock (mutex_lock) { return port.PortName; } } }

        /// <summary>
        /// Any exception, such as a closed port, returns 0, which callers cannot tell apart from a
        /// received zero byte.
        /// </summary>
        public override byte ReadByte()
        {
            lock (mutex_lock)
            {
                try
                {
                    return (byte)port.ReadByte();
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Read Byte error " + e.Message);
                    return 0;
                }
            }
        }
        public override byte[] ReceivedBytes(int length)
        {
            lock (mutex_lock)
            {
                try
                {
                    // With an empty buffer this gives a zero-length array, Read returns 0 and the
                    // method returns null.
                    if (length < 1) length = port.BytesToRead;
                    byte[] inData = new byte[length];
                    int read = port.Read(inData, 0, length);
                    if (read > 0)
                    {
                        // A short read is trimmed, so asking for 64 bytes when 10 arrive returns a
                        // 10-element array.
                        if (read < length) Array.Resize(ref inData, read);
                        return inData;
                    }
                }
                catch (Exception e) { Debug.WriteLine("Receive Bytes error " + e.Message); }
                return null;
            }
        }

        /// <summary>
        /// Returns number of bytes received
        /// </summary>
        /// <returns></returns>
        public override int ReceivedLength()
        {
            lock (mutex_lock)
            {
                try
                {
                    return port.BytesToRead;
                }
                catch (Exception e)
                {
                    Debug.WriteLine("Receive Length error " + e.Message);
                    // -1 marks a failed query, keeping it apart from 0, which means an empty
                    // buffer.
                    return -1;
                }
            }
        }

        public override string ReceivedString(int length)
        {

            lock (mutex_lock)
            {
                try
                {
                    // Reads only when at least length bytes are already waiting; a positive length
                    // with too little buffered, or a length of 0, falls through to the empty
                    // string.
                    if (length > 0 && port.BytesToRead >= length)
                    {
                        char[] read_chars = new char[length];
                        port.Read(read_chars, 0, length);
                        return new string(read_chars);
                    }
                    else if (length < 0)
                    {
                        // A negative length takes everything currently buffered, decoded with the
                        // port encoding.
                        return port.ReadExisting();
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine("Receive String error " + e.Message);
                }

                return "";
            }
        }

        protected override bool do_connect()
        {
            lock (mutex_lock)
            {
                try
                {
                    // Closes an open port before reopening it; if Close throws and the port is
                    // still open, connecting is abandoned.
                    if (port.IsOpen)
                    {
                        port.Close();
                    }
                }
                catch
                {
                    if (port.IsOpen)
                        return false;
                }

                try
                {
                    port.Open();
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.Message);
                }

                // Open failures are only logged, so the result comes from IsOpen after the
                // attempt.
                if (port.IsOpen) return true;
            }

            return false;
        }

        protected override bool do_disconnect()
        {
            lock (mutex_lock)
            {
                try
                {
                    if (port.IsOpen)
                    {
                        port.Close();
                    }
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        protected override bool do_send(byte[] tx, int offset, int length)
        {
            lock (mutex_lock)
            {
                // Refuses at once when closed; a write that throws or passes WriteTimeout also
                // returns false.
                if (!port.IsOpen)
                {
                    Debug.WriteLine("connection not open");
                    return false;
                }

                try
                {
                    port.Write(tx, offset, length);
                }
                catch (System.Exception e)
                {
                    Debug.WriteLine("do_send error " + e.Message);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Appends matching COM names to listPort without clearing it first, so entries already in
        /// the list stay and are sorted with the new ones.
        /// </summary>
        public static void GetAllPortList(List<string> listPort, string[] defs = null)
        {
            string serialPortStr = string.Empty;
            Microsoft.Win32.RegistryKey key = null;

            try
            {
                string[] commConnected;

                using (Microsoft.Win32.RegistryKey hardware = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("HARDWARE"))
                using (Microsoft.Win32.RegistryKey devicemap = hardware.OpenSubKey("DEVICEMAP"))
                    key = devicemap.OpenSubKey("SERIALCOMM");
                // Under SERIALCOMM the value names are device paths and the values are COM names.
                commConnected = key.GetValueNames();

                foreach (string s in commConnected)
                {
                    string _ = "";
                    Microsoft.Win32.RegistryKey sub = key.OpenSubKey((string)key.GetValue(s));
                    if (sub != null) sub.Close();
                    key.Flush();
                    serialPortStr = (string)key.GetValue(s);

                    // Needs a backslash followed later by another; for \Device\BthModem0 the split
                    // gives an empty string, Device and BthModem0, so index 2 exists.
                    int dev = s.IndexOf("\\");

                    if (dev == -1)
                        continue;

                    string temp = s.Substring(dev + 1);


                    if (temp.Contains("\\"))
                    {
                        _ = s.Split('\\')[2];

                        bool found = false;

                        // With no defs, the device segment is kept unless it starts with Bth, Ser
                        // or Pro; with defs, only if it starts with one of them.
                        if (defs == null)
                        {
                            if (!_.StartsWith("Bth") && !_.StartsWith("Ser") && !_.StartsWith("Pro"))
                                found = true;
                        }
                        else
                        {
                            foreach (string str in defs)
                                if (_.StartsWith(str))
                                {
                                    found = true;
                                    break;
                                }
                        }

                        if (found)
                        {
                            // Values not starting with COM are dropped; after the prefix only
                            // digits are kept, so COM7 followed by a stray character becomes COM7.
                            if (serialPortStr.StartsWith("COM"))
                            {
                                char[] ca = serialPortStr.Substring(3).ToCharArray();
                                serialPortStr = "COM";
                                foreach (char c in ca)
                                {
                                    if (char.IsDigit(c))
                                        serialPortStr += c;
                                }

                                listPort.Add(serialPortStr);
                            }
                        }
                    }
                }
                // Sorts as strings, so COM10 comes before COM2; a registry error such as a missing
                // key jumps to the empty catch and leaves the names added so far unsorted.
                listPort.Sort();
            }
            catch
            {
            }
            finally
            {
                // Closes the SERIALCOMM key on success or error; the outer keys are closed by
                // their using blocks.
                if (key != null) key.Close();
            }
        }
    }
}

/*
 * Implements the line-based command set shared by older scanner models. A cached ping reply
 * supplies the device ID and versions, single-letter commands read and set parameters, and tag
 * memory is downloaded as text lines split into sessions. GetFileList must run first: it asks how
 * many lines are stored, streams them with G into session lists, and records one ReaderFile per
 * session whose ID is its 1-based position. GetFile then serves reads from those lists without
 * contacting the reader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GarlaFen
{
    /// <summary>
    /// ReaderProtocol file handling.
    /// ReadSessionAndData() reads all files, administering progress.
    /// GetFileList() and GetFile() access individual files
    /// ReadSessionAndData() thread, fill ReaderFile with thread safe data
    /// GetFileList() returns all data present
    /// GetFile() extracting data of ReaderFile
    /// </summary>
    public abstract class ValbelioLegacyProtocol : ReaderProtocol
    {
        /// <summary>
        /// Key and value pairs from the last ping reply, refilled by refresh_ping_values.
        /// </summary>
        protected Dictionary<string, string> ping_values = new Dictionary<string, string>();

        /// <summary>
        /// Downloaded sessions in stream order. The session with file ID n is at index n - 1.
        /// </summary>
        private List<List<TagRead>> session_data;

        private List<ReaderFile> files;
        /// <summary>
        /// The session being filled while the stream is read. A separator tag, or the end of
        /// GetFileList, closes it.
        /// </summary>
        private List<TagRead> session;
        /// <summary>
        /// Zero until MemoryLevel computes it, then kept for the life of the object.
        /// </summary>
        private int memory_capacity;
        #region Constructors
        protected ValbelioLegacyProtocol(){}
        #endregion
        private DateTime last_ping_read;
        #region Ping

        /// <summary>
        /// With the default expiry of -1 the elapsed time always exceeds it, so the ping is always
        /// re-read. A positive expiry serves cached values until they are that many seconds old.
        /// </summary>
        protected bool refresh_ping_values(int expiry_seconds = -1)
        {
            // only re-read after expiry
            if(expiry_seconds > DateTime.Now.Subtract(last_ping_read).TotalSeconds)
            {
                return true;
            }

            // Cleared before the command, so a failed read leaves the cache both empty and
            // expired.
            last_ping_read = DateTime.MinValue;
            ping_values.Clear();

            if (!_connection.Command("P\r", 500, out string reply, 250))
            {
                return false;
            }

            string[] lines = reply.Split(new char[] { '\r' });
            foreach (string line in lines)
            {
                string[] arr;
                string tmp = line.Trim().TrimStart(new char[] { '*' });
                // Leading asterisks are stripped. The line carrying the reader's name is stored
                // whole under id.
                if (tmp.Contains("Valbelio"))
                {
                    ping_values.Add("id", tmp);
                    continue;
                }
                else
                {
                    // Other lines are split on a dash if they have one, otherwise on spaces. Only
                    // lines with exactly two parts are kept, so SW-V1.23 is stored as SW with
                    // value V1.23 and a three-part line is dropped.
                    if (tmp.Split(new char[] { '-' }).Length > 1)
                    {
                        arr = tmp.Split(new char[] { '-' });
                    }
                    else
                    {
                        arr = tmp.Split(new char[] { ' ' });
                    }

                    if (arr.Length == 2)
                    {
                        ping_values.Add(arr[0].Trim(), arr[1].Trim());
                    }
                }
            }

            last_ping_read = DateTime.Now;

            return true;
        }

        /// <summary>
        /// Serves ping values up to 60 seconds old. A failed ping or a missing key gives an empty
        /// string.
        /// </summary>
        protected string cached_ping_value(string key)
        {
            if (!refresh_ping_values(60))
            {
                return string.Empty;
            }

            if (ping_values.ContainsKey(key))
            {
                return ping_values[key];
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion

        #region Files


        /// <summary>
        /// Sends G and reads the whole download while holding the lock from LockAccess. Each
        /// non-empty CR-ended line goes to GetFileFormLine, and each accepted line advances the
        /// progress count against totalLine.
        /// </summary>
        private bool ReadSessionAndData(int totalLine)
        {
            int timeout_ms = 2000;
            string tmp = "";
            bool flag = false;
            int index = 0;

            char tmpdata;
            Stopwatch t = new Stopwatch();

            if (!_connection.Send("G\r"))
            {
                connection_error();
                throw new Exception("Sending 'G' command failed");
            }
            
            using (ConnectionLock port = _connection.LockAccess())
            {
                t.Reset();
                t.Start();
                // Busy-waits up to two seconds for the first byte. If none arrives, the download
                // ends with an exception.
                do { } while (_connection.ReceivedLength() <= 0 && t.ElapsedMilliseconds < timeout_ms);
                t.Stop();

                if (t.ElapsedMilliseconds > timeout_ms - 1)
                {
                    connection_error();
                    throw new Exception("no response to G command");
                }

                do
                {
                    if (_connection.ReceivedLength() > 0)
                    {
                        flag = true;
                        while (_connection.ReceivedLength() > 0)
                        {
                            tmpdata = (char)_connection.ReadByte();
                            if (tmpdata == '\r')
                            {
                                if (tmp != "")
                                {
                                    if (GetFileFormLine(tmp))
                                    {
                                        index++;
                                        send_progress(index, totalLine);
                                    }
                                }
                                tmp = "";
                            }
                            else if (tmpdata != '\n' && tmpdata != 0x00)
                            {
                                tmp += tmpdata;
                            }

                            // With fewer than five bytes buffered, it spins up to 250 ms for more.
                            // A pause in a slow stream therefore doesn't end the inner loop early.
                            if (_connection.ReceivedLength() < 5)
                            {
                                t.Reset();
                                t.Start();
                                do { } while (_connection.ReceivedLength() <= 0 && t.ElapsedMilliseconds < 250);
                                t.Stop();
                            }
                        }
                    }
                    else
                    {
                        // Once data has been seen, one more 250 ms wait is allowed. The outer loop
                        // ends if the buffer is still empty after it.
                        if (flag)
                        {
                            t.Reset();
                            t.Start();
                            do { } while (_connection.ReceivedLength() <= 0 && t.ElapsedMilliseconds < 250);
                            t.Stop();
                        }
                        flag = false;
                    }
                } while (_connection.ReceivedLength() > 0);
            }      

            return true;
        }

        /// <summary>
        /// Adds one tag read to the current session, or closes the session on a separator. It
        /// returns false for the echoed G and for lines that don't parse as a tag, so those don't
        /// count as progress.
        /// </summary>
        private bool GetFileFormLine(string line)
        {
            DateTime? timestamp = null;
            string[] quaileAdd = null;
            quaileAdd = new string[4];
            quaileAdd.Initialize();

            // Fields after the first comma are stored with the read, in order. Slots without a
            // field stay null.
            List<string> dataArr = new List<string>(line.Split(new char[] { ',' }));
            line = dataArr[0];

            TagRead read;
            if (line == "G")
                return false;

            RFIDTag tag = RFIDTag.FromString(line, true);

            if (tag == RFIDTag.Empty)
                return false;

            // session separated....
            if (tag.CCode == 0 && tag.ID == 0)
            {
                // With the stream A, B, separator, C, Session 1 holds A and B. C waits in the open
                // session until GetFileList closes it as Session 2.
                session_data.Add(session);
                files.Add(new ReaderFile("Session " + session_data.Count, session_data.Count, null, session.Count, null));
                session = new List<TagRead>();
                return true;
            }

            timestamp = tag.Timestamp;
            if (dataArr.Count > 1)
            {
                for (int i = 0; i < dataArr.Count - 1; i++)
                    quaileAdd[i] = dataArr[i + 1];
            }

            read = new TagRead(tag, timestamp, quaileAdd);
            session.Add(read);

            return true;
        }

        /// <summary>
        /// Sends l without a carriage return and reads the four characters after L- as the stored
        /// line count, so L-0042 gives 42. A failed exchange or a reply without L- gives zero.
        /// </summary>
        private int GetTagLineLength()
        {
            // request memory....
            if (!_connection.Command("l", 500, out string reply, 250))
            {
                connection_error();
                return 0;
            }
            int total_lines = 0;
            reply = reply.Trim();

            int idx = reply.IndexOf("L-");
            if (idx >= 0)
            {
                total_lines = UInt16.Parse(reply.Substring(idx + 2, 4));
            }

            return total_lines;
        }

        /// <summary>
        /// Downloads only when the reader reports stored lines. Otherwise it returns an empty array
        /// and leaves any earlier download in place.
        /// </summary>
        public override ReaderFile[] GetFileList()
        {
            int totalLine = GetTagLineLength();
            if (totalLine <= 0)
            {
                return new ReaderFile[0];
            }

            files = new List<ReaderFile>();

            session = new List<TagRead>();
            session_data = new List<List<TagRead>>();

            ReadSessionAndData(totalLine);

            // A final session with no trailing separator is closed here as the last file.
            if (session.Count > 0)
            {
                session_data.Add(session);
                files.Add(new ReaderFile("Session " + session_data.Count, session_data.Count, null, session.Count, null));
            }

            return files.ToArray();
        }

        /// <summary>
        /// Serves reads from the last download. File IDs are 1-based, so ID 1 maps to the first
        /// session, and an ID past the last session gives null.
        /// </summary>
        public override TagRead[] GetFile(ReaderFile file)
        {
            if (session_data == null)
            {
                throw new Exception("AFX-100 file data not downloaded");
            }

            if ((int)file.ID <= session_data.Count)
            {
                return session_data[(int)file.ID - 1].ToArray();
            }
            else
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// The reply to C is not checked. Only a failed exchange is treated as an error.
        /// </summary>
        public override bool ClearMemory()
        {
            string reply;
            if (!_connection.Command("C\r", 2000, out reply, 250))
            {
                throw new Exception("Sending 'C' command failed");
            }
            return true;
        }        

        /// <summary>
        /// Used lines come from l on every call, and free lines from f only while the capacity is
        /// unknown. With 120 used and 880 free, the capacity is fixed at 1000 and the result is
        /// 120/1000. A parse failure reports 0 used, and a capacity that is still zero stays zero
        /// so the next call tries again.
        /// </summary>
        public override string MemoryLevel
        {
            get
            {
                int totalTagCount = 0;
                int remainTagCount = 0;
  
                try
                {
                    totalTagCount = int.Parse(GetParam("l"));

                    if (memory_capacity == 0)
                        remainTagCount = int.Parse(GetParam("f"));
                }
                catch
                {
                    totalTagCount = 0;
                    remainTagCount = 0;
                }

                if (memory_capacity == 0)
                    memory_capacity = totalTagCount + remainTagCount;

                string memLevel = string.Format("{0}/{1}", totalTagCount, memory_capacity);
                
                return memLevel;
            }
        }

        public override string DeviceID { get { return cached_ping_value("id"); } }

        /// <summary>
        /// Returns the text after the first V, so V1.23 gives 1.23. Without a V, IndexOf returns -1
        /// and the whole value is returned.
        /// </summary>
        public override string SoftwareVersion
        {
            get
            {
                string tmp = cached_ping_value("SW");
                return tmp.Substring(tmp.IndexOf('V') + 1);
            }
        }

        public override string BluetoothVersion
        {
            get
            {
                return string.Empty;
            }
        }

        public override string HardwareVersion
        {
            get
            {
                string tmp = cached_ping_value("HW");
                return tmp.Substring(tmp.IndexOf('V') + 1);
            }
        }
        
        /// <summary>
        /// Sends the lower-case letter without a carriage return. It returns the text after the
        /// upper-case letter and dash, up to the first CR, so l answered by L-0123 gives 0123. idx
        /// + 2 assumes a one-letter parameter.
        /// </summary>
        protected string GetParam(string param)
        {

            if (!_connection.Command(param.ToLower(), 500, out string reply, 250))
            {
                connection_error();
                return string.Empty;
            }
            reply = reply.Trim();

            int idx = reply.IndexOf(param.ToUpper() + "-");
            if (idx >= 0)
            {
                return reply.Substring(idx + 2).Split(new char[] { '\r' })[0];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends the upper-case letter, the value and CR. It returns the reply text after the
        /// letter and dash, without cutting at a CR, and SetClock compares this echo with what it
        /// sent.
        /// </summary>
        protected string SetParam(string param, string value)
        {
            if (!_connection.Command(param.ToUpper() + value + "\r", 500, out string reply, 250))
            {
                connection_error();
                return string.Empty;
            }
            reply = reply.Trim();

            int idx = reply.IndexOf(param.ToUpper() + "-");
            if (idx >= 0)
            {
                return reply.Substring(idx + 2);
            }
            else
            {
                return string.Empty;
            }
        }
    }
}

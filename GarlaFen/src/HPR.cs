/*
 * Talks to HPR readers through plain text commands and a binary framed protocol. A binary frame
 * starts with 0x00, then a class byte (0x66 for file transfer, 0x6C in listings), then a type
 * byte. Every receive loop drops bytes until a 0x00 lines up and keeps partial frames. It asks a
 * parser how many bytes a frame used, where -1 means wait for more. Downloads are pulled by the
 * host: the reader announces a size and each acknowledged offset requests the next segment.
 * Uploads run the other way, with the reader naming offsets and the host answering with
 * CRC-checked segments of up to 50 bytes. Transfer state lives in fields shared by the loops and
 * their packet handlers, so only one transfer can run at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using GarlaFen;

namespace GarlaFen
{
    public class HPR : ReaderProtocol, IReaderDeleteFile, IFileUpload
    {
        #region Protocol Literals
        public override string DeviceID
        {
            get
            {
                return string.Empty;
            }
        }
        public override string DeviceName
        {
            get
            {
                var resp = string.Empty;
                // Returns an empty string when the command fails. Only the first line of the reply
                // is kept, so "abc\rdef" gives "abc".
                if (!_connection.Command("rid\r", 500, out var r, 250))
                {
                    return resp;
                }
                resp = r.Trim();
                var ix = resp.IndexOf('\r');
                if (ix > 0) resp = resp.Substring(0, ix).Trim();
                return resp;
            }
        }
        public override string SoftwareVersion
        {
            get
            {
                // Returns an empty string on failure, otherwise the trimmed "rfv" reply.
                return !_connection.Command("rfv\r", 500, out var res, 250) ? string.Empty : res.Trim();
            }
        }
        public override string BluetoothVersion
        {
            get
            {
                return string.Empty;
            }
        }
        public override string ProtocolName
        {
            get { return "HPR Reader"; }
        }
        #endregion

        protected override bool test_connection(ReaderConnection connection)
        {
            if (!connection.Command("rut\r", 500, out var resp, 250))
            {
                return false;
            }
            resp = resp.Trim();
            // Both checks must hold, so a reply that starts with HPR but carries "-Logger" is
            // rejected here and accepted by HPRLogger instead.
            return resp.StartsWith("HPR") && resp.Contains("-Reader");
        }

        #region Protocol File Management
        public override ReaderFile[] GetFileList()
        {
            // Command echo and prompt will be filtered out by the read buffer and ACK processing

            List<byte> rx = new List<byte>();
            var res = new List<ReaderFile>();

            // The request is 00 66 6C. The whole reply is collected into rx before parsing starts,
            // and a failed command gives an empty list.
            if (!_connection.Command(new byte[] { 0, 0x66, 0x6C }, 1000, rx, 250))
            {
                return res.ToArray();
            }

            // Each pass consumes one record or discards one byte. A -1 from a parser ends parsing
            // and keeps the files found so far, since no further bytes will arrive.
            while (rx.Count > 0)
            {
                // Sync to start of packet - 0x00 0x6C 
                while ((rx.Count > 0) && (rx[0] != 0x00))
                    rx.RemoveAt(0);

                // Check we have a packet header
                if (rx.Count < 3)
                {
                    break;
                }

                if (rx[1] != 0x6C)
                {
                    rx.RemoveAt(0);
                    continue;
                }

                int use;
                ReaderFile f = default(ReaderFile);
                // The third byte selects the record type. 0x74 and 0x61 describe files and are
                // added to the list, 0x66 is consumed without adding an entry, and any other value
                // drops one byte to resync.
                switch (rx[2])
                {
                    case 0x74:
                        use = parse_filelisting_tag(rx, ref f);
                        if (use > 0) res.Add(f);
                        break;
                    case 0x66:
                        use = parse_filelisting_file(rx);
                        break;
                    case 0x61:
                        use = parse_filelisting_dorlavia_tag(rx, ref f);
                        if (use > 0)
                            res.Add(f);
                        break;
                    default:
                        rx.RemoveAt(0);
                        continue;
                }
                if (use > 0)
                    rx.RemoveRange(0, use);
                else if (use < 0)
                {
                    break; // need more bytes
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// A record has a 3-byte header, a null-terminated name, and then 40 bytes after the
        /// terminator. Those bytes hold a little-endian millisecond timestamp at offsets 8 to 15
        /// and a little-endian length at offsets 32 to 39. Example: a one-character name puts the
        /// terminator at index 4, the fields start at 5, and the record uses 45 bytes.
        /// </summary>
        private int parse_filelisting_tag(List<byte> rx, ref ReaderFile f)
        {
            if (rx.Count < 44)
                return -1;
            int ix = 3;
            string name = "";
            while ((ix < rx.Count) && (rx[ix] != 0))
            {
                name += (char)rx[ix++];
            }
            // The terminator plus the 40 data bytes must already be buffered, otherwise -1 asks
            // for more.
            if (rx.Count - ix < 41) return -1;

            ix++;

            long timestamp = 0;
            for (int i = ix + 15; i >= ix + 8; i--)
            {
                timestamp = (timestamp << 8) | rx[i];
            }
            UInt64 length = 0;
            for (int i = ix + 39; i >= ix + 32; i--)
            {
                length = (length << 8) | rx[i];
            }
            // The millisecond count is divided into whole seconds, so the remainder is dropped.
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(timestamp / 1000);
            // The name serves as both ID and display name, and the 64-bit length is cast to int.
            f = new ReaderFile(name, name, date, (int)length);
            return ix + 40;
        }

        /// <summary>
        /// Layout: header, 4-byte little-endian type, 4-byte little-endian length, then a
        /// null-terminated name. For example, length bytes 10 27 00 00 give 10000. No date is
        /// carried, so the file's date is null, and the type is read but not stored.
        /// </summary>
        private int parse_filelisting_dorlavia_tag(List<byte> rx, ref ReaderFile f)
        {
            if (rx.Count < 12)
                return -1;
            var ix = 3;
            var name = "";
            uint type = 0, length = 0;
            for (var i = 0; i < 4; i++)
            {
                type |= (uint)rx[ix++] << (8 * i);
            }

            for (var i = 0; i < 4; i++)
            {
                length |= (uint)rx[ix++] << (8 * i);
            }

            while (ix < rx.Count && rx[ix] != 0)
            {
                name += (char)rx[ix++];
            }
            f = new ReaderFile(name, name, null, (int)length);
            return ix;
        }

        /// <summary>
        /// Returns -1 until a name terminator exists at or after index 11. It decodes a 4-byte
        /// little-endian seconds timestamp and a 4-byte length from index 3, but its caller uses
        /// only the consumed byte count.
        /// </summary>
        private int parse_filelisting_file(List<byte> rx)
        {
            if (rx.Count < 12)
                return -1;

            int nameLen = rx.IndexOf(0, 11) - 11;
            if (nameLen < 0) return -1;

            int ix = 3;

            uint date = 0;
            for (int i = ix + 3; i >= ix; i--)
            {
                date = (date << 8) | rx[i];
            }
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(date);

            uint length = 0;
            for (int i = ix + 7; i >= ix + 4; i--)
            {
                length = (length << 8) | rx[i];
            }

            string name = string.Empty;
            for (int i = 0; i < nameLen; i++)
            {
                name += (char)rx[i + 11];
            }

            return nameLen + 12; ;
        }

        /// <summary>
        /// Download state shared by get_file and the packet handlers: the announced size, the
        /// collected bytes and the completion flag.
        /// </summary>
        private int file_length = 0;
        private MemoryStream getfile = null;
        private bool get_file_done = false;

        public override TagRead[] GetFile(ReaderFile file)
        {
            return get_file(file, false);
        }

        protected TagRead[] get_file(ReaderFile file, bool csvFormat)
        {
            // Command echo and prompt will be filtered out by the read buffer and ACK processing
            Stopwatch sw = new Stopwatch();

            // The file ID must be a string, or this cast throws.
            string filename = (string)file.ID;

            List<byte> rx = new List<byte>();

            file_length = 0;
            get_file_done = false;
            getfile = null;

            // "\0" + "\x66" + "\x67" + "\x62" + filename + "\0"
            byte[] req = new byte[5 + filename.Length];
            // Example: file "AB" gives 00 66 67 62 41 42 00, which is seven bytes (5 plus the name
            // length).
            req[0] = 0x00;
            req[1] = 0x66;
            req[2] = 0x67;
            // 0x62 requests the binary session format decoded by FromHPRFile, and 0x63 requests
            // CSV decoded by FromCSVFile.
            req[3] = (csvFormat ? (byte)0x63 : (byte)0x62);
            int i = 0;
            for (; i < filename.Length; i++)
            {
                req[4 + i] = (byte)filename[i];
            }
            req[4 + i] = 0x00;

            // Up to three requests. Each attempt keeps the rx buffer and the shared state from the
            // previous one.
            for (int tryes = 0; tryes < 3; tryes++)
            {
                _connection.Send(req);
                sw.Restart();

                // The wait for the first packet scales with the tag count. For example, 500 tags
                // give 10*500+1000 = 6000 ms, and an unknown count gives 10000 ms.
                int timeout = ((file.Count == null) ? 10000 : 10 * file.Count.Value + 1000);
                while ((!get_file_done) && (sw.ElapsedMilliseconds < timeout))
                {
                    // The lock is held while checking and draining the receive buffer, so no other
                    // caller consumes these bytes. The 50 ms pause also happens while the lock is
                    // held.
                    using (_connection.LockAccess())
                    {
                        if (_connection.ReceivedLength() <= 0)
                        {
                            Thread.Sleep(50);
                        }

                        if (_connection.ReceivedLength() <= 0)
                        {
                            continue;
                        }

                        rx.AddRange(_connection.ReceivedBytes());
                    }

                    while (rx.Count > 0)
                    {
                        while ((rx.Count > 0) && (rx[0] != 0x00))
                            rx.RemoveAt(0);

                        // Check we have a packet header
                        if (rx.Count < 3)
                        {
                            break;
                        }

                        if (rx[1] != 0x66)
                        {
                            rx.RemoveAt(0);
                            continue;
                        }

                        int used = file_get_packet(rx);
                        if (used > 0)
                        {
                            rx.RemoveRange(0, used);
                            sw.Restart();
                            // After any handled packet, the limit drops to 1000 ms counted from
                            // that packet, so a stalled transfer ends one second after its last
                            // data.
                            timeout = 1000;
                        }
                        else if (used < 0)
                        {
                            break; // need more bytes
                        }
                        else
                        {
                            // An unknown packet type drops one byte and the loop resyncs.
                            rx.RemoveAt(0);
                        }
                    }
                    activity();
                }

                // Finishing with no stream means the reader announced a zero-length file, which
                // gives an empty array. A null return means all three attempts timed out.
                if (get_file_done)
                {
                    if (getfile != null)
                    {
                        getfile.Seek(0, SeekOrigin.Begin);
                        var res = csvFormat ? FromCSVFile(getfile).ToArray() : FromHPRFile(getfile).ToArray();
                        getfile.Dispose();
                        getfile = null;
                        return res;
                    }
                    return new TagRead[] { };
                }
            }
            // Timeout waiting for file (3 attempts)
            return null;
            
        }

        /// <summary>
        /// Type 0x64 with subtype 0x73 is the start packet and 0x64/0x64 is a data packet. Anything
        /// else returns 0, so the caller drops a byte.
        /// </summary>
        private int file_get_packet(List<byte> rx)
        {
            // Damaged packet check
            if (rx.Count < 3) return -1;

            if (rx[2] == 0x64) // File get
            {
                if (rx.Count < 4) return -1;
                switch (rx[2 + 1])
                {
                    case 0x73:
                        return packet_file_start(rx);
                    case 0x64:
                        return packet_file_data(rx);
                    default:
                        break;
                }
            }

            return 0;
        }

        /// <summary>
        /// The size is 4 bytes little-endian at indices 4 to 7, so bytes 20 03 00 00 give 800. A
        /// size of 0 creates no stream, and the continue request for offset 0 marks the download
        /// done at once.
        /// </summary>
        private int packet_file_start(List<byte> rx)
        {
            // "\0" + "\x66" + "\x64" + "\x73" + [size:4]
            if (rx.Count < 8)
                return -1;

            file_length = 0;
            for (int i = 4 + 3; i >= 4; i--)
            {
                file_length = (file_length << 8) | rx[i];
            }

            if (file_length > 0)
                getfile = new MemoryStream();

            file_get_continue(0);

            send_progress(0, file_length);

            return 8;
        }

        /// <summary>
        /// The CRC sits little-endian at indices 9 and 10. When it matches, the segment is appended
        /// and the offset advances. When it does not, the same offset is requested again, so the
        /// reader resends that segment. Example: index 100, seglen 50 and a good CRC lead to a
        /// request for offset 150.
        /// </summary>
        private int packet_file_data(List<byte> rx)
        {
            // "\0" + "\x66" + "\x64" + "\x64" + [index:4] + [seglen] + [crc.low] + [crc.high] + [data:seglen]
            if (rx.Count < 11)
                return -1;
            byte seglen = rx[4 + 4];

            if (rx.Count < 11 + seglen)
                return -1;

            uint index = 0;
            for (int i = (4 + 4) - 1; i >= 4; i--)
            {
                index = (index << 8) | rx[i];
            }
            UInt16 crc = (UInt16)(rx[10] << 8 | rx[9]);

            // Extract segment data
            byte[] segment = new byte[seglen];
            Array.Copy(rx.ToArray(), 11, segment, 0, seglen);

            CRC16 crc_calc = new CRC16();
            crc_calc.Update(segment);

            if (crc_calc.Value == crc)
            {
                // Segments are appended in arrival order. The packet's index is not used to
                // position the write.
                getfile.Write(segment, 0, seglen);
                index += seglen;
            }

            file_get_continue(index);

            send_progress((int)index, file_length);

            return 11 + seglen;
        }

        /// <summary>
        /// The acknowledgement is sent even after completion, so the reader also receives the final
        /// offset. The offset is written low byte first, so 0x0102 becomes 02 01 00 00.
        /// </summary>
        private void file_get_continue(uint offset)
        {
            if (offset >= file_length)
                get_file_done = true;

            // "\0" + "\x66" + "\x64" + "\x63" + [offset:4]
            byte[] req = new byte[8];
            req[0] = 0x00;
            req[1] = 0x66;
            req[2] = 0x64;
            req[3] = 0x63;
            for (int i = 0; i < 4; i++)
            {
                req[4 + i] = (byte)(offset & 0xFF);
                offset >>= 8;
            }

            _connection.Send(req);
        }

        /// <summary>
        /// The 40-byte header must start with 01 00 and holds the record count as an 8-byte
        /// little-endian value at bytes 32 to 39. Each 34-byte record is the marker AA AB followed
        /// by 32 tag bytes. The method throws on a short header, a wrong marker, or fewer complete
        /// records than the count.
        /// </summary>
        public static List<TagRead> FromHPRFile(Stream file)
        {
            List<TagRead> tags = new List<TagRead>();

            byte[] hdr = new byte[4 + 36]; // 4 byte offset + 36 byte header
            if (file.Read(hdr, 0, 40) != 40)
                throw new Exception("File too short");
            if ((hdr[0] != 0x01) || (hdr[1] != 0x00))
                throw new Exception("Unknown file format");
            ulong length = 0;
            for (int i = 39; i >= 32; i--)
            {
                length = (length << 8) | hdr[i];
            }


            // 2 Unknown + 32 Tag
            byte[] dat = new byte[2 + 32];
            while (file.Position < file.Length)
            {
                // A trailing partial record ends the loop, and the count check below then decides
                // whether data is missing.
                if (file.Read(dat, 0, dat.Length) != dat.Length)
                    break;
                if ((dat[0] != 0xAA) || (dat[1] != 0xAB))
                    throw new Exception("Invalid tag data");
                // The manufacturer code is 10 bits spread across bytes 4 and 5. For example, 0x3D
                // and 0x80 give (0x3D<<2)|(0x80>>6) = 244+2 = 246. The serial takes the low 6 bits
                // of byte 5 followed by bytes 6 to 9, 38 bits in all.
                int manufacturer = (dat[2 + 2] << 2) | (dat[2 + 3] >> 6);
                ulong serial = (ulong)(dat[2 + 3] & 0x3F);
                for (int i = 2 + 4; i < 2 + 8; i++)
                {
                    serial = (serial << 8) | dat[i];
                }

                ulong read = 0;
                // The read time is an 8-byte little-endian millisecond count at bytes 18 to 25,
                // reduced to whole seconds.
                for (int i = 2 + 23; i >= 2 + 16; i--)
                {
                    read = (read << 8) | dat[i];
                }

                tags.Add(new TagRead(new RFIDTag((UInt16)manufacturer, serial), new DateTime(1970, 1, 1).AddSeconds(read / 1000)));
                length--;
            }
            if (length > 0)
                throw new Exception("File data missing");
            return tags;
        }

        /// <summary>
        /// The first line is skipped as a header. Each following line needs a tag and a timestamp,
        /// and lines with fewer than two columns are skipped. DateTime.Parse reads the timestamp
        /// with the current culture's settings.
        /// </summary>
        public static List<TagRead> FromCSVFile(Stream file)
        {
            List<TagRead> tags = new List<TagRead>();

            var csv = new StreamReader(file);

            // Ignore header line (TAGNUMBER CODE,DATETIME)
            csv.ReadLine();

            while (!csv.EndOfStream)
            {
                var line = csv.ReadLine().Split(',');

                if (line.Length < 2)
                    continue;

                RFIDTag code = RFIDTag.FromString(line[0], true);

                DateTime ts = DateTime.Parse(line[1]);

                string[] fields = null;

                if (line.Length > 2)
                {
                    fields = new string[line.Length - 2];
                    // Example: "tag,time,A,B" gives fields ["A","B"], while a line with exactly
                    // two columns leaves fields null.
                    Array.Copy(line, 2, fields, 0, fields.Length);
                }

                tags.Add(new TagRead(code, ts, fields));
            }
            return tags;
        }
        #endregion
        /// <summary>
        /// Only the "fea" command must succeed. The follow-up "y" is sent without a carriage
        /// return, and its reply is ignored.
        /// </summary>
        public override bool ClearMemory()
        {
            // Ack handling strips prompts and trailing characters from the response

            if (!_connection.Command("fea\r", 500, out var response, 500))
                return false;

            _connection.Command("y", 500, out response, 250);

            return true;
        }
        /// <summary>
        /// Sends 00 66 72, the name and a terminating 00. The empty command only collects whatever
        /// reply arrives, and true is always returned, so the check in upload_file never stops an
        /// upload.
        /// </summary>
        public bool DeleteFile(ReaderFile file)
        {
            string filename = (string)file.ID;

            string response;
            byte[] req = new byte[4 + filename.Length];

            req[0] = 0x00;
            req[1] = 0x66;
            req[2] = 0x72;
            int i = 0;
            for (; i < filename.Length; i++)
            {
                req[3 + i] = (byte)filename[i];
            }
            req[3 + i] = 0x00;
            _connection.Send(req);
            _connection.Command("", 500, out response, 250);
            return true;
        }
        /// <summary>
        /// Upload limits for this reader: four user fields of up to 30 characters and a file name
        /// of up to 30 characters. HPRLogger lowers them.
        /// </summary>
        public virtual int UploadUserfieldsMax
        {
            get
            {
                return 4;
            }
        }
        public virtual int UploadUserfieldsMaxLength
        {
            get
            {
                return 30;
            }
        }
        public virtual int UploadFilenameMaxLength
        {
            get
            {
                return 30;
            }
        }
        public virtual bool CanCompareSessions
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// These readers have no notion of a current file, so null is returned.
        /// </summary>
        public override object CurrentFileID() { return null; }

        /// <summary>
        /// These readers have no compare mode; false tells the caller nothing was started.
        /// </summary>
        public bool CompareSession(object file_id, CompareAction alert)
        {
            return false;
        }

        /// <summary>
        /// Writes one CRLF-terminated "tag,firstField" line per tag. Further fields are dropped,
        /// and a tag with no fields gives "tag,". Neither name nor field_names is used, and the
        /// file is always sent as names.txt.
        /// </summary>
        public virtual object UploadFile(string name, string[] field_names, TagRead[] tags)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < tags.Length; i++)
            {
                sb.Append(tags[i].Tag.ToString());
                sb.Append(",");
                if (tags[i].Fields.Length > 0)
                    sb.Append(tags[i].Fields[0]);
                sb.Append("\r\n");
            }
            return upload_file("names.txt", Encoding.ASCII.GetBytes(sb.ToString()));
        }

        /// <summary>
        /// Returns the name once the reader has pulled the whole file, or null after 5 s without
        /// received data. After the open request, each 00 66 64 63 packet from the reader names an
        /// offset, and file_put_continue answers it.
        /// </summary>
        protected object upload_file(string name, byte[] file)
        {
            // Command echo and prompt will be filtered out by the read buffer and ACK processing
            Stopwatch sw = new Stopwatch();

            List<byte> rx = new List<byte>();

            send_file = file;
            send_file_done = false;

            // Any existing file of the same name is deleted first.
            if (!DeleteFile(new ReaderFile(name, name)))
            {
                return null;
            }

            // "\0" + "\x66" + "\x70" + filename + "\0"
            byte[] req = new byte[name.Length + 4];
            // Example: "names.txt" gives 3 header bytes, 9 name bytes and a terminating 00, 13
            // bytes in all.
            req[0] = 0x00;
            req[1] = 0x66;
            req[2] = 0x70;
            Array.Copy(Encoding.ASCII.GetBytes(name), 0, req, 3, name.Length);
            req[3 + name.Length] = 0x00;
            _connection.Send(req);
            sw.Start();

            // Timeout after 5 seconds without data
            while ((!send_file_done) && (sw.ElapsedMilliseconds < 5000))
            {
                using (_connection.LockAccess())
                {
                    if (_connection.ReceivedLength() <= 0)
                    {
                        Thread.Sleep(50);
                    }

                    if (_connection.ReceivedLength() <= 0)
                    {
                        continue;
                    }

                    rx.AddRange(_connection.ReceivedBytes());
                }

                while (rx.Count > 0)
                {
                    // Sync to start of packet - 0x00 0x66 
                    while ((rx.Count > 0) && (rx[0] != 0x00))
                        rx.RemoveAt(0);

                    // Check we have a packet header
                    if (rx.Count < 3)
                    {
                        break;
                    }

                    if (rx[1] != 0x66)
                    {
                        rx.RemoveAt(0);
                        continue;
                    }

                    int used = file_send_packet(rx);
                    if (used > 0)
                    {
                        rx.RemoveRange(0, used);
                    }
                    else if (used == 0)
                    {
                        rx.RemoveAt(0);
                    }
                    else
                    {
                        break; // need more bytes
                    }
                }
                // The 5 s window restarts only after bytes arrived, because the empty-buffer path
                // continues before reaching this point.
                sw.Stop();
                sw.Reset();
                sw.Start();
                activity();
            }

            if (send_file_done)
            {
                return name;
            }
            //timeout
            return null;
        }

        private int file_send_packet(List<byte> rx)
        {
            // Damaged packet check
            if (rx.Count < 3)
                return -1;

            if (rx[2] == 0x64) // File transmit
            {
                if (rx.Count < 4)
                    return -1;
                switch (rx[2 + 1])
                {
                    case 0x63:
                        return packet_file_continue(rx);
                    default:
                        break;
                }
            }

            return 0;
        }

        /// <summary>
        /// The requested offset is a 4-byte little-endian value at indices 4 to 7.
        /// </summary>
        private int packet_file_continue(List<byte> rx)
        {
            // "\0" + "\x66" + "\x64" + "\x63" + [index:4]
            if (rx.Count < 8)
                return -1;

            int index = 0;
            for (int i = 0; i < 4; i++)
            {
                index += (rx[4 + i] << (i * 8));
            }
            file_put_continue((uint)index);

            return 8;
        }

        private byte[] send_file = null;
        private bool send_file_done = false;

        /// <summary>
        /// Sends up to 50 bytes starting at the requested offset. Example: for a 120-byte file,
        /// requests at 0, 50 and 100 send 50, 50 and 20 bytes. A request at 120 sends an empty
        /// segment and marks the upload done, and a negative remainder is treated the same way.
        /// </summary>
        private void file_put_continue(uint offset)
        {
            int segment_len = (int)Math.Min(50, send_file.Length - offset);

            send_progress((int)offset, send_file.Length);

            if (segment_len <= 0)
            {
                send_file_done = true;
                segment_len = 0;
            }

            // "\0" + "\x66" + "\x64" + "\x64" + [seglen] +[index:4] + [crc.low, crc.high] + [data:seglen]
            byte[] req = new byte[11 + segment_len];

            Array.Copy(send_file, offset, req, 11, segment_len);

            CRC16 crc = new CRC16();
            // The CRC covers only the data bytes and is stored low byte first at indices 9 and 10.
            crc.Update(req, 11, segment_len);

            req[0] = 0x00;
            req[1] = 0x66;
            req[2] = 0x64;
            req[3] = 0x64;
            // Here seglen comes before the 4-byte offset, unlike the incoming download data
            // packet, where the index comes first.
            req[4] = (byte)segment_len;
            for (int i = 5; i < 9; i++)
            {
                req[i] = (byte)(offset & 0xFF);
                offset >>= 8;
            }
            req[9] = (byte)(crc.Value & 0xFF);
            req[10] = (byte)(crc.Value >> 8);

            _connection.Send(req);
        }
    }
}

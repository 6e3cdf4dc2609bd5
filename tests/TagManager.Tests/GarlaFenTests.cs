/*
 * Tests for the GarlaFen reader library. They cover parsing and formatting tag text, a round trip
 * through a minimal RS430 over an in-memory link, and the frames HPR sends when uploading.
 * GarlaFenFakeConnection stands in for the link. Each send calls a responder at once and queues
 * its reply, so the reader's receive calls find the answer already waiting. The device classes
 * here answer only the commands each test needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarlaFen;
using Xunit;

namespace TagManager.Tests
{
    /// <summary>
    /// A reader link in memory: every block sent goes to the responder, whose answer becomes the
    /// bytes to receive.
    /// </summary>
    internal class GarlaFenFakeConnection : ReaderConnection
    {
        /// <summary>
        /// The responder runs inside do_send, so its reply is queued before the send returns.
        /// </summary>
        private readonly Func<byte[], byte[]> responder;
        /// <summary>
        /// The queue is shared by send and every read method, and each access is locked.
        /// </summary>
        private readonly List<byte> incoming = new List<byte>();
        private bool open = true;

        public GarlaFenFakeConnection(Func<byte[], byte[]> responder) { this.responder = responder; }

        public static GarlaFenFakeConnection Text(Func<string, string> responder)
        {
            // Sent bytes and replies are both converted as ASCII. A null reply becomes an empty
            // string, so nothing is queued.
            return new GarlaFenFakeConnection(tx => Encoding.ASCII.GetBytes(responder(Encoding.ASCII.GetString(tx)) ?? ""));
        }

        public override bool Connected { get { return open; } }
        public override string Name { get { return "FAKE"; } }
        protected override bool do_connect() { open = true; return true; }
        protected override bool do_disconnect() { open = false; return true; }
        /// <summary>
        /// ReceivedString decodes with this encoding, not with the ASCII used by Text.
        /// </summary>
        protected override Encoding get_encoding() { return Encoding.GetEncoding(28591); }

        protected override bool do_send(byte[] tx, int offset, int length)
        {
            // Only the window from offset for length bytes reaches the responder. A null reply
            // queues nothing.
            byte[] reply = responder(tx.Skip(offset).Take(length).ToArray());
            lock (incoming) { if (reply != null) incoming.AddRange(reply); }
            return true;
        }

        public override int ReceivedLength() { lock (incoming) return incoming.Count; }
        /// <summary>
        /// An empty queue makes incoming[0] throw ArgumentOutOfRangeException, so ReceivedLength
        /// must be checked before reading.
        /// </summary>
        public override byte ReadByte() { lock (incoming) { byte b = incoming[0]; incoming.RemoveAt(0); return b; } }
        public override string ReceivedString(int length = -1) { return get_encoding().GetString(ReceivedBytes(length)); }

        public override byte[] ReceivedBytes(int length = -1)
        {
            lock (incoming)
            {
                // The default of -1 takes everything queued. A length larger than the queue is
                // clamped, so a short read returns fewer bytes rather than failing.
                int n = length < 0 ? incoming.Count : Math.Min(length, incoming.Count);
                byte[] b = incoming.Take(n).ToArray();
                incoming.RemoveRange(0, n);
                return b;
            }
        }
    }

    public class GarlaFenRfidTagTests
    {
        [Theory]
        [InlineData(RfidDisplayFormat._15Digit, "982000123456789")]
        [InlineData(RfidDisplayFormat._16Digit, "982 000123456789")]
        [InlineData(RfidDisplayFormat._27Digit, "A 00000 0 982 000123456789")]
        [InlineData(RfidDisplayFormat.Hex, "8000F580075BCD15")]
        public void Iso_tag_parses_and_formats(RfidDisplayFormat format, string expected)
        {
            // The text splits into country code 982 and national ID 123456789. Each display format
            // is built from these two parts.
            RFIDTag tag = RFIDTag.FromString("982 000123456789");
            Assert.Equal(982, tag.CCode);
            Assert.Equal(123456789UL, tag.ID);
            Assert.Equal(expected, tag.ToString(format));
        }

        [Theory]
        [InlineData("AVID*123*456*789", eTagType.AVID, "AVID*123*456*789")]
        [InlineData("12ABCD3456", eTagType.FDXA, "12ABCD3456")]
        [InlineData("A123456789", eTagType.FDXA, "A123456789")]
        [InlineData("TR 12-ABCD-3456", eTagType.TRV, "TR 12-ABCD-3456")]
        public void Other_tag_types_round_trip(string text, eTagType type, string expected)
        {
            RFIDTag tag = RFIDTag.FromString(text);
            Assert.Equal(type, tag.Type);
            Assert.Equal(expected, tag.ToString());
        }

        [Fact]
        public void Trailing_timestamp_and_iso_prefix_are_split_off()
        {
            // The leading control character and the seven characters before the 15-digit number
            // are dropped. The last twelve digits, read two each as year, month, day, hour, minute
            // and second, become Timestamp.
            RFIDTag tag = RFIDTag.FromString("\x02" + "1104000999000012345678" + "240531120000");
            Assert.Equal("999 000012345678", tag.ToString());
            Assert.Equal(new DateTime(2024, 5, 31, 12, 0, 0), tag.Timestamp);
        }

        [Theory]
        [InlineData("12345", RFIDTag.RFIDParseMode.AnyLengthRightAligned, "000 000000012345")]
        [InlineData("12345", RFIDTag.RFIDParseMode.FullTagRightAligned, "")]
        [InlineData("982 000123456789", RFIDTag.RFIDParseMode.AnyLengthRightAligned, "982 000123456789")]
        [InlineData("98200012345678x", RFIDTag.RFIDParseMode.FullTagRightAligned, "")]
        public void Parse_modes(string text, RFIDTag.RFIDParseMode mode, string expected)
        {
            Assert.Equal(expected, RFIDTag.FromString(text, mode).ToString());
        }
    }

    public class GarlaFenUploadTests
    {
        /// <summary>
        /// A minimal RS430: answers the probe, creates session 2 and stores the write_tag payloads,
        /// and serves them back with read_session, one value changed.
        /// </summary>
        private class Rs430
        {
            /// <summary>
            /// Payloads are kept in the order write_tag arrived, and read_session serves them back
            /// in that order.
            /// </summary>
            public readonly List<string> Stored = new List<string>();

            public string Answer(string tx)
            {
                // Commands arrive ending in a carriage return, which is stripped before matching.
                tx = tx.TrimEnd('\r');
                if (tx == "id") return "UNITID(RS430)\r\n";
                // The header answer names session 2, which read_session 2 below serves.
                if (tx.StartsWith("write_header")) return "OK(2)\r\n";
                if (tx.StartsWith("write_tag ")) { Stored.Add(tx.Substring(10)); return "OK\r\n"; }
                if (tx == "read_session 2")
                {
                    // Changing 12.5 to 12.6 makes the served data differ from what was written.
                    // The lines are joined with CRLF and end with OK.
                    return string.Join("\r\n", Stored.Select(l => l.Replace("12.5", "12.6"))) + "\r\nOK\r\n";
                }
                // Any other command, including an unknown session number, gets ERR.
                return "ERR\r\n";
            }
        }

        private static ValbelioRS420Plus connect(Rs430 unit)
        {
            var reader = new ValbelioRS420Plus();
            Assert.True(reader.Connect(GarlaFenFakeConnection.Text(unit.Answer)));
            return reader;
        }

        private static readonly TagRead[] tags =
        {
            new TagRead(RFIDTag.FromString("982 000123456789"), new DateTime(2024, 5, 31, 12, 0, 0), new[] { "12.5", "A" }),
        };

        [Fact]
        public void Download_with_bad_checksum_fails()
        {
            var unit = new Rs430();
            var reader = connect(unit);
            reader.UploadFile("S1", new[] { "Wt", "Lot" }, tags);
            // xUnit's Throws<Exception> passes only when exactly Exception is thrown, not a
            // derived type.
            Assert.Throws<Exception>(() => reader.GetFile(new ReaderFile("S1", "2", null, 1, new[] { "Wt", "Lot" })));
            reader.Disconnect();
        }
    }

    public class GarlaFenHprFramingTests
    {
        [Fact]
        public void Upload_frames_carry_offset_length_and_crc()
        {
            var received = new List<byte>();
            var frames = new List<byte[]>();
            Func<byte[], byte[]> hpr = tx =>
            {
                // A four-byte command starting with 'r' gets the text reply.
                if (tx.Length == 4 && tx[0] == (byte)'r') return Encoding.ASCII.GetBytes("HPR-Reader v1\r\n"); // rut
                // A frame starting with this three-byte pattern gets a fixed eight-byte answer.
                if (tx.Length > 3 && tx[0] == 0 && tx[1] == 0x66 && tx[2] == 0x70) return new byte[] { 0, 0x66, 0x64, 0x63, 0, 0, 0, 0 };
                // In a data frame, byte 4 is the payload length and bytes 5 to 8 are the offset in
                // host byte order. Bytes 9 and 10 hold the CRC, and the payload starts at byte 11.
                if (tx.Length >= 11 && tx[0] == 0 && tx[1] == 0x66 && tx[2] == 0x64 && tx[3] == 0x64)
                {
                    frames.Add(tx);
                    int len = tx[4];
                    uint offset = BitConverter.ToUInt32(tx, 5);
                    byte[] data = tx.Skip(11).Take(len).ToArray();
                    // A zero-length frame ends the upload and gets no reply.
                    if (len == 0) return null;
                    // Each frame must start exactly where the accepted bytes end, so gaps and
                    // overlaps fail.
                    Assert.Equal(received.Count, (int)offset);
                    received.AddRange(data);
                    // The acknowledgement carries the running total of accepted bytes.
                    return new byte[] { 0, 0x66, 0x64, 0x63 }.Concat(BitConverter.GetBytes((uint)received.Count)).ToArray();
                }
                return null;
            };

            var reader = new HPR();
            Assert.True(reader.Connect(new GarlaFenFakeConnection(hpr)));
            // Four tags, 982 000123456780 to 982 000123456783, each with no time and one field,
            // "cow 0" to "cow 3".
            var upload = Enumerable.Range(0, 4).Select(i => new TagRead(RFIDTag.FromString("982 00012345678" + i), null, new[] { "cow " + i })).ToArray();
            object result = reader.UploadFile("x", null, upload);
            reader.Disconnect();

            // Each tag becomes its text, a comma, its first field and CRLF, in order.
            string expected = string.Concat(upload.Select(t => t.Tag + "," + t.Fields[0] + "\r\n"));
            Assert.Equal("names.txt", result);
            Assert.Equal(expected, Encoding.ASCII.GetString(received.ToArray()));
            // The last frame has length 0, the end marker.
            Assert.Equal(0, frames.Last()[4]);
            foreach (byte[] f in frames)
            {
                var crc = new CRC16();
                // The CRC covers only the payload bytes. Its low byte is at 9 and its high byte at
                // 10, and the check includes the empty final frame.
                crc.Update(f, 11, f[4]);
                Assert.Equal(crc.Value & 0xFF, f[9]);
                Assert.Equal(crc.Value >> 8, f[10]);
            }
        }
    }
}

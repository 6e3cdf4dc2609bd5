/*
 * Drives a reader that identifies itself with a welcome banner, building on HPR. Uploads are built
 * as comma-separated text and passed to the inherited upload_file. The file list comes from one
 * binary command whose reply is scanned for records that start with a zero byte and a two-byte
 * marker. Each recognised record is decoded by parse_tag_file, which reports how many bytes to
 * drop before scanning continues. Downloads go through the inherited get_file.
 */
using GarlaFen;

using System;
using System.Collections.Generic;
using System.Text;

namespace GarlaFen
{
    public class DorlaviaNXM : HPR
    {

        /// <summary>
        /// Accepts the reader only when the trimmed reply to rut begins with the model banner.
        /// </summary>
        protected override bool test_connection(ReaderConnection connection)
        {
            // Check for the welcome message.

            string welcome;
            if (!connection.Command("rut\r", 500, out welcome))
                return false;
            welcome = welcome.Trim();
            return welcome.StartsWith("Dorlavia NX-M");
        }
        /// <summary>
        /// Writes a header row of the field names, then one row per tag holding the tag and only
        /// its first field, each line ending in CR LF. Field names ID and W with tag T1 whose
        /// fields are 5 and 6 give ID,W and then T1,5. What upload_file returns (the file name, or
        /// null on a timeout) is returned as the ID.
        /// </summary>
        public override object UploadFile(string name, string[] field_names, TagRead[] tags)
        {
            StringBuilder txt_file = new StringBuilder();

            for (int i = 0; i < field_names.Length; i++)
            {
                if (i != 0) txt_file.Append(",");
                txt_file.Append(field_names[i]);
            }

            txt_file.Append("\r\n");

            for (int i = 0; i < tags.Length; i++)
            {
                txt_file.Append(tags[i].Tag);
                txt_file.Append(",");
                if (tags[i].Fields.Length > 0) txt_file.Append(tags[i].Fields[0]);
                txt_file.Append("\r\n");
            }

            object file_id = upload_file(name, Encoding.ASCII.GetBytes(txt_file.ToString()));
            return file_id;
        }
        public override ReaderFile[] GetFileList()
        {
            List<byte> rx = new List<byte>();
            List<ReaderFile> fileList = new List<ReaderFile>();

            // A failed command yields an empty array rather than null or an exception.
            if (!_connection.Command(new byte[] { 0x00, 0x66, 0x6C }, 30000, rx))
                return fileList.ToArray();

            while (rx.Count > 0)
            {
                while (rx.Count > 0 && rx[0] != 0) rx.RemoveAt(0);
                // Fewer than three bytes cannot hold a record header, so scanning ends.
                if (rx.Count < 3) break;

                if (rx[1] != 0x6C) // "l"
                {
                    // A zero byte that is not followed by the record marker is dropped, and the
                    // scan resumes at the next zero.
                    rx.RemoveAt(0);
                    continue;
                }

                int byteCount;
                ReaderFile f = default(ReaderFile);

                if (rx[2] == 0x61) // "a"
                {
                    byteCount = parse_tag_file(rx, ref f);
                    if (byteCount > 0)
                        fileList.Add(f);
                }
                else
                {
                    rx.RemoveAt(0);
                    continue;
                }

                // A negative count means the record was too short, so scanning stops and the files
                // found so far are returned.
                if (byteCount > 0)
                    rx.RemoveRange(0, byteCount);
                else if (byteCount < 0)
                    break;
            }

            return fileList.ToArray();
        }
        private int parse_tag_file(List<byte> rx, ref ReaderFile f)
        {
            uint uItems;
            uint u;

            // 3 bytes: 0x00, "la"
            // 4 bytes: unused value
            // 4 bytes: tag count
            // 4 bytes: header count
            // [ ]: null-terminated headers
            // [ ]: null-terminated filename

            if (rx.Count < 15)
                return -1;

            int output_index = 3;
            string fileName = "";

            // Skip past the uint we don't use
            for (u = 0; u < sizeof(uint); u++) { output_index++; }

            // Get the item count
            uItems = 0;
            // Counts are little-endian, so the bytes 05 00 00 00 give 5.
            for (u = 0; u < sizeof(uint); u++)
            {
                uItems |= ((uint)rx[output_index++] << 8 * (int)u);
            }

            // Get the header count
            uint uHeaders = 0;
            for (u = 0; u < sizeof(uint); u++)
                uHeaders |= ((uint)rx[output_index++] << 8 * (int)u);

            // Get the headers (e.g. ID, RegTime, STATUS_CODE, etc)
            string[] headers = null;
            // With a header count of zero, headers stays null and is passed on as the fields.
            if (uHeaders > 0)
            {
                headers = new string[uHeaders];
                for (u = 0; u < uHeaders; u++)
                {
                    while (output_index < rx.Count && rx[output_index] != '\0')
                    {
                        headers[u] += ((char)rx[output_index++]).ToString();
                    }
                    output_index++;
                }
            }

            // Get the file name string
            while (output_index < rx.Count && rx[output_index] != '\0')
            {
                fileName += ((char)rx[output_index++]).ToString();
            }

            // The file name serves as both name and ID, no date is given, and the tag count is
            // used as the size.
            f = new ReaderFile(fileName, fileName, null, (int)uItems, headers);

            // The returned count stops at the filename's terminating zero rather than past it.
            return output_index;
        }
        public override TagRead[] GetFile(ReaderFile file)
        {
            return get_file(file, true);
        }

    } // class DorlaviaNXM
} // namespace GarlaFen

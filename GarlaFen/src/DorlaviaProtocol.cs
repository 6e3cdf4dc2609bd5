/*
 * Shared upload logic for this reader family. UploadFile asks the subclass to create a session
 * header, then writes each tag with a checksummed write_tag command and reports progress after
 * each success. Tag numbers are packed from a country-code and animal-number string into one
 * 64-bit value sent as hex. Timestamps come from the subclass's dorlavia_upload_timestamp_format. A
 * write_tag that gets no OK after three tries throws out of UploadFile. Subclasses also get a
 * format routine that asks the user to confirm.
 */
using System;
using System.Windows.Forms;
using GarlaFen.Localization;

namespace GarlaFen
{
    /// <summary>
    /// Abstract base class for Dorlavia protocol readers.
    /// </summary>
    public abstract class DorlaviaProtocol : DorlaviaProtocolBasic, IFileUpload
    {
        // Implement in the subclasses
        public abstract bool CompareSession(object file_id, CompareAction alert);
        public abstract int UploadUserfieldsMax { get; }
        public abstract int UploadFilenameMaxLength { get; }
        public abstract bool CanCompareSessions { get; }
        protected abstract string dorlavia_upload_timestamp_format(DateTime dt);

        /// <summary>
        /// WriteSessionTags cuts each user field value to this many characters.
        /// </summary>
        public int UploadUserfieldsMaxLength
        {
            get { return 16; }
        }

        /// <summary>
        /// Uploads an entire file at once.
        /// </summary>
        /// <returns>Returns an ID that can be used to finish the upload</returns>
        public object UploadFile(string file_name, string[] field_names, TagRead[] tags)
        {
            string header;
            int successful = 0;

            // The session must exist before any tag is written; the ID returned here goes into
            // every write_tag.
            header = write_session_header(file_name, field_names);

            var total = tags.Length;
            DateTime dt;
            string animal_id="";
            int num_failures = 0;

            // Write tags
            for (int tag = 0; tag < tags.Length; tag++)
            {
                animal_id = tags[tag].Tag.ToString();
                var tag_fields = tags[tag].Fields;
                // A tag without a timestamp is stamped with the current local time.
                if (tags[tag].Timestamp != null)
                    dt = tags[tag].Timestamp.Value;
                else
                    dt = DateTime.Now;

                if (WriteSessionTags(header, animal_id, dt, tag_fields))
                {
                    successful++;
                    Console.WriteLine("Upload file progress " + successful.ToString() + " total " + total.ToString());
                    send_progress(successful, total);
                }
                else
                {
                    num_failures++;
                    break;
                }
            }
            // Returns the session ID that write_session_header produced.
            return header;
        }

        protected abstract string write_session_header(string SessionName, string[] Fields);

        private string ConvertDec_Hex(string Number)
        {
            ulong hexNumber;
            // The tag string needs at least 16 characters, or Substring throws. Characters 0 to 2
            // are the country code, character 3 is skipped, and characters 4 to 15 are the animal
            // number.
            hexNumber = GetHexValue("1", "0", "0", "0", "0", Number.Substring(0, 3), Number.Substring(4, 12));
            return String.Format("{0:X}", hexNumber);
        }

        private ulong GetHexValue(string animalBit, string retag, string usercode, string reserved, string datablock, string countrycode, string animalid)
        {
            ulong ReturnedValue = 0;
            long Hexvalue = 0;
            ulong total = 0;

            ulong.TryParse(animalBit, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ReturnedValue);
            // Packs fixed fields into a 64-bit value: 1 at bit 63, retag from bit 60, user code
            // from 55, reserved from 49, data block at 48, country code from 38 and the animal
            // number in the low bits. An unparsable part counts as 0. "999 000000000001" gives
            // (1<<63)+(999<<38)+1.
            Hexvalue = Hexvalue + (((long)ReturnedValue) << 63);
            ulong.TryParse(retag, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ReturnedValue);
            Hexvalue = Hexvalue + (((long)ReturnedValue) << 60);
            ulong.TryParse(usercode, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ReturnedValue);
            Hexvalue = Hexvalue + (((long)ReturnedValue) << 55);
            ulong.TryParse(reserved, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ReturnedValue);
            Hexvalue = Hexvalue + (((long)ReturnedValue) << 49);
            ulong.TryParse(datablock, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ReturnedValue);
            Hexvalue = Hexvalue + (((long)ReturnedValue) << 48);
            ulong.TryParse(countrycode, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ReturnedValue);
            Hexvalue = Hexvalue + (((long)ReturnedValue) << 38);
            ulong.TryParse(animalid, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out ReturnedValue);
            total = (ulong)Hexvalue + ReturnedValue;
            return total;
        }

        private bool WriteSessionTags(string Id, string Number, DateTime dt, string[] Fields)
        {
            string response = "";
            string temps = "write_tag " + Id;

            string animalid = ConvertDec_Hex(Number);

            // The command takes the form write_tag <id>,<hex tag>,<timestamp>, then one comma-led
            // slot per field, then a closing comma, then the checksum.
            temps += "," + animalid + ",";

            // Timestamp generation (automatic - based on computer's time)
            // assume UTC timestamp is converted to local time by the dorlavia
            temps += dorlavia_upload_timestamp_format(dt);

            string lbl = "";
            // A null field leaves an empty slot. A value over 16 characters is shortened in the
            // caller's own array. Without fields, four blank slots are sent.
            if (Fields != null)
                for (int i = 0; i < Fields.Length; i++)
                {
                    lbl += ",";
                    if (Fields[i] != null)
                    {
                        if (Fields[i].Length > UploadUserfieldsMaxLength)
                            Fields[i] = Fields[i].Substring(0, UploadUserfieldsMaxLength);

                        lbl += @"""" + Fields[i] + @"""";
                    }
                }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    lbl += ",";
                    lbl += " ";
                }
            }
            temps += lbl + ",";

            // Last, we add the cksum
            temps += CheckSum(temps);

            // Up to three sends. After each send, further received text is appended in 50 ms steps
            // while more is pending. An OK reply returns true, a transport failure throws at once,
            // and three tries without OK throw.
            for (int try_count = 0; try_count < 3; try_count++)
            {
                if (!_connection.Command(temps + "\r", 1000, out response, 100))
                    throw new Exception("write_tag command failed");
                do
                {
                    response += _connection.ReceivedString(-1);
                    response = response.Trim();
                    if (response.StartsWith("OK"))
                        return true;
                    System.Threading.Thread.Sleep(50);
                } while (_connection.ReceivedLength() > 0);

                System.Threading.Thread.Sleep(500);
            }

            throw new Exception("write_tag response error");
        }


        /// <summary>
        /// Formats the file system on Dorlavia/Tru-Test readers
        /// via the 'f'' command with additional confirmation
        /// from the end-user.
        /// </summary>
        /// <param name="cmd"></param>
        protected void format_filesystem(string cmd)
        {
            // Nothing is sent unless the user answers Yes.
            var res = MessageBox.Show(Translations.RS4x_maintenance_formatting_msg + "\r\n\r\n" + Translations.Are_you_sure_you_want_to_continue,
                Translations.Format_File_System, MessageBoxButtons.YesNo);
                if (res != DialogResult.Yes)
                    return;

            send_task_message("Starting format...");

            // Issue the command to format
            string my_response;
            // The command's success flag is ignored: only a reply containing "Formatting" counts
            // as started, and completion is not awaited.
            _connection.Command(@cmd, 1000, out my_response, 250);
            if (!my_response.Trim().Contains("Formatting"))
            {
                send_task_message("Failed to start formatting.");
                return;
            }
        }
    }
}

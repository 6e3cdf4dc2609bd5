/*
 * HPR variant for logger units, recognised by "-Logger" in the "rut" reply. It advertises tighter
 * upload limits, one user field and a zero file-name length, and does not compare sessions.
 * Uploads use the base class transfer and the same names.txt line format.
 */
using System;
using System.Linq;
using System.Text;

namespace GarlaFen
{
    public class HPRLogger : HPR
    {
        public override string ProtocolName
        {
            get { return "HPR Logger"; }
        }
        protected override bool test_connection(ReaderConnection connection)
        {
            string resp;
            if (!connection.Command("rut\r", 500, out resp, 250))
            {
                return false;
            }
            resp = resp.Trim();
            return resp.StartsWith("HPR") && resp.Contains("-Logger");
        }

        public override int UploadUserfieldsMax
        {
            get
            {
                // Only the first field of each tag is written to the upload, matching this limit.
                return 1;
            }
        }

        public override int UploadUserfieldsMaxLength
        {
            get
            {
                return 30;
            }
        }

        public override int UploadFilenameMaxLength
        {
            get
            {
                return 0;
            }
        }

        public override bool CanCompareSessions
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Same body as the base class: one "tag,firstField" CRLF line per tag, always sent as
        /// names.txt whatever name is given.
        /// </summary>
        public override object UploadFile(string name, string[] field_names, TagRead[] tags)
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
    }
}

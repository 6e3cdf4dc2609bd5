/*
 * Shared base of the Dorlavia/Valbelio text-command readers (Dorlavia9000, the RS4x0 family,
 * ValbelioProtocol readers and ValbelioLpr). It holds the variable cache, the reader-info cache
 * and the session download. Every command is ASCII ending in "\r"; replies are trimmed and split
 * into lines on "\r" ("\r\n" is fine).
 *
 * Wire formats:
 *   Variable read:   "vr <id>\r"          -> "OK(<value>)"
 *   Variable write:  "vw <id> <value>\r"  -> a reply containing "OK". For an enumeration only the
 *                    option number (the leading digits of the value) is sent.
 *   Variable list:   "vl\r" -> one line per variable, then a line "OK":
 *                    <id>,<type>,<min>,<max>,"<group>","<name>","<value>"[,"<key>=<text>|<key>=<text>..."]
 *                    <type> is a ConfigVariableType name; the last column only for Enumerate.
 *                    Serialise/Deserialise use the same line form.
 *   Session download: "read_session <id>\r" -> one line per tag, then a line "OK". Each tag line is
 *                    exactly what DorlaviaProtocol's upload sends after "write_tag ":
 *                    <id>,<HEX>,<timestamp>,"f1","f2",...,<CK>
 *                    <HEX> packs bit 63 (animal flag), the country code from bit 38 and the
 *                    national ID in the low 38 bits; <timestamp> is yyMMddHHmmss or, as Dorlavia9000
 *                    uploads it, seconds since 1970; <CK> is {0:X4} of the sum of the character
 *                    codes of everything before it (up to and including the comma before it).
 *                    A line whose checksum does not match fails the download.
 *   Reader info:     ">ri\r" -> "Key: Value" lines (Serial, Model, FW version, BT FW, BT HW,
 *                    Used memory, ...), cached for RI_CACHE_SECONDS.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using GarlaFen.Localization;

namespace GarlaFen
{
    public abstract class DorlaviaProtocolBasic : ReaderProtocol, IReaderConfig
    {
        /// <summary>
        /// Variables as last listed by GetVariables; empty until then.
        /// </summary>
        protected List<ConfigVariable> vars = new List<ConfigVariable>();

        /// <summary>
        /// Downloaded sessions by file ID; emptied whenever the session list is read again.
        /// </summary>
        protected Dictionary<string, TagRead[]> file_cache = new Dictionary<string, TagRead[]>();

        /// <summary>
        /// Reader-info values by key, as read by refresh_ri_values.
        /// </summary>
        protected Dictionary<string, string> ri_values = new Dictionary<string, string>();

        /// <summary>
        /// How long identity values read from ">ri" are reused before asking the reader again.
        /// </summary>
        protected const int RI_CACHE_SECONDS = 5;
        private DateTime ri_read_time = DateTime.MinValue;

        public virtual bool GetAuth()
        {
            return true;
        }

        public virtual bool BluetoothActive
        {
            get { return false; }
        }

        #region reader info

        /// <summary>
        /// Reads ">ri" unless the values are younger than expiry_seconds; -1 always re-reads. Only
        /// lines with exactly one ':' are kept.
        /// </summary>
        protected virtual bool refresh_ri_values(int expiry_seconds = -1, int quiet_time = 250)
        {
            if (expiry_seconds > (DateTime.Now - ri_read_time).TotalSeconds) return true;

            ri_read_time = DateTime.MinValue;
            ri_values.Clear();
            if (_connection == null) return false;

            string response;
            if (!_connection.Command(">ri\r", 500, out response, quiet_time)) return false;

            foreach (var line in response.Split('\r'))
            {
                var split = line.Split(':');
                if (split.Length == 2) ri_values[split[0].Trim()] = split[1].Trim();
            }

            ri_read_time = DateTime.Now;
            return true;
        }

        /// <summary>
        /// One reader-info value; an empty string when the reader does not give it.
        /// </summary>
        protected string cached_ri_value(string key)
        {
            refresh_ri_values(RI_CACHE_SECONDS);
            string value;
            if (ri_values.TryGetValue(key, out value)) return value;
            return string.Empty;
        }

        /// <summary>
        /// The raw reader-info text, for the Reader Information task.
        /// </summary>
        protected virtual string get_reader_info()
        {
            if (_connection == null) return null;
            send_task_message(Translations.Getting_reader_information);
            string info;
            return _connection.Command(">ri\r", 500, out info, 3000) ? info : null;
        }

        #endregion

        #region variables

        public virtual IList<ConfigVariable> GetVariables()
        {
            string rx;
            if (!_connection.Command("vl\r", 2000, out rx, 250))
            {
                connection_error();
                throw new Exception("Sending command failed");
            }
            rx = rx.Trim();
            if (!rx.EndsWith("OK")) throw new Exception("Command response was incomplete");
            rx = rx.Remove(rx.Length - 2);

            var list = new List<ConfigVariable>();
            foreach (string line in rx.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DorlaviaConfigVariable var = parse_variable(line);
                if (var != null) list.Add(var);
            }
            vars = list;
            return vars;
        }

        public virtual IList<ConfigVariable> GetBasicVariables()
        {
            if (vars == null || vars.Count < 1) GetVariables();
            return vars;
        }

        public bool GetVariable(ConfigVariable var)
        {
            string value;
            if (!GetVariable((int)var.ID, out value)) return false;
            var.Value = value;
            return true;
        }

        public bool GetVariable(int id, out string value)
        {
            value = string.Empty;
            string rx;
            if (!_connection.Command("vr " + id + "\r", 1000, out rx, 250))
            {
                connection_error();
                return false;
            }
            rx = rx.Trim();
            if (!rx.StartsWith("OK(") || !rx.EndsWith(")")) return false;
            value = rx.Substring(3, rx.Length - 4);
            return true;
        }

        public bool SetVariable(ConfigVariable var)
        {
            string value = var.Value;
            if (var.Type == ConfigVariableType.Enumerate)
            {
                Match m = Regex.Match(var.Value, "[0-9]+");
                if (m.Success) value = m.Value;
            }

            string rx;
            if (!_connection.Command("vw " + var.ID + " " + value + "\r", 1500, out rx, 250))
            {
                connection_error();
                return false;
            }
            if (!rx.Contains("OK")) return false;

            // Keeps the cache in step with the reader.
            int index = vars.FindIndex(n => n.ID.Equals(var.ID));
            if (index >= 0 && !ReferenceEquals(vars[index], var)) vars[index].Value = var.Value;
            return true;
        }

        /// <summary>
        /// The listing gives each group its display name already.
        /// </summary>
        public string GroupName(string group_id)
        {
            return group_id;
        }

        public string Serialise(ConfigVariable var)
        {
            var sb = new StringBuilder();
            sb.Append(var.ID).Append(',').Append(var.Type).Append(',');
            sb.Append(var.Min.ToString(CultureInfo.InvariantCulture)).Append(',');
            sb.Append(var.Max.ToString(CultureInfo.InvariantCulture)).Append(',');
            sb.Append('"').Append(var.Group).Append("\",\"").Append(var.Name).Append("\",\"").Append(var.Value).Append('"');
            if (var.IsEnumerate && var.Options != null)
            {
                var options = new List<string>();
                foreach (var option in var.Options) options.Add(option.Key + "=" + option.Value);
                sb.Append(",\"").Append(string.Join("|", options)).Append('"');
            }
            return sb.ToString();
        }

        public ConfigVariable Deserialise(string txt)
        {
            return parse_variable(txt) ?? throw new FormatException(txt);
        }

        /// <summary>
        /// One line of the "vl" listing; null when it has too few columns or does not parse.
        /// </summary>
        protected static DorlaviaConfigVariable parse_variable(string line)
        {
            List<string> cols = split_columns(line.Trim());
            if (cols.Count < 7) return null;
            try
            {
                var type = (ConfigVariableType)Enum.Parse(typeof(ConfigVariableType), cols[1].Trim(), true);
                var var = new DorlaviaConfigVariable(int.Parse(cols[0].Trim()), type,
                    long.Parse(cols[2].Trim(), CultureInfo.InvariantCulture), long.Parse(cols[3].Trim(), CultureInfo.InvariantCulture),
                    unquote(cols[4]), unquote(cols[5]), unquote(cols[6]));
                if (type == ConfigVariableType.Enumerate && cols.Count > 7)
                {
                    foreach (string option in unquote(cols[7]).Split('|'))
                    {
                        int eq = option.IndexOf('=');
                        if (eq > 0) var.AddOption(int.Parse(option.Substring(0, eq).Trim()), option.Substring(eq + 1));
                    }
                }
                return var;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public virtual ConfigIdCodeFormat[] GetAvailableFormats()
        {
            return new ConfigIdCodeFormat[0];
        }

        public virtual bool ApplyFormat(ConfigIdCodeFormat id)
        {
            return false;
        }

        #endregion

        #region session download

        public override TagRead[] GetFile(ReaderFile file)
        {
            string key = file.ID.ToString();
            TagRead[] cached;
            if (file_cache.TryGetValue(key, out cached)) return cached;

            string rx;
            if (!_connection.Command("read_session " + key + "\r", 5000, out rx, 500))
            {
                connection_error();
                throw new Exception("Sending command failed");
            }
            rx = rx.Trim();
            if (!rx.EndsWith("OK"))
            {
                connection_error();
                throw new Exception("Command response was incomplete");
            }
            rx = rx.Remove(rx.Length - 2);

            string[] lines = rx.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var tags = new List<TagRead>();
            foreach (string line in lines)
            {
                tags.Add(parse_session_line(line.Trim(), file.Fields != null ? file.Fields.Length : -1));
                send_progress(tags.Count, lines.Length);
            }

            TagRead[] result = tags.ToArray();
            file_cache[key] = result;
            return result;
        }

        /// <summary>
        /// Converts the calculate the cksum for the write_tag command 
        /// </summary>
        /// <param name="command">Command to checksum</param>
        /// <returns>four digit hex</returns>
        protected static string CheckSum(string Command)
        {
            // This removes the "write_tag " leaving everything after the space
            string command = Command.Replace("write_tag ", "");
            // Sums the character codes of everything after the removed "write_tag " prefix,
            // including the trailing comma, and formats the sum as at least four uppercase hex
            // digits: "A,B," sums 65+44+66+44 = 219, giving "00DB".
            int chksum = 0;
            for (int i = 0; i < command.Length; i++)
            {
                chksum += ((char)command.Substring(i, 1).ToCharArray()[0]);
            }
            string sCkSm = String.Format("{0:X4}", chksum);
            return sCkSm;
        }

        /// <summary>
        /// One tag line of "read_session" (the write_tag payload). field_count -1 takes every field
        /// slot the line has. Throws when the checksum does not match.
        /// </summary>
        protected static TagRead parse_session_line(string line, int field_count)
        {
            int last_comma = line.LastIndexOf(',');
            if (last_comma < 0) throw new Exception("read_session line error");
            string body = line.Substring(0, last_comma + 1);
            if (!string.Equals(CheckSum(body), line.Substring(last_comma + 1).Trim(), StringComparison.OrdinalIgnoreCase))
                throw new Exception("read_session checksum error");

            // id, HEX, timestamp, field slots..., and the empty column after the closing comma
            List<string> cols = split_columns(body);
            if (cols.Count < 4) throw new Exception("read_session line error");

            ulong packed = Convert.ToUInt64(cols[1].Trim(), 16);
            RFIDTag tag = new RFIDTag(packed & 0x8000FFFFFFFFFFFFUL);

            DateTime? ts = null;
            string str_ts = cols[2].Trim();
            DateTime dt;
            uint seconds;
            if (str_ts.Length == 12 && DateTime.TryParseExact(str_ts, "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                ts = dt;
            else if (uint.TryParse(str_ts, out seconds))
                ts = new DateTime(1970, 1, 1).AddSeconds(seconds);

            int slots = cols.Count - 4;
            if (field_count < 0) field_count = slots;
            string[] fields = new string[field_count];
            for (int i = 0; i < field_count && i < slots; i++) fields[i] = unquote(cols[3 + i]);

            return new TagRead(tag, ts, fields);
        }

        #endregion

        /// <summary>
        /// Splits on commas outside double quotes; the columns keep their quotes.
        /// </summary>
        protected static List<string> split_columns(string line)
        {
            var cols = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"') quoted = !quoted;
                if (c == ',' && !quoted)
                {
                    cols.Add(current.ToString());
                    current.Clear();
                }
                else current.Append(c);
            }
            cols.Add(current.ToString());
            return cols;
        }

        protected static string unquote(string col)
        {
            col = col.Trim();
            if (col.Length >= 2 && col.StartsWith("\"") && col.EndsWith("\"")) return col.Substring(1, col.Length - 2);
            return col;
        }
    }
}

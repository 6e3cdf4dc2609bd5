/*
 * Drives one reader model over a text command link. Each member sends a carriage-return-terminated
 * command through _connection.Command, trims the reply and accepts it only when it starts with
 * "OK" or matches an expected shape. The identity properties are read live, so every access costs
 * a round trip. Setting the clock and opening a remote link call GetAuth first. The
 * _is_remote_connected flag is shared by RemoteConnect, RemoteConnected and closing_connection,
 * which drops a remote link when the connection closes. The two IReaderReprogram classes read the
 * version properties to pick update folders, then hand flashing to a separate process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using GarlaFen.Localization;

namespace GarlaFen
{
    public class Dorlavia9000 : DorlaviaProtocol, IReaderClock, IReaderDeleteFile
    {
        /// <summary>
        /// Set only by RemoteConnect: cleared once the escape sequence is sent, and set true only
        /// after an "rc" reply beginning with OK(Connected).
        /// </summary>
        private bool _is_remote_connected = false;
        public override string ProtocolName
        {
            get { return "Dorlavia 9000"; }
        }

        public override string DeviceID
        {
            get
            {
                string device_response;
                // A failed command gives an empty string; otherwise the first character of the
                // reply is dropped, so "Xabc" yields "abc".
                if (!_connection.Command("i\r", 500, out device_response, 50))
                    return string.Empty;
                device_response = device_response.Substring(1);
                return device_response;
            }
        }

        public override string DeviceName
        {
            get
            {
                string device_response;
                string appendage = "";
                string my_device_name = "";

                // The auth reply is neither checked nor used, because device_response is
                // overwritten by the next command.
                _connection.Command("auth 4500\r", 500, out device_response, 50);

                if (_connection.Command("vr 1\r", 500, out device_response, 50))
                {
                    device_response = device_response.Trim();
                    // Variable 1 is appended in parentheses only when it is set and is not
                    // "Default": OK("Main") gives " (Main)", since Substring(3, Length-4) strips
                    // OK( and ) and Trim removes the quotes.
                    if ((device_response != "OK(\"Default\")") && (device_response.StartsWith("OK(")) && (device_response.EndsWith(")")))
                        appendage = " ("+ device_response.Substring(3,device_response.Length-4).Trim(new char[] {'"'}) + ")";
                }
                else
                    return null;

                // Unlike the other identity properties, a failed command here returns null, not an
                // empty string.
                if (_connection.Command("vr 119\r", 500, out device_response, 50))
                {
                    device_response = device_response.Trim();
                    // OK("X1") yields "Dorlavia X1"; "Not Set" or a reply of another shape leaves
                    // only the prefix with its trailing space, before any appendage is added.
                    if ((device_response != "OK(\"Not Set\")") && (device_response.StartsWith("OK(")) && (device_response.EndsWith(")")))
                        my_device_name = "Dorlavia " + device_response.Substring(3, device_response.Length - 4).Trim(new char[] { '"' });
                    else
                        my_device_name = "Dorlavia ";
                }
                else
                    return null;

                return my_device_name + appendage;
            }
        }

        public override string SoftwareVersion
        {
            get
            {
                string my_response;
                if (!_connection.Command("v\r", 500, out my_response, 50))
                    return string.Empty;
                my_response = my_response.Trim();
                // The first six characters of the trimmed reply are dropped, and a reply of six
                // characters or fewer is returned whole.
                if (my_response.Length > 6)
                    return my_response.Substring(6);
                else
                    return my_response;
            }
        }

        public string MajorSoftwareVersion
        {
            get
            {
                // Takes the first two characters of SoftwareVersion; Updateables compares them
                // with "06", and the firmware folder name embeds them.
                string version = SoftwareVersion;
                return version.Length >= 2 ? version.Substring(0, 2) : version;
            }
        }

        public override string BluetoothVersion
        {
            get
            {
                // This model reports no Bluetooth version.
                return string.Empty;
            }
        }

        /// <summary>
        /// Returned whole after trimming; Dorlavia9000RFMUpdate cuts it down for version comparison
        /// and uses its first three characters for a folder name.
        /// </summary>
        public string RFMVersion
        {
            get
            {
                string my_response;
                if (!_connection.Command("rmv\r", 500, out my_response, 50))
                    return string.Empty;
                return my_response.Trim();
            }
        }

        protected override bool test_connection(ReaderConnection connection)
        {
            string response;
            // Uses the uppercase "V" command, not the "v" used by SoftwareVersion, and accepts the
            // device only when the reply holds the pattern below.
            if (!connection.Command("V\r", 500, out response, 50))
                return false;

            // IsMatch searches anywhere in the reply: it needs 02, two dotted two-digit groups, a
            // dotted three-digit group with optional word characters, then a comma, a space and a
            // one-or-two/one-or-two/four-digit group.
            Regex version_pattern = new Regex(@"02\.\d{2}\.\d{2}\.\d{3}\w*, \d{1,2}/\d{1,2}/\d{4}");
            bool result = false;
            if (version_pattern.IsMatch(response))
                result = true;
            return result;
        }

        protected override void closing_connection()
        {
            // RemoteConnect(null) sends the escape sequence and clears the flag without opening a
            // new link.
            if (RemoteConnected)
                RemoteConnect(null);
        }

        public override bool GetAuth()
        {
            string response;
            // Up to three attempts, with a 500 ms pause before the second and third. A transport
            // failure ends the loop at once with false, while a reply not starting with OK is
            // tried again.
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                    Thread.Sleep(500);
                if (!_connection.Command("auth 4500\r", 2000, out response, 100))
                    return false;
                if (response.Trim().StartsWith("OK"))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the ID of the session currently being written to, if one exists.
        /// </summary>
        /// <returns>The ID, if it exists, otherwise null</returns>
        public override object CurrentFileID()
        {
            string response;
            // A failed command returns the boxed value false rather than null.
            if (!_connection.Command("read_headers selected\r", 500, out response, 250))
                return false;
            // A header needs at least six comma-separated fields; its first field is returned as
            // the ID, and shorter replies give null.
            string[] fields_res = response.Trim().Split(new char[] { ',' });
            if (fields_res.Length >= 6)
                return fields_res[0];

            return null;
        }

        /// <summary>
        /// Parses returned items starting with '0' from read_headers command
        /// </summary>
        /// <returns></returns>
        public override ReaderFile[] GetFileList()
        {
            string my_command = "read_headers";
            // When the Download Old Sessions option is set, the command lists cleared sessions
            // instead of current ones.
            if (old_sessions.Value == true)
                my_command += " cleared";
            if (!_connection.Command(my_command + "\r", 500, out string my_response, 250))
            {
                connection_error();
                throw new Exception("Failed to send command");
            }
            my_response = my_response.Trim();
            // The full listing must end with OK; a cut-off reply is treated as a link failure and
            // throws rather than returning a partial list.
            if (!my_response.EndsWith("OK"))
            {
                connection_error();
                throw new Exception("Response to command was incomplete");
            }
            // Removes the trailing OK; each carriage-return-separated line that remains is one
            // session header.
            my_response = my_response.Remove(my_response.Length - 2).Trim();
            List<ReaderFile> file_list = new List<ReaderFile>();
            foreach (var file_str in my_response.Split(new char[] { '\r' }))
            {
                var fields_res = file_str.Trim().Split(new char[] { ',' });
                // Field 0 is the ID, field 2 the tag count, field 3 the name with its first and
                // last characters (the quotes) stripped, and fields 5 to 8 the four user field
                // labels.
                if (fields_res.Length >= 6)
                {
                    int count = int.Parse(fields_res[2]);
                    string name = fields_res[3].Substring(1, fields_res[3].Length - 2);
                    string[] var_list = new string[4];
                    for (int var_idx = 0; var_idx < 4; var_idx++)
                    {
                        var_list[var_idx] = (5 + var_idx < fields_res.Length) ? fields_res[5 + var_idx] : "";
                        var_list[var_idx] = var_list[var_idx].Trim(new char[] { '"' });
                        // Labels lose their quotes and are cut to three characters, matching the
                        // three-character labels write_session_header sends: "Weight" becomes
                        // "Wei".
                        if (var_list[var_idx].Length > 3)
                            var_list[var_idx] = var_list[var_idx].Remove(3);
                    }
                    // The ID is trimmed and the count comes from int.Parse, which throws on a
                    // non-numeric count.
                    file_list.Add(new ReaderFile(name, fields_res[0].Trim(), null, count, var_list));
                }
            }
            // The inherited file_cache is emptied on every successful listing.
            file_cache.Clear();
            return file_list.ToArray();
        }

        public bool DeleteFile(ReaderFile file)
        {
            string response;
            // file.ID is sent verbatim. A reply not starting with OK returns false without calling
            // connection_error, which runs only on a transport failure.
            string my_command = "clear_session " + file.ID + "\r";
            if (!_connection.Command(my_command, 500, out response, 250))
            {
                connection_error();
                return false;
            }
            response = response.Trim();
            if (!response.StartsWith("OK"))
                return false;
            return true;
        }


        public override bool ClearMemory()
        {
            // Clearing every session is given 10 seconds, twenty times the 500 ms allowed to clear
            // one session.
            if (!_connection.Command("clear_session all\r", 10000, out string response, 250))
            {
                connection_error();
                return false;
            }
            response = response.Trim();
            if (!response.StartsWith("OK"))
                return false;
            return true;
        }

        public override int UploadUserfieldsMax
        {
            get { return 4; }
        }

        /// <summary>
        /// The limit of 12 is reported to callers; write_session_header does not itself shorten
        /// SessionName.
        /// </summary>
        public override int UploadFilenameMaxLength
        {
            get { return 12; }
        }

        public override bool CanCompareSessions
        {
            get { return true; }
        }

        protected override string write_session_header(string SessionName, string[] Fields)
        {
            // Builds write_header 0,"name" and adds each field label forced to exactly three
            // characters by cutting or space-padding: fields {"Lot","ID"} add ,"Lot","ID ".
            string command = "write_header " + 
                                "0," + 
                                @"""" + SessionName + @"""";
            string my_response;

            for (int section = 0; (Fields != null) && (section < Fields.Length); section++)
            {
                string section_name = Fields[section];
                if (section_name.Length > 3)
                    section_name = section_name.Substring(0, 3);
                else if (section_name.Length < 3)
                    section_name = section_name.PadRight(3, ' ');
                command += ",";
                command += @"""" + section_name + @"""";
            }

            if (!_connection.Command(command + "\r", 1000, out my_response, 100))
                throw new Exception("write_header command failed");
            my_response = my_response.Trim();
            Console.WriteLine("xCreateHeader result is " + my_response);
            // A reply of OK(<id>) carries the new session ID, which is returned without the
            // wrapper and becomes the Id in every write_tag of UploadFile; any other reply throws.
            if (my_response.StartsWith("OK(") && my_response.EndsWith(")"))
                return my_response.Substring(3, my_response.Length - 4);
            else
                throw new Exception("write_header response error");
        }

        public override bool CompareSession(object file_id, CompareAction alert)
        {
            string response;

            // Variable 22 is set to the session ID first, and variable 25 is set to the alert mode
            // only if that succeeds. file_id must be a string, or the cast throws.
            if (!_connection.Command("vw 22 " + (string)file_id + "\r", 500, out response, 250))
                return false;
            if (!response.Trim().StartsWith("OK"))
                return false;

            string temps = "vw 25 ";
            // Found maps to 2, NotFound to 3, and None or any other value to 4.
            switch (alert)
            {
                case CompareAction.None:
                default:
                    temps += "4";
                    break;
                case CompareAction.Found:
                    temps += "2";
                    break;
                case CompareAction.NotFound:
                    temps += "3";
                    break;
            }

            if (!_connection.Command(temps + "\r", 500, out response, 250))
                return false;
            if (!response.Trim().StartsWith("OK"))
                return false;

            return true;
        }

        public bool GetClock(ref DateTime dt)
        {
            if (!GetAuth())
                return false;

            string response;
            // Allowed 100 ms, less than any other command in this class.
            if (!_connection.Command("time\r", 100, out response, 250))
                return false;
            if (!response.StartsWith("OK"))
                return false;

            // Splitting on these characters gives res[1] hour, res[2] minute, res[3] seconds with
            // the AM/PM suffix, and res[4], res[5], res[6] as day, month and year.
            char[] seps = { ':', ' ', '.', '(', ')' };
            string[] res = response.Split(seps);

            // Parse am/pm flag
            if (res[3].Contains("PM"))
            {
                // A PM hour has 12 added, and 24 becomes 12: 3 PM gives 15 and 12 PM stays 12. 12 AM
                // becomes 0; other AM hours are left as sent.
                int my_hour = Int32.Parse(res[1]);
                my_hour += 12;
                if (my_hour == 24)
                    my_hour = 12;
                res[1] = my_hour.ToString();
            }
            else if (res[3].Contains("AM") && Int32.Parse(res[1]) == 12)
                res[1] = "0";
            // Get the seconds
            res[3] = res[3].Substring(0, 2);

            // By now res[3] holds only its first two characters, so "45PM" has become 45. The
            // DateTime is built with an unspecified Kind.
            dt = new DateTime(Int32.Parse(res[6]), Int32.Parse(res[5]), Int32.Parse(res[4]),
                Int32.Parse(res[1]), Int32.Parse(res[2]), Int32.Parse(res[3]));

            return true;
        }

        public bool SetClock(DateTime dt)
        {
            if (!GetAuth())
                return false;

            // Subtraction ignores Kind, so the value is the whole number of seconds from the epoch
            // to dt's wall-clock reading.
            DateTime Jan1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            uint time = (uint)(dt - Jan1970).TotalSeconds;

            string response;
            if (!_connection.Command("time_set(" + time.ToString() + ")\r", 500, out response, 250))
                return false;
            if (!response.StartsWith("OK"))
                return false;

            return true;
        }

        /// <summary>
        /// Uses the same epoch-seconds conversion as SetClock; WriteSessionTags puts this value
        /// into every write_tag command.
        /// </summary>
        protected override string dorlavia_upload_timestamp_format(DateTime dt)
        {
            DateTime Jan1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            uint time = (uint)(dt - Jan1970).TotalSeconds;
            return time.ToString();
        }

        public bool RemoteConnected
        {
            get
            {
                return _is_remote_connected;
            }
        }

        public bool RemoteConnect(byte? address)
        {
            
            // Three escape characters and a carriage return are sent without waiting for a reply,
            // even when a new link is being opened. A send failure returns false and leaves the
            // flag unchanged.
            if (!_connection.Send(new string(Convert.ToChar(0x1b, System.Globalization.CultureInfo.CurrentCulture),3)+"\r"))
                return false;

            _is_remote_connected = false;

            // A null address only disconnects. With an address, the link counts as connected only
            // after authentication and an OK(Connected) reply, with 5 seconds allowed.
            if (address != null)
            {
                if (!GetAuth())
                    return false;
                string response;
                if (!_connection.Command("rc " + address.Value +"\r", 5000, out response, 250))
                    return false;
                if (!response.Trim().StartsWith("OK(Connected)"))
                    return false;
                _is_remote_connected = true;
            }

            return true;
        }

        /// <summary>
        /// IDs of the variables offered as basic settings; the result follows the order of vars,
        /// not the order of this list.
        /// </summary>
        readonly List<int> basic_var_ids = new List<int>(new int[] { 1, 4, 95, 23, 24, 119  });
        public override IList<ConfigVariable> GetBasicVariables()
        {
            // Acquire variable info.  (Necessary to GetProperty)
            if (vars == null || vars.Count < 1)
                GetVariables();
            // Each matching variable is copied into the "Reader Settings" group rather than added
            // directly.
            List<ConfigVariable> basic_vars = new List<ConfigVariable>();
            foreach (DorlaviaConfigVariable my_var in vars)
                if (basic_var_ids.Contains((int)my_var.ID))
                    basic_vars.Add(DorlaviaConfigVariable.CopyToGroup(my_var, "Reader Settings"));
            return basic_vars;
        }


        #region predefined variables by brand
        /// <summary>
        /// Pairs each ID display preset with its command string. A string with commas holds several
        /// commands, which ApplyFormat runs in order. Several presets share identical commands.
        /// </summary>
        static private Dorlavia9000PredefinedConigVars[] format_vars = new Dorlavia9000PredefinedConigVars[]
        {
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs.FactoryDefaults_6000(), comm_str = "load_defaults ns"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs.FactoryDefaults_8030(), comm_str = "load_defaults nde"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs.FactoryDefaults_9030(), comm_str = "load_defaults de"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs.FactoryDefaults_9060(), comm_str = "load_defaults de"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._15digit(), comm_str = "vw 124 3"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._16digit(), comm_str = "vw 124 4"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._27digit(), comm_str = "vw 124 2"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._iso_time(), comm_str = "vw 124 7"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._iso_notime(), comm_str = "vw 124 6"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._hex(), comm_str = "vw 124 5"},

            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._computer(), comm_str = "vw 95 4"},

            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._tru_test15(), comm_str = "vw 95 4,vw 124 3,vw 29 1"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._tru_test16(), comm_str = "vw 95 4,vw 124 4,vw 29 1"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._zebra_printer(), comm_str = "vw 95 4,vw 124 4,vw 29 1"},

            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._country_uruguay(), comm_str = "vw 124 3"},
            new Dorlavia9000PredefinedConigVars() {format = PredefinedConfigs._country_us(), comm_str = "vw 124 3"},
        };

        /// <summary>
        /// Pairs one preset with the command string that ApplyFormat sends for it.
        /// </summary>
        internal class Dorlavia9000PredefinedConigVars
        {
            public ConfigIdCodeFormat format;
            public string comm_str;
        }

        /// <summary>
        /// Each PredefinedConfigs call returns the same instance, so ApplyFormat finds it in
        /// format_vars with ==.
        /// </summary>
        public override ConfigIdCodeFormat[] GetAvailableFormats()
        {
            return new ConfigIdCodeFormat[]
            {
                PredefinedConfigs.FactoryDefaults_6000(),
                PredefinedConfigs.FactoryDefaults_8030(),
                PredefinedConfigs.FactoryDefaults_9030(),
                PredefinedConfigs.FactoryDefaults_9060(),
                PredefinedConfigs._15digit(),
                PredefinedConfigs._16digit(),
                PredefinedConfigs._27digit(),
                PredefinedConfigs._iso_time(),
                PredefinedConfigs._iso_notime(),
                PredefinedConfigs._hex(),

                PredefinedConfigs._computer(),
                PredefinedConfigs._tru_test15(),
                PredefinedConfigs._tru_test16(),
                PredefinedConfigs._zebra_printer(),
                PredefinedConfigs._country_uruguay(),
                PredefinedConfigs._country_us(),
            };
        }

        public override bool ApplyFormat(ConfigIdCodeFormat id)
        {
            string[] comms = null;

            // The loop does not stop at the first match, so the last matching entry's commands are
            // used. With no match, nothing is sent and false is returned.
            foreach (Dorlavia9000PredefinedConigVars format_var in format_vars)
                if (format_var.format == id)
                   comms = format_var.comm_str.Split(new char[] { ',' });
            if (comms == null)
                return false;

            string response = "";
            // Each command is allowed 5 seconds. The first failure or non-OK reply stops the rest,
            // so a multi-command preset can be left partly applied.
            foreach (string command in comms)
            {
                response = "";
                if (!_connection.Command(command + "\r", 5000, out response, 250))
                    return false;
                if (!response.StartsWith("OK"))
                    return false;
            }

            return true;
        }
        #endregion 


        /// <summary>
        /// One instance is reused by every ReaderTasks call, so its value persists, and GetFileList
        /// reads it to choose between current and cleared sessions.
        /// </summary>
        readonly OptionTask old_sessions = new OptionTask(null, "Download Old Sessions", false, "");

        public override ReaderProtocol.Task[] ReaderTasks()
        {
            return new ReaderProtocol.Task[]
            {
                new ActionTask(dorlavia_format, "Format File System", Translations.RS4x_maintenance_formatting_msg),
                new InformationTask(get_reader_info, Translations.Reader_Information, ""),
                old_sessions, // Download Old Sessions
            };            
        }

        void dorlavia_format()
        {
            // format_filesystem asks for confirmation and sends vf. Reboot is then sent without
            // reading a reply, and the 2 second pause follows the task message.
            format_filesystem("vf\r");
            _connection.Send("reboot\r");
            send_task_message("Rebooting the reader...");
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Returns a list of items of which the reader can be re-programmed.
        /// </summary>
        /// <returns></returns>
        public override IReaderReprogram[] Updateables()
        {
            List<IReaderReprogram> my_updaters = new List<IReaderReprogram>();
            my_updaters.Add(new Dorlavia9000SWUpdate(this));
            // The RFM updater is offered only when the main firmware's major version is "06".
            if (MajorSoftwareVersion == "06")
                my_updaters.Add(new Dorlavia9000RFMUpdate(this));
            return my_updaters.ToArray();
        }

        public void EnterBootloader()
        {
            // Sent without reading a reply; Dorlavia9000SWUpdate waits 1 second after this and then
            // disconnects.
            _connection.Send("boot\r");
        }

    }   

    /// <summary>
    /// Provides a comparer specifically for version strings
    /// commonly encountered with the Dorlavia 9000 readers.
    /// </summary>
    public class Dorlavia9000VersionComparer : IComparer<string>
    {
        /// <summary>
        /// Compare the two supplied version strings, and ignore (but
        /// normalise) any leading whitespace.  Any trailing comments
        /// are discarded.
        /// </summary>
        /// <remarks>Called by the file manager to determine if there is a suitable upgrade</remarks>
        /// <param name="x">Version string 1</param>
        /// <param name="y">Version string 2</param>
        /// <returns>An integer indicating equal, lower or greater versions</returns>
        public int Compare(string x, string y)
        {
            // Get rid of any comments - be sure to check these are available first
            // This handles comment examples from known bad version strings:
            // "03.097, 09-10-2009, 20 Pin, FactDef & SMART Support" and "05.201(beta (06.05.2009)1)"
            if (x.IndexOf(',') > 0)
                x = x.Substring(0, x.IndexOf(',')).Trim();
            if (y.IndexOf(',') > 0)
                y = y.Substring(0, y.IndexOf(',')).Trim();

            // This makes sure it matches the pattern we expect.
            Regex a_valid_version = new Regex(@"[0-9]{2}\.[0-9]{3}");
            // Both strings must contain two digits, a dot and three digits; otherwise 1 is
            // returned whichever way round they are. The same holds when either is longer than six
            // characters after the comment is removed.
            if (!a_valid_version.IsMatch(x) || !a_valid_version.IsMatch(y))
                return 1; // X is greater.  X is no good.

            // Skip any that have a third section.
            if (x.Length > 6 || y.Length > 6)
                return 1;

            // Convert the strings to doubles.
            double x1 = double.Parse(x);
            // double.Parse uses the current culture. Where the decimal separator is a dot,
            // "05.201" against "05.030" compares 5.201 with 5.03 and returns 1.
            double y2 = double.Parse(y);

            if (x1 > y2)
                return 1;
            if (x1 < y2)
                return -1;
            return 0; // strings are equal
        }
    }

    public class Dorlavia9000SWUpdate : IReaderReprogram
    {        
        Dorlavia9000 reader;

        public string Name
        {
            get { return "Reader Firmware"; }
        }
        public string FolderName
        {
            // The folder name embeds the major version, giving "Dorlavia9000-06" when SoftwareVersion
            // starts with 06.
            get { return "Dorlavia9000-" + reader.MajorSoftwareVersion; }
        }

        public Dorlavia9000SWUpdate(Dorlavia9000 unit)
        {
           reader = unit;
        }
        
        public string GetCurrentVersion()
        {
            return reader.SoftwareVersion;
        }

        public string GetCurrentBtVersion()
        {
            return reader.BluetoothVersion;
        }

        public string GetCurrentBtHw()
        {
            return reader.BluetoothHardware;
        }

        public IComparer<string> VersionComparer()
        {
            return new Dorlavia9000VersionComparer();
        }

        public bool StartReprogram(string filename)
        {
            // The connection name is read before disconnecting because the new process needs it.
            // The reader is sent to its bootloader, given 1 second, then disconnected.
            string connectionname = reader.Connection.Name;
            reader.EnterBootloader();
            Thread.Sleep(1000);
            reader.Disconnect(false);
            // Now launch the BootLoader!
            ProcessStartInfo info = new ProcessStartInfo();
            // Starts this same executable elevated through the runas shell verb, passing
            // -flashsimple, the connection name and the file joined by spaces without quotes. True
            // means only that the process was started.
            info.FileName = Application.ExecutablePath;
            info.Verb = "runas";
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.UseShellExecute = true;
            info.Arguments = "-flashsimple " + connectionname + " " + filename;
            Process.Start(info);
            return true;
        }
    }

    public class Dorlavia9000RFMUpdate : IReaderReprogram
    {
        Dorlavia9000 reader;
        public string Name
        {
            get { return "RFM Firmware"; }
        }
        public string FolderName
        {
            // The folder is "Dorlavia" plus the first three characters of RFMVersion.
            get { return "Dorlavia" + reader.RFMVersion.Substring(0, 3); }
        }

        public Dorlavia9000RFMUpdate(Dorlavia9000 unit)
        {
            reader = unit;
        }
                
        public string GetCurrentVersion()
        {
            string ver = reader.RFMVersion;

            // get rid off "X.Y.00." (in dorlavia firmware this second section usually holds the frequency - not an dorlavia spec)
            int pos = ver.IndexOf('.',ver.IndexOf('.')+1);
            if (pos > 0)
                ver = ver.Substring(pos + 1);

            return ver;
        }

        public string GetCurrentBtVersion()
        {
            return null;
        }

        public string GetCurrentBtHw()
        {
            return reader.BluetoothHardware;
        }

        public IComparer<string> VersionComparer()
        {
            return new VersionStringCompare(0);
        }

        public bool StartReprogram(string filename)
        {
            string connectionname = reader.Connection.Name;
            // No bootloader command is sent here. The link is closed, 1 second passes, then the
            // external programmer is started with the file and connection name in quotes, and true
            // means only that it was launched.
            reader.Disconnect(false);
            Thread.Sleep(1000);
            // Now launch the RFM Programmer
            Process.Start("RFMProgrammer.exe", "-f \"" + filename + "\" -c \"" + connectionname + "\"");
            return true;
        }
    }
}

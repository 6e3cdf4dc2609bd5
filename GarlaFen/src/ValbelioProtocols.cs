/*
 * Implements the command protocol of the DORLAVIA-family readers: short text commands that end in a
 * carriage return, whose replies are checked for OK and parsed as text. Concrete readers derive
 * from ValbelioProtocol and supply the accepted id replies through Unit_Ids. Identity values come
 * from cached_ri_value, and settings come from the vars cache or from live GetVariable reads.
 * Clock, language, session deletion, Bluetooth and format operations all go through the same
 * _connection. ValbelioSWUpdate is the abstract firmware-update companion: subclasses give the
 * device IDs and folder, and StartReprogram disconnects the reader before opening the
 * HIDBootLoader form.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;


namespace GarlaFen
{
    /// <summary>
    /// class for DORLAVIA family
    /// </summary>
    public abstract class ValbelioProtocol : DorlaviaProtocolBasic, IReaderConfig
    {

        /// <summary>
        /// Identity values are looked up by their reader-info label through cached_ri_value instead
        /// of sending a new command.
        /// </summary>
        public override string DeviceID { get { return cached_ri_value("Serial"); } }
        public override string DeviceName { get { return cached_ri_value("Model"); } }
        public override string SoftwareVersion { get { return cached_ri_value("FW version"); } }
        public override string HardwareVersion { get { return cached_ri_value("P/N"); } }
        public override string BluetoothVersion 
        { 
            get
            {
                string ver = cached_ri_value("BT FW");
                // A null or empty BT FW value, or one shorter than six characters, is returned as
                // is; otherwise only its first six characters are kept.
                if (string.IsNullOrEmpty(ver) || ver.Length < 6) return ver;
                return ver.Substring(0, 6);
            } 
        }
        public override string BluetoothHardware
        {
            get
            {
                string res = cached_ri_value("BT HW");
                // A missing BT HW value is turned into an empty string, so this property never
                // returns null.
                if (string.IsNullOrEmpty(res)) return string.Empty;
                return res;
            }
        }


        /// <summary>
        /// Subclasses override this with the trimmed id replies they accept; the base value is
        /// null, so test_connection relies on an override.
        /// </summary>
        public virtual string[] Unit_Ids { get { return null; } }

        protected override bool test_connection(ReaderConnection connection)
        {
            string ans;
            // Unlike ValbelioLpr, a failed +++ command already rejects the connection before id is
            // sent.
            if (!connection.Command("+++\r", 200, out ans, 250)) return false;
            if (!connection.Command("id\r", 500, out ans, 250)) return false;
            return (new List<string>(Unit_Ids).Contains(ans.Trim()));
        }

        public void EnterBootloader()
        {
            // Send is used, so no reply is awaited after the boot command.
            _connection.Send("boot\r");
        }

        private int GetTagCount()
        {
            int ans = 0;
            try
            {
                // The count is the text before the first slash of MemoryLevel, so 12/500 gives 12;
                // any parse failure yields 0.
                ans = int.Parse(MemoryLevel.Split('/')[0]);
            }catch
            {
                ans = 0;
            }
            return ans;
        }

        public override ReaderFile[] GetFileList()
        {
            var files = new List<ReaderFile>();
            // All stored tags are presented as one session with ID 1.
            files.Add(new ReaderFile("Session 1", "1", null, GetTagCount()));
            return files.ToArray();
        }

        public override bool ClearMemory()
        {
            string ans;
            // Clearing all sessions is awaited for up to two minutes; success needs the trimmed
            // reply to start with OK.
            if (_connection.Command("clear_session all\r", 120000, out ans, 250) == false)
            {
                connection_error();
                return false;
            }
            ans = ans.Trim();

            if (!ans.StartsWith("OK")) return false;
            return true;
        }

        public override bool GetAuth()
        {
            // No authentication exchange is done, so the reader is always reported as authorised.
            return true;
        }

        /// <summary>
        /// return date in DateTime object
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public virtual bool GetClock(ref DateTime dt)
        {
            // Date and time are fetched with two separate commands, date first. If either fails, a
            // connection error is reported and false is returned with dt untouched.
            string s;

            //get_date - [yymmdd]
            if (!_connection.Command("get_date\r", 500, out s, 250))
            {
                connection_error();
                return false;
            }

            string t;

            //get_time - [hhmmss]
            if (!_connection.Command("get_time\r", 500, out t, 250))
            {
                connection_error();
                return false;
            }

            // Both replies are trimmed before their lengths are checked, so leading whitespace or
            // line endings do not shift the digit positions.
            s = s.Trim();
            if (s.Length < 6) return false;
            t = t.Trim();
            if (t.Length < 6) return false;

            // The two-digit year is prefixed with 20, so a yy of 31 becomes year 2031; the
            // remaining pairs are month, day, hour, minute and second.
            dt = new DateTime(
                int.Parse("20" + s.Substring(0, 2)),
                int.Parse(s.Substring(2, 2)),
                int.Parse(s.Substring(4, 2)),
                int.Parse(t.Substring(0, 2)),
                int.Parse(t.Substring(2, 2)),
                int.Parse(t.Substring(4, 2)));
            return true;
        }

        /// <summary>
        /// set given DateTime object to reader
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public virtual bool SetClock(DateTime dt)
        {
            // The date is written before the time. Each step needs a successful command and a
            // reply containing OK; otherwise a connection error is reported and the remaining step
            // is skipped.
            string ans;

            //set_date - [yymmdd]
            string s = dt.ToString("yyMMdd");
            if (!_connection.Command("set_date " + s + "\r", 500, out ans, 250) || !ans.Contains("OK"))
            {
                connection_error();
                return false;
            }

            //set_time - [hhmmss]
            s = dt.ToString("HHmmss");
            // HH gives the 24-hour clock, so 2:05:09 PM is sent as set_time 140509.
            if (!_connection.Command("set_time " + s + "\r", 500, out ans, 250) || !ans.Contains("OK"))
            {
                connection_error();
                return false;
            }
            return true;
        }

        public bool TimeStamp { get{
            // With an empty vars cache, variable 313 is read live; otherwise only the cached value
            // is consulted, and a missing entry reads as false.
            if ((vars == null) || (vars.Count < 1))
            {
                string value;
                return GetVariable(313, out value) && value.Equals("1");        //313=WITH TIME STAMP    
            }
            if (vars.Find(n => (int)n.ID == 313) != null)
            {
                int index = vars.FindIndex(n => (int)n.ID == 313);
                return vars[index].Value.Equals("1");
            }
            return false;
        } }

        public string GetLanguage()
        {
            string v;
            // A failed read returns an empty string rather than a language code.
            if (GetVariable(300, out v) == false) return string.Empty;  //300 = LANGUAGE
            // The lower-cased value is searched for text fragments, so a value containing (en
            // gives en; anything unmatched falls back to en.
            v = v.ToLower();
            string language;
            if (v.Contains("(en")) language = "en";
            else if (v.Contains("(fr")) language = "fr";
            else if (v.Contains("(es")) language = "es";
            else if (v.Contains("por")) language = "pt";
            else
            {
                language = "en";    //ENGLISH
            }
            return language;
        }

        public void SetLanguage(string language)
        {
            ConfigVariable var = null;
            // Nothing is written when the reader already reports the requested code. Otherwise the
            // cache is loaded if empty, and the method returns quietly if variable 300 is not in
            // it.
            if (GetLanguage() == language) return;
            if ((vars == null) || (vars.Count < 1)) GetVariables();
            if (vars.Find(n => (int)n.ID == 300) != null) var = vars.Find(n => (int)n.ID == 300);
            else return;
            // Each code maps to the numeric option written to variable 300; a code outside these
            // cases leaves the cached value unchanged and still writes it back.
            switch (language)
            {
                case "en": //ENGLISH
                    var.Value = "1";
                    break;
                case "fr": //FRENCH
                    var.Value = "2";
                    break;
                case "es": //SPANISH
                    var.Value = "3";
                    break;
                case "pt": //PORTUGUESE
                    var.Value = "4";
                    break;
            }
            SetVariable(var);
        }

        public bool DeleteFile(ReaderFile file)
        {
            string ans;
            // The file's ID is appended to clear_session, so a ReaderFile with ID 1 sends
            // clear_session 1; success needs a trimmed reply that starts with OK.
            string buf = "clear_session " + file.ID.ToString() + "\r";
            if (_connection.Command(buf, 500, out ans, 250) == false)
            {
                connection_error();
                return false;
            }
            ans = ans.Trim();

            if (!ans.StartsWith("OK")) return false;
            return true;
        }

        #region "IReaderBluetooth interface method"

        public string BluetoothAddress
        {
            get
            {
                string ans;
                // Returns the whole trimmed reply when it contains six colon-separated hex pairs;
                // otherwise, or when the command fails, an empty string is returned.
                if (_connection.Command("bt_addr\r", 500, out ans, 250) == false)
                {
                    connection_error();
                    return string.Empty;
                }
                ans = ans.Trim();
                Regex regex = new Regex(@"[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}");
                Match match = regex.Match(ans);
                if (regex.IsMatch(ans)) return ans;
                return string.Empty;
            }
        }

        /// <summary>
        /// bt_reset
        /// </summary>
        public void BluetoothReset()
        {
            string ans;
            // Nothing is returned and the reply is not inspected.
            _connection.Command(">bt_reset\r", 100, out ans, 250);
        }

        /// <summary>
        /// Discover Bluetooth devices
        /// </summary>
        /// <returns>Key is MAC address, value is Bluetooth name</returns>
        public Dictionary<string, string> BluetoothDiscover()
        {
            string ans;
            var dict = new Dictionary<string, string>();
            send_task_message("Starting Bluetooth discovering...");
            // Discovery counts as started only when the first reply contains Discovering;
            // otherwise null is returned.
            _connection.Command("bt_discover\r", 1000, out ans, 250);
            if (!ans.Trim().Contains("Discovering"))
            {
                send_task_message("Failed to Bluetooth discovering");
                return null;
            }
            ans = string.Empty;
            send_task_message("Discovering...");
            // Received text is gathered inside the LockAccess scope until OK appears; the using
            // block releases the lock on every exit, including the timeout return.
            using (_connection.LockAccess())
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                while (!ans.Contains("OK"))
                {
                    if (_connection.ReceivedLength() > 0) ans += _connection.ReceivedString();
                    else
                    {
                        // The stopwatch runs from the start of polling and is checked only when
                        // nothing new has arrived, so the 60-second limit is total time, with 500
                        // ms sleeps between empty polls.
                        if (sw.ElapsedMilliseconds > 60000)
                        {
                            send_task_message("No response from reader");
                            return null;
                        }
                        Thread.Sleep(500);
                    }
                }
            }
            // Lines made of six colon-separated hex pairs, a comma and a name become entries keyed
            // by the hex pairs, with double quotes trimmed from the name; other lines are skipped.
            string[] lines = ans.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                Regex regex = new Regex(@"([0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}:[0-9a-fA-F]{2}),(.*)");
                Match match = regex.Match(line);
                if (regex.IsMatch(line)) dict.Add(match.Groups[1].Value, match.Groups[2].Value.Trim('\"'));
            }
            return dict;
        }

        public bool BluetoothPower
        {
            get
            {
                // An empty vars cache triggers a live read of variable 303; otherwise the cached
                // value decides, and a missing entry reads as off.
                if ((vars == null) || (vars.Count < 1))
                {
                    string value;
                    return GetVariable(303, out value) && value.Equals("1");
                }
                if (vars.Find(n => (int)n.ID == 303) !=null)
                {
                    int index = vars.FindIndex(n => (int)n.ID == 303);
                    return vars[index].Value.Equals("1");
                }
                return false;
            }
            set
            {
                string current;
                ConfigVariable var = null;
                // The live value is read first, and nothing is written when it already matches.
                // Otherwise the cached variable 303 is set to 1 or 0 and passed to SetVariable. An
                // exception is thrown when the variable cannot be read or found.
                if (GetVariable(303, out current) == false) throw new InvalidOperationException("Cannot read variable 303");
                if ((current == "1") == value) return;
                if ((vars == null) || (vars.Count < 1)) GetVariables();
                if (vars.Find(n => (int)n.ID == 303) != null) var = vars.Find(n => (int)n.ID == 303);
                else throw new ArgumentException("Cannot find the variable 303 and read its value");
                var.Value = value ? "1" : "0";
                SetVariable(var);
            }
        }

        #endregion "IReaderBluetooth"

        #region IReaderConfig implementation

        public override ConfigIdCodeFormat[] GetAvailableFormats()
        {
            // Presets offered for selection; what applying each one does is decided by
            // ApplyFormat.
            return new ConfigIdCodeFormat[]
            {
                PredefinedConfigs.FactoryDefaults(),
                PredefinedConfigs._15digit(),
                PredefinedConfigs._16digit(),
                PredefinedConfigs._iso_time(),
                PredefinedConfigs._iso_notime(), 
                PredefinedConfigs._rs3x0_default(),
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
            // Only FactoryDefaults is acted on, by sending load_defaults; true is returned without
            // checking the reply, and any other format returns false.
            if (id == PredefinedConfigs.FactoryDefaults())
            {
                string ans;
                _connection.Command("load_defaults\r", 1000, out ans, 250);
                return true;
            }
            return false;
        }
        #endregion

        #region IReadConfig impl

        /// <summary>
        /// These readers have no notion of a current file, so null is returned.
        /// </summary>
        public override object CurrentFileID(){return null;}

        #endregion

    }

    /// <summary>
    /// Firmware-update base for DORLAVIA-family readers. Subclasses supply VID, PID and usually
    /// FolderName, which is otherwise empty.
    /// </summary>
    public abstract class ValbelioSWUpdate : IReaderReprogram
    {
        /// <summary>
        /// The reader whose versions are reported and which is disconnected before reprogramming;
        /// StartReprogram skips the disconnect when it is null.
        /// </summary>
        private ValbelioProtocol reader = null;
        public string Name { get { return "Firmware"; } }
        virtual public string FolderName { get { return string.Empty; } }
        abstract internal uint VID {get;}
        abstract internal uint PID {get;}

        public ValbelioSWUpdate(ValbelioProtocol unit)
        {
            this.reader = unit;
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

        public IComparer<String> VersionComparer()
        {
            return new VersionStringCompare(0);
        }

        public bool StartReprogram(string filename)
        {
            // The reader connection is released before the bootloader form opens. The form
            // receives the subclass's VID and PID and the firmware file, and success means the
            // dialog closed with OK.
            if (reader != null) reader.Disconnect(false);
            using (var frm = new HIDBootLoader.Form1((int)VID, (int)PID, true) { filename = filename })
            {
                return frm.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            }
        }

    }
}

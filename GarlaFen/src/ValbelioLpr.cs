/*
 * Drives an LPR stick reader over a ReaderConnection by sending short text commands that end in a
 * carriage return and parsing the text replies. Identity fields come from cached_ri_value. Memory,
 * Bluetooth and configuration values come from the vars cache filled by GetVariables, or from
 * fresh GetVariable reads when that cache is empty. MemoryLevel feeds GetTagCount, which sizes the
 * single session that GetFileList reports. Bluetooth discovery holds the connection lock while it
 * polls raw received data, and firmware updates are offered through ValbelioLprSWUpdate only when
 * the connection is ValbelioLprUSB.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;


namespace GarlaFen
{
    /// <summary>
    /// class for LPR Reader (Valbelio S/N: .26M...)
    /// </summary>
    public class ValbelioLpr : DorlaviaProtocolBasic, IReaderConfig, IReaderBluetooth
    {
        public override string ProtocolName { get { return "Valbelio LPR"; } }

        /// <summary>
        /// Identity values are looked up by their reader-info label through cached_ri_value instead
        /// of sending a new command on each read.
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
                // A null or empty BT FW value, or one shorter than six characters, is passed
                // through unchanged; otherwise only its first six characters are kept.
                if (string.IsNullOrEmpty(ver) || ver.Length < 6) return ver;
                return ver.Substring(0, 6);
            }
        }
        public override string BluetoothHardware
        {
            get
            {
                string res = cached_ri_value("BT HW");
                // Unlike BluetoothVersion, a missing BT HW value is turned into an empty string,
                // so this property never returns null.
                if (string.IsNullOrEmpty(res)) return string.Empty;
                return res;
            }
        }
        public override bool BluetoothActive
        {
            get
            {
                string ans;
                // Reads variable 303 straight from the reader rather than from the vars cache, so
                // the answer reflects the live setting; a failed command reports a connection
                // error and counts as off.
                if (_connection.Command("vr 303\r", 100, out ans, 250) == false)
                {
                    connection_error();
                    return false;
                }
                //Here, the return code should be "OK(0)" or "OK(1)"
                if (ans.Contains("OK(1)"))
                    return true;
                return false;
            }
        }
        public override string MemoryLevel
        {
            get
            {
                string ans;
                // Variable 306 is read from the reader when the vars cache is empty and from the
                // cache otherwise; if it is absent from a filled cache, no memory level is given.
                if ((vars == null) || (vars.Count < 1))
                {
                    if (GetVariable(306, out ans) == false)
                        return string.Empty;
                }
                else
                {
                    if(vars.Find(n => (int)n.ID == 306) !=null)
                        ans = vars.Find(n => (int)n.ID == 306).Value;
                    else
                        return string.Empty;
                }
                if(!ans.Contains("1")) //0:Maintain mode , 1:Overwrite
                {
                    // The memory command is sent only when variable 306 does not contain 1. In
                    // overwrite mode the property returns an empty string, which GetTagCount turns
                    // into zero.
                    if (_connection.Command("memory\r", 500, out ans, 250) == false)
                    {
                        connection_error();
                        return string.Empty;
                    }
                    // Returns the text between the first '(' and the first ')', so a reply of
                    // OK(12/500) gives 12/500; a reply without OK gives an empty string.
                    if (ans.Contains("OK"))
                        return ans.Substring(ans.IndexOf('(') + 1, ans.IndexOf(')') - ans.IndexOf('(') - 1);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Trimmed replies to the id command that test_connection accepts; any other reply, even
        /// with extra characters inside, rejects the connection.
        /// </summary>
        readonly List<string> unit_ids = new List<string>() { "UNITID(LPR)", "UNITID(LPR_DROVERS)" };

        protected override bool test_connection(ReaderConnection connection)
        {
            string ans;
            // The reply to +++ and whether that command succeeded are both ignored; only the id
            // command that follows decides acceptance.
            connection.Command("+++\r", 100, out ans, 250);
            return (connection.Command("id\r", 500, out ans, 250) && unit_ids.Contains(ans.Trim()));
        }

        /// <summary>
        /// No authentication exchange is performed, so the reader is always reported as authorised.
        /// </summary>
        public override bool GetAuth()
        {
            return true;
        }

        private int GetTagCount()
        {
            int ans = 0;
            try
            {
                // Takes the part of MemoryLevel before the first slash, so 12/500 gives 12; an
                // empty or non-numeric level throws inside the try and yields 0.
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
            // The whole reader memory is presented as one session with ID 1, whose size is the
            // current tag count.
            files.Add(new ReaderFile("Session 1", "1", null, GetTagCount()));
            return files.ToArray();
        }

        public override bool ClearMemory()
        {
            string ans;
            // Clearing all sessions is awaited in one call with a two-minute timeout; success
            // needs the trimmed reply to start with OK.
            if (_connection.Command("clear_session all\r", 120000, out ans, 250) == false)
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
                // The whole trimmed reply is returned when it contains six colon-separated hex
                // pairs anywhere; otherwise, or when the command fails, an empty string is
                // returned.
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
            // Discovery counts as started only when the immediate reply contains Discovering;
            // otherwise null is returned rather than an empty dictionary.
            _connection.Command("bt_discover\r", 1000, out ans, 250);
            if (!ans.Trim().Contains("Discovering"))
            {
                send_task_message("Failed to Bluetooth discovering");
                return null;
            }
            ans = string.Empty;
            send_task_message("Discovering...");
            // Incoming text is gathered inside the LockAccess scope until it contains OK. The
            // using block releases the lock on every exit, including the early null return.
            using (_connection.LockAccess())
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                while (!ans.Contains("OK"))
                {
                    if (_connection.ReceivedLength() > 0) ans += _connection.ReceivedString();
                    else
                    {
                        // The stopwatch is not reset when data arrives, so the 60-second limit
                        // counts from the start of polling. It is checked only on a pass where
                        // nothing was received, and each such pass sleeps 500 ms.
                        if (sw.ElapsedMilliseconds > 60000)
                        {
                            send_task_message("No response from reader");
                            return null;
                        }
                        Thread.Sleep(500);
                    }
                }
            }
            // Each line made of six colon-separated hex pairs, a comma and a name becomes one
            // entry keyed by the hex pairs, with double quotes trimmed from the name; other lines,
            // including the closing OK, are skipped.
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
                // With an empty vars cache the value is read live from variable 303. Otherwise the
                // cached value is used without contacting the reader, and a 303 missing from the
                // cache reads as off.
                if ((vars == null) || (vars.Count < 1))
                {
                    string value;
                    return GetVariable(303, out value) && value.Equals("1");
                }
                if (vars.Find(n => (int)n.ID == 303) != null)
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
                // The setter reads the live value first and returns without writing if it already
                // matches. Otherwise it loads the cache if needed, sets the cached variable 303 to
                // 1 or 0 and passes it to SetVariable.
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

        public override object CurrentFileID() { return null; }

        public override IList<ConfigVariable> GetBasicVariables()
        {
            // The vars cache is filled first if needed. Each variable is then copied into a new
            // DorlaviaConfigVariable before its name and options are localised.
            if ((vars == null) || (vars.Count < 1)) GetVariables();
            var list = new List<ConfigVariable>();
            foreach (DorlaviaConfigVariable var in vars)
            {
                DorlaviaConfigVariable newvar = new DorlaviaConfigVariable(var);
                // The translation key is LPR_Config followed by the variable ID; when no
                // translation exists, the original name is kept.
                string label = Localization.TranslationsWrapper.GetLabel("LPR_Config" + newvar.ID?.ToString());
                newvar.Name = label == null ? var.Name : label;
                if (var.IsEnumerate)
                {
                    // Options are copied aside before newvar.Options is cleared, so the loop below
                    // still has the original texts to translate.
                    var orgopt = new Dictionary<int, string>();
                    foreach (var item in var.Options)
                        orgopt.Add(item.Key, item.Value);
                    newvar.Options.Clear();
                    foreach (var item in orgopt)
                    {
                        string opt = Localization.TranslationsWrapper.GetLabel("LPR_Config" + newvar.ID?.ToString() + "_Option" + item.Key.ToString());
                        if (opt == null) opt = item.Value;
                        newvar.AddOption(item.Key, opt);
                        // When the current value matches an original option text, it is rewritten
                        // as the key plus the translated label; for example, option 2 with label
                        // High gives the value 2 (High).
                        if (newvar.Value.Equals(item.Value)) newvar.Value = item.Key + " (" + opt + ")";
                    }
                }
                // Only IDs listed in basic_var_ids or bluetooth_var_ids are returned, each in its
                // localised group, and every other variable is dropped. The result follows the
                // order of vars, not the order of these lists.
                if (basic_var_ids.Contains((int)var.ID))
                    list.Add(DorlaviaConfigVariable.CopyToGroup(newvar, Localization.Translations.LPR_Group_Reader_Settings));
                else if (bluetooth_var_ids.Contains((int)var.ID))
                    list.Add(DorlaviaConfigVariable.CopyToGroup(newvar, Localization.Translations.LPR_Group_Bluetooth_Settings));
            }
            return list;
        }

        /// <summary>
        /// Variables shown under the reader settings group by GetBasicVariables.
        /// </summary>
        List<int> basic_var_ids = new List<int>(new int[] {
            1,     /* BEEP VOLUME */
            4,     /* DECODER SEARCH SEQUENCE */
            301,    /* ISO-HDX (134.2kHz) DECODING  */
            92,     /* 15-DIGIT DIALOG DISPLAY     */
            16,     /* ID CODE FORMAT              */
            332,     /* Distinct buzzer */
            333,      /* Key beep */
            306,    /* MEMORY OPERATION*/
            124,    /* MEMORY FULL BUZZER */
            342,     /* Low battery warning */
        });

        /// <summary>
        /// Variables shown under the Bluetooth settings group by GetBasicVariables.
        /// </summary>
        List<int> bluetooth_var_ids = new List<int>(new int[] {
            303,    /* BLUETOOTH OPERATIONS         */
            331,    /* BLUETOOTH DEVICE NAME        */
            309,    /* BLUETOOTH LEADING CHARACTER  */
            335,    /* WIRELESS AUTO SEND           */
            330,    /* BT POWER                     */
        });

        public override ConfigIdCodeFormat[] GetAvailableFormats()
        {
            return new ConfigIdCodeFormat[]
            {
                PredefinedConfigs.FactoryDefaults(),
                PredefinedConfigs._15digit(),
                PredefinedConfigs._16digit(),
                PredefinedConfigs._iso_notime(),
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

        #region reprogram
        /// <summary>
        /// create Updateable list from given connection
        /// </summary>
        /// <returns></returns>
        public override IReaderReprogram[] Updateables()
        {
            // Firmware updating is offered only over a ValbelioLprUSB connection; any other
            // connection yields an empty array.
            if (_connection is ValbelioLprUSB) return new IReaderReprogram[] { new ValbelioLprSWUpdate(this) };
            return new IReaderReprogram[] { };
        }

        public void EnterBootloader()
        {
            // Send is used, so no reply is waited for after the boot command.
            _connection.Send("boot\r");
        }
        #endregion


    }
}

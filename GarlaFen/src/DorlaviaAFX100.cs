/*
 * Drives one legacy-protocol scanner model. It identifies the model from its version reply, reads
 * its serial number, reads and sets its clock, and reads and writes a fixed set of numbered
 * variables with +vr and +vw. Variables are cached in vars: GetVariables or single reads fill it,
 * GetVariable(int) answers from it before asking the reader, and SetVariable updates it.
 * AFX100ConfigVariable builds typed variables from a fixed table of names, ranges and option
 * labels and shows enumerated values as 'number (label)'. SetVariable strips that form back to the
 * number before writing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using Valbelio.Common;
using GarlaFen.Localization;

namespace GarlaFen
{
    public class ValbelioAFX100 : ValbelioLegacyProtocol, IReaderClock, IReaderConfig
    {
        protected Dictionary<string, string> group_names;

        /// <summary>
        /// Cache of variables read from the reader. GetVariable(int) appends to it and SetVariable
        /// updates matching entries in place.
        /// </summary>
        protected List<ConfigVariable> vars = new List<ConfigVariable>();

        private readonly List<int> basic_var_ids = new List<int> { 4, 200, 201, 202, 204, 205, 206 }; // buzzer, vibrator, keypad layout, langauge, id code format, temp transmission, temp unit
        /// <summary>
        /// This list is empty, so GetBasicVariables puts every returned variable in the
        /// reader-settings group.
        /// </summary>
        private readonly List<int> bluetooth_var_ids = new List<int>();

        #region IReader implemetation

        public override string ProtocolName { get { return "Valbelio AFX-100"; } }

        #endregion

        public ValbelioAFX100() { }

        /// <summary>
        /// Sends V and accepts only a reply that contains the model name. A failed exchange also
        /// counts as no match.
        /// </summary>
        protected override bool test_connection(ReaderConnection connection)
        {
            if (!connection.Command("V\r", 500, out string reply))
            {
                return false;
            }

            if (reply.Contains("Valbelio AFX-100"))
            {
                return true;
            }

            return false;
        }

         

        #region Clock

        public override object CurrentFileID()
        {
            return null;
        }

        #endregion Clock

        /// <summary>
        /// Uses the reply to +Serial in place of the ping-based ID. Dashes are trimmed only from
        /// the ends, so -A1B2- gives A1B2. A reply without any dash, or a failed exchange, gives
        /// null.
        /// </summary>
        public override string DeviceID
        {
            get
            {
                if (!_connection.Command("+Serial\r", 500, out string reply))
                {
                    return null;
                }
                else if (reply.Contains("-"))
                {
                    return reply.Trim(new char[] { '-' }); ;
                }
                return null;
            }
        }

        public override string DeviceName
        {
            get
            {
                return "Valbelio AFX-100";
            }
        }

        #region Clock

        /// <summary>
        /// Reads the date and the time separately through GetParam. If either is empty, or shorter
        /// than six digits once separators are removed, the call returns false and dt is left
        /// unchanged.
        /// </summary>
        public bool GetClock(ref System.DateTime dt)
        {
            string reply_date = GetParam("d");
            string reply_time = GetParam("t");
            if (reply_time == string.Empty || reply_date == string.Empty)
                return false;

            reply_date = reply_date.Trim().Replace("/", "");
            if (reply_date.Length < 6)
            {
                return false;
            }

            reply_time = reply_time.Replace(":", "");
            if (reply_time.Length < 6)
            {
                return false;
            }
            
            // The date digits are read as year, month and day, with 20 put before the year. The
            // time digits are read as hours, minutes and seconds, so 12:34:56 becomes 123456 and
            // then 12, 34 and 56. Non-digits make int.Parse throw.
            dt = new DateTime(
                int.Parse("20" + reply_date.Substring(0, 2)),
                int.Parse(reply_date.Substring(2, 2)),
                int.Parse(reply_date.Substring(4, 2)),
                int.Parse(reply_time.Substring(0, 2)),
                int.Parse(reply_time.Substring(2, 2)),
                int.Parse(reply_time.Substring(4, 2)));

            return true;

        }

        /// <summary>
        /// Writes the date first, then the time. Each reply, with separators removed, must equal
        /// what was sent. A failed time write therefore leaves the new date on the reader.
        /// </summary>
        public bool SetClock(System.DateTime dt)
        {
            string date = dt.ToString("yyMMdd");
            string time = dt.ToString("HHmmss");

            string reply_date = SetParam("D", date).Replace("/", "");
            if (reply_date != date)
                { connection_error(); return false; }
            string reply_time = SetParam("T", time).Replace(":", "");
            if (reply_time != time)
                { connection_error(); return false; }

            return true;
        }

        #endregion

        /// <summary>
        /// Empties the cache first, so each GetVariable call below misses the cache, queries the
        /// reader and appends what it reads. IDs that fail to read are simply absent from the
        /// result.
        /// </summary>
        public virtual IList<ConfigVariable> GetVariables()
        {
            if (vars != null)
                vars.Clear();

            vars = new List<ConfigVariable>();
            group_names = new Dictionary<string, string>();

            // Read basic variables
            foreach (int var in basic_var_ids)
                this.GetVariable(var, out string _);

            return vars;
        }

        /// <summary>
        /// Returns grouped copies of the cached variables whose IDs are in the basic or Bluetooth
        /// lists. The cached originals keep their empty group.
        /// </summary>
        public IList<ConfigVariable> GetBasicVariables()
        {
           
            if (vars == null || vars.Count < 1)
            {
                GetVariables();
            }

            List<ConfigVariable> ret = new List<ConfigVariable>();
            foreach (AFX100ConfigVariable var in vars)
            {
                if (basic_var_ids.Contains((int)var.ID))
                {
                    ret.Add((AFX100ConfigVariable.CopyToGroup(var, Translations.AFX100_ReaderSettings)));
                }
                else if (bluetooth_var_ids.Contains((int)var.ID))
                {
                    ret.Add((AFX100ConfigVariable.CopyToGroup(var, Translations.AFX100_BluetoothSettings)));
                }
            }

            return ret;
        }

        #region IConfig implemetation

        /// <summary>
        /// Reads var.ID and, on an OK reply, stores the value in var itself. It neither consults
        /// nor updates the cache.
        /// </summary>
        public bool GetVariable(ConfigVariable var)
        {
            string reply;
            string command = "+vr " + var.ID + "\r";

            try
            {
                if (_connection.Command(command, 2000, out reply, 250) && reply.Trim().StartsWith("OK"))
                {
                    // Remove(0, 3) drops the leading OK( and Trim drops the closing parenthesis,
                    // so OK(1) gives 1.
                    var.Value = reply.Remove(0, 3).Trim(new char[] { ')' });
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception during the exchange is reported through connection_error, then
                // thrown again as a plain Exception that carries the original message.
                connection_error();
                throw new Exception("GetVariable() response error " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// A cached ID is answered without contacting the reader. Otherwise it reads the value,
        /// caches a new variable and returns that variable's formatted value.
        /// </summary>
        public bool GetVariable(int varId, out string value)
        {
            string reply;
            string command = "+vr " + varId + "\r";

            if (vars != null)
            {
                ConfigVariable tmpVar = vars.Find(n => (int)n.ID == varId);
                if (tmpVar != null)
                {
                    value = tmpVar.Value;
                    return true;
                }
            }

            try
            {
                if (_connection.Command(command, 2000, out reply, 250))
                {
                    reply = reply.Trim();
                    if (reply.Trim().StartsWith("OK"))
                    {
                        // The constructor reformats enumerated values, so for variable 201 a raw 1
                        // comes back as '1 (Left-handed)'.
                        AFX100ConfigVariable tmpVarib = new AFX100ConfigVariable(varId, reply.Remove(0, 3).Trim(new char[] { ')' }));

                        value = tmpVarib.Value;
                        vars.Add(tmpVarib);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                connection_error();
                throw new Exception("GetVariable() response error " + ex.Message);
            }

            value = string.Empty;
            return false;
        }

        /// <summary>
        /// Enumerated values are held as 'number (label)' and the first run of digits is what gets
        /// sent, so '1 (Left-handed)' is written as 1. A value with no digits is sent as it stands.
        /// </summary>
        public bool SetVariable(ConfigVariable var)
        {
            string value = var.Value;
            if (var.Type == ConfigVariableType.Enumerate)
            {
                Regex pat = new Regex("([0-9]{1,})");
                Match result = pat.Match(var.Value);

                if (pat.IsMatch(var.Value))
                    value = result.Groups[0].Value;
            }

            string command = "+vw " + var.ID + " " + value + "\r";

            // The cached entry with the same ID takes the new value once the reader accepts
            // the write.
            int index = -1;
            if (vars != null && vars.Count > 0)
            {
                foreach (ConfigVariable tmpVar in vars)
                {
                    if (tmpVar.ID == var.ID)
                    {
                        index = vars.IndexOf(tmpVar);
                    }
                }
            }

            try
            {
                // Success needs both a completed exchange and a reply that starts with OK.
                if (_connection.Command(command, 2000, out string reply, 500))
                {
                    if (!reply.Trim().StartsWith("OK"))
                        return false;
                    if (index != -1)
                    {
                        vars[index].Value = var.Value;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                connection_error();
                throw new Exception("SetVariable() response error " + ex.Message);
            }

            return false;
        }

        public string GroupName(string group_id)
        {
            throw new NotImplementedException("groupName");
        }

        public string Serialise(ConfigVariable var)
        {
            return null;
        }

        public ConfigVariable Deserialise(string txt)
        {
            return null;
        }

        public ConfigIdCodeFormat[] GetAvailableFormats()
        {
            return new ConfigIdCodeFormat[] { 
                PredefinedConfigs._iso_time() 
            };
        }

        /// <summary>
        /// Acts only on factory defaults, by sending +Default. The reply is not checked and true is
        /// returned either way. Every other format returns false.
        /// </summary>
        public bool ApplyFormat(ConfigIdCodeFormat id)
        {
            if (id == PredefinedConfigs.FactoryDefaults())
            {
                _connection.Command("+Default\r", 1500, out string _);
                return true;
            }
            else // setting a custom format does not work.. there are no variables assigned to any of the parameters that it appears to set.
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Updatables()
        /// </summary>
        /// <returns></returns>
        public override IReaderReprogram[] Updateables()
        {
            // Firmware update is offered only over the USB connection type.
            if (_connection is ValbelioAFX100USB)
            {
                return new IReaderReprogram[] { new ValbelioAFX100SWUpdate(this) };
            }
            else
            {
                return new IReaderReprogram[0];
            }
        }

        /// <summary>
        /// Sends the bootloader command without waiting for or checking a reply.
        /// </summary>
        public void EnterBootloader()
        {
            _connection.Send(">Boot\r");
        }
    }


    /// <summary>
    /// A configuration variable whose name, type, range and options come from a fixed table keyed
    /// by variable ID.
    /// </summary>
    public class AFX100ConfigVariable : ConfigVariable
    {
        /// <summary>
        /// Each option array is indexed by the number the reader stores, so entry i becomes option
        /// key i.
        /// </summary>
        protected static readonly string[] languages = { "English", "Français", "Espanõl", "Português" };
        protected static readonly string[] keypad = { "Right-handed", "Left-handed" };
        protected static readonly string[] temperature_unit = { "°F", "°C" };
        protected static readonly string[] id_code_format = { 
            "ISO 24631-6 with timestamp", 
            "ISO 24631-6 without timestamp", 
            "15 Digits", 
        };

        protected struct VarInfo
        {
            public int varId;
            public string name;
            public ConfigVariableType type;
            public long min;
            public long max;
            public string[] options;
        }

        /// <summary>
        /// Variable 203 is in this table but not in basic_var_ids, so GetVariables never reads it.
        /// </summary>
        protected static readonly List<VarInfo> AFX100_VAR_LIST = new List<VarInfo>()
        {
            new VarInfo() { varId = 4, name = "Buzzer", type = ConfigVariableType.Boolean, min = 0, max = 1 },
            new VarInfo() { varId = 200, name = "Vibrator", type = ConfigVariableType.Boolean, min = 0, max = 1 },
            new VarInfo() { varId = 201, name = "Keypad", type = ConfigVariableType.Enumerate, min = 0, max = 1, options = keypad },
            new VarInfo() { varId = 202, name = "Language", type = ConfigVariableType.Enumerate, min = 0, max = 3, options = languages },
            new VarInfo() { varId = 203, name = "Wireless Sync", type = ConfigVariableType.Boolean, min = 0, max = 1 },
            new VarInfo() { varId = 204, name = "ID Code Format", type = ConfigVariableType.Enumerate, min = 0, max = 2, options = id_code_format },
            new VarInfo() { varId = 205, name = "Temperature Transmission", type = ConfigVariableType.Boolean, min = 0, max = 1 },
            new VarInfo() { varId = 206, name = "Temperature Unit", type = ConfigVariableType.Enumerate, min = 0, max = 1, options = temperature_unit }
        };

        protected string _location;
        public string Location { get { return _location; } }

        /// <summary>
        /// var must be one of the table's IDs, because the row is taken by the index FindIndex
        /// returns. _oldvalue starts out equal to _value.
        /// </summary>
        public AFX100ConfigVariable(int var, string value)
        {
            int index = AFX100_VAR_LIST.FindIndex(n => n.varId == var);
            VarInfo tmp = AFX100_VAR_LIST[index];

            _id = var;
            _location = string.Empty;
            _group = string.Empty;

            _type = tmp.type;
            _min = tmp.min;
            _max = tmp.max;
            _name = tmp.name;

            _oldvalue = _value = value;

            if (_type == ConfigVariableType.Enumerate)
            {
                _options = new Dictionary<int, string>();
                for (int i = 0; i < tmp.options.Length; i++)
                    AddOption(i, tmp.options[i]);

                // For variable 202, a raw value of 2 becomes '2 (Português)'. A value that already
                // contains both parentheses is kept as given, and a non-numeric one makes
                // int.Parse throw.
                if (!value.Contains("(") || !value.Contains(")"))
                {
                    int idx = int.Parse(value);
                    _oldvalue = _value = value + " (" + _options[idx] + ")";
                }
            }
        }

        public AFX100ConfigVariable(AFX100ConfigVariable src)
        {
            _group = src._group;
            _id = src._id;
            _location = src._location;
            _max = src._max;
            _min = src._min;
            _name = src._name;
            _oldvalue = src._oldvalue;
            _options = src.Options;
            _type = src._type;
            _value = src._value;
        }

        /// <summary>
        /// Copy an AFX100ConfigVariable, setting its group
        /// </summary>
        /// <param name="src"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        public static AFX100ConfigVariable CopyToGroup(AFX100ConfigVariable src, string group)
        {
            // Only the copy's group changes. src keeps its own group.
            AFX100ConfigVariable var = new AFX100ConfigVariable(src);
            var._group = group;
            return var;
        }

        /// <summary>
        /// Does nothing for non-enumerated variables. An index that is already present keeps its
        /// first label.
        /// </summary>
        public void AddOption(int Index, string Option)
        {
            if (_type == ConfigVariableType.Enumerate)
            {
                if (!_options.ContainsKey(Index))
                {
                    _options.Add(Index, Option);
                }
            }
        }
    }
}

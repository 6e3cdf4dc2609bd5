/*
 * Implements the text command protocol for one family of tag readers on top of DorlaviaProtocol.
 * Each operation sends a command ending in a carriage return through _connection.Command and
 * judges the trimmed reply, usually by an OK marker or an OK(value) wrapper. Identity properties
 * read cached reader-information values. Configuration goes through the shared vars list, which
 * GetVariables fills and reshapes and which SetLanguage and GetBasicVariables load on demand.
 * Preset ID formats are applied by pairing a format_vars entry with one of the var_ids arrays and
 * writing each variable in turn. In listing, deleting and clock calls a transport failure calls
 * connection_error before the call fails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using GarlaFen;
using GarlaFen.Localization;
using HidBootloader;

namespace GarlaFen
{
    public abstract class ValbelioRS4x0 : DorlaviaProtocol, IReaderClock, IReaderProfiles, IReaderDeleteFile,
        IDataEntryList, ISessionNames, IReaderLocalizable
    {
        
        /// <summary>
        /// Variable IDs that GetBasicVariables copies into the reader settings group; a variable in
        /// neither this list nor bluetooth_var_ids is left out of the basic view.
        /// </summary>
        private readonly List<int> basic_var_ids = new List<int>(new int[] { 1, 329, 336, 332, 333, 306 });
        /// <summary>
        /// Variable IDs that GetBasicVariables copies into the Bluetooth settings group instead.
        /// </summary>
        private readonly List<int> bluetooth_var_ids = new List<int>(new int[] { 303, 309, 335, 330, 331 });

        /// <summary>
        /// Each concrete model supplies the identity strings its units answer to the id command;
        /// test_connection accepts a reader only when its trimmed reply equals one of them exactly.
        /// </summary>
        protected abstract string[] UnitIds();
        /// <summary>
        /// Probes a connection by sending id with a 1000 ms timeout; a send failure and an unlisted
        /// reply both yield false, so a reader of another model is rejected before any other
        /// command is sent.
        /// </summary>
        protected override bool test_connection(ReaderConnection connection)
        {
            string str;
            if (!connection.Command("id\r", 1000, out str, 50))
                return false;
            return new List<string>(UnitIds()).Contains(str.Trim());
        }

        /// <summary>
        /// These identity values are looked up by key in the cached reader-information table, so
        /// they reflect the last refresh rather than a fresh query.
        /// </summary>
        public override string DeviceID => cached_ri_value("Serial");
        public override string DeviceName => cached_ri_value("Model");
        public override string SoftwareVersion => cached_ri_value("FW version");
        public override string BluetoothVersion
        {
            get
            {
                // Only the first six characters of the cached value are kept; an empty or missing
                // value gives an empty string instead, and a shorter one is returned as is.
                string version = cached_ri_value("BT FW");
                return string.IsNullOrEmpty(version) ? string.Empty : (version.Length < 6 ? version : version.Substring(0, 6));
            }
        }
        public override string BluetoothHardware
        {
            get
            {
                string hardware = cached_ri_value("BT HW");
                return string.IsNullOrEmpty(hardware) ? string.Empty : hardware;
            }
        }
        public override string MemoryLevel => cached_ri_value("Used memory");

        public override bool GetAuth()
        {
            return true;
        }

        /// <summary>
        /// Asks for the open session and unwraps an OK(...) reply, so OK(12) gives 12; any other
        /// reply or a send failure gives null.
        /// </summary>
        public override object CurrentFileID()
        {
            string rx;
            if (!_connection.Command("get_current\r", 500, out rx)) return null;
            rx = rx.Trim();
            if (rx.StartsWith("OK(") && rx.EndsWith(")")) return rx.Substring(3, rx.Length - 4);
            return null;
        }

        /// <summary>
        /// Lists the stored sessions. Returns null without a connection, and throws after calling
        /// connection_error when the command fails or the reply does not end with OK.
        /// </summary>
        public override ReaderFile[] GetFileList()
        {
            if (_connection == null) return null;
            string rx;
            if (!_connection.Command("read_headers_date\r", 2000, out rx))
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

            // Drops the trailing OK so that only the session lines remain, one per carriage
            // return.
            rx = rx.Remove(rx.Length - 2).Trim();
            List<ReaderFile> rArray = new List<ReaderFile>();
            string[] sessions = rx.Split('\r');
            foreach (string s in sessions)
            {
                // Each line is comma separated: ID at index 0, size at 2, quoted name at 3,
                // timestamp at 5 and any user fields from 6 on; lines with fewer than six columns
                // are skipped.
                string[] parts = s.Trim().Split(',');
                if (parts.Length < 6) continue;
                DateTime d;
                try
                {
                    // The timestamp is read as ten digits, yyMMddHHmm, with the century fixed at
                    // 20; seconds are always zero.
                    d = new DateTime(
                        int.Parse("20" + parts[5].Substring(0, 2)), // Year
                        int.Parse(parts[5].Substring(2, 2)), // Month
                        int.Parse(parts[5].Substring(4, 2)), // Day
                        int.Parse(parts[5].Substring(6, 2)), // Hour
                        int.Parse(parts[5].Substring(8, 2)), // Minute
                        0); // Second
                }
                catch
                {
                    // A timestamp that is too short or not numeric falls back to the current time,
                    // so the session is still listed.
                    d = DateTime.Now;
                }

                // Drops the first and last character, which are the quotes around the name.
                string name = parts[3].Substring(1, parts[3].Length - 2);
                int size = int.Parse(parts[2]);

                // Always four slots, and unused slots stay empty strings. Each extra column is
                // unquoted and cut to three characters, so a field ABCD becomes ABC.
                string[] fields = { "", "", "", "" };
                for (int i = 0, count = parts.Length - 6; i < count; i++)
                {
                    fields[i] = parts[6 + i];
                    fields[i] = fields[i].Trim('\"');
                    if (fields[i].Length > 3) fields[i] = fields[i].Remove(3);
                }

                rArray.Add(new ReaderFile(name, parts[0].Trim(), d, size, fields));
            }

            // The file cache is cleared only after a complete parse, since every earlier exit
            // throws or returns first.
            file_cache.Clear();
            return rArray.ToArray();
        }

        /// <summary>
        /// Deletes one session by ID. A send failure calls connection_error; otherwise success
        /// means the trimmed reply starts with OK.
        /// </summary>
        public bool DeleteFile(ReaderFile file)
        {
            string rx;
            var tx = new StringBuilder("clear_session ");
            tx.Append(file.ID);
            tx.Append("\r");
            if (!_connection.Command(tx.ToString(), 500, out rx))
            {
                connection_error();
                return false;
            }

            rx = rx.Trim();
            return rx.StartsWith("OK");
        }

        public override bool ClearMemory()
        {
            string rx;
            // Erasing every session uses a two-minute timeout, far longer than the single delete.
            if (!_connection.Command("clear_session all\r", 120000, out rx))
            {
                connection_error();
                return false;
            }

            rx = rx.Trim();
            return rx.StartsWith("OK");
        }

        public override int UploadUserfieldsMax => 3;

        public override int UploadFilenameMaxLength => 12;

        public override bool CanCompareSessions => true;

        /*
         * Writes the session header and simultaneously creates a new open session.
         * Returns: The header ID if successful
         * Exceptions thrown on error.
         */
        protected override string write_session_header(string SessionName, string[] Fields)
        {
            // The session name goes between quotes as given, and each field is forced to exactly
            // three characters, so name S1 with fields AB and WXYZ sends write_header 0,"S1","AB
            // ","WXY" followed by a carriage return.
            var tx = "write_header 0,\"" + SessionName + "\"";
            for (int i = 0; Fields != null && i < Fields.Length; i++)
            {
                var f = Fields[i];
                if (f.Length > 3) f = f.Substring(0, 3);
                else if (f.Length < 3) f = f.PadRight(3, ' ');
                tx += ",";
                tx += ("\"" + f + "\"");
            }

            string rx;
            if (!_connection.Command(tx + "\r", 1000, out rx, 400)) throw new Exception("write_header command failed");
            rx = rx.Trim();
            Console.WriteLine("xCreateHeader result is " + rx);
            // The reply must be OK(id); the text between the parentheses is the new header ID, and
            // any other reply throws.
            if (rx.StartsWith("OK(") && rx.EndsWith(")")) return rx.Substring(3, rx.Length - 4);
            throw new Exception("write_header response error");
        }

        public override bool CompareSession(object file_id, CompareAction alert)
        {
            // The reader immediately goes into compare mode when this command is issued.

            string rx;
            // file_id is cast to string, so it must be the string ID form that CurrentFileID or
            // write_session_header return; another type makes the cast throw.
            if (!_connection.Command("open_compare " + (string)file_id + "\r", 500, out rx)) return false;
            if (!rx.Trim().StartsWith("OK")) return false;
            // Once compare mode is open, variable 312 is written with the alert value plus one, so
            // an alert whose value is 0 is written as 1. If either step fails the method returns
            // false without calling connection_error.
            if (!_connection.Command("vw 312 " + ((int)alert + 1) + "\r", 500, out rx)) return false;
            if (!rx.Trim().StartsWith("OK")) return false;
            return true;
        }

        /// <summary>
        /// Reads the date and the time with two separate commands. The date reply is parsed as
        /// yyMMdd and the time reply as HHmmss, with the century fixed at 20. dt is assigned only
        /// after every part parses, and non-numeric digits make int.Parse throw.
        /// </summary>
        public virtual bool GetClock(ref DateTime dt)
        {
            string strDate;
            if (!_connection.Command("get_date\r", 1000, out strDate))
            {
                connection_error();
                return false;
            }

            string strTime;
            if (!_connection.Command("get_time\r", 1000, out strTime))
            {
                connection_error();
                return false;
            }

            strDate = strDate.Trim();
            // A date reply that is too short returns false without calling connection_error,
            // because the transport itself worked.
            if (strDate.Length < 6) return false;
            strTime = strTime.Trim();
            if (strTime.Length < 6) return false;
            dt = new DateTime(
                int.Parse("20"+strDate.Substring(0, 2)), // Year
                int.Parse(strDate.Substring(2, 2)), // Month
                int.Parse(strDate.Substring(4, 2)), // Day
                int.Parse(strTime.Substring(0, 2)), // Hour
                int.Parse(strTime.Substring(2, 2)), // Minute
                int.Parse(strTime.Substring(4, 2)) // Second
            );
            return true;
        }

        /*
         * Dynamically changes which date/time commands are used based off the model of the reader.
         * Nano Readers need a different date/time format.
         */
        public virtual bool SetClock(DateTime dt)
        {
            // Refreshes the reader-information values first because the command set depends on the
            // Model entry; if that entry is missing the model stays empty and the default commands
            // are used.
            refresh_ri_values(60, 250); // Get the RiValues because we need the Model
            string rx;
            string strModel = "";
            string modelKey = "Model";
            if (ri_values.ContainsKey(modelKey))
            {
                strModel = ri_values[modelKey];
            }

            // If the Reader is an AWL200, use the following command
            if (strModel == "AWL200")
            {
                // This model takes one bracketed command with pipe-separated two-digit fields and
                // no carriage return; any reply containing OK counts as success.
                string strDateTime = dt.ToString("yy|MM|dd|HH|mm|ss");
                if (!_connection.Command("[XSCLOCK|" + strDateTime + "]", 2000, out rx) || !rx.Contains("OK"))
                {
                    connection_error();
                    return false;
                }

                return true;
            }

            // If the reader was not the AWL200, use the following commands
            string strDate = dt.ToString("yyMMdd");
            string strTime = dt.ToString("HHmmss");
            if (!_connection.Command("set_date " + strDate + "\r", 500, out rx) || !rx.Contains("OK"))
            {
                connection_error();
                return false;
            }

            if (!_connection.Command("set_time " + strTime + "\r", 500, out rx) || !rx.Contains("OK"))
            {
                connection_error();
                return false;
            }

            return true;
        }

        public String GetLanguage()
        {
            string configVar;
            string language;
            // Variable 300 is read as the language setting; a failed read returns an empty string
            // rather than a language code.
            if (!GetVariable(300, out configVar))
            {
                return string.Empty;
            }

            // The reply is lowercased and matched by substring, so a reply containing (EN in any
            // case maps to en; a reply matching none of the patterns also falls back to en.
            configVar = configVar.ToLower();
            if (configVar.Contains("(en"))
            {
                language = "en";
            }
            else if (configVar.Contains("(fr"))
            {
                language = "fr";
            }
            else if (configVar.Contains("(es"))
            {
                language = "es";
            }
            else if (configVar.Contains("por"))
            {
                language = "pt";
            }
            else
            {
                language = "en";
            }

            return language;
        }

        /// <summary>
        /// Writes only when the requested code differs from what GetLanguage reports, and loads the
        /// variable list first if it is empty.
        /// </summary>
        public void SetLanguage(String language)
        {
            ConfigVariable configVar = null;
            if (GetLanguage() == language) return;

            if (vars == null || vars.Count < 1)
            {
                GetVariables();
            }

            // When the reader exposes no variable 300, the call does nothing.
            if (vars.Find(n => (int)n.ID == 300) != null)
            {
                configVar = vars.Find(n => (int)n.ID == 300);
            }
            else
            {
                return;
            }

            // Each supported code maps to the numeric value written to variable 300; any other
            // code leaves the value unchanged, yet SetVariable is still called.
            switch (language)
            {
                case "en":
                    configVar.Value = "1";
                    break;
                case "fr":
                    configVar.Value = "2";
                    break;
                case "es":
                    configVar.Value = "3";
                    break;
                case "pt":
                    configVar.Value = "4";
                    break;
            }

            SetVariable(configVar);
        }

        
        /*
         * Example of result of a read_profiles
         * 0,"Profile_1"
         * 1,"Profile_2"
         */
        public string[] GetProfileList()
        {
            string rx;
            if (!_connection.Command("read_profiles\r", 500, out rx))
            {
                connection_error();
                throw new Exception("sending command failed");
            }

            rx = rx.Trim();
            if (!rx.EndsWith("OK"))
            {
                connection_error();
                throw new Exception("Error in command read_profiles");
            }

            rx = rx.Remove(rx.Length - 2).Trim();
            // An empty list gives null rather than an empty array; otherwise each line is returned
            // raw in the index,"name" form, quotes included.
            if (rx == "") return null;
            string[] profiles = rx.Split('\r');
            return profiles;
        }

        /// <summary>
        /// idx is sent unquoted, like the index column from GetProfileList, whereas SaveProfile
        /// quotes its name.
        /// </summary>
        public bool LoadProfile(string idx)
        {
            string rx;
            if (!_connection.Command("open_profile " + idx + "\r", 500, out rx)) return false;
            if (rx.Contains("OK")) return true;
            if (rx.StartsWith("open_profile")) return true; // Gives no answer if successful
            return false;
        }

        public bool SaveProfile(string p_name)
        {
            string rx;
            string command = "save_profile";
            // An empty name sends the bare save_profile command; otherwise the name is sent in
            // quotes.
            if (p_name.Length > 0)
                command +=  " \"" + p_name + "\"";
            command += "\r";
            if (!_connection.Command(command, 500, out rx)) return false;
            return rx.Contains("OK");
        }

        public bool DeleteProfile(string name)
        {
            string rx;
            // The name is sent without quotes, unlike in SaveProfile; true only when the reply
            // contains OK.
            if (!_connection.Command("clear_profile " + name + "\r", 500, out rx)) return false;
            return rx.Contains("OK");
        }

        protected override string dorlavia_upload_timestamp_format(DateTime dt)
        {
            // Twelve digits, yyMMddHHmmss, the same field order the clock commands use.
            return dt.ToString("yyMMddHHmmss");
        }

        public override IList<ConfigVariable> GetVariables()
        {
            // Fills vars through the base class, then reshapes the Bluetooth address entry if it
            // arrived as a byte array.
            base.GetVariables();
            // Reformat the Mac ID
            for (int i = 0; i < vars.Count; i++)
            {
                DorlaviaConfigVariable var = (DorlaviaConfigVariable) vars[i];
                if ((int)var.ID != (int)ConfigVariableID.RS300_BTAddress || var.Type != ConfigVariableType.ByteArray)
                    continue;

                string mac = "";
                // Inserts a colon before every even position after the first, so twelve characters
                // become six pairs separated by colons.
                for (int j = 0; j < vars[i].Value.Length; j++)
                {
                    if (j > 0 && j % 2 == 0)
                    {
                        mac += ":";
                    }

                    mac += vars[i].Value[j].ToString();
                }

                // The entry is replaced by a copy typed as MACAddress that holds the text form;
                // only the first matching entry is converted.
                var newMac = new ValbelioConfigVariable(var, ConfigVariableType.MACAddress);
                vars[i] = newMac;
                vars[i].Value = mac;
                break;
            }

            return vars;
        }

        public override IList<ConfigVariable> GetBasicVariables()
        {
            // Loads the variable list on first use, so callers need not call GetVariables first.
            if (vars == null || vars.Count < 1)
            {
                GetVariables();
            }

            var toUse = new List<ConfigVariable>();
            // The output keeps the order of vars, not the order of the ID lists; each kept
            // variable is passed through CopyToGroup with its group title.
            foreach (DorlaviaConfigVariable var in vars)
            {
                if (basic_var_ids.Contains((int) var.ID))
                {
                    toUse.Add(DorlaviaConfigVariable.CopyToGroup(var, Translations.LPR_Group_Reader_Settings));
                }
                else if (bluetooth_var_ids.Contains((int) var.ID))
                {
                    toUse.Add(DorlaviaConfigVariable.CopyToGroup(var, Translations.LPR_Group_Bluetooth_Settings));
                }
            }

            return toUse;
        }

        /// <summary>
        /// Pairs a preset ID format with the values to write: var_index selects var_ids0 to
        /// var_ids3, and var_values gives one value per ID in the same order.
        /// </summary>
        internal class DorlaviaPredefinedConfigVars
        {
            public ConfigIdCodeFormat format;
            public int var_index;
            public string[] var_values;
        }

        // Corresponds with DorlaviaPredefinedConfigVars.var_index
        static int[] var_ids0 = new int[]
        {
            (int) ConfigVariableID.RS300_ID_Construct,
            (int) ConfigVariableID.RS300_extract_read_only,
            (int) ConfigVariableID.RS300_retag,
            (int) ConfigVariableID.RS300_aux,
            (int) ConfigVariableID.RS300_aux_ISO_CC,
            (int) ConfigVariableID.RS300_aux_pos_code,
            (int) ConfigVariableID.RS300_aux_prepend_len,
            (int) ConfigVariableID.RS300_aux_strip_len,
            (int) ConfigVariableID.RS300_aux_prepend_cfg,
            (int) ConfigVariableID.RS300_aux_hex_or_dec,
            (int) ConfigVariableID.RS300_rdrep,
            (int) ConfigVariableID.RS300_clock_display,
            (int) ConfigVariableID.RS300_retag_data_type,
            (int) ConfigVariableID.RS300_reserved_1,
        };

        /// <summary>
        /// Used by var_index 1: only the operating mode, the two PAN variables and the Bluetooth
        /// PIN, four in all.
        /// </summary>
        static int[] var_ids1 = new int[]
        {
            (int) ConfigVariableID.RS300_LPR_operating_mode,
            (int) ConfigVariableID.RS300_PAN_ID,
            (int) ConfigVariableID.RS300_PAN_role,
            (int) ConfigVariableID.bluetooth_secpincode,
        };

        /// <summary>
        /// Used by var_index 2: the mode and PAN variables, followed by the var_ids0 variables
        /// without the retag data type, sixteen in all.
        /// </summary>
        static int[] var_ids2 = new int[]
        {
            (int) ConfigVariableID.RS300_LPR_operating_mode,
            (int) ConfigVariableID.RS300_PAN_ID,
            (int) ConfigVariableID.RS300_PAN_role,
            (int) ConfigVariableID.RS300_ID_Construct,
            (int) ConfigVariableID.RS300_extract_read_only,
            (int) ConfigVariableID.RS300_retag,
            (int) ConfigVariableID.RS300_aux,
            (int) ConfigVariableID.RS300_aux_ISO_CC,
            (int) ConfigVariableID.RS300_aux_pos_code,
            (int) ConfigVariableID.RS300_aux_prepend_len,
            (int) ConfigVariableID.RS300_aux_strip_len,
            (int) ConfigVariableID.RS300_aux_prepend_cfg,
            (int) ConfigVariableID.RS300_aux_hex_or_dec,
            (int) ConfigVariableID.RS300_rdrep,
            (int) ConfigVariableID.RS300_clock_display,
            (int) ConfigVariableID.RS300_reserved_1,
        };

        /// <summary>
        /// Used by var_index 3: the same as var_ids2 with the Bluetooth PIN inserted second,
        /// seventeen in all.
        /// </summary>
        static int[] var_ids3 = new int[]
        {
            (int) ConfigVariableID.RS300_LPR_operating_mode,
            (int) ConfigVariableID.bluetooth_secpincode,
            (int) ConfigVariableID.RS300_PAN_ID,
            (int) ConfigVariableID.RS300_PAN_role,
            (int) ConfigVariableID.RS300_ID_Construct,
            (int) ConfigVariableID.RS300_extract_read_only,
            (int) ConfigVariableID.RS300_retag,
            (int) ConfigVariableID.RS300_aux,
            (int) ConfigVariableID.RS300_aux_ISO_CC,
            (int) ConfigVariableID.RS300_aux_pos_code,
            (int) ConfigVariableID.RS300_aux_prepend_len,
            (int) ConfigVariableID.RS300_aux_strip_len,
            (int) ConfigVariableID.RS300_aux_prepend_cfg,
            (int) ConfigVariableID.RS300_aux_hex_or_dec,
            (int) ConfigVariableID.RS300_rdrep,
            (int) ConfigVariableID.RS300_clock_display,
            (int) ConfigVariableID.RS300_reserved_1,
        };

        /// <summary>
        /// Each entry's var_values must have exactly as many items as its selected ID array, in the
        /// same order, or ApplyFormat rejects it; the values are sent verbatim, including any text
        /// in parentheses after the number.
        /// </summary>
        static DorlaviaPredefinedConfigVars[] format_vars = new DorlaviaPredefinedConfigVars[]
        {
            new DorlaviaPredefinedConfigVars()
            {
                // The first six presets use var_ids0, so each lists fourteen values, ending with
                // the retag data type and reserved_1.
                format = PredefinedConfigs._15digit(),
                var_index = 0,
                var_values = new string[]
                {
                    "0",
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "5 (None)",
                    "3 (None)",
                    "0",
                    "0",
                    "0",
                    "0",
                    "1",
                    "2 (Numeric)",
                    "5 (None)",
                    "2 (Retagging/User Code/Reserved)",
                    "1"
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._16digit(),
                var_index = 0,
                var_values = new string[]
                {
                    "0",
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "5 (None)",
                    "3 (None)",
                    "0",
                    "0",
                    "0",
                    "0",
                    "1",
                    "2 (Numeric)",
                    "4 (Space)",
                    "2 (Retagging/User Code/Reserved)",
                    "1"
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._iso_time(),
                var_index = 0,
                var_values = new string[]
                {
                    "1", // RS300_ID_Construct
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "7 (STX)",
                    "4 (Numeric)",
                    "1",
                    "1", // Prepend
                    "1", // Strip
                    "1", // aux_prepend_cfg
                    "1",
                    "2 (Numeric)",
                    "5 (None)",
                    "2 (Retagging/User Code/Reserved)",
                    "1"
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._iso_notime(),
                var_index = 0,
                var_values = new string[]
                {
                    "0", // RS300_ID_Construct
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "7 (STX)",
                    "4 (Numeric)",
                    "1",
                    "1", // Prepend
                    "1", // Strip
                    "1", // aux_prepend_cfg
                    "1",
                    "2 (Numeric)",
                    "5 (None)",
                    "2 (Retagging/User Code/Reserved)",
                    "1"
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._rs3x0_default(),
                var_index = 0,
                var_values = new string[]
                {
                    "0",
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "2 (L)",
                    "2 (Tiris)",
                    "0",
                    "0",
                    "0",
                    "0",
                    "1",
                    "1 (ISO3166  Alphanumeric)",
                    "4 (Space)",
                    "2 (Retagging/User Code/Reserved)",
                    "1"
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._country_uruguay(),
                var_index = 0,
                var_values = new string[]
                {
                    "0",
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "1 (#)",
                    "3 (None)",
                    "0",
                    "0",
                    "0",
                    "0",
                    "1",
                    "2 (Numeric)",
                    "5 (None)",
                    "2 (Retagging/User Code/Reserved)",
                    "1"
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._computer(),
                var_index = 1,
                var_values = new string[]
                {
                    "1",
                    "0",
                    "1 (Slave)",
                    "\"1234\""
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._tru_test15(),
                var_index = 2,
                var_values = new string[]
                {
                    "1",
                    "0",
                    "2",
                    "0",
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "5 (None)",
                    "3 (None)",
                    "0",
                    "0",
                    "0",
                    "0",
                    "1",
                    "2 (Numeric)",
                    "5 (None)",
                    "1"
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._tru_test16(),
                var_index = 2,
                var_values = new string[]
                {
                    "1",
                    "0",
                    "2",
                    "0",
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "5 (None)",
                    "3 (None)",
                    "0",
                    "0",
                    "0",
                    "0",
                    "1",
                    "2 (Numeric)",
                    "4 (Space)",
                    "1"
                }
            },
            new DorlaviaPredefinedConfigVars()
            {
                format = PredefinedConfigs._zebra_printer(),
                var_index = 3,
                var_values = new string[]
                {
                    "1",
                    "\"1234\"",
                    "0",
                    "2",
                    "0",
                    "1 (Formatted)",
                    "1 (Decimal)",
                    "5 (None)",
                    "3 (None)",
                    "0",
                    "0",
                    "0",
                    "0",
                    "1",
                    "2 (Numeric)",
                    "4 (Space)",
                    "1"
                }
            },
        };

        /// <summary>
        /// Lists the formats offered to the user. ApplyFormat handles factory defaults itself and
        /// looks the others up in format_vars, returning false for any format that has no entry
        /// there.
        /// </summary>
        public override ConfigIdCodeFormat[] GetAvailableFormats()
        {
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
                PredefinedConfigs._country_us()
            };
        }

        public override bool ApplyFormat(ConfigIdCodeFormat id)
        {
            string rx;

            // Factory defaults send load_defaults and report success whatever the reply.
            if (id == PredefinedConfigs.FactoryDefaults())
            {
                _connection.Command("load_defaults\r", 1000, out rx);
                return true;
            }

            DorlaviaPredefinedConfigVars config = null;
            foreach (var fmt in format_vars)
            {
                // The first format_vars entry equal to id is used.
                if (fmt.format != id) continue;
                config = fmt;
                break;
            }

            if (config == null) return false;

            string tx = "";
            int i = 0;

            int[] varIds = var_ids0;
            if (config.var_index == 1)
                varIds = var_ids1;
            else if (config.var_index == 2)
                varIds = var_ids2;
            else if (config.var_index == 3)
                varIds = var_ids3;

            // If the numbers of IDs and values differ, the preset is rejected before anything is
            // written.
            if (varIds.Length != config.var_values.Length) return false;
            foreach (int id1 in varIds)
            {
                tx = "vw ";
                // Each variable is sent as vw, its ID and its value, so the first entry of the
                // var_index 1 preset sends vw, the mode ID and 1. The loop stops at the first
                // write whose reply lacks OK, and earlier writes stay in place.
                tx += varIds[i] + " " + config.var_values[i] + char.ConvertFromUtf32(13);
                if (!_connection.Command(tx, 1500, out rx, 500)) return false;
                rx = rx.Trim();
                if (!rx.Contains("OK")) return false;
                i++;
            }

            return true;
        }
        
        /// <summary>
        /// Offers two maintenance tasks: formatting the reader's file system with fsh_format, and
        /// showing reader information.
        /// </summary>
        public override ReaderProtocol.Task[] ReaderTasks()
        {
            return new ReaderProtocol.Task[]
            {
                new ReaderProtocol.ActionTask(
                    () => format_filesystem("fsh_format\r"), Translations.Format_File_System,
                    Translations.RS4x_maintenance_formatting_msg),
                new ReaderProtocol.InformationTask(get_reader_info, Translations.Reader_Information, "")
            };
        }

        /*
         * Functions for Data Entry Lists
         */
        /*
         * Example of response of a read_de_headers:
         * 0," Farm Lists","FLS",0
         * 1,"Workplace Lists","WKL",0
         * 2," Location Lists","LCL",0
         * 3," Calf Building","CFB",0
         * 4,"Treatment Lists","T1L",0
         * 5,"Withdrawal Lists","WTL",0
         * 6,"Disease Lists","DSL",0
         * OK
         */
        public List<DataEntryList> GetDataEntryListHeaders()
        {
            // Returns a list of headers for the Data Entry Lists
            List<DataEntryList> mylist = new List<DataEntryList>();
            DataEntryList newElem;
            string rx;

            // Get the data entry list headers from the reader
            if (!_connection.Command("read_de_headers\r", 2000, out rx)) return null;
            // The reply is split into non-empty lines; one line must be exactly OK, and it is
            // removed, or the result is null.
            List<string> dataEntryLists = new List<string>(rx.Split(new[] {'\r', '\n'},
                StringSplitOptions.RemoveEmptyEntries));
            if (dataEntryLists.Contains("OK"))
            {
                dataEntryLists.Remove("OK");
            }
            else
            {
                return null;
            }

            // Process the data entry list headers one by one
            foreach (string dataEntryList in dataEntryLists)
            {
                string name, shortName;
                string[] parts = dataEntryList.Split(',');
                // Lines with fewer than four columns are skipped, but an empty name or short name
                // rejects the whole reply with null.
                if (parts.Length < 4) continue;
                // Get the list name
                name = parts[1];
                if (name.Length > 0)
                {
                    // Only the quotes are trimmed, so a leading space inside them, as in the
                    // sample, stays part of the name.
                    name = name.Trim(new char[] {'\"'});
                }
                else
                {
                    return null;
                }

                // Get the short list name
                shortName = parts[2];
                if (shortName.Length > 0)
                {
                    shortName = shortName.Trim(new char[] {'\"'});
                }
                else
                {
                    return null;
                }

                // The index column becomes the list index, and the fourth column gives true only
                // when it is exactly 1; a non-numeric index makes Int32.Parse throw.
                newElem = new DataEntryList(Int32.Parse(parts[0]), name, shortName, parts[3].Equals("1"));
                mylist.Add(newElem);
            }

            return mylist;
        }

        public bool CreateDataEntryList(DataEntryList list)
        {
            // Create the header
            string rx;
            // Creates the header with the name and short name in quotes; a reply without OK
            // returns false before any item is sent.
            if (!_connection.Command(String.Format("create_de_list \"{0}\" \"{1}\"\r",
                    list.Name, list.ShortName), 2000, out rx))
            {
                return false;
            }

            if (rx.IndexOf("OK") < 0)
            {
                return false;
            }

            // Items are added to list.Index one by one and their results are ignored, so true only
            // means the header was created.
            foreach (string dataEntryItems in list.DataEntries)
            {
                AddDataEntryItem(list.Index, dataEntryItems);
            }

            return true;
        }

        // read_de_list 1
        // "item1","item2","item3","item4"
        public List<string> ReadDataEntryList(int liste_index)
        {
            List<string> mylist = new List<string>();

            string rx;
            if (!_connection.Command(String.Format("read_de_list {0}\r", liste_index), 2000, out rx)) return null;
            List<string> dataEntryItems = new List<string>(rx.Split(new[] {'\r', '\n'},
                StringSplitOptions.RemoveEmptyEntries));
            if (dataEntryItems.Contains("OK"))
            {
                dataEntryItems.Remove("OK");
            }
            else
            {
                return null;
            }

            // Only the first line left after removing OK is used. It is split on commas and each
            // item is unquoted, so "a","b" gives a and b. No items give an empty list, and a reply
            // without an OK line gives null.
            if (dataEntryItems.Count > 0)
            {
                mylist.AddRange(dataEntryItems[0].Split(','));
            }

            for (int i = 0; i < mylist.Count; i++)
            {
                mylist[i] = mylist[i].Trim(new char[] {'\"'});
            }

            return mylist;
        }

        public bool AddDataEntryItem(int liste_index, string item)
        {
            string rx;
            // The item is sent in quotes after the list index; true only when the reply contains
            // OK.
            if (!_connection.Command(String.Format("add_de {0} \"{1}\"\r", liste_index, item), 2000, out rx)) return false;
            return rx.Contains("OK");
        }

        public bool ClearDataEntryLists()
        {
            string rx;
            if (!_connection.Command("clear_de_lists\r", 2000, out rx)) return false;
            return rx.Contains("OK");
        }

        /// <summary>
        /// Sends the list numbers separated by spaces, so {0, 2} becomes set_de_list 0 2; an empty
        /// array sends the bare command.
        /// </summary>
        public bool SetActiveDataEntryLists(int[] active_list)
        {
            string rx;
            string command = "set_de_list";
            for (int i = 0; i < active_list.Length; i++)
            {
                command += " " + active_list[i];
            }

            command += "\r";

            if (!_connection.Command(command, 2000, out rx)) return false;
            return rx.Contains("OK");
        }


        /// <summary>
        /// Backed by variable 344. The getter reports true only when the reply contains OK(1) and
        /// false on any send failure; the setter writes 1 or 0 and ignores the reply.
        /// </summary>
        public bool DataEntryEnabled
        {
            get
            {
                string rx;
                if (!_connection.Command("vr 344\r", 2000, out rx)) return false;
                return rx.Contains("OK(1)");
            }

            set
            {
                string rx;
                _connection.Command(String.Format("vw 344 {0}\r", (value ? "1" : "0")), 2000, out rx);
            }
        }
        
        
        /*
         * Below are the functions to obtain the list of session names
         */
        public List<String> GetSessionNames()
        {
            List<String> mylist = new List<String>();

            // Get the session names from the reader
            string rx;
            // Same reply handling as ReadDataEntryList: null without an OK line, otherwise the
            // first remaining line split on commas with quotes trimmed.
            if (!_connection.Command("get_session_names\r", 2000, out rx)) return null;
            List<string> sessionNames = new List<string>(rx.Split(new[] {'\r', '\n'},
                StringSplitOptions.RemoveEmptyEntries));
            if (sessionNames.Contains("OK"))
            {
                sessionNames.Remove("OK");
            }
            else
            {
                return null;
            }

            if (sessionNames.Count > 0)
            {
                mylist.AddRange(sessionNames[0].Split(','));
            }

            for (int i = 0; i < mylist.Count; i++)
            {
                mylist[i] = mylist[i].Trim(new char[] {'\"'});
            }

            return mylist;
        }

        public bool AddSessionName(string item)
        {
            string rx;
            // The name is sent in quotes; true only when the reply contains OK.
            if (!_connection.Command(String.Format("add_session_name \"{0}\"\r", item), 2000, out rx)) return false;
            return rx.Contains("OK");
        }

        public bool ClearSessionNames()
        {
            string rx;
            if (!_connection.Command("clear_session_names\r", 2000, out rx)) return false;
            return rx.Contains("OK");
        }
    }
}

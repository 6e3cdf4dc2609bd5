/*
 * Supports HPR Lite readers on top of ValbelioProtocol, using numbered configuration variables read
 * from the reader. A connection is recognised by sending "+++" and then checking that the "id"
 * reply matches Unit_Ids. Memory level and Bluetooth state come from variables 306 and 303
 * together with text commands. The configuration view translates variable names and option labels
 * and sorts the variables into basic and advanced groups. Only a USB connection offers a firmware
 * updater.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarlaFen;
using GarlaFen.Localization;

namespace GarlaFen
{
    public class HprLite : ValbelioProtocol, IReaderClock, IReaderDeleteFile, IReaderBluetooth, IReaderLocalizable
    {
        public override string ProtocolName => "HPR Lite";
        public override string MemoryLevel
        {
            get
            {
                string available;
                // Uses the cached variable list when it has entries, otherwise reads variable 306
                // from the reader. If the variable is missing either way, an empty string is
                // returned.
                if (vars == null || vars.Count <1 )
                {
                    if (!GetVariable(306, out available))
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    if (vars.Find(n => (int)n.ID == 306) != null)
                    {
                        available = vars.Find(n => (int)n.ID == 306).Value;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
              
                
                // Memory is queried only when the value of 306 contains no "1". The text between
                // the first "(" and ")" of an OK reply is returned, so "OK(37)" gives "37".
                if (!available.Contains("1"))
                {
                    if (!_connection.Command("memory\r", 500, out var response, 250))
                    {
                        connection_error();
                        return string.Empty;
                    }
                    if (response.Contains("OK"))
                    {
                        return response.Substring(response.IndexOf('(') + 1,
                            response.IndexOf(')') - response.IndexOf('(') - 1);
                    }
                }
                return string.Empty;
            }
        }

        public override string[] Unit_Ids => new[] { "UNITID(HPR-Lite)" };

        /// <summary>
        /// IDs shown in the basic group. A variable in neither list is left out of the settings.
        /// </summary>
        private readonly List<int> basic_var_ids = new List<int>(new[] { 1, 4, 303, 306, 338 });

        public override bool BluetoothActive
        {
            get
            {
                // Only a reply containing "OK(1)" counts as active. A failed command reports a
                // connection error and returns false.
                if (!_connection.Command("vr 303\r", 100, out var response, 250))
                {
                    connection_error();
                    return false;
                }
                return response.Contains("OK(1)");
            }
        }

        private readonly List<int> advanced_var_ids = new List<int>(new[] { 92, 313, 342, 331, 309, 335, 330 });

        protected override bool test_connection(ReaderConnection connection)
        {
            string resp;

            if (!connection.Command("+++\r", 100, out resp, 250))
            {
                return false;
            }

            if (!connection.Command("id\r", 500, out resp, 250))
            {
                return false;
            }

            var ids = new List<string>(Unit_Ids);
            // The trimmed "id" reply must equal one of the Unit_Ids entries exactly.
            return (ids.Contains(resp.Trim()));
        }

        /// <summary>
        /// Works on copies, so the cached variables keep their original names and values. Names are
        /// looked up by "HprLite_Config" plus the ID, for example "HprLite_Config306", and fall
        /// back to the reader's own name.
        /// </summary>
        public override IList<ConfigVariable> GetBasicVariables()
        {
            if (vars == null || vars.Count < 1)
            {
                //if no var currently present we get the var list first
                GetVariables();
            }
            var result = new List<ConfigVariable>();
            foreach (DorlaviaConfigVariable var in vars)
            {
                string label;
                var newVar = new DorlaviaConfigVariable( var);
                newVar.Name = (label = TranslationsWrapper.GetLabel("HprLite_Config" + newVar.ID)) != null ? label : var.Name;
                if (var.IsEnumerate)
                {

                    Dictionary<int, string> currentOptions = new Dictionary<int, string>(var.Options);
                    newVar.Options.Clear();
                    foreach (var optionKey in currentOptions)
                    {
                        // Option labels use the key "HprLite_Config<ID>_Option<key>". When the
                        // current value equals an option's original text, the value becomes "key
                        // (label)", so value "On" with option 1 "On" and no translation gives "1
                        // (On)".
                        string optionName = TranslationsWrapper.GetLabel("HprLite_Config" + newVar.ID + "_Option" + optionKey.Key) ??
                                            optionKey.Value;
                        newVar.AddOption(optionKey.Key, optionName);
                        if (newVar.Value.Equals(optionKey.Value))
                        {
                            newVar.Value = optionKey.Key + " (" + optionName + ")";
                        }
                    }
                }
          
                // A variable is added once for each list that contains its ID. The two ID lists
                // share no entries.
                if (basic_var_ids.Contains((int)var.ID))
                {
                    result.Add(DorlaviaConfigVariable.CopyToGroup(newVar, Translations.HprLite_Group_Basic_Settings));
                }

                if (advanced_var_ids.Contains((int)var.ID))
                {
                    result.Add( DorlaviaConfigVariable.CopyToGroup(newVar,Translations.HprLite_Group_Advanced_Settings));
                }
            }
            return result;
        }

        /// <summary>
        /// Only an HprLiteUSB connection gets HprLiteSWUpdate, and every other connection gets an
        /// empty array.
        /// </summary>
        public override IReaderReprogram[] Updateables()
        {
            // Is a writeable Valbelio USB var?
            if (_connection is HprLiteUSB)
            {
                return new IReaderReprogram[] {new HprLiteSWUpdate(this)};
            }
            
            return new IReaderReprogram[] { };
        }
    }
}

/*
 * Adapts the shared reader protocol to one scanner model. It reports memory use and Bluetooth
 * state, returns configuration variables translated and grouped, and offers a firmware update only
 * over USB. MemoryLevel and GetBasicVariables use the variable cache held by the base protocol and
 * load it on first use. The second class ties the shared update logic to this model's bootloader
 * by fixing the USB vendor and product IDs it searches for.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GarlaFen.Localization;

namespace GarlaFen
{
    public class ValbelioGprPlus : ValbelioProtocol, IReaderClock, IReaderDeleteFile, IReaderBluetooth, IReaderLocalizable
    {
        /// <summary>
        /// Variables whose IDs are in neither list are left out of GetBasicVariables. Which list an
        /// ID is in decides the settings group it is placed in.
        /// </summary>
        private readonly List<int> basic_var_ids = new List<int> { 1, 4, 303, 306, 338 }; // Name, Bluetooth,Battery Status, Unit Id,Speed(baud rate)
        private readonly List<int> advanced_var_ids = new List<int> { 92, 313, 342, 331, 309, 335, 330 }; // Mem Warn, Advanced Extended Format Read, ID label, TempSensor,Instruction Set, Smart Charger Mode, Sensor Mode

        #region IReader implemetation

        public override string ProtocolName { get { return "Valbelio GPR+"; } }

        /// <summary>
        /// Takes variable 306 from the cache when the cache is loaded, or reads it from the reader
        /// when it is not. A loaded cache that lacks 306 gives an empty string and no fresh read.
        /// </summary>
        public override string MemoryLevel
        {
            get
            {
                string n306 = string.Empty;

                if (vars == null || vars.Count < 1)
                {
                    if (!GetVariable(306, out n306))
                    {
                        return string.Empty;
                    }
                }
                else if (vars.Find(n => (int)n.ID == 306) != null)
                {
                    n306 = vars.Find(n => (int)n.ID == 306).Value;
                }
                else
                {
                    return string.Empty;
                }

                // The memory query is sent only when the value of 306 contains no '1'. Every other
                // path, including a reply without OK, yields an empty string.
                if (!n306.Contains("1"))
                {
                    if (!_connection.Command("memory\r", 500, out string memlev, 250))
                    {
                        connection_error();
                        return string.Empty;
                    }

                    // Returns the text between the first '(' and the first ')', so a reply of
                    // OK(120/1000) gives 120/1000.
                    if (memlev.Contains("OK"))
                    {
                        // expect OK(used/max)
                        return memlev.Substring(memlev.IndexOf('(') + 1, (memlev.IndexOf(')') - memlev.IndexOf('(')) - 1);
                    }
                }
                return string.Empty;
            }
        }

        public override string[] Unit_Ids { get { return new string[2] { "UNITID(GPR+)", "UNITID(UWSR+)" }; } }
        /// <summary>
        /// True only when reading variable 303 answers OK(1). A failed exchange also calls
        /// connection_error and reports false.
        /// </summary>
        public override bool BluetoothActive
        {
            get
            {
                if (!_connection.Command("vr 303\r", 100, out string battery_status, 250))
                {
                    connection_error();
                    return false;
                }

                if (battery_status.Contains("OK(1)"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        #region Variables

        /// <summary>
        /// Loads the cache if it is empty, then returns translated copies, so the cached originals
        /// keep the reader's own names and values.
        /// </summary>
        public override IList<ConfigVariable> GetBasicVariables()
        {
            if (vars == null || vars.Count < 1)
            {
                GetVariables();
            }

            List<ConfigVariable> ret = new List<ConfigVariable>();

            foreach (DorlaviaConfigVariable var in vars)
            {
                // Add any translations we can
                DorlaviaConfigVariable newvar = new DorlaviaConfigVariable(var);
                // Labels are looked up as GprPlus_Config followed by the ID. A missing translation
                // falls back to the name the reader supplied.
                newvar.Name = TranslationsWrapper.GetLabel("GprPlus_Config" + newvar.ID) ?? var.Name;

                if (var.IsEnumerate)
                {
                    // The options are copied before Clear, so the loop walks the original entries
                    // even if newvar shares its option dictionary with var.
                    Dictionary<int, string> options = new Dictionary<int, string>(var.Options);

                    newvar.Options.Clear();

                    foreach (KeyValuePair<int, string> opt in options)
                    {
                        string name = TranslationsWrapper.GetLabel("GprPlus_Config" + newvar.ID + "_Option" + opt.Key) ?? opt.Value;

                        newvar.AddOption(opt.Key, name);
                        // A value equal to an option's untranslated text becomes the key plus the
                        // translated label. A value matching option 2 is shown as '2 (label)'.
                        if(newvar.Value.Equals(opt.Value))
                        {
                            newvar.Value = opt.Key + " (" + name + ")";
                        }
                    }
                }

                if (basic_var_ids.Contains((int)var.ID))
                {
                    ret.Add((DorlaviaConfigVariable)DorlaviaConfigVariable.CopyToGroup(newvar, Translations.GprPlus_Group_Basic_Settings));
                }
                else if (advanced_var_ids.Contains((int)var.ID))
                {
                    ret.Add((DorlaviaConfigVariable)DorlaviaConfigVariable.CopyToGroup(newvar, Translations.GprPlus_Group_Advanced_Settings));
                }
            }

            return ret;
        }

        #endregion
        
        /// <summary>
        /// Only a USB connection gets an updater. Serial and Bluetooth connections get an empty
        /// array.
        /// </summary>
        public override IReaderReprogram[] Updateables()
        {
            if (_connection is ValbelioGprPlusUSB)
            {
                return new IReaderReprogram[] { new ValbelioGprPlusSWUpdate(this) };
            }
            else
            {
                return new IReaderReprogram[0];
            }
        }
    }

    public class ValbelioGprPlusSWUpdate : ValbelioSWUpdate
    {
        #region Constants
        private const int m_vid = 0x25E5;
        private const int m_pid = 0x0001;
        #endregion

        #region Properties
        public override string FolderName { get { return "GprPlus"; } }
        internal override uint VID { get { return m_vid; } }
        internal override uint PID { get { return m_pid; } }
        #endregion

        #region Constructors
        public ValbelioGprPlusSWUpdate(ValbelioGprPlus unit) : base(unit) { }
        #endregion

        #region Static methods
        /// <summary>
        /// Start re-programming in bootloader mode
        /// </summary>
        /// <param name="filename">The filename</param>
        /// <returns>true on success</returns>
        public static bool ForceReprogram(string filename)
        {
            // Static, so it runs without a reader instance. The dialog is modal and only
            // DialogResult.OK counts as success.
            using (HIDBootLoader.Form1 reprog = new HIDBootLoader.Form1(m_vid, m_pid, true))
            {
                reprog.filename = filename;
                return (reprog.ShowDialog() == DialogResult.OK);
            }
        }

        /// <summary>
        /// Check whether the reader is ready to reprogram
        /// </summary>
        /// <returns>true when the reader reports it is ready to reprogram</returns>
        public static bool ReadyToReprogram()
        {
            // Matches only a HID-class USB device with these vendor and product IDs.
            USB.USBClass.DeviceProperties prop = new USB.USBClass.DeviceProperties();
            return USB.USBClass.GetUSBDevice(m_vid, m_pid, ref prop, false, "HIDClass");
        }
        #endregion
    }
}

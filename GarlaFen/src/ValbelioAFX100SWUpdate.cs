/*
 * Reprograms one scanner model through the HID bootloader. It releases the reader's connection,
 * then runs the bootloader dialog with this model's fixed USB vendor and product IDs, and reports
 * success when the dialog closes with OK. Version queries are passed through to the attached
 * reader. Static helpers reprogram or detect the bootloader without a reader instance.
 */
using System.Collections.Generic;
using HIDBootLoader;

namespace GarlaFen
{
    public class ValbelioAFX100SWUpdate : IReaderReprogram
    {
        #region Constants
        /// <summary>
        /// The bootloader dialog and the presence check both search for these IDs.
        /// </summary>
        private const int VID = 0x04d8;
        private const int PID = 0xfbca;
        #endregion

        #region Data Fields
        private ValbelioAFX100 reader;
        #endregion

        #region Properties
        public string Name { get { return "Firmware"; } }
        public string FolderName { get { return "AFX-100"; } }
        #endregion Properties

        #region constructor
        public ValbelioAFX100SWUpdate(ValbelioAFX100 unit)
        {
            reader = unit;
        }
        #endregion constructor

        /// <summary>
        /// Each version getter forwards to the reader given to the constructor.
        /// </summary>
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
        
        /// <summary>
        /// Compares version strings in nn.nn format (base 10)
        /// </summary>
        /// <returns>VersionStringCompare</returns>
        public IComparer<string> VersionComparer()
        {
            return new VersionStringCompare(0); 
        }

        /// <summary>
        /// Start the reprogram process
        /// </summary>
        /// <param name="filename">The filename of the new firmware</param>
        /// <returns>true on success</returns>
        public bool StartReprogram(string filename)
        {
            // The reader's connection is dropped before the dialog opens. With a null reader this
            // step is skipped.
            if (reader != null)
            {
                reader.Disconnect(false);
            }

            using (HIDBootLoader.Form1 reprog = new HIDBootLoader.Form1(VID, PID, true))
            {
                reprog.filename = filename;
                return (reprog.ShowDialog() == System.Windows.Forms.DialogResult.OK);
            }
        }
        #region Static methods
        /// <summary>
        /// Start re-programming in bootloader mode
        /// </summary>
        /// <param name="filename">The filename</param>
        /// <returns>true on success</returns>
        public static bool ForceReprogram(string filename)
        {
            // Same dialog as StartReprogram, but there is no reader to disconnect.
            using (Form1 reprog = new Form1(VID, PID, true))
            {
                reprog.filename = filename;
                return (reprog.ShowDialog() == System.Windows.Forms.DialogResult.OK);
            }
        }

        /// <summary>
        /// Check whether the reader is ready to reprogram
        /// </summary>
        /// <returns>true when the reader reports it is ready to reprogram</returns>
        public static bool ReadyToReprogram()
        {
            USB.USBClass.DeviceProperties prop = new USB.USBClass.DeviceProperties();
            return USB.USBClass.GetUSBDevice(VID, PID, ref prop, false, "HIDClass");
        }
        #endregion

    }
}

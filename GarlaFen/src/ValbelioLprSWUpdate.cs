/*
 * Runs a firmware update for an LPR reader through the HIDBootLoader form, using one fixed pair of
 * device IDs for both the form and the readiness check. Version queries are forwarded to the
 * wrapped ValbelioLpr. StartReprogram disconnects that reader before the modal form opens, and
 * ForceReprogram opens the same form without a reader instance. Success is reported only when the
 * dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using HIDBootLoader;

namespace GarlaFen
{
    public class ValbelioLprSWUpdate : IReaderReprogram
    {
        const int VID = 0x25e5;
        const int PID = 0x0001;

        private ValbelioLpr reader = null;
        public string Name { get { return "Firmware"; } }
        public string FolderName { get { return "Lpr"; } }

        public ValbelioLprSWUpdate(ValbelioLpr unit)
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
            if (reader != null) reader.Disconnect(false);
            using (var frm = new Form1((int)VID, (int)PID, true) { filename = filename })
                return frm.ShowDialog()==System.Windows.Forms.DialogResult.OK;
        }

        public static bool ForceReprogram(string filename)
        {
            using (var frm = new Form1((int)VID, (int)PID, true) { filename = filename })
                return frm.ShowDialog() == System.Windows.Forms.DialogResult.OK;
        }
        public static bool ReadyToReprogram()
        {
            USB.USBClass.DeviceProperties proper = new USB.USBClass.DeviceProperties();
            // Looks for a HIDClass USB device with the same IDs that the bootloader form is given.
            return USB.USBClass.GetUSBDevice(VID, PID, ref proper, false, "HIDClass");
        }
    }
}

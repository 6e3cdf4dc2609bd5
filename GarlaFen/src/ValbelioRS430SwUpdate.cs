/*
 * Adapts an RS420Plus reader to IReaderReprogram for each of its two boards. One adapter reports
 * the main software version and flashes through ProgramFirmware. The other reports the RF module
 * version and flashes through ProgramRfFirmware. Both take their Bluetooth details from the reader
 * and order versions with VersionStringCompare, while FolderName keeps the two boards' firmware
 * sets apart.
 */
using System.Windows.Forms;
using GarlaFen.Localization;
using System.IO.Ports;
using System.Collections.Generic;
using System.Management;
using HIDBootLoader;

namespace GarlaFen
{
    public class ValbelioRS430SwUpdate : IReaderReprogram
    {
        private readonly ValbelioRS420Plus reader;

        public ValbelioRS430SwUpdate(ValbelioRS420Plus unit)
        {
            reader = unit;
        }

        public string Name => "MainFirmware";
        public string FolderName => "ValbelioRS430Mainboard";

        public  string GetCurrentBtVersion()
        {
            return reader.BluetoothVersion;
        }

        public  string GetCurrentBtHw()
        {
            return reader.BluetoothHardware;
        }

        public string GetCurrentVersion()
        {
            return reader.SoftwareVersion;
        }

        public bool StartReprogram(string filename)
        {
            // Blocks until the external flashing tool finishes, and the firmware file is deleted
            // afterwards.
            return reader.ProgramFirmware(filename);
        }

        public System.Collections.Generic.IComparer<string> VersionComparer()
        {
            return new VersionStringCompare();
        }
    }

    public class ValbelioRS430RfSwUpdate : IReaderReprogram
    {
        private readonly ValbelioRS420Plus reader;

        public string Name => "Firmware";
        public string FolderName => "ValbelioRS430RfBoard";
        public ValbelioRS430RfSwUpdate(ValbelioRS420Plus unit)
        {
            reader = unit;
        }

        public string GetCurrentVersion()
        {
            return reader.RfModuleFirmwareVersion();
        }

        public string GetCurrentBtVersion()
        {
            return reader.BluetoothVersion;
        }

        public string GetCurrentBtHw()
        {
            return reader.BluetoothHardware;
        }

        public System.Collections.Generic.IComparer<string> VersionComparer()
        {
            return new VersionStringCompare();
        }

        public bool StartReprogram(string filename)
        {
            // Blocks until the RF tool exits. The result is also false when the temporary log file
            // cannot be created or the cleanup fails.
            return reader.ProgramRfFirmware(filename);
        }
    }
}

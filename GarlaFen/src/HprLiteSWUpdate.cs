/*
 * Firmware updater for HPR Lite that finds the bootloader as a USB device by fixed vendor and
 * product IDs. ForceReprogram opens the bootloader dialog with the file already set.
 * ReadyToReprogram checks whether a HID-class device with those IDs is present.
 */
using System;
using System.Windows.Forms;
using GarlaFen;
using GarlaFen.Localization;
using HIDBootLoader;
using USB;

namespace GarlaFen
{
    public class HprLiteSWUpdate : ValbelioSWUpdate
    {
        public override string FolderName => "HprLite";
        private const UInt32 m_vid = 0x25E5;
        private const UInt32 m_pid = 0x8139;

        internal override uint VID => m_vid;
        internal override uint PID => m_pid;
        public HprLiteSWUpdate(HprLite unit) : base(unit)
        {
        }

        public static bool ForceReprogram(string filename)
        {
            using (var form = new Form1((int)m_vid, (int)m_pid, true) {filename = filename})
            {
                var f = form.ShowDialog();
                // True only when the dialog closes with OK.
                return f == DialogResult.OK;
            }
        }

        public static bool ReadyToReprogram()
        {
            USBClass.DeviceProperties properties = new USBClass.DeviceProperties();
            var f = USBClass.GetUSBDevice(m_vid, m_pid, ref properties, false, "HIDClass");
            return f;
        }
    }
}

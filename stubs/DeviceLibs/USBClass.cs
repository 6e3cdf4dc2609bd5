/*
 * STAND-IN for the reader maker's USB library (USB.USBClass), which no registry serves. The real
 * one finds an attached USB device by vendor and product ID through the Windows device APIs. This
 * one answers from the USB devices this machine lists under /sys/bus/usb/devices (Linux); where
 * there is no such list it finds none.
 */
using System;
using System.Globalization;
using System.IO;

namespace USB
{
    public class USBClass
    {
        public class DeviceProperties
        {
            public uint VID;
            public uint PID;
            public string DevicePath;
        }

        /// <summary>
        /// True when a device with this vendor and product ID is attached; for "HIDClass" one of
        /// its interfaces must be a HID interface (class 03). Fills p from the device found.
        /// </summary>
        public static bool GetUSBDevice(uint vid, uint pid, ref DeviceProperties p, bool getCOMPort, string deviceClass)
        {
            const string root = "/sys/bus/usb/devices";
            try
            {
                if (!Directory.Exists(root)) return false;
                foreach (string dev in Directory.GetDirectories(root))
                {
                    uint dev_vid, dev_pid;
                    if (!read_hex(Path.Combine(dev, "idVendor"), out dev_vid) || !read_hex(Path.Combine(dev, "idProduct"), out dev_pid)) continue;
                    if (dev_vid != vid || dev_pid != pid) continue;
                    if (deviceClass == "HIDClass" && !has_hid_interface(dev)) continue;
                    if (p == null) p = new DeviceProperties();
                    p.VID = dev_vid;
                    p.PID = dev_pid;
                    p.DevicePath = dev;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        private static bool has_hid_interface(string dev)
        {
            string name = Path.GetFileName(dev);
            foreach (string itf in Directory.GetDirectories(dev, name + ":*"))
            {
                uint cls;
                if (read_hex(Path.Combine(itf, "bInterfaceClass"), out cls) && cls == 0x03) return true;
            }
            return false;
        }

        private static bool read_hex(string file, out uint value)
        {
            value = 0;
            if (!File.Exists(file)) return false;
            return uint.TryParse(File.ReadAllText(file).Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
        }
    }
}

/*
 * Serial transports over the USB virtual COM port of the Valbelio readers. Windows lists such
 * ports in HKLM\HARDWARE\DEVICEMAP\SERIALCOMM under a \Device\USBSER... name; the port itself does
 * not tell the reader models apart (the protocol probe does), so every class lists the same ports.
 * The class a port is opened with decides which firmware updates the reader offers over it.
 */
using System.Collections.Generic;

namespace GarlaFen
{
    public abstract class ValbelioUSB : ReaderSerial
    {
        protected ValbelioUSB(string portName) : base(portName, 115200, "ISO-8859-1")
        {
        }

        /// <summary>
        /// The USB virtual COM ports the registry lists.
        /// </summary>
        protected static IList<string> usb_ports()
        {
            List<string> ports = new List<string>();
            GetAllPortList(ports, new string[] { "USBSER" });
            return ports;
        }

        /// <summary>
        /// True when the port is a USB virtual COM port.
        /// </summary>
        public static bool IsPortTypeValbelioUSB(string port)
        {
            return usb_ports().Contains(port);
        }
    }

    public class ValbelioLprUSB : ValbelioUSB
    {
        public ValbelioLprUSB(string port) : base(port) { }
        public static IList<string> AvailableConnections() { return usb_ports(); }
    }

    public class ValbelioAFX100USB : ValbelioUSB
    {
        public ValbelioAFX100USB(string port) : base(port) { }
        public static IList<string> AvailableConnections() { return usb_ports(); }
    }

    public class ValbelioGprPlusUSB : ValbelioUSB
    {
        public ValbelioGprPlusUSB(string port) : base(port) { }
        public static IList<string> AvailableConnections() { return usb_ports(); }
    }

    public class HprLiteUSB : ValbelioUSB
    {
        public HprLiteUSB(string port) : base(port) { }
        public static IList<string> AvailableConnections() { return usb_ports(); }
    }

    public class ValbelioRS420PlusUSB : ValbelioUSB
    {
        public ValbelioRS420PlusUSB(string port) : base(port) { }
        public static IList<string> AvailableConnections() { return usb_ports(); }
    }

    public class ValbelioRS420USB : ValbelioUSB
    {
        public ValbelioRS420USB(string port) : base(port) { }
        public static IList<string> AvailableConnections() { return usb_ports(); }
    }
}

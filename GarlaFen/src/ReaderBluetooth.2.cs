/*
 * Lists port names from GetAllPortList using a single "Bth" filter, and builds serial readers on
 * those ports. Both constructors fix the text encoding at ISO-8859-1. The one-argument form also
 * fixes the baud rate at 9600.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GarlaFen
{
    public class ReaderBluetooth : ReaderSerial
    {
        public static IList<string> AvailableConnections()
        {
            Collection<string> ret = new Collection<string>();
            List<string> bth_ports = new List<string>();
            // GetAllPortList fills bth_ports in place; only the filter array differs from the
            // other reader types.
            GetAllPortList(bth_ports, new string[] { "Bth" });
            int count = bth_ports.Count;
            int index = 0;
            // Copies all entries in order into a fresh Collection, so an empty port list yields an
            // empty, non-null result.
            while (count > 0)
            {
                string str = bth_ports[index];
                ret.Add(str);
                index++;
                count--;
            }
            return ret;
        }

        public ReaderBluetooth(string portName) : base(portName, 9600, "ISO-8859-1") { }
        public ReaderBluetooth(string portName, int baud) : base(portName, baud, "ISO-8859-1") { }
    }
}

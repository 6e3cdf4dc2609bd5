/*
 * Lists port names from GetAllPortList with a null filter rather than a prefix list, and builds
 * serial readers on them. The text encoding is fixed at ISO-8859-1; the caller supplies the baud
 * rate.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RJCP.IO.Ports;

namespace GarlaFen
{
    public class ReaderOthers : ReaderSerial
    {
        public static IList<string> AvailableConnections()
        {
            Collection<string> ret = null;
            List<string> allPortsList = new List<string>();
            // Null is passed where the other reader types pass their fixed filter arrays.
            GetAllPortList(allPortsList, null);

            int count = allPortsList.Count;
            int index = 0;

            ret = new Collection<string>();
            // Copies count entries in order; no ports gives an empty, non-null collection.
            while (count > 0)
            {
                string str = allPortsList[index++];

                ret.Add(str);
                count--;
            }

            return ret;
        }

        public ReaderOthers(string portName, int baud) : base(portName, baud, "ISO-8859-1") { }
    }
}

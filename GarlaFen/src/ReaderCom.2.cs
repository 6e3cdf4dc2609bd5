/*
 * Lists port names from GetAllPortList using the "Ser", "Pro" and "OXMF" filters, and builds
 * serial readers on those ports. The text encoding is fixed at ISO-8859-1; the caller must always
 * supply the baud rate.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RJCP.IO.Ports;

namespace GarlaFen
{
    public class ReaderCom : ReaderSerial
    {
        public static IList<string> AvailableConnections()
        {
            Collection<string> ret = null;
            List<string> allPortsList = new List<string>();
            // The three filter strings are passed together in one array, so a single call collects
            // every match.
            GetAllPortList(allPortsList, new string[] { "Ser", "Pro", "OXMF" });

            int count = allPortsList.Count;
            int index = 0;

            ret = new Collection<string>();
            // Copies count entries in order; with no ports found, the loop body never runs and an
            // empty collection is returned.
            while (count > 0)
            {
                string str = allPortsList[index++];

                ret.Add(str);
                count--;
            }

            return ret;
        }

        public ReaderCom(string portName, int baud) : base(portName, baud, "ISO-8859-1") { }
    }
}

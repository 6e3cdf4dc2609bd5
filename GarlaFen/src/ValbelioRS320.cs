/*
 * Identifies and queries an older RS320/RS340 stick reader, whose V command replies with one line
 * of fields separated by asterisks. test_connection accepts a connection when that reply contains
 * the product phrase. DeviceID takes the third field, SoftwareVersion takes the fourth, and
 * DeviceName takes two characters after N- from the reply to the n command. start_configurator
 * disconnects and then blocks until an external Configurator.exe exits.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;



namespace GarlaFen
{
    /// <summary>
    /// class for RS320/RS340
    /// </summary>
    public class ValbelioRS320 : ValbelioLegacyProtocol, IConfigurator
    {
        public override string ProtocolName { get { return "Valbelio RS320/RS340"; } }

        protected override bool test_connection(ReaderConnection connection)
        {
            //Responding for "V\r" depends on software version
            //"!Valbelio Stick Reader*RS320*2A-Rev3*2.01*1310231640*514B214320203330\r\n"
            //"Valbelio Stick Reader * RS320 * 2A-Rev3 * 2.01 * 1310231640 * 514B214320203330\r\n"
            string ans;
            if (!connection.Command("V\r", 500, out ans, 50)) return false;
            if (ans.Contains("Valbelio Stick Reader")) return true;
            return false;
        }

        public override object CurrentFileID() { return null; }
        public override string DeviceID
        {
            get
            {
                string ans;
                if (!_connection.Command("V\r", 500, out ans, 250)) return null;
                // With the example reply shown above, the third asterisk field trimmed gives
                // 2A-Rev3; a reply without the phrase, or a failed command, gives null.
                if (ans.Contains("Valbelio Stick Reader"))
                    return ans.Split('*')[2].Trim();
                return null;
            }
        }

        public override string DeviceName
        {
            get
            {
                string ans;
                if (!_connection.Command("n", 500, out ans, 250)) return null;
                ans = ans.Trim();
                // A reply containing N-40 yields Valbelio RS320/RS340 (40); without N- the name is
                // null.
                int pos = ans.IndexOf("N-");
                if (pos >= 0) return "Valbelio RS320/RS340" + " (" + ans.Substring(pos + 2, 2) + ")";
                return null;
            }
        }

        public override string SoftwareVersion
        {
            get
            {
                string ans;
                if (!_connection.Command("V\r", 500, out ans, 250)) return null;
                if (ans.Contains("Valbelio Stick Reader")) return ans.Split('*')[3].Trim();
                return null;
            }
        }

        public override string BluetoothVersion { get { return null; } }

        public void start_configurator()
        {
            // The connection is released before the external program starts, and this call blocks
            // until that process exits.
            Disconnect(false);
            ProcessStartInfo psi = new ProcessStartInfo("Configurator.exe");
            using (var proc = new Process() { StartInfo = psi })
            {
                proc.Start();
                proc.WaitForExit();
            }
        }
    }
}

/*
 * Finds Bluetooth serial (COM) ports and the remote devices behind them, and offers thin wrappers
 * for pairing, unpairing, enabling the serial service and reading the local radio address. Ports
 * are matched to device addresses in three ways: from the paired-device list crossed with the
 * BTHENUM registry tree, from WMI Win32_SerialPort entries whose PNPDeviceID carries the address,
 * and by a direct WMI scan per call. The device listing methods return strings of the form name µ
 * port µ address. They also rebuild the shared static BtPortAddrMap that BtPortLookup and
 * BtNameLookup read, so one of them must run before those lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using Microsoft.Win32;

namespace GarlaFen
{
    public class BlueToothClass
    {
        /// <summary>
        /// One port-to-device association; name is filled only by GetRememberedDevicesBluetooth, so
        /// entries built from WMI have a null name.
        /// </summary>
        private class PortMap
        {
            public string address;
            public string port;
            public string name;
        }

        /// <summary>
        /// Shared by all callers and replaced, not merged, on each rebuild; it is null until
        /// GetRememberedDevicesBluetooth or GetDevicesBluetooth has run.
        /// </summary>
        private static List<PortMap> BtPortAddrMap;

        public string BluetoothName { get; set; }
        public string BluetoothPort { get; set; }
        public string BluetoothAddress { get; set; }
        public bool BluetoothConnected { get; set; }
        public bool BluetoothPaired { get; set; }

        /// <summary>
        /// Crosses paired devices with registry port records and keeps only ports present in
        /// PhysicalPortsList. Each paired device yields at most one entry: the first of its
        /// registry ports that is also in the physical list. If BluetoothClient cannot be created,
        /// an empty list is returned and the shared map is left as a fresh empty list.
        /// </summary>
        public static List<string> GetRememberedDevicesBluetooth(List<string> PhysicalPortsList)
        {
            List<string> BlueDevicesFound = new List<string>();
            BtPortAddrMap = new List<PortMap>();
            string fDeviceString;
            PortMap aPortEntry;
            List<BlueToothClass> RegistryDevices, devicesB;
            BluetoothDeviceInfo[] BluetoothDevicesFound; 
            BluetoothClient bluetoothClient;

            try
            {
                bluetoothClient = new BluetoothClient();
            }
            catch
            {
                //No Bluetooth Card in this computer
                return BlueDevicesFound;
            }

            //Find Physical ports
            BluetoothDevicesFound = bluetoothClient.PairedDevices.ToArray();

            //Find Associated port that have been used
            RegistryDevices = GetRegistryDevicesBluetooth();

            foreach (BluetoothDeviceInfo foundDevice in BluetoothDevicesFound)
            {
                string FoundDeviceAddress = foundDevice.DeviceAddress.ToString();

                //Get Port Associated and add it to the List

                devicesB = RegistryDevices.FindAll(var => var.BluetoothAddress.Equals(FoundDeviceAddress));
                if (devicesB != null && devicesB.Count > 0)
                {
                    foreach (BlueToothClass devicefound in devicesB)
                    {
                        if (PhysicalPortsList.Find(var => var == devicefound.BluetoothPort) != null)
                        {
                            aPortEntry = new PortMap();
                            aPortEntry.address = foundDevice.DeviceAddress.ToString();
                            aPortEntry.port = devicefound.BluetoothPort;
                            aPortEntry.name = foundDevice.DeviceName;
                            BtPortAddrMap.Add(aPortEntry);
                            fDeviceString = foundDevice.DeviceName + "µ" + devicefound.BluetoothPort + "µ" + foundDevice.DeviceAddress.ToString();
                            BlueDevicesFound.Add(fDeviceString);
                            // Stops after the first usable port so a device with several
                            // registered ports appears once.
                            break;
                        }
                    }

                }
            }
            return BlueDevicesFound;
        }

        /// <summary>
        /// Runs a live discovery, which can take several seconds, and attaches ports from a fresh
        /// WMI map. A device with no matching serial port gets an empty port field, for example
        /// "Reader µ  µ 001122AABBCC" becomes "Reader" + "µ" + "" + "µ" + address.
        /// </summary>
        public static List<string> GetDevicesBluetooth()
        {
            List<string> BlueDevicesFound = new List<string>();
            string fDeviceString;

            BluetoothClient bluetoothClient = new BluetoothClient();
            BluetoothDeviceInfo[] devicesDiscovered = bluetoothClient.DiscoverDevices().ToArray();

            GetBtPortAddrMap();

            foreach (BluetoothDeviceInfo fDevice in devicesDiscovered)
            {
                fDeviceString = fDevice.DeviceName + "µ" + BtPortLookup(fDevice.DeviceAddress.ToString()) + "µ" + fDevice.DeviceAddress.ToString();
                BlueDevicesFound.Add(fDeviceString);
            }

            return BlueDevicesFound;
        }

        /// <summary>
        /// Rebuilds the shared map from WMI serial ports whose PNPDeviceID starts with BTHENUM,
        /// taking the twelve characters just before the last underscore as the address. If the last
        /// "_" is at index 60, pos becomes 48 and Substring(48, 12) covers indexes 48 to 59.
        /// </summary>
        private static void GetBtPortAddrMap()
        {
            BtPortAddrMap = new List<PortMap>();
            PortMap aPortMap;
            string DeviceId;
            int pos;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from WIN32_SerialPort");

            foreach (ManagementObject queryObj in searcher.Get())
            {
                DeviceId = queryObj.GetPropertyValue("PNPDeviceID").ToString();
                if (DeviceId.StartsWith("BTHENUM"))
                {
                    aPortMap = new PortMap();
                    pos = DeviceId.LastIndexOf("_");
                    pos = pos - 12;
                    // Guards the Substring: pos must be positive and leave twelve characters
                    // before the end, so an ID with no underscore (LastIndexOf gives -1, pos -13)
                    // is skipped.
                    if (pos > 0 && pos < DeviceId.Length - 12)
                    {
                        aPortMap.address = DeviceId.Substring(pos, 12);
                        aPortMap.port = queryObj.GetPropertyValue("DeviceID").ToString();
                        BtPortAddrMap.Add(aPortMap);
                    }
                }
            }
        }
        /// <summary>
        /// Returns an empty string, not null, when no entry has this address; with duplicate
        /// addresses the first entry added wins.
        /// </summary>
        private static string BtPortLookup(string f_Address)
        {
            PortMap t_entry = BtPortAddrMap.Find(var => var.address == f_Address);
            if (t_entry == null) return "";
            return t_entry.port;
        }

        /// <summary>
        /// Returns an empty string when the port is unknown, and null when the matching entry came
        /// from the WMI map, which stores no name.
        /// </summary>
        public static string BtNameLookup(string f_port)
        {
            PortMap t_entry = BtPortAddrMap.Find(var => var.port == f_port);
            if (t_entry == null) return "";
            return t_entry.name;
        }

        /// <summary>
        /// Same PNPDeviceID parsing as GetBtPortAddrMap, but without touching the shared map: it
        /// returns the first matching port name, or an empty string if none match.
        /// </summary>
        public static string GetBluetoothSerialPort(string Address)
        {
            string BtSerialPort = "";
            string DeviceId;
            int pos;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from WIN32_SerialPort");

            foreach (ManagementObject queryObj in searcher.Get())
            {
                DeviceId = queryObj.GetPropertyValue("PNPDeviceID").ToString();
                if (DeviceId.StartsWith("BTHENUM"))
                {
                    pos = DeviceId.LastIndexOf("_");
                    pos = pos - 12;
                    if (pos > 0 && pos < DeviceId.Length - 12)
                    {
                        DeviceId = DeviceId.Substring(pos, 12);
                        if (DeviceId == Address)
                        {
                            BtSerialPort = queryObj.GetPropertyValue("DeviceID").ToString();
                            return BtSerialPort;
                        }
                    }
                }
            }

            return BtSerialPort;
        }

        /// <summary>
        /// Looks up the WMI serial port whose DeviceID equals CommsPort, parses its Bluetooth
        /// address and returns the device name only while that device reports Connected. Any other
        /// outcome, including a non-Bluetooth port or a disconnected device, falls through to the
        /// fixed default name.
        /// </summary>
        public static string GetBluetoothName(string CommsPort)
        {
            string pnp_address;
            int pos;
           
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from WIN32_SerialPort");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                pnp_address = queryObj.GetPropertyValue("DeviceID").ToString();
                if (pnp_address.Equals(CommsPort))
                {
                    pnp_address = queryObj.GetPropertyValue("PNPDeviceID").ToString();
                    if (pnp_address.StartsWith("BTHENUM"))
                    {
                        pos = pnp_address.LastIndexOf("_");
                        pos = pos - 12;
                        if (pos > 0 && pos < pnp_address.Length - 12)
                        {
                            pnp_address = pnp_address.Substring(pos, 12);
                            InTheHand.Net.BluetoothAddress BtAddress = InTheHand.Net.BluetoothAddress.Parse(pnp_address);
                            BluetoothDeviceInfo BtDevice = new BluetoothDeviceInfo(BtAddress);
                            if (BtDevice.Connected)
                                return BtDevice.DeviceName;
                        }
                    }
                }
            }

            return "EID Reader";
        }
        
        /// <summary>
        /// Walks the BTHENUM registry tree and pairs each PortName with the twelve characters after
        /// the first '#' in its Bluetooth_UniqueID. If the key is missing, m_RegKeys is null, the
        /// Name access throws inside the try, and an empty list comes back.
        /// </summary>
        public static List<BlueToothClass> GetRegistryDevicesBluetooth()
        {
            List<string> Ports = new List<string>();
            List<string> adress = new List<string>();

            RegistryKey m_RegKeys = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\BTHENUM");

            try
            {
                string name = m_RegKeys.Name.ToString();
                addFoundPortsToList(m_RegKeys, ref Ports, ref adress);
            }
            catch
            {
            }
            if (m_RegKeys != null) m_RegKeys.Close();


            List<BlueToothClass> List_Bluetooth = new List<BlueToothClass>();
            int i = 0;

            // Ports and adress were filled in pairs, so index i ties each address to its port; i
            // is advanced even when an entry is skipped to keep that pairing.
            foreach (string ad in adress)
            {
                BlueToothClass dispositivo = new BlueToothClass();
                try
                {
                    // With no '#', IndexOf gives -1 and the slice starts at index 0; a value
                    // shorter than twelve characters from that point throws and is dropped by the
                    // catch.
                    string s = ad.Substring(ad.IndexOf('#') + 1, 12);
                    if (s != "000000000000")
                    {
                        dispositivo.BluetoothAddress = s;
                        dispositivo.BluetoothPort = Ports[i];
                        List_Bluetooth.Add(dispositivo);
                    }
                }
                catch
                {
                }
                i++;
            }
            return List_Bluetooth;
        }

        /// <summary>
        /// True when the library reports a default local radio, false otherwise.
        /// </summary>
        public static bool SeeDeviceExists()
        {
            BluetoothRadio Radio = BluetoothRadio.Default;
            if (Radio == null) return false;
            return true;
        }

        /// <summary>
        /// Compares against the twelve characters at fixed offset 39 of each address string; the
        /// first matching index supplies the port and later matches are ignored.
        /// </summary>
        private static string PortBluetooth(string Address, List<string> ListAddress, List<string> Ports)
        {
            string Port = string.Empty;
            for (int i = 0; i < ListAddress.Count; i++)
            {
                if (Address == ListAddress[i].Substring(39, 12))
                    if (Port.Length == 0)
                        Port = Ports[i];
            }
            return Port;
        }

        /// <summary>
        /// Depth-first recursion over every subkey; values are read at any key whose path ends in
        /// "Device Parameters" and added only when both PortName and Bluetooth_UniqueID are
        /// non-empty.
        /// </summary>
        private static void addFoundPortsToList(RegistryKey regkey, ref List<string> Ports, ref List<string> adress)
        {
            try
            {
                string[] subkeys = regkey.GetSubKeyNames();
                if (subkeys != null)
                {
                    foreach (string skey in subkeys)
                    {
                        // Each child call has its own try, so a subkey that cannot be opened
                        // (null) or read stops only that branch, not its siblings.
                        using (RegistryKey sub = regkey.OpenSubKey(skey))
                            addFoundPortsToList(sub, ref Ports, ref adress);
                    }
                }
                if (regkey.Name.EndsWith("Device Parameters"))
                {
                    string PortName = System.Convert.ToString(regkey.GetValue("PortName"));
                    string direccion = System.Convert.ToString(regkey.GetValue("Bluetooth_UniqueID"));
                    if (!string.IsNullOrEmpty(PortName) && !string.IsNullOrEmpty(direccion))
                    {
                        Ports.Add(PortName);
                        adress.Add(direccion);

                    }
                }
            }
            catch
            {
            }

            
        }

        /// <summary>
        /// Codigo is passed as the PIN to the library pairing request; Parse throws on an address
        /// string it cannot read.
        /// </summary>
        public static bool Pairbluetooth(string Address, string Codigo)
        {
            bool resultado = true;
            InTheHand.Net.BluetoothAddress direccion = InTheHand.Net.BluetoothAddress.Parse(Address);
            resultado = InTheHand.Net.Bluetooth.BluetoothSecurity.PairRequest(direccion, Codigo);
            return resultado;
        }

        public static bool RemoveDevice(string Address)
        {
            bool resultado = true;
            InTheHand.Net.BluetoothAddress direccion = InTheHand.Net.BluetoothAddress.Parse(Address);
            resultado = InTheHand.Net.Bluetooth.BluetoothSecurity.RemoveDevice(direccion);
            return resultado;
        }

        /// <summary>
        /// Asks the stack to enable the serial port service on the device; the method returns true
        /// whatever that call does, and only an exception signals failure.
        /// </summary>
        public static bool Connect(string Address)
        {
            InTheHand.Net.BluetoothAddress direccion = InTheHand.Net.BluetoothAddress.Parse(Address);
            InTheHand.Net.Sockets.BluetoothDeviceInfo bp = new InTheHand.Net.Sockets.BluetoothDeviceInfo(direccion);

            bool resultado = true;
            bp.SetServiceState(InTheHand.Net.Bluetooth.BluetoothService.SerialPort, resultado);

            return true;
        }

        /// <summary>
        /// Returns an empty string when there is no default radio.
        /// </summary>
        public static string GetLocalBluetoothAddr()
        {
            string sAddress;
            InTheHand.Net.BluetoothAddress pBluetoothAddr = null;
            InTheHand.Net.Bluetooth.BluetoothRadio pBluetoothRadio = BluetoothRadio.Default;
            sAddress = "";
            if (pBluetoothRadio != null)
            {
                pBluetoothAddr = pBluetoothRadio.LocalAddress;
                sAddress = pBluetoothAddr.ToString();
            }
            return sAddress;
        }
    }
}

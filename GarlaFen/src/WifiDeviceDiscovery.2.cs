using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;

namespace GarlaFen
{
    public class DeviceDiscoverdEventArgs : EventArgs
    {
        public TcpClient Client { get; set; }
        public string DeviceName { get; set; }
    }

    public class WifiDeviceDiscovery
    {
        private TcpListener listener;
        private Thread searchThread;

        public WifiDeviceDiscovery()
        {
            listener = new TcpListener(System.Net.IPAddress.Any, 321);
            listener.Start(); // starts tcp lister to wait for incomming connections
        }

        ~WifiDeviceDiscovery()
        {
            if (searchThread != null && searchThread.IsAlive)
            {
                searchThread.Abort();
            }
        }

        public event EventHandler<DeviceDiscoverdEventArgs> DeviceDiscovered;

        /// <summary>
        /// will send an UDP packet over host Area Network
        /// Devices which knows the MAGIC will anwser on tcp Port 321
        /// </summary>
        /// <param name="address"></param>
        private void sendUdpBroadcast(IPAddress address)
        {
            UdpClient udpClient = new UdpClient(new IPEndPoint(address, 7755));
            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Broadcast, 7755);

            Byte[] sendBytes = Encoding.ASCII.GetBytes("Wazzaup rm4 bitces!!!!!");

            int result = udpClient.Send(sendBytes, sendBytes.Length, remoteEndPoint);
            udpClient.Close();
        }

        /// <summary>
        /// search internal Addresses to begin search of devices
        /// </summary>
        private void Broadcast()
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    sendUdpBroadcast(ip);
                }
            }
        }

        public void SearchDevices(bool on)
        {
            if (searchThread != null)
            {
                searchThread.Abort();
            }

            if (on)
            {
                searchThread = new Thread(() => SearchDevices());
                searchThread.Start();
            }
        }

        private void SearchDevices()
        {
            Broadcast(); // broadcast the internal ips to start ds
            int boradcastCounter = 0;
            while (true)
            {
                // resend the broadcast message in 2s period to make sure
                // devices in search get the new search message
                if (!listener.Pending())
                {
                    if (boradcastCounter++ > 20) // 20 * 100ms = 2000ms = 2s
                    {
                        boradcastCounter = 0;
                        Broadcast();
                    }

                    Thread.Sleep(100);
                }
                else
                {
                    // found new device
                    boradcastCounter = 0;
                    TcpClient client = listener.AcceptTcpClient();
                    Console.WriteLine("[Client connected]");
                    NetworkStream stream = client.GetStream();

                    //receave Data
                    String response = null;
                    Byte[] bytes = new Byte[1024];
                    String rid = "rid\r\n";
                    Byte[] sendBytes = Encoding.ASCII.GetBytes(rid);
                    stream.Write(sendBytes, 0, sendBytes.Length);

                    //receave response
                    int i = stream.Read(bytes, 0, bytes.Length);
                    response = Encoding.ASCII.GetString(bytes, 0, i);
                    Console.WriteLine("Received: {0}", response);

                    // prepair de eventArsgs
                    DeviceDiscoverdEventArgs deviceDiscoverArgs = new DeviceDiscoverdEventArgs();
                    deviceDiscoverArgs.Client = client;
                    deviceDiscoverArgs.DeviceName = response;

                    // notify
                    if (DeviceDiscovered != null)
                    {
                        DeviceDiscovered(this, deviceDiscoverArgs);
                    }
                }
            }
        }
    }
}

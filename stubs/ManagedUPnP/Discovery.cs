// Stand-in for ManagedUPnP's device discovery: a plain SSDP search. Start sends one M-SEARCH to the IPv4 multicast
// group 239.255.255.250:1900 (SsdpGroup), reads each answering device's description from the LOCATION it gives, raises
// DeviceAdded for it, and raises SearchComplete once the answer time of the search has passed. Stop ends the search
// without SearchComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ManagedUPnP
{
    [Flags]
    public enum AddressFamilyFlags
    {
        IPv4 = 1
    }

    public class Device
    {
        internal Device(XElement description, IPAddress address)
        {
            Type = Field(description, "deviceType");
            ManufacturerName = Field(description, "manufacturer");
            ModelName = Field(description, "modelName");
            ModelNumber = Field(description, "modelNumber");
            SerialNumber = Field(description, "serialNumber");
            RootHostAddresses = new[] { address };
        }

        public string Type { get; }

        public string ManufacturerName { get; }

        public string ModelName { get; }

        public string ModelNumber { get; }

        public string SerialNumber { get; }

        public IPAddress[] RootHostAddresses { get; }

        private static string Field(XElement description, string name) =>
            description.Elements().FirstOrDefault(element => element.Name.LocalName == name)?.Value;
    }

    public class DeviceAddedEventArgs : EventArgs
    {
        public DeviceAddedEventArgs(Device device)
        {
            Device = device;
        }

        public Device Device { get; }
    }

    public class SearchCompleteEventArgs : EventArgs
    {
    }

    public delegate void DeviceAddedEventHandler(object sender, DeviceAddedEventArgs e);

    public delegate void SearchCompleteEventHandler(object sender, SearchCompleteEventArgs e);

    public class Discovery : IDisposable
    {
        private const int AnswerSeconds = 3;

        /// <summary>
        /// Where the search is sent: the SSDP multicast group, unless a test points it at a responder on this machine.
        /// </summary>
        public static IPEndPoint SsdpGroup { get; set; } = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);

        private readonly string _searchTarget;

        private UdpClient _client;

        /// <param name="searchTarget">The SSDP search target; null searches for all root devices.</param>
        public Discovery(string searchTarget, AddressFamilyFlags addressFamilies, bool autoStart)
        {
            _searchTarget = searchTarget ?? "upnp:rootdevice";
            if (autoStart)
            {
                Start();
            }
        }

        public event DeviceAddedEventHandler DeviceAdded;

        public event SearchCompleteEventHandler SearchComplete;

        public void Start()
        {
            Stop();
            UdpClient client = _client = new UdpClient(AddressFamily.InterNetwork);
            byte[] search = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: " + SsdpGroup + "\r\nMAN: \"ssdp:discover\"\r\nMX: "
                + AnswerSeconds + "\r\nST: " + _searchTarget + "\r\n\r\n");
            client.Send(search, search.Length, SsdpGroup);
            new Thread(() => Receive(client)) { IsBackground = true, Name = "SSDP search" }.Start();
        }

        public void Stop()
        {
            // The search thread's handlers may stop it while the caller does; under Mono closing a socket that a
            // receive is waiting on can report its handle closed already.
            UdpClient client = Interlocked.Exchange(ref _client, null);
            try
            {
                client?.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Receive(UdpClient client)
        {
            var locations = new HashSet<string>();
            DateTime end = DateTime.UtcNow.AddSeconds(AnswerSeconds + 1);
            client.Client.ReceiveTimeout = 500;
            while (client == _client && DateTime.UtcNow < end)
            {
                IPEndPoint sender = null;
                string answer;
                try
                {
                    answer = Encoding.ASCII.GetString(client.Receive(ref sender));
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                string location = answer.Split(new[] { "\r\n" }, StringSplitOptions.None)
                    .Where(line => line.StartsWith("LOCATION:", StringComparison.OrdinalIgnoreCase))
                    .Select(line => line.Substring(9).Trim()).FirstOrDefault();
                if (location != null && locations.Add(location))
                {
                    Device device = ReadDescription(location, sender.Address);
                    if (device != null && client == _client)
                    {
                        DeviceAdded?.Invoke(this, new DeviceAddedEventArgs(device));
                    }
                }
            }

            if (client == _client)
            {
                SearchComplete?.Invoke(this, new SearchCompleteEventArgs());
            }
        }

        /// <summary>
        /// The root device of the description at the location, or null when it can't be read.
        /// </summary>
        private static Device ReadDescription(string location, IPAddress address)
        {
            try
            {
                WebRequest request = WebRequest.Create(location);
                request.Timeout = AnswerSeconds * 1000;
                using (WebResponse response = request.GetResponse())
                {
                    XElement device = XDocument.Load(response.GetResponseStream()).Root?.Elements()
                        .FirstOrDefault(element => element.Name.LocalName == "device");
                    return device == null ? null : new Device(device, address);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

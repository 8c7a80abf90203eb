using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace SolneDor.UPnP
{
    /// <summary>What a UPnP device's description tells of it.</summary>
    public class GetDeviceInformationResponse
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// Asks one address for its UPnP root device with an SSDP search sent to it alone, and reads
    /// the device description at the LOCATION it answers with.
    /// </summary>
    public class GetDeviceInformationRequest
    {
        private static readonly XNamespace DeviceNamespace = "urn:schemas-upnp-org:device-1-0";

        private readonly string _address;
        private readonly int _port;
        private readonly string _userName;
        private readonly string _password;
        private readonly int _timeout;

        /// <param name="timeout">Milliseconds.</param>
        public GetDeviceInformationRequest(string address, int port, string userName, string password, int timeout)
        {
            _address = address;
            _port = port;
            _userName = userName;
            _password = password;
            _timeout = timeout;
        }

        /// <summary>The device's description, or null when it doesn't answer or gives none.</summary>
        public GetDeviceInformationResponse Execute()
        {
            try
            {
                string location;
                using (var client = new UdpClient())
                {
                    client.Client.ReceiveTimeout = _timeout;
                    byte[] search = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: " + _address + ":" + _port
                        + "\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\nST: upnp:rootdevice\r\n\r\n");
                    client.Send(search, search.Length, _address, _port);
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    string answer = Encoding.ASCII.GetString(client.Receive(ref from));
                    location = answer.Split(new[] { "\r\n" }, StringSplitOptions.None)
                        .Where(line => line.StartsWith("LOCATION:", StringComparison.OrdinalIgnoreCase))
                        .Select(line => line.Substring("LOCATION:".Length).Trim())
                        .FirstOrDefault();
                }
                if (string.IsNullOrEmpty(location))
                {
                    return null;
                }
                var request = WebRequest.Create(location);
                request.Timeout = _timeout;
                if (!string.IsNullOrEmpty(_userName))
                {
                    request.Credentials = new NetworkCredential(_userName, _password);
                }
                XDocument description;
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    description = XDocument.Load(stream);
                }
                XElement device = description.Descendants(DeviceNamespace + "device").FirstOrDefault();
                if (device == null)
                {
                    return null;
                }
                return new GetDeviceInformationResponse
                {
                    Manufacturer = (string)device.Element(DeviceNamespace + "manufacturer") ?? string.Empty,
                    Model = (string)device.Element(DeviceNamespace + "modelName") ?? string.Empty,
                    SerialNumber = (string)device.Element(DeviceNamespace + "serialNumber") ?? string.Empty,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

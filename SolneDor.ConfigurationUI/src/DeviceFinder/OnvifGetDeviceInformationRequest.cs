using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace SolneDor.ONVIF
{
    /// <summary>What a device answers to ONVIF's GetDeviceInformation.</summary>
    public class GetDeviceInformationResponse
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// ONVIF's GetDeviceInformation, sent as SOAP to the device service of one address, with a
    /// WS-Security user name token (password digest) when a user is given.
    /// </summary>
    public class GetDeviceInformationRequest
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Device = "http://www.onvif.org/ver10/device/wsdl";
        private static readonly XNamespace Security = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace Utility = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string DigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";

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

        /// <summary>The device's answer, or null when it can't be reached or gives none.</summary>
        public GetDeviceInformationResponse Execute()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create("http://" + _address + ":" + _port + "/onvif/device_service");
                request.Method = "POST";
                request.ContentType = "application/soap+xml; charset=utf-8";
                request.Timeout = _timeout;
                request.ReadWriteTimeout = _timeout;
                byte[] body = Encoding.UTF8.GetBytes(Envelope().ToString(SaveOptions.DisableFormatting));
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                XDocument answer;
                using (var response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    answer = XDocument.Load(stream);
                }
                XElement information = answer.Descendants(Device + "GetDeviceInformationResponse").FirstOrDefault();
                if (information == null)
                {
                    return null;
                }
                return new GetDeviceInformationResponse
                {
                    Manufacturer = (string)information.Element(Device + "Manufacturer") ?? string.Empty,
                    Model = (string)information.Element(Device + "Model") ?? string.Empty,
                    SerialNumber = (string)information.Element(Device + "SerialNumber") ?? string.Empty,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        private XDocument Envelope()
        {
            var header = new XElement(Soap + "Header");
            if (!string.IsNullOrEmpty(_userName))
            {
                byte[] nonce = new byte[16];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(nonce);
                }
                string created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                byte[] digestInput = nonce.Concat(Encoding.UTF8.GetBytes(created + (_password ?? string.Empty))).ToArray();
                string digest;
                using (var sha1 = SHA1.Create())
                {
                    digest = Convert.ToBase64String(sha1.ComputeHash(digestInput));
                }
                header.Add(new XElement(Security + "Security",
                    new XElement(Security + "UsernameToken",
                        new XElement(Security + "Username", _userName),
                        new XElement(Security + "Password", new XAttribute("Type", DigestType), digest),
                        new XElement(Security + "Nonce", Convert.ToBase64String(nonce)),
                        new XElement(Utility + "Created", created))));
            }
            return new XDocument(new XElement(Soap + "Envelope", header,
                new XElement(Soap + "Body", new XElement(Device + "GetDeviceInformation"))));
        }
    }
}

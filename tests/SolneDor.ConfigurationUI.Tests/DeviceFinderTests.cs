using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ManagedUPnP;
using NUnit.Framework;
using SolneDor.ConfigurationUI;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The device finder's UPnP search, against an SSDP responder and a description server on 127.0.0.1.
    /// </summary>
    [TestFixture]
    public class DeviceFinderTests
    {
        private static string Description(string deviceType, string manufacturer, string model, string serial) =>
            "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><device><deviceType>" + deviceType
            + "</deviceType><manufacturer>" + manufacturer + "</manufacturer><modelName>" + model + "</modelName><modelNumber>"
            + model + "-N</modelNumber><serialNumber>" + serial + "</serialNumber></device></root>";

        [Test]
        public void UPnPSearchReportsTheCameraAndSkipsBlackListedDevices()
        {
            var http = new HttpListener();
            int httpPort = FreeTcpPort();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            var descriptions = new Dictionary<string, string>
            {
                { "/nas.xml", Description("urn:schemas-upnp-org:device:NAS:1", "Storage Inc", "Box", "S1") },
                { "/cam.xml", Description("urn:schemas-upnp-org:device:Basic:1", "AXIS Communications", "P1365", "00408C123456") },
            };
            new Thread(() =>
            {
                try
                {
                    while (http.IsListening)
                    {
                        HttpListenerContext context = http.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(descriptions[context.Request.Url.AbsolutePath]);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();

            var ssdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            string search = null;
            new Thread(() =>
            {
                IPEndPoint searcher = null;
                search = Encoding.ASCII.GetString(ssdp.Receive(ref searcher));
                foreach (string path in new[] { "/nas.xml", "/cam.xml" })
                {
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nST: upnp:rootdevice\r\nLOCATION: http://127.0.0.1:" + httpPort + path + "\r\n\r\n");
                    ssdp.Send(answer, answer.Length, searcher);
                }
            }) { IsBackground = true }.Start();

            IPEndPoint group = Discovery.SsdpGroup;
            Discovery.SsdpGroup = (IPEndPoint)ssdp.Client.LocalEndPoint;
            var finder = new UPnPDeviceFinder(new List<string> { "Bosch", "Axis" }) { DeadTime = 30 };
            var done = new ManualResetEventSlim();
            finder.ScanningDone += (sender, e) => done.Set();
            try
            {
                finder.ScanAsync();
                Assert.IsTrue(done.Wait(TimeSpan.FromSeconds(20)), "the search did not complete");
            }
            finally
            {
                Discovery.SsdpGroup = group;
                finder.Dispose();
                ssdp.Close();
                http.Close();
            }

            StringAssert.Contains("ssdp:discover", search);
            Assert.AreEqual(1, finder.Devices.Count);
            Device camera = finder.Devices[0];
            Assert.AreEqual("127.0.0.1", camera.IP);
            Assert.AreEqual("Axis", camera.Manufacturer);
            Assert.AreEqual("P1365", camera.ModelName);
            Assert.AreEqual("P1365-N", camera.Type);
            Assert.AreEqual("00408C123456", camera.SerialOrMac);
            Assert.IsFalse(finder.IsScanning);
        }

        private static int FreeTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}

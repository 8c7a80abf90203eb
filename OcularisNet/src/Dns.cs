using System;
using System.Net;
using System.Net.Sockets;

namespace OcularisNet
{
	public static class Dns
	{
		public const int DefaultPort = 80;

		public static IPEndPoint[] GetIPEndPoint(string hostAndOrPort)
		{
			var hostName = hostAndOrPort;
			var port = DefaultPort;
			var indexOfColon = hostAndOrPort.IndexOf(':');
			if (indexOfColon >= 0)
			{
				hostName = hostAndOrPort.Substring(0, indexOfColon);
				port = int.Parse(hostAndOrPort.Substring(indexOfColon + 1));
			}

			try
			{
				IPAddress parsedAddress;
				if (IPAddress.TryParse(hostName, out parsedAddress))
				{
					return new IPEndPoint[] { new IPEndPoint(parsedAddress, port) };
				}

				// Ask the network for the address
				var hostEntry = System.Net.Dns.GetHostEntry(hostName);
				if (hostEntry == null || hostEntry.AddressList.Length == 0)
					throw new Exception("Did not find hostname");

				// Take the first IP V4 address we find
				foreach (var address in hostEntry.AddressList)
				{
					if (address.AddressFamily == AddressFamily.InterNetwork)
						return new IPEndPoint[] { new IPEndPoint(address, port) };
				}

				// So it would seem we did not find an IP V4 address,
				// Fallback to just taking the first address we found. IPV6.
				return new IPEndPoint[] { new IPEndPoint(hostEntry.AddressList[0], port) };
			}
			catch (SocketException se)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("SocketException in OcularisNet.Dns.GetIPEndPoint - {0} {1}", hostName, se.Message));
				IPAddress ip;
				if (!IPAddress.TryParse(hostName, out ip))
					return new IPEndPoint[0];
				return new IPEndPoint[] { new IPEndPoint(ip, port) };
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(string.Format("Exception in OcularisNet.Dns.GetIPEndPoint - {0} {1}", hostName, ex.Message));
				IPAddress ip;
				if (!IPAddress.TryParse(hostName, out ip))
					return new IPEndPoint[0];
				return new IPEndPoint[] { new IPEndPoint(ip, port) };
			}
		}
	}
}

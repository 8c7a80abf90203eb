/*
 * Reports whether the configured host answers an ICMP echo, treating an empty address as reachable
 * and any exception as unreachable.
 */
using System;

using System.Net.NetworkInformation;

namespace Database
{
	public class Pinger
	{
		private string m_thirdParyIP;
		private Ping pingSender;

		public Pinger(string thirdParyIP)
		{
			m_thirdParyIP = thirdParyIP;
			pingSender = new Ping();
		}
		public Boolean Ping()
		{


			try
			{
				if (m_thirdParyIP != "")
				{
					DB.log.Debug("Pinging: " + m_thirdParyIP);
					// Blocks the calling thread until a reply arrives or the default timeout
					// expires.
					PingReply reply = pingSender.Send(m_thirdParyIP);
					DB.log.Debug("Pinging result: " + reply.Status.ToString());
					if (reply.Status == IPStatus.Success)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				return false;
			}

		}



	}
}

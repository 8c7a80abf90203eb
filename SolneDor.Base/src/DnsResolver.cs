/*
 * Resolves host names through Dns.GetHostEntry into address strings.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

#pragma warning disable 1591

namespace SolneDor.Base
{
  public class DnsResolver
  {
    public string ResolveFirst(string dnsName)
    {
      try
      {
        var names = Resolver(dnsName);
        // Returns the first address, or the input name unchanged when the list is empty.
        return (names.Length > 0) ? names[0] : dnsName;
      }
      catch (Exception)
      {
        // Any lookup failure, such as an unknown host, also falls back to returning the input
        // name.
        return dnsName;
      }
    }

    public string[] Resolver(string dnsName)
    {
      // Exceptions from the lookup propagate out of Resolver.
      var entry = Dns.GetHostEntry(dnsName);

      var result = new string[entry.AddressList.Length];

      for (int i = 0; i < entry.AddressList.Length; i++)
      {
        result[i] = entry.AddressList[i].ToString();
      }

      return result;
    }
  }
}

/*
 * Returns the address of the client calling the current WCF operation, read from the incoming
 * message's remote endpoint property, and logs it. It logs any exception, including one thrown
 * outside an operation context, and returns an empty string when no address is found.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
  public class RemoteEndpointReader : IRemoteEndpointReader
  {
    readonly ILogger _log = LoggerFactory.GetLogger(typeof (RemoteEndpointReader));

    public string GetIpAddress()
    {
      string ipAddress = "";
      try
      {
        var messageProperties = OperationContext.Current.IncomingMessageProperties;
        var endpointProperty = messageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;

        if (endpointProperty != null)
        {
          _log.Info("GetIpAddress", " Connection initiated from " + endpointProperty.Address);
          ipAddress = endpointProperty.Address;
        }
      }
      catch (Exception ex)
      {
        _log.Error("GetIpAddress", $"Exception occurred: {ex}");
      }
      
      return ipAddress;
    }
  }
}

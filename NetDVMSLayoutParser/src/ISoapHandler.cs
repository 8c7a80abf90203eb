/*
 * Contract for a SOAP server connection: post plain or raw requests within a timeout, and expose
 * its token, namespace manager and server namespace.
 */
using System;
using System.Xml;

namespace NetDVMSLayoutParser
{
    public interface ISoapHandler
    {
        string PostRawSoapRequest(string command, string rawrequest, TimeSpan timeout);
        string PostSoapRequest(string command, string request, TimeSpan timeout);
        string GetTokenString();
        XmlNamespaceManager GetNamespaceManager();
        string GetServerNS();
    }
}

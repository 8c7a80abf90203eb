/*
 * Declares the web HTTP service contract of the update server. Clients fetch update files as raw
 * streams from the 32-bit or 64-bit set, check whether a file exists, signal a finished download,
 * and post update information as JSON. The last two methods carry no OperationContract, so they
 * are not exposed as service operations.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IO;
using System.Collections.Generic;

namespace SolneDor.UpdateServer
{
    [ServiceContract]
    public interface IUploadManager
    {
        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "GetFile/{file}", BodyStyle = WebMessageBodyStyle.Bare)]
        Stream GetFile(string file);

        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "GetFile64/{file}", BodyStyle = WebMessageBodyStyle.Bare)]
        Stream GetFile64(string file);

        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "FinishedFile")]
        void FinishedFile();

        /// <summary>
        /// Without a UriTemplate, this operation is reached under its own method name.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", RequestFormat=WebMessageFormat.Json, ResponseFormat=WebMessageFormat.Json)]
        void SetUpdateInformation(InfoPackage infoPackage);

        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "CheckFile64/{file}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool CheckFile64(string file);

        [OperationContract, WebInvoke(Method = "GET", UriTemplate = "CheckFile/{file}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool CheckFile(string file);

        void OnClientStatusUpdate(List<ClientInformation> timedOutClients);

        string GetClientIpAdress();

    }
}

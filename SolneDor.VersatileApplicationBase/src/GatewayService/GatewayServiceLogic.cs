/*
 * Declares the service contract through which mobile, web and interface clients reach the video
 * management server. Every operation is available as a SOAP operation and as an HTTP endpoint
 * whose arguments arrive in the query string. A caller first gets a session ID from one of the
 * four Connect variants. Apart from those variants and Request_Client_URL, every operation takes
 * that ID as its first argument, and Disconnect ends the session. Most operations are wrapped HTTP
 * GETs that return a result object carrying an error code, where 0 means OK. The Bare operations
 * return raw streams, and the LPR delete and add/edit calls use DELETE and PUT instead of GET. The
 * interface holds no state, so anything carried from one call to the next is tied to the session
 * ID the caller passes back.
 */
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using SolneDor.DataAccess;
using SolneDor.EventInterface;
using SolneDor.GatewayService;
using SolneDor.GatewayService.Helper;
using SolneDor.VersatileApplicationBase.GatewayService.Helper;
using SolneDor.Media;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.CodeDom;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Web;
using System.Xml.Serialization;
using System.Net.WebSockets;
using SolneDor.TextResources;
using System.Security.Cryptography;


namespace SolneDor.GatewayService
{
    /// <summary xml:lang="en">Gateway Service to connect mobile devices with the SolneDor server.</summary>
    [WsdlDocumentation("SolneDor Gateway Service to connect mobile devices or other devices which implement SOAP to the SolneDor server.")]
    [ServiceContract(Namespace = "https://SolneDor.GatewayService")]
    public interface GatewayServiceLogic
    {
        //----------------------------------------------------------------------------------------------
        // Session related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This is the first method which should be called. It authenticates the users against the SolneDor server and returns a session ID for the users' sessions. If successful the interface returns the session ID, errorCode is 0 and the errorDescription is \"OK\", otherwise an empty string as session ID and the corresponding error.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("If success the interface returns the session ID otherwise an empty string.")]
        SessionLogon Connect(
            [WsdlParamOrReturnDocumentation("This is the user which will be login via the interface, he must be a user which is created in SolneDor")]string userName,
            [WsdlParamOrReturnDocumentation("Password of the user.")]string password,
            [WsdlParamOrReturnDocumentation("The type of system which is connecting (1 = mobile clients (e.g. Android, iPhone), 2 = Webclient, 3 = Interface)")]int type
            );

        /// <summary>
        /// Takes the same arguments as Connect plus a language code for error descriptions, and
        /// returns the same SessionLogon shape. It has its own name instead of overloading Connect
        /// because a WCF contract needs a unique operation name for every method; two methods named
        /// Connect would make the host throw while building the service description. The attribute
        /// sets no UriTemplate, so the HTTP route is the method name and each argument is read from
        /// the query string under its parameter name. Renaming a parameter therefore changes the
        /// public query key.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This is the first method which should be called. It authenticates the users against the SolneDor server and returns a session ID for the users' sessions. If successful the interface returns the session ID, errorCode is 0 and the errorDescription is \"OK\", otherwise an empty string as session ID and the corresponding error.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("If success the interface returns the session ID otherwise an empty string.")]
        SessionLogon Connect_Language(
            [WsdlParamOrReturnDocumentation("This is the user which will be login via the interface, he must be a user which is created in SolneDor")]string userName,
            [WsdlParamOrReturnDocumentation("Password of the user.")]string password,
            [WsdlParamOrReturnDocumentation("The type of system which is connecting (1 = mobile clients (e.g. Android, iPhone), 2 = Webclient, 3 = Interface)")]int type,
            [WsdlParamOrReturnDocumentation("The language for the error descriptions. (Valid languages are: en,de,fr,ru,tr,nl,sv,da,no,it)")]string language
            );

        /// <summary>
        /// Variant of Connect whose session lifetime comes from the caller, counted in seconds. For
        /// example, timeout=600 asks for a session valid for ten minutes, and the int type caps the
        /// value at 2147483647 seconds. WCF fills any query variable that is absent from the URL
        /// with the type's default. An omitted timeout therefore reaches the implementation as 0
        /// rather than as a server default, and an omitted type arrives as 0, which is outside the
        /// documented values 1 to 3.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This is the first method which should be called. It authenticates the users against the SolneDor server and returns a session ID for the users' sessions. The timeout (in seconds) the session should be valid. If successful the interface returns the session ID, errorCode is 0 and the errorDescription is \"OK\", otherwise an empty string as session ID and the corresponding error.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("If success the interface returns the session ID otherwise an empty string.")]
        SessionLogon Connect_Custom_Timeout(
            [WsdlParamOrReturnDocumentation("This is the user which will be login via the interface, he must be a user which is created in SolneDor")]string userName,
            [WsdlParamOrReturnDocumentation("Password of the user.")]string password,
            [WsdlParamOrReturnDocumentation("The type of system which is connecting (1 = mobile clients (e.g. Android, iPhone), 2 = Webclient, 3 = Interface)")]int type,
            [WsdlParamOrReturnDocumentation("The timeout (in seconds) the session should be valid")]int timeout
            );

        /// <summary>
        /// Combines the custom timeout and the language selection in one login call. Over HTTP the
        /// order of query parameters does not matter, because each value is bound by name. In a
        /// wrapped SOAP request the parameters appear as child elements in declaration order:
        /// userName, password, type, timeout, language. Reordering or inserting parameters here
        /// therefore changes the SOAP message shape that generated clients depend on, even though
        /// HTTP callers would notice nothing.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This is the first method which should be called. It authenticates the users against the SolneDor server and returns a session ID for the users' sessions. The timeout (in seconds) the session should be valid. If successful the interface returns the session ID, errorCode is 0 and the errorDescription is \"OK\", otherwise an empty string as session ID and the corresponding error.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("If success the interface returns the session ID otherwise an empty string.")]
        SessionLogon Connect_Custom_Timeout_Language(
            [WsdlParamOrReturnDocumentation("This is the user which will be login via the interface, he must be a user which is created in SolneDor")]string userName,
            [WsdlParamOrReturnDocumentation("Password of the user.")]string password,
            [WsdlParamOrReturnDocumentation("The type of system which is connecting (1 = mobile clients (e.g. Android, iPhone), 2 = Webclient, 3 = Interface)")]int type,
            [WsdlParamOrReturnDocumentation("The timeout (in seconds) the session should be valid")]int timeout,
            [WsdlParamOrReturnDocumentation("The language for the error descriptions. (Valid languages are: en,de,fr,ru,tr,nl,sv,da,no,it)")]string language
            );

        /// <summary>
        /// Unlike most operations in this contract, it returns a bare bool instead of an
        /// ErrorObject, so a failed disconnect gives the caller no error code or description to
        /// show. After a successful call the session ID no longer identifies a session. Any polling
        /// the client still runs with it, such as Request_Alarm or Ping, is then calling with a
        /// dead ID and should be stopped first. Passing an empty or unknown ID yields false under
        /// the contract's stated result.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("Disconnects the user from the SolneDor server and deletes the session. If everything went fine the interface returns true, otherwise false.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("If everything went fine the interface returns true, otherwise false.")]
        bool Disconnect(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );

        /// <summary>
        /// Acts on the user bound to the session ID, so there is no user name parameter and a
        /// session can only change its own password. Both passwords travel as query string values
        /// on a GET. The caller must therefore percent-encode characters such as &amp;, = or +: an
        /// unencoded &amp; splits the value, and a literal + is decoded as a space, so a password
        /// of a+b would arrive as "a b". The ErrorObject result carries the rejection reason when
        /// the new password breaks the configured rules.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method changes the password of the current logged in user of the session. The new password must not be empty and must correespond to the SolneDor password guidelines. That means, it isn't allowed to set an empty password and it isn't allowed to set an unsecure password if the administrator has set the option to the user account in the SolneDor configuration.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        ErrorObject Change_Password(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("Old password of the user.")]string oldPassword,
            [WsdlParamOrReturnDocumentation("New password of the user.")]string newPassword
            );

        //----------------------------------------------------------------------------------------------
        // Alarm related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a complete list of alarm scenarios which are associated with the user. Only information about name, ID and priority are stored in the objects.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a complete list of alarm scenarios which are associated with the user.")]
        AlarmScenarios Request_Alarm_Scenario_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );


        /// <summary>
        /// The explicit UriTemplate binds each {name} in braces to the method parameter of the same
        /// name. Renaming a parameter without changing the template makes the host fail when it
        /// loads the contract. The priority arguments choose the search mode. With startPriority=-1
        /// and endPriority=-1, the scenarios come from alarmScenarioIDs. With startPriority=1 and
        /// endPriority=5, scenarios are picked by that priority range and any IDs in the list are
        /// ignored. An omitted priority arrives as 0, not -1, so a caller relying on the ID list
        /// must send -1 explicitly.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method is used to search for triggered alarms. It returns a list wih all the triggered alarms with the specified parameters.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped,
        UriTemplate = "Search_Triggered_Alarms?sessionID={sessionID}&startTime={startTime}&endTime={endTime}&startPriority={startPriority}&endPriority={endPriority}&alarmScenarioIDs={alarmScenarioIDs}")]
        [return: WsdlParamOrReturnDocumentation("Returns a complete list of triggered alarm scenarios with all the information to the alarms.")]
        TriggeredAlarms Search_Triggered_Alarms(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The time for the beginning of the search.")]long startTime,
            [WsdlParamOrReturnDocumentation("The time for the end of the search.")]long endTime,
            [WsdlParamOrReturnDocumentation("The start priority of the alarm scenarios. If this is set to -1 then the alarmScenarioIDs are taken for the search, otherwise the priority to identify the alarm scenarios.")]int startPriority,
            [WsdlParamOrReturnDocumentation("The end priority of the alarm scenarios. If this is set to -1 then the alarmScenarioIDs are taken for the search, otherwise the priority to identify the alarm scenarios.")]int endPriority,
            [WsdlParamOrReturnDocumentation("A list of alarm scenario IDs which should used for the search. If priority parameter is set then this list will be ignored, so set priority to -1 if you want to use this list.")]List<long> alarmScenarioIDs
        );

        /// <summary>
        /// Meant to be called in a loop: each call yields at most one alarm, the oldest one not yet
        /// sent to this session. An empty queue is signalled by alarm ID -1 together with error
        /// code 0, so a client must test the ID and not only the error code, or it will treat
        /// "nothing pending" as a real alarm. The returned alarm ID is the key later passed to
        /// Confirm_Alarm, Refuse_Alarm or Request_Archive_RTSP.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("The client should poll this method to receive the alarms. Every call returns only one alarm and only those which have not been sent before to the session or confirmed by other sessions. The oldest not confirmed alarm will be send to the caller. If no alarm is in the queue an alarmobject with the errorcode 0 will be returned and the alarm ID is -1.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a complete alarm which provide the alarm ID, alarmscenario ID, time of the alarm, description, involved cameras with thumbnail (Base64-encoded JPEG) and an error code with description. If everything is OK the errorcode is 0.")]
        AlarmObject Request_Alarm(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );

        [OperationContract]
        [WsdlDocumentation("This method should be called to register a callback for alarm events")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description 'OK'. A lease time in ms since 1.1.1970. You can see at 'Best before', if registry isn't renewed up to this time, the callback will be removed.")]
        CallbackInfo Register_Callback_Event_Alarm(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("IP or host address the callback is listening on, e.g. 10.0.8.131")]string host,
            [WsdlParamOrReturnDocumentation("The port the callback host is listening on, e.g. 8081")]int port,
            [WsdlParamOrReturnDocumentation("REST path of the callback without http://host:port, e.g. /alarm/event/sink")]string url,
            [WsdlParamOrReturnDocumentation("True if the callback is listening on https, false otherwise.")] bool https
        );

        /// <summary>
        /// Starts the alarm scenario whose ID the caller got from Request_Alarm_Scenario_List; it
        /// does not take the ID of an existing alarm. If alarmScenarioID is missing from the query
        /// string, it arrives as 0 instead of producing a binding error, so the caller sees
        /// whatever error the server gives for an unknown scenario 0. Success is reported only
        /// through the ErrorObject, with error code 0 meaning the trigger was accepted.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method should be called to trigger an alarm.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        ErrorObject Trigger_Alarm(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The alarm scenario ID of the alarm to be started")]long alarmScenarioID
            );

        /// <summary>
        /// Single-alarm form of Confirm_Alarms. Confirming is global: once confirmed, the alarm
        /// stops being handed out to every session. Refusing, by contrast, removes it only from the
        /// calling session. alarmID must be an ID returned by Request_Alarm. The -1 that
        /// Request_Alarm uses to mean "no alarm" is not a confirmable alarm, so a polling loop
        /// should confirm only after checking that the ID is not -1.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method should be called to confirm an alarm. A confirmed alarm won't be send anymore to the clients and will be confirmed on the SolneDor server. Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        ErrorObject Confirm_Alarm(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The alarm ID which had been sent from Request_Alarm to identify the alarm.")]long alarmID
            );

        /// <summary>
        /// Single-alarm form of Refuse_Alarms. Refusing is scoped to the calling session: the alarm
        /// is no longer delivered to it, the refusal is logged on the server, and other sessions
        /// keep receiving the alarm normally. Use Confirm_Alarm instead when the alarm should be
        /// closed for everyone. alarmID comes from Request_Alarm, and an omitted value arrives as
        /// 0.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method should be called to refuse an alarm. It won't be send anymore to the session and will be logged on the SolneDor server that the user has refuse it. All other users will receive this alarm as a usual alarm. Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        ErrorObject Refuse_Alarm(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The alarm ID which was sent from Request_Alarm to identify the alarm.")]long alarmID
            );

        //----------------------------------------------------------------------------------------------
        // RTSP and send JPEG for playback or live function
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a RTSP URL for live viewing of the camera with the given parameters. Returns the RTSP URL for the given camera if possible, otherwise the RTSP URL is an empty string. The error code is 0 if everything went fine.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the RTSP URL for the given camera if possible, otherwise the RTSP URL is an empty string. The error code is 0 if everything went fine.")]
        RTSPObject Request_Live_RTSP(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraID,
        [WsdlParamOrReturnDocumentation("The video codec for the video stream. You can set it to \"h264\", \"mjpeg\" or \"original\".")]string codec,
        [WsdlParamOrReturnDocumentation("Frames per second for the streamed video. If the value is set larger than 25, it will be automatically set to 25")]int fps,
        [WsdlParamOrReturnDocumentation("The width (in pixel) of the video which should be streamed.")]int width,
        [WsdlParamOrReturnDocumentation("The height (in pixel) of the video which should be streamed.")]int height
        );

        /// <summary>
        /// Same contract as Request_Live_RTSP with one extra argument that selects a stream
        /// classification. Valid classification values are listed per camera by
        /// Request_Stream_Profile_Info. The fps argument is capped: a request for 30 fps is served
        /// at 25, while a request for 15 stays at 15. The codec string is one of h264, mjpeg or
        /// original. An empty RTSP URL in the result means no stream could be provided, and the
        /// error code says why.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns a RTSP URL for live viewing of the camera with the given parameters. Returns the RTSP URL for the given camera if possible, otherwise the RTSP URL is an empty string. The error code is 0 if everything went fine.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the RTSP URL for the given camera if possible, otherwise the RTSP URL is an empty string. The error code is 0 if everything went fine.")]
        RTSPObject Request_Live_RTSP_With_Classification(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraID,
        [WsdlParamOrReturnDocumentation("The video codec for the video stream. You can set it to \"h264\", \"mjpeg\" or \"original\".")] string codec,
        [WsdlParamOrReturnDocumentation("Frames per second for the streamed video. If the value is set larger than 25, it will be automatically set to 25")]int fps,
        [WsdlParamOrReturnDocumentation("The width (in pixel) of the video which should be streamed.")]int width,
        [WsdlParamOrReturnDocumentation("The height (in pixel) of the video which should be streamed.")]int height,
        [WsdlParamOrReturnDocumentation("The video classification for the video stream you want to use.")]int classificationID
        );

        /// <summary>
        /// Two lookup modes are chosen by alarmID. If alarmID is a real alarm ID from
        /// Request_Alarm, that alarm locates the recording. If alarmID is -1, the timestamp alone
        /// locates the archive data. An omitted alarmID arrives as 0, not -1, so callers without an
        /// alarm must send -1 explicitly to get the timestamp mode. fps is capped at 25 as in the
        /// live variant.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns a RTSP URL for the alarm from the camera with the given parameters. Returns the RTSP URL for the given archive stream if possible, otherwise the RTSP URL is an empty string. The error code is 0 if everything went fine.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the RTSP URL for the given archive stream if possible, otherwise the RTSP URL is an empty string. The error code is 0 if everything went fine.")]
        RTSPObject Request_Archive_RTSP(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraID,
        [WsdlParamOrReturnDocumentation("The alarm ID which was sent of Request_Alarm to identify the alarm. If you don't have an alarmID you can set the alarmID to -1, the method will then use the given timestamp to search the data for the stream. ")]long alarmID,
        [WsdlParamOrReturnDocumentation("The timestamp from the alarm which was sent from Request_Alarm to identify the alarm.")]long timestamp,
        [WsdlParamOrReturnDocumentation("The video codec for the video stream. You can set it to \"h264\", \"mjpeg\" or \"original\".")]string codec,
        [WsdlParamOrReturnDocumentation("Frames per second for the streamed video. If the value is set larger than 25, it will be automatically set to 25")]int fps,
        [WsdlParamOrReturnDocumentation("The width (in pixel) of the video which should be streamed.")]int width,
        [WsdlParamOrReturnDocumentation("The height (in pixel) of the video which should be streamed.")]int height
        );

        /// <summary>
        /// Differs from Request_Archive_RTSP in two ways. It has no fps argument, because playback
        /// runs as fast as the encoder can produce frames. It also takes an endTimestamp that
        /// bounds where the stream stops. For example, timestamp=1000000 and endTimestamp=1060000
        /// describe one minute of archive, since both are in milliseconds. alarmID selects the
        /// lookup mode exactly as in Request_Archive_RTSP, with -1 meaning "use the timestamp".
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns a RTSP URL for the alarm or archive stream from the camera with the given parameters. The stream will be as fast as the Transcoding Engine can encode it. Returns the RTSP URL for the given archive stream if possible, otherwise the RTSP URL is an empty string. The error code is 0 if everything went fine.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("This method returns a RTSP URL for the alarm or archive stream from the camera with the given parameters. The stream will be as fast as the Transcoding Engine can encode it. Returns the RTSP URL for the given archive stream if possible, otherwise the RTSP URL is an empty string. The error code is 0 if everything went fine.")]
        RTSPObject Request_Fast_Archive_RTSP(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraID,
        [WsdlParamOrReturnDocumentation("The alarm ID which was sent of Request_Alarm to identify the alarm. If you don't have an alarmID you can set the alarmID to -1, the method will then use the given timestamp to search the data for the stream. ")]long alarmID,
        [WsdlParamOrReturnDocumentation("The timestamp from the alarm which was sent from Request_Alarm to identify the alarm.")]long timestamp,
        [WsdlParamOrReturnDocumentation("The end timestamp when the stream should end.")]long endTimestamp,
        [WsdlParamOrReturnDocumentation("The video codec for the video stream. You can set it to \"h264\", \"mjpeg\" or \"original\".")]string codec,
        [WsdlParamOrReturnDocumentation("The width (in pixel) of the video which should be streamed.")]int width,
        [WsdlParamOrReturnDocumentation("The height (in pixel) of the video which should be streamed.")]int height
        );



        [OperationContract]
        [WsdlDocumentation("This method provides a way to provide an RTSP stream to the SolneDor system. You have to specify an unique ID which was set before in the SolneDor configuration, the host and IP where the RTSP proxy can find the stream. The RTSP proxy will connect to  rtsp://<your host>/video?videoprovided=<random Gateway Service generated videosession ID>, so you have to provide a RTSP server which accepts the URL.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Provide_RTSP_Stream(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("An unique identifier which must be set in the SolneDor configuration for MobileCam.")]string deviceID,
        [WsdlParamOrReturnDocumentation("The host IP and port where the stream is provided (e.g. 192.68.6.1:8088). If no port is given then standard RTSP port 554 will be used.")]string host
        );

        //----------------------------------------------------------------------------------------------
        // Camera related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a list of available (active and working) cameras for the user. The entity ID and name of the camera configured in SolneDor is returned.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available (active and working) cameras for the user with entity ID and name.")]
        Entities Request_Camera_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );

        /// <summary>
        /// Returns the same cameras as Request_Camera_List but as CameraEntities, which carry the
        /// camera feature details along with ID and name. Use this when a client must decide what
        /// to offer per camera, such as PTZ controls, without a separate Request_Camera_Info call
        /// for each camera. The camera IDs it returns are the cameraEntityID values the rest of the
        /// contract expects.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns a detailed list of available (active and working) cameras for the user. The entity ID and name of the camera configured in SolneDor is returned with all the features a camera can do.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a detailed list of available (active and working) cameras for the user with entity ID and name with all features a camera can do.")]
        CameraEntities Request_Detailed_Camera_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );

        /// <summary>
        /// Per-camera detail lookup keyed by a cameraEntityID taken from Request_Camera_List. It
        /// returns a CameraEntityInfo for that single camera. An omitted cameraEntityID arrives as
        /// 0 through WCF query binding, so the call still reaches the implementation and the
        /// outcome is reported through the result's error fields rather than as an HTTP binding
        /// failure.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns the information about the camera for the user.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the information about the camera entity")]
        CameraEntityInfo Request_Camera_Info(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera entity ID which was sent from Request_Camera_List.")]long cameraEntityID
            );

        /// <summary>
        /// Returns the GPS settings of one camera as CameraGpsInfo, keyed by a cameraEntityID from
        /// Request_Camera_List. It is a read-only query, and nothing in this contract writes camera
        /// GPS settings. Send_Coordinates reports the position of the calling session, not of a
        /// camera, and does not affect what this operation returns.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns the information about the camera GPS settings for the user.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the information about the GPS settings for the camera entity")]
        CameraGpsInfo Request_GPS_Info(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera entity ID which was sent from Request_Camera_List.")]long cameraEntityID
            );

        /// <summary>
        /// showVmdZones is bound from the query string as a bool, so it must be sent as true or
        /// false. An omitted value arrives as false and yields the plain reference image. The
        /// result pairs the image with the timestamp at which that reference image was created.
        /// That timestamp says how old the reference is and has nothing to do with the archive
        /// timestamps taken by the JPEG operations.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns a reference image and timestamp of creation from the camera.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the reference image and timestamp of creation from the camera.")]
        ReferenceImageData Request_Reference_Image_Data(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera entity ID which was sent from Request_Camera_List.")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("True if VMD zones should be included in the image")]bool showVmdZones
            );

        /// <summary>
        /// Returns an empty list in two different situations: the camera supports PTZ but has no
        /// presets, or the camera has no PTZ at all. A client therefore cannot tell these cases
        /// apart from this result alone. The entity IDs in the list are the presetPositionID values
        /// accepted by Move_Camera_To_PTZ_Preset_Position together with the same cameraID.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns a list of available PTZ preset positions. If no PTZ presets are definded an empty list will be returned. Also if no PTZ is possible there will be an empty list.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available PTZ presets for the user with entity ID and name.")]
        Entities Request_PTZ_Preset_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List ")]long cameraEntityID
            );

        //----------------------------------------------------------------------------------------------
        // Layer related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a list of available layers for the user. The entity ID and name of the layer configured in SolneDor is returned.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available layers for the user with entity ID and name.")]
        Entities Request_Layer_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );

        /// <summary>
        /// Keyed by a layerEntityID from Request_Layer_List. The LayerInfo result describes every
        /// grid element shown in that layer, so a client can rebuild the layout and then request
        /// streams for the cameras it contains. The same layer ID is what
        /// ShowLayer_OnVideowallDisplay takes when the layer should appear on a videowall display
        /// instead.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns the information about the displayed grid elements of the given layer for the user.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the information about every single grid element which is displayed in the layer")]
        LayerInfo Request_Layer_Info(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The layer ID which was sent from Request_Layer_List.")]long layerEntityID
            );

        //----------------------------------------------------------------------------------------------
        // WebPage related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a list of available web pages for the user. The entity ID and name of the web page configured in SolneDor is returned.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available web pages for the user with entity ID and name.")]
        WebPageEntities Request_WebPage_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );

        /// <summary>
        /// Keyed by a webPageEntityID from Request_WebPage_List, and returns the details of that
        /// one web page as WebPageEntityInfo. The list operation returns WebPageEntities instead of
        /// the generic Entities type used for cameras and layers. Code that handles lists
        /// generically must therefore treat web pages separately.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns the information about the web page for the user.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the information about the web page entity")]
        WebPageEntityInfo Request_WebPage_Info(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The web page entity ID which was sent from Request_WebPage_List.")]long webPageEntityID
            );

        //----------------------------------------------------------------------------------------------
        // Map related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns the information of the map which includes the displayed background and icons of the showed entities in the map for the user.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the information about the map entity")]
        MapInfo Request_Map_Info(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The map entity ID which was sent from Request_Entity_Tree.")]long mapEntityID
            );

        //----------------------------------------------------------------------------------------------
        // PTZ and Controlmode functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method activate the given PTZ preset position at the camera. If an user at a normal SolneDor client locked the PTZ control the camera won't move to the given position, but you will receive the error code 0. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Move_Camera_To_PTZ_Preset_Position(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The PTZ preset ID which was sent from Request_PTZ_Preset_List")]long presetPositionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraID
            );

        /// <summary>
        /// The three enum arguments are bound from the query string by member name, for example
        /// ptzDirection=UPLEFT&amp;ptzZoom=NONE&amp;ptzSpeed=MEDIUM. A name that is not a member of
        /// the enum fails during binding, before the operation runs. Setting direction and zoom
        /// both to NONE asks the camera to stay still. An error code of 0 does not prove the camera
        /// moved, since a PTZ lock held by another client is documented to still report 0.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method moves the given camera to the given direction or zoom and speed. If an user at a normal SolneDor client locked the PTZ control the camera won't move to the given position, but you will receive the error code 0.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Set_PTZ(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")] string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")] long cameraID,
        [WsdlParamOrReturnDocumentation("You have eight directions to set and one stall position (NONE, UP, UPRIGHT, RIGHT, DOWNRIGHT, DOWN, DOWNLEFT, LEFT, UPLEFT)")] PTZDirection ptzDirection,
        [WsdlParamOrReturnDocumentation("You can set to zoom in/out (ZOOMIN,ZOOMOUT) or don't zoom (NONE)")] PTZZoom ptzZoom,
        [WsdlParamOrReturnDocumentation("You can set three step of speed (SLOW,MEDIUM,FAST)")] PTZSpeed ptzSpeed
        );

        /// <summary>
        /// mode and command combine into nine possible requests: each of DAYNIGHT, FOCUS and IRIS
        /// with PLUS, MINUS or AUTO. For example, mode=FOCUS&amp;command=AUTO hands focus back to
        /// the camera, while mode=IRIS&amp;command=PLUS nudges the iris manually. Both enums are
        /// bound by name from the query string, so a misspelled member fails during binding, before
        /// the operation runs.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method controls the Iris, Focus and Day-Night mode for the given camera.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Set_DayNight_Iris_Focus(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")] string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")] long cameraID,
        [WsdlParamOrReturnDocumentation("You can set three different modes (DAYNIGHT,FOCUS,IRIS) to control.")] DNIFMode mode,
        [WsdlParamOrReturnDocumentation("You can control the mode manually (with PLUS,MINUS) or set it to automatically (AUTO) for the given mode.")] DNIFCommand command
        );

        //----------------------------------------------------------------------------------------------
        // Archive related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a list of available archive recording ranges of the given camera.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available archive recordings with start and end timestamp (ms since 1.1.1970) and type of recording (0 = standard recording and 1 = alarm recording)")]
        ArchiveRanges Request_Archive_Ranges(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID
            );

        //----------------------------------------------------------------------------------------------
        // Live and archive JPEG functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a base64-encoded live JPEG image of the camera in the given resolution. REMARK: Polling this method causes some CPU load on the SOAP interface, keep in mind. REMARK: Wherever possible, please use the Request_Live_RTSP method for streaming.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an base64-encoded live JPEG image from the camera.")]
        CameraImage Request_Live_JPEG(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth
         );

        /// <summary>
        /// Same inputs as Request_Live_JPEG, but the returned image includes the configured VMD
        /// zones drawn over the frame. imageWidth fixes only the width, and the height follows the
        /// camera's aspect ratio. For example, a 1920×1080 camera requested at width 640 yields
        /// 640×360. The image comes back base64-encoded inside the CameraImage result, so the
        /// response is about a third larger than the raw JPEG.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns a base64-encoded live JPEG image of the camera with VMD zones. REMARK: Polling this method causes some CPU load on the SOAP interface, keep in mind.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an base64-encoded live JPEG image from the camera.")]
        CameraImage Request_Live_JPEG_With_VMD_Zones(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth
         );

        /// <summary>
        /// Same inputs as Request_Live_JPEG, but the result carries the camera name and timestamp
        /// rendered below the picture. The returned image is therefore taller than the
        /// width-derived height alone: at width 640 on a 16:9 camera, the picture part is 360
        /// pixels and the caption strip is added below it. As with the other live JPEG calls, each
        /// poll costs CPU on the gateway.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns a base64-encoded live JPEG image of the camera in the given resolution. REMARK: Polling this method causes some CPU load on the SOAP interface, keep in mind. REMARK: Wherever possible, please use the Request_Live_RTSP method for streaming.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an base64-encoded live JPEG image from the camera with camera name and timestamp below the image.")]
        CameraImage Request_Live_JPEG_With_Timestamp(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth
         );

        /// <summary>
        /// Returns CameraJpegImage instead of the CameraImage type used by the public JPEG calls,
        /// so results from the two families are not interchangeable. The contract marks it as
        /// internal and subject to change, so external clients should not depend on its shape. Its
        /// arguments match Request_Live_JPEG exactly: session, camera and target width.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method is for internal use only. Expect changes and different behaviour from version to version.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("This method is for internal use only.")]
        CameraJpegImage Prepare_Live_JPEG_Stream(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")] string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")] long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")] int imageWidth
         );

        /// <summary>
        /// Archive counterpart of Prepare_Live_JPEG_Stream. Its parameter order differs from
        /// Request_Archive_JPEG: here timestamp comes before imageWidth, while there imageWidth
        /// comes first. HTTP callers binding by name are unaffected, but SOAP clients that build
        /// the wrapped request in declaration order must follow this order. The result is
        /// CameraJpegImage, like the live variant.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method is for internal use only. Expect changes and different behaviour from version to version.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("This method is for internal use only.")]
        CameraJpegImage Prepare_Archive_JPEG_Stream(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")] string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")] long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The timestamp of the archive you want in ms since 01.01.1970")] long timestamp,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")] int imageWidth
         );

        /// <summary>
        /// Fetches the archived frame at the given timestamp, scaled to imageWidth with the height
        /// derived from the aspect ratio. For example, width 320 on a 4:3 camera gives 320×240. The
        /// image is base64 inside CameraImage. Ranges from Request_Archive_Ranges show which
        /// timestamps can be served, and Request_Archive_JPEG_Stepwise is the call for moving frame
        /// by frame from here.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns an archive JPEG image of the camera in the given resolution and of the given timestamp. REMARK: Polling this method causes some CPU load on the SOAP interface, keep in mind. REMARK: Wherever possible, please use the Request_Archive_RTSP method for streaming.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an base64-encoded archive JPEG image from the camera.")]
        CameraImage Request_Archive_JPEG(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth,
            [WsdlParamOrReturnDocumentation("The timestamp of the archive you want in ms since 01.01.1970")]long timestamp
         );

        /// <summary>
        /// Same as Request_Archive_JPEG but with the camera name and timestamp rendered below the
        /// image, like Request_Live_JPEG_With_Timestamp for live frames. Parameter order is
        /// imageWidth then timestamp, matching Request_Archive_JPEG and not
        /// Prepare_Archive_JPEG_Stream, which matters only to SOAP clients that send arguments in
        /// declaration order.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns an archive JPEG image of the camera in the given resolution and of the given timestamp with camera name and timestamp below the image. REMARK: Polling this method causes some CPU load on the SOAP interface, keep in mind. REMARK: Wherever possible, please use the Request_Archive_RTSP method for streaming.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an base64-encoded archive JPEG image from the camera.")]
        CameraImage Request_Archive_JPEG_With_Timestamp(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth,
            [WsdlParamOrReturnDocumentation("The timestamp of the archive you want in ms since 01.01.1970")]long timestamp
         );

        /// <summary>
        /// Steps through the archive one frame at a time. For the next frame, take the timestamp T
        /// of the image just returned and call again with T+1 and FORWARD. For the previous frame,
        /// call with T-1 and BACKWARD. Passing T itself can return the same frame again. direction
        /// is bound by enum member name from the query string.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns the next or previous archive JPEG image of the camera in the given resolution and of the given timestamp. REMARK: Polling this method causes some CPU load on the SOAP interface, keep in mind. REMARK: Wherever possible, please use the Request_Archive_RTSP method for streaming. So if you want to step through the archive then call this method with the timestamp returned from the image and add or decrease the timestamp with 1.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an base64-encoded archive JPEG image from the camera.")]
        CameraImage Request_Archive_JPEG_Stepwise(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth,
            [WsdlParamOrReturnDocumentation("The timestamp of the archive you want in ms since 01.01.1970")]long timestamp,
            [WsdlParamOrReturnDocumentation("The direction of the step. FORWARD (next available P-Frame or I-Frame (which occur first)) or BACKWARD (previous available P-Frame or I-Frame (which occur first)).")]StepDirection direction
         );

        //----------------------------------------------------------------------------------------------
        // Stream Classification related functions
        //---------------------------------------------------------------------------------------------


        [OperationContract]
        [WsdlDocumentation("This method returns a list of available stream classifications for the specified camera.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available stream classifications for specified camera.")]
        StreamProfileInfo Request_Stream_Profile_Info(
        string sessionID,
        long cameraEntityID
        );

        //----------------------------------------------------------------------------------------------
        // Bookmark related functions
        //---------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a list of available bookmarks for the specified camera.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available bookmarks for specified bookmarks.")]
        BookmarkEntities Request_Bookmark_List(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
        [WsdlParamOrReturnDocumentation("The start timestamp for this request. So if you want only specific bookmarks from a specific time then set this timestamp and stopTimestamp in ms since 01.01.1970. If not then set this to -1.")] long startTimestamp,
        [WsdlParamOrReturnDocumentation("The stop timestamp for this request. So if you want only specific bookmarks from a specific time then set this timestamp and startTimestamp in ms since 01.01.1970. If not then set this to -1.")] long stopTimestamp,
        [WsdlParamOrReturnDocumentation("The keywords for this search. If you just want bookmarks with specific keyword, then set this parameter otherwise leave this empty.")]string keywords
        );

        /// <summary>
        /// bookmarkID chooses between creating and updating. A value of -1 creates a new bookmark,
        /// while an ID from Request_Bookmark_List updates that bookmark. An omitted bookmarkID
        /// arrives as 0, not -1, so a client that wants a new bookmark must send -1 explicitly. The
        /// timestamp is in milliseconds since 1970. Both text fields travel in the query string and
        /// must be percent-encoded.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method adds a new bookmark at the given camera with the given parameters.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Set_Bookmark(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
        [WsdlParamOrReturnDocumentation("The bookmark ID which was sent from Request_Bookmark_List if you want to update an bookmark, otherwise set it to -1")] long bookmarkID,
        [WsdlParamOrReturnDocumentation("The timestamp where the bookmark should be set in ms since 01.01.1970")] long timestamp,
        [WsdlParamOrReturnDocumentation("The name for the bookmark.")] string name,
        [WsdlParamOrReturnDocumentation("The description of the bookmark.")] string description
        );


        /// <summary>
        /// Removes a bookmark by the ID returned from Request_Bookmark_List. It takes no camera ID,
        /// so the bookmark ID alone identifies the target. Because this is a GET, the deletion is
        /// triggered by any fetch of the URL. A result with error code 0 means the deletion
        /// succeeded.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method deletes the bookmark with the specified ID.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Delete_Bookmark(
               [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
               [WsdlParamOrReturnDocumentation("The bookmark ID which was sent from Request_Bookmark_List")] long bookmarkID
            );

        //----------------------------------------------------------------------------------------------
        // Button related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method returns a list of available buttons for the user. You can start the button action with Start_Button_Action.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available buttons for the user. Only buttons with the type of Action, StartAlarm and EndAlarm are supported.")]
        ButtonEntities Request_Button_List(
               [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );


        /// <summary>
        /// Begins alarm recording on one camera chosen by its cameraEntityID. It is paired with
        /// Stop_Alarm_Recording, which takes the same two arguments. Nothing in the signature
        /// limits how long the recording runs, so the caller ends it with that stop call. The
        /// outcome comes back as an ErrorObject.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method starts the alarm recording for the specified camera.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Start_Alarm_Recording(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Camera_List.")]long cameraEntityID
        );

        /// <summary>
        /// Ends the alarm recording that Start_Alarm_Recording began for the same cameraEntityID.
        /// Start and stop are separate GETs with no token linking them, so the camera ID alone ties
        /// the two calls together. A client that started recordings on several cameras must stop
        /// each camera separately.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method stops the alarm recording for the specified camera.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Stop_Alarm_Recording(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Camera_List.")]long cameraEntityID
        );

        /// <summary>
        /// Switches the five analytics overlays for the camera's running video. Each bool is bound
        /// separately from the query string, and any omitted flag arrives as false. A call that
        /// sends only showObjects=true therefore also turns off classifications, rules, counters
        /// and paths. Send all five flags on every call to avoid clearing overlays by accident.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method sets parameters for a running video session")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Set_Metadata_Parameters(
               [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
               [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Camera_List.")]long cameraEntityID,
               [WsdlParamOrReturnDocumentation("Show the boundingbox around the objects detected in the video")]bool showObjects,
               [WsdlParamOrReturnDocumentation("Show the classification of the objects detected in the video")]bool showClassifications,
               [WsdlParamOrReturnDocumentation("Show the configured rules in the video")]bool showRules,
               [WsdlParamOrReturnDocumentation("Show object counter in the video")]bool showCounters,
               [WsdlParamOrReturnDocumentation("Show the path of detected objects in the video")]bool showPaths
            );

        /// <summary>
        /// Same five overlay flags as Set_Metadata_Parameters, but aimed at one video session named
        /// by the string videoSessionID returned from Request_Live_RTSP or Request_Archive_RTSP,
        /// rather than at a camera. As with the camera form, every flag left out of the query
        /// string arrives as false, so partial updates clear the omitted overlays.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method sets parameters for a running video session")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Set_Metadata_Parameters_For_VideoSession(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")] string sessionID,
            [WsdlParamOrReturnDocumentation("The videoSessionId which was sent from Request_Live_RTSP or Request_Archive_RTSP")] string videoSessionID,
            [WsdlParamOrReturnDocumentation("Show the boundingbox around the objects detected in the video")] bool showObjects,
            [WsdlParamOrReturnDocumentation("Show the classification of the objects detected in the video")] bool showClassifications,
            [WsdlParamOrReturnDocumentation("Show the configured rules in the video")] bool showRules,
            [WsdlParamOrReturnDocumentation("Show object counter in the video")] bool showCounters,
            [WsdlParamOrReturnDocumentation("Show the path of detected objects in the video")] bool showPaths
         );

        /// <summary>
        /// Runs the action behind one button, chosen by a buttonEntityID from Request_Button_List.
        /// That list includes only buttons of the Action, StartAlarm and EndAlarm types. The result
        /// reports only whether the action was started, and nothing in the returned ErrorObject
        /// carries output from the action itself.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method starts the action behind the button. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Start_Button_Action(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The button ID which was sent from Request_Button_List.")]long buttonEntityID
        );

        //----------------------------------------------------------------------------------------------
        // Supporting functions
        //---------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method can be used to refresh the session or just to know if the connection to the Gateway Service  is alive.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Ping(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")] string sessionID
        );

        /// <summary>
        /// Takes a session ID like the other operations, so the version is available only to a
        /// logged-in caller. The result carries version and patchlevel next to the usual error code
        /// and description, so a client can check compatibility right after Connect, before using
        /// operations that the contract marks as liable to change.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method returns the version and patchlevel of the Gateway Service.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the version, patchlevel and OK (error code 0) and error description.")]
        VersionInfo Request_Version_Info(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
        );

        /// <summary>
        /// Records that the client exported a single image; the export itself happens outside this
        /// call. timestamp selects the source: 0 means a live image, while a nonzero value in
        /// milliseconds since 1970 marks an archive frame. For example, exporting the live view
        /// sends 0, and exporting an archive frame sends that frame's timestamp. exportTarget is
        /// free text such as a file path or a mail recipient.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method is used to trigger an event on the server after exporting a single image for logging")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Send_Single_Image_Event_Log(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was exported as single image.")]long entityID,
        [WsdlParamOrReturnDocumentation("The timestamp of the exported image (must only be set, if it was exported from archive, otherwise 0).")]long timestamp,
        [WsdlParamOrReturnDocumentation("The target where the image was exported, e.g. filename with path or email recipient.")]string exportTarget
        );

        /// <summary>
        /// Changes the error description language for an existing session without logging in again,
        /// with the same effect as the language argument of Connect_Language. Any language code
        /// outside the supported list makes the session fall back to English, and the call still
        /// reports success. A typo such as "ge" therefore silently yields English text instead of
        /// an error.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method changes the error description language for this session.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code. If a wrong language is provided, it defaults to English.")]
        ErrorObject Change_Session_Language(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The language for the error descriptions. (Valid languages are: en,de,fr,ru,tr,nl,sv,da,no,it)")]string language
            );

        //----------------------------------------------------------------------------------------------
        // Entity Tree
        //---------------------------------------------------------------------------------------------

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        GeneralEntities Request_Entity_Tree(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
        );

        //----------------------------------------------------------------------------------------------
        // Alarm related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method should be called to confirm a list of alarms. A confirmed alarm won't be send anymore to the clients and will be confirmed on the SolneDor server. Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped,
        UriTemplate = "Confirm_Alarms?sessionID={sessionID}&alarmIDs={alarmIDs}")]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        ErrorObject Confirm_Alarms(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("A list of alarm IDs which had been sent from Request_Alarm to identify the alarms.")]List<long> alarmIDs
            );

        /// <summary>
        /// Batch form of Refuse_Alarm. The UriTemplate binds alarmIDs by name, so the parameter
        /// name and the template must change together, or the host fails when it loads the
        /// contract. Refusal stays scoped to the calling session, exactly as in the single form. An
        /// empty list carries no alarm IDs.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method should be called to refuse a list of alarms. It won't be send anymore to the session and will be logged on the SolneDor server that the user has refuse it. All other users will receive the alarms as a usual alarms. Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped,
        UriTemplate = "Refuse_Alarms?sessionID={sessionID}&alarmIDs={alarmIDs}")]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        ErrorObject Refuse_Alarms(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The list of alarm IDs which was sent from Request_Alarm to identify the alarms.")]List<long> alarmIDs
            );

        //----------------------------------------------------------------------------------------------
        // Live and archive JPEG functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.Bare)]
        Stream Request_Bare_Live_JPEG(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth
         );

        /// <summary>
        /// The Bare body style makes the returned Stream the whole HTTP response body, with no
        /// wrapper element and no error fields. Nothing in the signature carries an error code, so
        /// any failure has to be reported outside the returned bytes. It takes the same arguments,
        /// in the same order, as Request_Archive_JPEG.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.Bare)]
        Stream Request_Bare_Archive_JPEG(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
            [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth,
            [WsdlParamOrReturnDocumentation("The timestamp of the archive you want in ms since 01.01.1970")]long timestamp
         );



        /// <summary>
        /// Bare form of Request_Archive_JPEG_Stepwise: the frame comes back as a raw stream and not
        /// as base64 in a wrapped result. The raw image does not carry the timestamp needed for the
        /// next step, so the caller must already know the timestamp T of the current frame before
        /// asking for T+1 forward or T-1 backward.
        /// </summary>
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.Bare)]
        Stream Request_Bare_Archive_JPEG_Stepwise(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The camera ID which was sent from Request_Alarm or Request_Camera_List")]long cameraEntityID,
        [WsdlParamOrReturnDocumentation("The width (in pixel) of the image which should be returned. The height will be calculated to keep aspect ratio.")]int imageWidth,
        [WsdlParamOrReturnDocumentation("The timestamp of the archive you want in ms since 01.01.1970")]long timestamp,
        [WsdlParamOrReturnDocumentation("The direction of the step. FORWARD (next available P-Frame or I-Frame (which occur first)) or BACKWARD (previous available P-Frame or I-Frame (which occur first)).")]StepDirection direction
        );

        //----------------------------------------------------------------------------------------------
        // LPR related functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method should be called to request a list of all master data.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description \"OK\".")]
        LPRMasterData Request_LPR_Master_Data_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The starting index of the list, if the list should start at the beginning, then set this to -1.")]int index,
            [WsdlParamOrReturnDocumentation("The maximum of master data the list should have. If you want no limit then set this to -1.")]int limit
            );

        /// <summary>
        /// Filters master data by plate text and optional country. The text accepts * for any run
        /// of characters and ? for one character, so AB* matches every plate starting with AB and
        /// AB?12 matches AB312. country=-1 disables the country filter. An omitted country arrives
        /// as 0 rather than -1 and is taken as a real country code.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("Request one or more master data filtered by the given license plate text and/or country code.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("One or more master data entries which fits to the given filter parameters.")]
        LPRMasterData Request_LPR_Master_Data(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The license plate text, this can contain wildcards * or ?.")]string lpText,
            [WsdlParamOrReturnDocumentation("The country code which the license plate should be filtered, if you don't want to filter with country code then set this to -1.")]int country
            );

        /// <summary>
        /// The only operation here that requires the HTTP DELETE verb. A GET to the same URL does
        /// not match this endpoint. The UriTemplate binds all four arguments from the query string
        /// by name. purge=false, or an omitted purge, moves the matches to the wastebin, while
        /// purge=true removes them permanently. Because lpText may hold wildcards, one call can
        /// delete many entries.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("Delete one or more master data found by the given license plate text and/or country code.")]
        [WebInvoke(Method = "DELETE", BodyStyle = WebMessageBodyStyle.Wrapped,
        UriTemplate = "Delete_LPR_Master_Data?sessionID={sessionID}&lpText={lpText}&country={country}&purge={purge}")]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description OK.")]
        ErrorObject Delete_LPR_Master_Data(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The license plate text, this can contain wildcards * or ?.")]string lpText,
            [WsdlParamOrReturnDocumentation("The country code which the license plate should be filtered, if you don't want to filter with country code then set this to -1.")]int country,
            [WsdlParamOrReturnDocumentation("This defaults to false. If you want to delete it permanently then set it to true, otherwise it deletes the entry only to the wastebin.")]bool purge
            );

        /// <summary>
        /// Uses PUT with no UriTemplate, so neither argument comes from the URL. The wrapped body
        /// style lets both be read from one request body object with members named sessionID and
        /// masterData, for example {"sessionID":"…","masterData":{…}}. Whether the call adds or
        /// updates depends on whether the plate text in masterData already exists.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("Add or update on entry of the master data, depending if the given license plate text exists or not.")]
        [WebInvoke(Method = "PUT", BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description OK.")]
        ErrorObject AddEdit_LPR_Master_Data(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The master data which should be updated (if the license plate exists) or added to the database.")]LPRMasterDataInfo masterData
            );

        /// <summary>
        /// Returns every license plate group visible to the session as an LPRGroups result. It
        /// takes no filter or paging arguments, unlike Request_LPR_Master_Data_List, so large
        /// configurations come back in a single response. The result carries the usual error code
        /// alongside the groups.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method should be called to request a list of license plate groups.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a complete list of license plate groups.")]
        LPRGroups Request_LPR_Groups_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );

        /// <summary>
        /// Returns all configured license plate recognition lanes as an LPRLanes result. Like the
        /// groups list, it takes only the session ID, with no paging or filtering. The lane list
        /// and the group list are separate calls, so a client that needs both makes two requests.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method should be called to request a list of license plate recognition lanes.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a complete list of license plate groups.")]
        LPRLanes Request_LPR_Lanes_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
            );

        [OperationContract]
        [WsdlDocumentation("This method should be called to register a callback for changes on master data.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description 'OK'. A lease time in ms since 1.1.1970. You can see at 'Best before', if registry isn't renewed up to this time, the callback will be removed.")]
        CallbackInfo Register_Callback_Changes_Master_Data(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("IP or host address the callback is listening on, e.g. 10.0.8.131")]string host,
            [WsdlParamOrReturnDocumentation("The port the callback host is listening on, e.g. 8081")]int port,
            [WsdlParamOrReturnDocumentation("REST path of the callback without http://host:port, e.g. /lpr/master/sink")]string url,
            [WsdlParamOrReturnDocumentation("True if the callback is listening on https, false otherwise.")] bool https
        );


        /// <summary>
        /// Registers a push target for videowall layer changes. It takes the same location and
        /// https arguments and gives the same lease result as the other callback registrations, so
        /// each kind of callback needs its own registration and its own renewals. An omitted port
        /// arrives as 0, so a caller must always send the port explicitly.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method should be called to register a callback for changes of a videowall.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description 'OK'. A lease time in ms since 1.1.1970. You can see at 'Best before', if registry isn't renewed up to this time, the callback will be removed.")]
        CallbackInfo Register_Callback_Changes_VideowallLayer(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("IP or host address the callback is listening on, e.g. 10.0.8.131")]string host,
            [WsdlParamOrReturnDocumentation("The port the callback host is listening on, e.g. 8081")]int port,
            [WsdlParamOrReturnDocumentation("REST path of the callback without http://host:port, e.g. /lpr/master/sink")]string url,
            [WsdlParamOrReturnDocumentation("True if the callback is listening on https, false otherwise.")] bool https
        );

        [OperationContract]
        [WsdlDocumentation("This method should be called to register a callback for LPR recognition events")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description 'OK'. A lease time in ms since 1.1.1970. You can see at 'Best before', if registry isn't renewed up to this time, the callback will be removed.")]
        CallbackInfo Register_Callback_Recognition_Event_LPR(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("IP or host address the callback is listening on, e.g. 10.0.8.131")]string host,
            [WsdlParamOrReturnDocumentation("The port the callback host is listening on, e.g. 8081")]int port,
            [WsdlParamOrReturnDocumentation("REST path of the callback without http://host:port, e.g. /lpr/event/sink")]string url,
            [WsdlParamOrReturnDocumentation("True if the callback is listening on https, false otherwise.")] bool https
        );

        //----------------------------------------------------------------------------------------------
        // Statisitc Functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method should be called to request a list of counting rules.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a complete list of counting rules.")]
        CountingRules Request_Counting_Rules_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
        );

        /// <summary>
        /// channelID and ruleID must come from the same entry of Request_Counting_Rules_List; a
        /// rule ID paired with another channel does not name that rule. Both timestamps are in
        /// milliseconds since 1970. For example, startTimestamp=0 and endTimestamp=86400000 span
        /// the first day after 1970. The count comes back in CountInfo next to the error code.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method should be called to request the count of a given rule.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description 'OK'. The count for the specific request.")]
        CountInfo Request_Number_Of_Counts(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The channel ID of the rule, returned by Request_Counting_Rules_List")]long channelID,
            [WsdlParamOrReturnDocumentation("The rule ID for the specific rule.")]long ruleID,
            [WsdlParamOrReturnDocumentation("The start timestamp for the request (ms since 1.1.1970)")]long startTimestamp,
            [WsdlParamOrReturnDocumentation("The end timestamp for the request (ms since 1.1.1970)")]long endTimestamp
        );

        //----------------------------------------------------------------------------------------------
        // Helper functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.Bare)]
        Stream Request_Client_URL(string host);



        //----------------------------------------------------------------------------------------------
        // Time & Attendance Functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method should be called to request a list of the configured time ranges. Don't mix it up with an archive range of a camera, this is something different and can be requested with Request_Archive_Ranges.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a complete list of time ranges.")]
        Entities Request_Time_Ranges_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID
        );

        //----------------------------------------------------------------------------------------------
        // Coordinates functions
        //----------------------------------------------------------------------------------------------

        [OperationContract]
        [WsdlDocumentation("This method should be called to send the coordinates of the current session.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject Send_Coordinates(
        [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
        [WsdlParamOrReturnDocumentation("The latitude of the coordinate in a format of dd.ddddd°.")]double latitude,
        [WsdlParamOrReturnDocumentation("The longitude of the coordinate in a format of dd.ddddd°.")]double longitude,
        [WsdlParamOrReturnDocumentation("The altitude of the coordinate in metres.")]double altitude,
        [WsdlParamOrReturnDocumentation("The direction in degree from 0°-360°. 0° is the North Magnetic Pole, 90° east, 180° south and 270° west.")]float direction);

        //#---------------------------------------------------------------------#
        //# Videowall functions                                                 #
        //#---------------------------------------------------------------------#

        /// <summary xml:lang="en">
        /// Show a layer on a videowall display
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="layerID">The entity ID of layer</param>
        /// <param name="videoWallDisplayID">The videowall display layer number</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a layer to a videowall")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowLayer_OnVideowallDisplay(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The layer ID to show on the videowall")]long layerID,
            [WsdlParamOrReturnDocumentation("The ID of the videowall where the layer should be displayed")]long videoWallDisplayID
            );

        /// <summary xml:lang="en">
        /// Show a camera on a videowall display
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="cameraID">The entity ID of camera</param>
        /// <param name="videoWallDisplayID">The videowall display layer number</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a camera to a videowall")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowCamera_OnVideowallDisplay(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The camera ID to show on the videowall")]long cameraID,
            [WsdlParamOrReturnDocumentation("The ID of the videowall where the layer should be displayed")]long videoWallDisplayID
            );

        /// <summary xml:lang="en">
        /// Show a map on a videowall display
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="mapID">The entity ID of map</param>
        /// <param name="videoWallDisplayID">The videowall display layer number</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a map to a videowall")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowMap_OnVideowallDisplay(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The map ID to show on the videowall")]long mapID,
            [WsdlParamOrReturnDocumentation("The ID of the videowall where the layer should be displayed")]long videoWallDisplayID
            );

        /// <summary xml:lang="en">
        /// Show a webpage on a videowall display
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="webpageID">The entity ID of webpage</param>
        /// <param name="videoWallDisplayID">The videowall display layer number</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a webpage to a videowall")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowWebpage_OnVideowallDisplay(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The webpage ID to show on the videowall")]long webpageID,
            [WsdlParamOrReturnDocumentation("The ID of the videowall where the layer should be displayed")]long videoWallDisplayID
            );

        /// <summary xml:lang="en">
        /// Show a layer on a videowall display
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="layerNumber">The entity Number of layer</param>
        /// <param name="clientDisplayNumber">The videowall display layer number</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a layer to a videowall based on the entity Number of the Layer. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowLayer_OnVideowallDisplay_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the layer to show on the videowall")]int layerNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber
            );

        /// <summary xml:lang="en">
        /// Show a camera on a videowall display
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="cameraNumber">The entity number of the camera to show</param>
        /// <param name="clientDisplayNumber">The entity number of the videowall where the camera should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a camera to a videowall based on the entity number of the camera. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowCamera_OnVideowallDisplay_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the camera to show on the videowall")]int cameraNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber
            );

        /// <summary xml:lang="en">
        /// Show a map on a videowall
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="mapNumber">The entity number of the map to show</param>
        /// <param name="clientDisplayNumber">The entity number of the videowall where the map should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a map to a videowall based on the entity number of the camera. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowMap_OnVideowallDisplay_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the map to show on the videowall")]int mapNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber
            );

        /// <summary xml:lang="en">
        /// Show a patrol on a videowall
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="patrolNumber">The entity number of the patrol to show</param>
        /// <param name="clientDisplayNumber">The entity number of the videowall where the patrol should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a map to a videowall based on the entity number of the camera. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowPatrol_OnVideowallDisplay_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the patrol to show on the videowall")]int patrolNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber
            );

        /// <summary xml:lang="en">
        /// Show a webpage on a videowall
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="webpageNumber">The entity number of the webpage to show</param>
        /// <param name="clientDisplayNumber">The entity number of the videowall where the webpage should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a webpage to a videowall based on the entity number of the camera. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowWebpage_OnVideowallDisplay_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the webpage to show on the videowall")]int webpageNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber
            );

        /// <summary xml:lang="en">
        /// Show a camera on a videowall tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="cameraNumber">The entity number of the camera to show</param>
        /// <param name="tileNumber">The entity ID of the tile where the camera should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a camera to a videowall based on the entity number of the camera and the tile. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowCamera_OnVideowallDisplay_OnTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the camera to show on the videowall")]int cameraNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the tile where the layer should be displayed")]int tileNumber
            );

        /// <summary xml:lang="en">
        /// Show a camera with a color on a videowall tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="cameraNumber">The entity number of the camera to show</param>
        /// <param name="tileNumber">The entity ID of the tile where the camera should be shown</param>
        /// <param name="borderColor">The border color which should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a camera to a videowall based on the entity number of the camera, the tile and the color which should be displayed for the border.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowCamera_With_Border_Color_OnVideowallDisplay_OnTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the camera to show on the videowall")]int cameraNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the tile where the layer should be displayed")]int tileNumber,
            [WsdlParamOrReturnDocumentation("The color which should be displayed for the tile.")]string borderColor
            );

        /// <summary xml:lang="en">
        /// Show a map on a videowall tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="mapNumber">The entity number of the map to show</param>
        /// <param name="tileNumber">The entity ID of the tile where the map should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a map to a videowall based on the entity number of the camera and the tile. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowMap_OnVideowallDisplay_OnTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the map to show on the videowall")]int mapNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the tile where the layer should be displayed")]int tileNumber
            );

        /// <summary xml:lang="en">
        /// Show a map with a color on a videowall tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="mapNumber">The entity number of the map to show</param>
        /// <param name="tileNumber">The entity ID of the tile where the map should be shown</param>
        /// <param name="borderColor">The border color which should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a map to a videowall based on the entity number of the camera, the tile and the color which should be displayed for the border.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowMap_With_Border_Color_OnVideowallDisplay_OnTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the map to show on the videowall")]int mapNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the tile where the layer should be displayed")]int tileNumber,
            [WsdlParamOrReturnDocumentation("The border color which should be displayed for the tile.")]string borderColor
            );

        /// <summary xml:lang="en">
        /// Show a webpage on a videowall tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="webpageNumber">The entity number of the webpage to show</param>
        /// <param name="tileNumber">The entity ID of the tile where the webpage should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a webpage to a videowall based on the entity number of the camera and the tile. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowWebpage_OnVideowallDisplay_OnTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the webpage to show on the videowall")]int webpageNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the tile where the layer should be displayed")]int tileNumber
            );

        /// <summary xml:lang="en">
        /// Show a webpage with a color on a videowall tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="webpageNumber">The entity number of the webpage to show</param>
        /// <param name="tileNumber">The entity ID of the tile where the webpage should be shown</param>
        /// <param name="borderColor">The border color which should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a web page to a videowall based on the entity number of the camera, the tile and the color which should be displayed for the border.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowWebpage_With_Border_Color_OnVideowallDisplay_OnTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the webpage to show on the videowall")]int webpageNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the tile where the layer should be displayed")]int tileNumber,
            [WsdlParamOrReturnDocumentation("The border color which should be displayed for the tile.")]string borderColor
            );

        /// <summary xml:lang="en">
        /// Show a camera on a videowall local tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="cameraNumber">The entity number of the camera to show</param>
        /// <param name="tileNumber">The local tile number of the tile where the camera should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a camera to a videowall based on the entity number of the camera and the tile. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowCamera_OnVideowallDisplay_OnLocalTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the camera to show on the videowall")]int cameraNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber,
            [WsdlParamOrReturnDocumentation("The local tile number where the camera should be displayed")]int tileNumber
            );

        /// <summary xml:lang="en">
        /// Show a camera with a color on a videowall local tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="cameraNumber">The entity number of the camera to show</param>
        /// <param name="tileNumber">The local tile number of the tile where the camera should be shown</param>
        /// <param name="borderColor">The border color which should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a camera to a videowall based on the entity number of the camera, the tile and the color which should be displayed for the border.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowCamera_With_Border_Color_OnVideowallDisplay_OnLocalTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the camera to show on the videowall")]int cameraNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber,
            [WsdlParamOrReturnDocumentation("The local tile number where the camera should be displayed")]int tileNumber,
            [WsdlParamOrReturnDocumentation("The color which should be displayed for the tile.")]string borderColor);

        /// <summary xml:lang="en">
        /// Show a map on a videowall local tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="mapNumber">The entity number of the map to show</param>
        /// <param name="tileNumber">The local tile number of the tile where the map should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a map to a videowall based on the entity number of the camera and the tile. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowMap_OnVideowallDisplay_OnLocalTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the map to show on the videowall")]int mapNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber,
            [WsdlParamOrReturnDocumentation("The local tile number where the camera should be displayed")]int tileNumber
            );

        /// <summary xml:lang="en">
        /// Show a map with a color on a videowall local tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="mapNumber">The entity number of the map to show</param>
        /// <param name="tileNumber">The local tile number of the tile where the map should be shown</param>
        /// <param name="borderColor">The border color which should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a map to a videowall based on the entity number of the camera, the tile and the color which should be displayed for the border.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowMap_With_Border_Color_OnVideowallDisplay_OnLocalTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the map to show on the videowall")]int mapNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber,
            [WsdlParamOrReturnDocumentation("The local tile number where the camera should be displayed")]int tileNumber,
            [WsdlParamOrReturnDocumentation("The border color which should be displayed for the tile.")]string borderColor
            );
        /// <summary>
        /// Local-tile form of the patrol display call: clientDisplayNumber names the videowall
        /// display and tileNumber is a tile number local to that display. The OnTile operations, by
        /// contrast, take a single tile entity number with no display argument. The same tile value
        /// can therefore point at different tiles depending on which family of operations receives
        /// it.
        /// </summary>
        [OperationContract]
        [WsdlDocumentation("This method sends a patrol to a videowall based on the entity number of the patrol and the tile. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowPatrol_OnVideowallDisplay_OnLocalTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the patrol to show on the videowall")]int patrolNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber,
            [WsdlParamOrReturnDocumentation("The local tile number where the camera should be displayed")]int tileNumber
            );

        /// <summary xml:lang="en">
        /// Show a patrol with a color on a videowall local tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="patrolNumber">The entity number of the patrol to show</param>
        /// <param name="tileNumber">The local tile number of the tile where the patrol should be shown</param>
        /// <param name="borderColor">The border color which should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a patrol to a videowall based on the entity number of the patrol, the tile and the color which should be displayed for the border.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowPatrol_With_Border_Color_OnVideowallDisplay_OnLocalTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the patrol to show on the videowall")]int patrolNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber,
            [WsdlParamOrReturnDocumentation("The local tile number where the camera should be displayed")]int tileNumber,
            [WsdlParamOrReturnDocumentation("The border color which should be displayed for the tile.")]string borderColor
         );
        /// <summary xml:lang="en">
        /// Show a webpage on a videowall local tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="webpageNumber">The entity number of the webpage to show</param>
        /// <param name="tileNumber">The local tile number of the tile where the webpage should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a webpage to a videowall based on the entity number of the camera and the tile. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowWebpage_OnVideowallDisplay_OnLocalTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the webpage to show on the videowall")]int webpageNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber,
            [WsdlParamOrReturnDocumentation("The local tile number where the camera should be displayed")]int tileNumber
            );

        /// <summary xml:lang="en">
        /// Show a webpage with a color on a videowall local tile
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="webpageNumber">The entity number of the webpage to show</param>
        /// <param name="tileNumber">The local tile number of the tile where the webpage should be shown</param>
        /// <param name="borderColor">The border color which should be shown</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends a web page to a videowall based on the entity number of the patrol, the tile and the color which should be displayed for the border.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowWebpage_With_Border_Color_OnVideowallDisplay_OnLocalTile_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The entity number of the webpage to show on the videowall")]int webpageNumber,
            [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be displayed")]int clientDisplayNumber,
            [WsdlParamOrReturnDocumentation("The local tile number where the camera should be displayed")]int tileNumber,
            [WsdlParamOrReturnDocumentation("The border color which should be displayed for the tile.")]string borderColor
            );

        /// <summary xml:lang="en">
        /// Show a alarm on a videowall based on the entity number of the videowall.
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="alarmScenarioID">The ID of the alarm scenario to show</param>
        /// <param name="alarmEventID">The entity ID of event</param>
        /// <param name="clientDisplayNumbers">The list of videowall display numbers to show the alarm on</param>
        /// <returns>A ErrorObject</returns>
        [OperationContract]
        [WsdlDocumentation("This method sends all cameras of one alarm to a videowall based on the entity number of the clients and alarmIDs. ")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped,
            UriTemplate = "ShowAlarm_OnVideowallDisplays_ByEntityNumber?sessionID={sessionID}&alarmScenarioID={alarmScenarioID}&alarmEventID={alarmEventID}&clientDisplayNumbers={clientDisplayNumbers}")]
        [return: WsdlParamOrReturnDocumentation("Return OK (errorcode 0), if everything was correct, otherwise the corresponding error code.")]
        ErrorObject ShowAlarm_OnVideowallDisplays_ByEntityNumber(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")] string sessionID,
            [WsdlParamOrReturnDocumentation("The ID of the alarmScenario to show on the videowall")] long alarmScenarioID,
            [WsdlParamOrReturnDocumentation("The ID of the event to show on the videowall")] long alarmEventID,
            [WsdlParamOrReturnDocumentation("A list of clientDisplay numbers which should be used to display the alarm")] List<int> clientDisplayNumbers
            );

        /// <summary xml:lang="en">
        /// Request the entity number of all essential objects of the system.
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <returns>A EntityNumbersInfo</returns>
        [OperationContract]
        [WsdlDocumentation("This method returns a list of entity numbers  that are assigned to several entities in the system. The purpose is to have human readable numbers instead of long IDs.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of all assigned entity numbers in the system.")]
        EntityNumbersInfo Request_EntityNumber_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID);

        /// <summary xml:lang="en">
        /// Request a list of available displayAgent modules
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <returns>Entities object with ID and name of available videowall display layer</returns>
        [OperationContract]
        [WsdlDocumentation("This method returns a list of available DisplayAgent Modules for the user. The entity ID and name of the module configured in SolneDor is returned.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns a list of available DisplayAgent Modules for the user with entity ID and name.")]
        Entities Request_VideowallDisplay_List(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID);

        /// <summary xml:lang="en">
        /// Request a information of available videowall display layer
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="videoWallDisplayID">The videowall display ID</param>
        /// <returns>A VideoWallLayerInfo object</returns>
        [OperationContract]
        [WsdlDocumentation("This method returns the information about the video wall layer which is displayed on the video wall display.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the information about the video wall layer content which is displayed on the video wall display.")]
        VideoWallLayerInfo Request_Layer_FromVideowallDisplay(
            [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
            [WsdlParamOrReturnDocumentation("The ID for the videowall display from where the layer content should be read.")]long videoWallDisplayID);

        /// <summary xml:lang="en">
        /// Request a information of available videowall display layer
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="clientDisplayNumber">The videowall display number</param>
        /// <returns>A VideoWallLayerInfo object</returns>
        [OperationContract]
        [WsdlDocumentation("This method returns the information about the video wall layer which is displayed on the video wall display.")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns the information about the video wall layer content which is displayed on the video wall display.")]
        VideoWallLayerInfo Request_Layer_FromVideowallDisplay_ByEntityNumber(
                [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
                [WsdlParamOrReturnDocumentation("The entity number of the videowall where the layer should be read.")]int clientDisplayNumber);

        //----------------------------------------------------------------------------------------------
        // Archive Comment related functions
        //----------------------------------------------------------------------------------------------

        /// <summary xml:lang="en">
        /// Determines if a comment is necessary for this user for changing to archive mode
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <returns>An ArchiveComment object with an error code and info if a comment is necessary for this user</returns>
        [OperationContract]
        [WsdlDocumentation("This method returns the information if the user needs a comment for changing into archive mode")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("If the user needs a comment, the CommentNeeded is true. Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description OK.")]
        ArchiveComment Comment_Necessary_For_Archive(
                [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID);


        /// <summary xml:lang="en">
        /// Stores the comment of this user for changing to archive mode
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <param name="comment">A proper comment from the user for the purpose of changing into archive mode</param>
        /// <returns>An ErrorObject with an error code</returns>
        [OperationContract]
        [WsdlDocumentation("This method takes the comment from the user and stores it in the database for later reports")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description OK.")]
        ErrorObject Send_Comment_For_Archive(
                [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID,
                [WsdlParamOrReturnDocumentation("The comment for changing to archive mode.")]string comment);

        /// <summary xml:lang="en">
        /// Request the external url of the WebAPI
        /// </summary>
        /// <param name="sessionID">A valid session ID</param>
        /// <returns>A WebApiInformationList with an error code and, if OK, a proper url</returns>
        [OperationContract]
        [WsdlDocumentation("This method returns the external access url of the WebApi")]
        [WebGet(BodyStyle = WebMessageBodyStyle.Wrapped)]
        [return: WsdlParamOrReturnDocumentation("Returns an error which provides error code and error description. If everything went fine the interface returns an error code 0 and description OK and a proper value for external access url.")]
        WebApiInformationList Request_WebAPI_Address(
                [WsdlParamOrReturnDocumentation("A valid session ID which was returned from Connect.")]string sessionID);

    }
}

/*
 * Lists the camera's guard tours and starts or stops them. Discover sends one parameter-list
 * request; the reply handler parses the lines into PTZGuardTourInfo entries in Tours and then
 * reports success, while a failed request records the error and reports false. StartTour and
 * StopTour send an update that sets one tour's Running parameter by its ID, and their replies are
 * only traced. Parent must be set before any request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace VAPIXDriver
{
    public class PTZGuardTour
    {
        /// <summary>
        /// Appended to by each successful parse and not cleared here.
        /// </summary>
        List<PTZGuardTourInfo> _tours = new List<PTZGuardTourInfo>();
        public List<PTZGuardTourInfo> Tours { get { return _tours; } }
        Action<bool> _discoverDone;
        WebClient _discoverClient;
        internal VapixCamera Parent;
        internal string _lastError = "";
        internal bool _hasError;
        internal Exception _errorExpt;

        internal void Discover( Action<bool> discoverDone )
        {
            // A throw while starting the request is traced and reported as false; failures of the
            // request itself arrive through onGotCapsFail instead.
            try
            {
                _discoverDone = discoverDone;

                _discoverClient = Parent.GETRequest( "/axis-cgi/param.cgi?action=list&group=GuardTour", new Action<string, object>( this.onGotReplySuccess ),
                    new Action<Exception, object>( this.onGotCapsFail ), this );
            }
            catch( Exception ex )
            {
                Trace.WriteLine( "Unable to get guard tour info: " + ex.Message );
                _discoverDone( false );
            }
        }

        public void CancelDiscover()
        {
            // Exceptions from cancelling are swallowed, and the discovery callback is not invoked
            // from here.
            try
            {
                if( _discoverClient != null )
                {
                    _discoverClient.CancelAsync();
                }
            }
            catch( Exception )
            {
            }
        }

        // Guard tours
        // Trace: root.GuardTour.G0.Running=no
        // Trace: root.GuardTour.G0.Name=MyGuardTour
        // Trace: root.GuardTour.G0.Location=preset::Camera3PTZPreset5,preset::CameraView26

        void onGotReplySuccess( string reply, object context )
        {            
            Trace.WriteLine(reply);
            // ParseTours returns true on every path that finishes, so success is reported whenever
            // parsing does not throw; a throw skips the callback.
            if( ParseTours(reply) )
            {
                _discoverDone(true);
            }
        }

        private bool ParseTours( string reply)
        {
            if (reply.StartsWith("# Error"))
            {
                // An error reply adds no tours yet still counts as success.
                return true;
            }

            // A tour begins at its Running line: the expected index is id for the first tour and
            // id+1 afterwards, and meeting the next Running line stores the previous tour and
            // advances id. Name lines match the current id. With the traced reply above,
            // G0.Running=no creates tour 0 not running, G0.Name sets its name, G0.Location is
            // ignored, and the last tour is added after the loop.
            int id = 0;
            var lines = reply.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            PTZGuardTourInfo current = null;
            foreach (var line in lines)
            {
                var currGT = "G" + id.ToString();
                // Tokenise into key = value
                var splitpoint = line.IndexOf('=');
                // IndexOf gives -1 for a line without '=', and Substring(0, -1) then throws; text
                // after the first '=' stays whole in the value.
                var key = line.Substring(0, splitpoint);
                var val = line.Substring(splitpoint + 1);
                if (key == "root.GuardTour.G" + (current == null ? id : id + 1) + ".Running")
                {
                    if( current != null)
                    {
                        _tours.Add(current);
                        id++;
                    }

                    current = new PTZGuardTourInfo();
                    current.ID = id;
                    // Any value other than exactly yes counts as not running.
                    if (val == "yes")
                    {
                        current.Running = true;
                    }
                    else
                    {
                        current.Running = false;                        
                    }
                }
                else if (key == "root.GuardTour." + currGT + ".Name")
                {
                    current.Name = val; 
                }
            }
            if (current != null)
            {
                // add the last one
                _tours.Add(current);
            }
            return true;
        }

        void onGotCapsFail(Exception ex, object context)
        {
            _hasError = true;
            if (ex.InnerException != null)
            {
                _lastError = ex.InnerException.Message;
            }
            else
            {
                _lastError = ex.Message;
            }
            _errorExpt = ex;
            _discoverDone(false);
        }

        void onReceivedPTZString(string response, object context)
        {
            Trace.WriteLine("Guard Tour Command OK " + response);
            Trace.WriteLine(response);
        }

        void onFailedToDoPTZ(Exception ex, object context)
        {
            Trace.WriteLine("Guard Tour Command Failed " + ex.Message);
            Trace.WriteLine(ex.Message);
        }

        void AsyncPTZCommand(string cmd)
        {
            // The command's reply or error is only traced; nothing reports back to the caller.
            Action<string, object> os = new Action<string, object>(this.onReceivedPTZString);
            Action<Exception, object> of = new Action<Exception, object>(this.onFailedToDoPTZ);
            Parent.GETRequest(cmd, os, of, this);
        }

        public void StopTour(PTZGuardTourInfo tourInfo)
        {
            // For a tour with ID 2 this sends ...action=update&GuardTour.G2.Running=no; the local
            // Running property is not changed.
            AsyncPTZCommand("/axis-cgi/param.cgi?action=update&GuardTour.G" + tourInfo.ID + ".Running=no");
        }

        public void StartTour(PTZGuardTourInfo tourInfo)
        {
            AsyncPTZCommand("/axis-cgi/param.cgi?action=update&GuardTour.G" + tourInfo.ID + ".Running=yes");
        }
    }

    /// <summary>
    /// ID is the tour's G index in the camera's parameter names.
    /// </summary>
    public class PTZGuardTourInfo
    {
        public int ID { get; set; }
        public bool Running { get; set; }
        public string Name { get; set; }
    }
}

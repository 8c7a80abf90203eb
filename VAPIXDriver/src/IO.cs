/*
 * Discovers a camera's I/O ports through a chain of param.cgi GET requests sent through Parent,
 * then lets callers drive outputs and a virtual input. Each reply comes back to one success
 * handler, and the current discovery state picks the parser and the next request. Any failure
 * records the error and reports false through the callback given to Discover. The output and input
 * counts are summed into one index bound, and the IOPort reply is then sorted into separate input
 * and output lists. Discover must have filled the output list before SetIOPattern is called, since
 * SetIOPattern indexes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

namespace VAPIXDriver
{
    /// <summary>
    /// Discovery runs in three steps in this order: output count, input count, then IOPort details,
    /// with each reply moving to the next step.
    /// </summary>
    public class IO
    {
        /// <summary>
        /// Set only in onGotIOInfoFail, which fills all three from the failing exception.
        /// </summary>
        internal bool _hasError = false;
        internal Exception _errorExpt;
        internal String _lastError = "";
        Action<bool> _discoverDone;
        /// <summary>
        /// Holds the client of the latest discovery request, so CancelDiscover can cancel whichever
        /// step is in flight.
        /// </summary>
        WebClient _discoverClient;
        internal VapixCamera Parent;
        /// <summary>
        /// Sum of the output and input counts, reset to zero by Discover; for example 2 outputs and
        /// 4 inputs give 6, so indexes I0 through I5 are scanned.
        /// </summary>
        int _no_of_ports;
        /// <summary>
        /// Starts as IDLE, the enum's default value, until Discover sets the first step.
        /// </summary>
        DiscoverState _discoverState;
        List<IOPort> _outputs = new List<IOPort>();
        List<IOPort> _inputs = new List<IOPort>();
        public int OPorts
        {
            get
            {
                return _outputs.Count;
            }
        }
        public int IPorts
        {
            get
            {
                return _inputs.Count;
            }
        }
        
        /// <summary>
        /// Serves as the failure callback for every discovery request and is also called by the
        /// count parsers when parsing throws; either way discovery ends with false.
        /// </summary>
        private void onGotIOInfoFail(Exception ex, object context)
        {
            this._hasError = true;
            if (ex.InnerException != null)
            {
                _lastError = ex.InnerException.Message;
            }
            else
            {
                _lastError = ex.Message;
            }
            _errorExpt = ex;
            this._discoverDone(false);
        }

        /// <summary>
        /// _discoverState tells which request this reply answers, so only one discovery may run at
        /// a time.
        /// </summary>
        private void onGotIOInfoSuccess(string reply, object context)
        {
            if (_discoverState == DiscoverState.NO_OF_OUTPUT_PORTS)
            {
                // A false result means ParseOInfo has already reported the failure, so this only
                // stops the chain without calling _discoverDone a second time.
                if (!ParseOInfo(reply, context))
                    return;
                DiscoverInputPorts();
                return;
            }
            else if (_discoverState == DiscoverState.NO_OF_INPUT_PORTS)
            {
                if (!ParseIInfo(reply, context))
                    return;

                GetOPortInfo();
                return;
            }
            else if (_discoverState == DiscoverState.PORT_INFO)
            {
                if (!ParseIOPortInfo(reply, context))
                {
                    _discoverDone(false);
                    return;
                }
                // Finished discover
                this._discoverDone(true);                
                return;
            }
            else
            {
                // A reply that arrives while the state is not one of the three discovery steps
                // ends discovery as failed.
                _discoverDone(false);
                return;
            }
        }

        /// <summary>
        /// Scans port indexes 0 up to the combined input and output count; ports with no Direction
        /// line are skipped.
        /// </summary>
        private bool ParseIOPortInfo(string reply, object context)
        {
            Trace.WriteLine(reply);
            // Port indexes run over the combined count, so inputs and outputs share one index
            // space on the device.
            for (int i = 0; i < _no_of_ports; i++)
            {
                String name = "Input " + (i + 1).ToString();
                String outname = "Output " + (i + 1).ToString();
                bool? isinput = null;

                // The whole reply is split and scanned again for every port index, so work grows
                // with ports times lines.
                string[] lines = reply.Split(new String[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (String line in lines)
                {
                    // A value that itself contains '=' is cut at that sign, because only parts[1]
                    // is kept.
                    string[] parts = line.Split('=');
                    if (parts.Length < 2)
                        continue;
                    string variable = parts[0];
                    string val = parts[1];
                    // Port indexes are 0-based in parameter names, while the default labels are
                    // 1-based, as in "Input 1".
                    String searchMask = "root.IOPort.I" + i.ToString();


                    // Exact equality keeps "root.IOPort.I1" from matching
                    // "root.IOPort.I10.Direction"; a direction other than "input" or "output"
                    // leaves isinput null.
                    if (variable == searchMask + ".Direction")
                    {
                        if (val == "output")
                        {
                            isinput = false;
                        }
                        else if (val == "input")
                        {
                            isinput = true;
                        }
                    }

                    // Both names are collected for every index, and the Direction line later
                    // decides which one is used.
                    if (variable == searchMask + ".Input.Name")
                    {
                        name = val;
                    }
                    if (variable == searchMask + ".Output.Name")
                    {
                        outname = val;
                    }
                    
                }
                // A port with no recognised Direction line is added to neither list.
                if (isinput.HasValue)
                {
                    if (isinput.Value)
                        this._inputs.Add(new IOPort()
                        {
                            _id = i,
                            _name = name,
                            _dir = IOPort.Direction.Input
                        });
                    else
                        this._outputs.Add(new IOPort()
                        {
                            _id = i,
                            _name = outname,
                            _dir = IOPort.Direction.Output
                        });
                }

            }
           
                

            return true;
        }

        private bool ParseOInfo(string reply, object context)
        {
            Trace.WriteLine(reply);
            try
            {

                // A device that reports an error for this group adds zero ports instead of
                // failing.
                if (reply.StartsWith("# Error"))
                    return true;

                // Takes the number after the first '='; a value such as "2\n" still parses because
                // int.Parse allows surrounding whitespace.
                int no_of_o_ports = int.Parse(reply.Substring(reply.IndexOf('=') + 1));
                // Both count parsers add into the same total, so the order of the two steps does
                // not change the result.
                _no_of_ports += no_of_o_ports;
                return true;
            }
            catch (Exception ex)
            {
                onGotIOInfoFail(ex, context);
                return false;
            }
        }

        private bool ParseIInfo(string reply, object context)
        {
            Trace.WriteLine(reply);
            try
            {

                if (reply.StartsWith("# Error"))
                    return true;

                // Same parsing as the output count: with a reply such as
                // "root.Input.NbrOfInputs=4" the text after '=' parses to 4.
                int no_of_i_ports = int.Parse(reply.Substring(reply.IndexOf('=') + 1));
                _no_of_ports += no_of_i_ports;
                return true;
            }
            catch (Exception ex)
            {
                onGotIOInfoFail(ex, context);
                return false;
            }
        }

        enum DiscoverState
        {
            IDLE,
            NO_OF_OUTPUT_PORTS,
            NO_OF_INPUT_PORTS,
            PORT_INFO,
            VIRTUAL_PORTS,
            DONE
        }
        /// <summary>
        /// Clears the lists and total before the first request, so repeat discoveries do not pile
        /// up ports from an earlier run.
        /// </summary>
        public void Discover(Action<bool> discoverDone)
        {
            try
            {
                this._discoverDone = discoverDone;
                _no_of_ports = 0;
                _inputs.Clear();
                _outputs.Clear();
                DiscoverOutputPorts();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Unable to get caps : " + ex.Message);
                // Only exceptions thrown while starting the first request land here; later
                // failures arrive through onGotIOInfoFail.
                _discoverDone(false);
            }
        }

        private void DiscoverOutputPorts()
        {
            _discoverState = DiscoverState.NO_OF_OUTPUT_PORTS;
            // The state is set before the request is sent, so a reply always finds the state of
            // the step it answers.
            _discoverClient = Parent.GETRequest("/axis-cgi/param.cgi?action=list&group=Output.NbrOfOutputs", onGotIOInfoSuccess, onGotIOInfoFail, this);
            
        }

        private void DiscoverInputPorts()
        {
            _discoverState = DiscoverState.NO_OF_INPUT_PORTS;
            _discoverClient = Parent.GETRequest("/axis-cgi/param.cgi?action=list&group=Input.NbrOfInputs", onGotIOInfoSuccess, onGotIOInfoFail, this);
        }


        private void GetOPortInfo()
        {
            _discoverState = DiscoverState.PORT_INFO;
            _discoverClient = Parent.GETRequest("/axis-cgi/param.cgi?action=list&group=IOPort", onGotIOInfoSuccess, onGotIOInfoFail, this);
        }

        /// <summary>
        /// Only the most recent request can be cancelled; any exception from cancelling is
        /// swallowed.
        /// </summary>
        public void CancelDiscover()
        {
            try
            {
                if (_discoverClient != null)
                {
                    _discoverClient.CancelAsync();
                }
            }
            catch (Exception)
            {
                // no cleanup error should disturb the rest of the program
                // like if device can't be found after switching IP
            }
        }

        private void onReceivedIOString(string response, object context)
        {
            // Nothing to do if it works
            Trace.WriteLine("IO Command OK");
            Trace.WriteLine(response);

        }
        private void onFailedToDoIO(Exception ex, object context)
        {

            Trace.WriteLine("IO Command Failed");
            Trace.WriteLine(ex.Message);

        }

        /// <summary>
        /// Sends the command without waiting; success and failure are only traced, so callers get
        /// no result.
        /// </summary>
        private void AsyncIOCommand(String cmd)
        {
            var success = new Action<String, Object>(this.onReceivedIOString);
            var fail = new Action<Exception, Object>(this.onFailedToDoIO);
            this.Parent.GETRequest(cmd, success, fail, this);
        }

        /// <summary>
        /// port indexes the outputs list, not the device port; the command uses that port's id plus
        /// 1.
        /// </summary>
        public void SetIOPattern(int port, String pattern)
        {
            // For example, if the first output found is device port 3, port 0 sends action 4
            // followed by the pattern; an index past the output list throws.
            AsyncIOCommand("/axis-cgi/io/port.cgi?action=" + (this._outputs[port]._id + 1) + ":" + pattern);
        }

        public void SetManualTrigger(String pattern)
        {
            // Always targets virtual input 6.
            AsyncIOCommand("/axis-cgi/io/virtualinput.cgi?action=6:" + pattern);
        }
    }

    /// <summary>
    /// _id is the 0-based device port index.
    /// </summary>
    public class IOPort
    {
        public enum Direction
        {
            Input,
            Output
        }

        

        /// <summary>
        /// Set from the port's Direction line; it also decides which of the two lists holds the
        /// port.
        /// </summary>
        public Direction _dir;
        public int _id;
        public string _name;
    }
}

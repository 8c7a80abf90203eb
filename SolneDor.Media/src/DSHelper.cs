using System;
using DirectShowLib;
using SolneDor.Base;

namespace SolneDor.Media
{
    /// <summary>
    /// The DirectShow steps that the graph agents and renderers share: logging a failed HRESULT, splicing a filter in
    /// after an output pin, setting up a sample grabber and emptying a graph.
    /// </summary>
    public static class DSHelper
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DSHelper));

        /// <summary>Logs a failing (negative) HRESULT as an error and a warning HRESULT (positive) as a warning, with its text.</summary>
        public static void CheckForError(int hr, string additionalText)
        {
            if (hr == 0)
            {
                return;
            }
            string text = additionalText + ": " + DirectShowLib.DES.DESError.GetErrorText(hr);
            if (hr < 0)
            {
                Log.Error("DirectShowError", text);
            }
            else
            {
                Log.Warn("DirectShowWarning", text);
            }
        }

        /// <summary>
        /// Connects outputPin to the first input pin of filter; newOutputPin then is the filter's first output pin (it
        /// stays as it was for a filter without one, a renderer).
        /// </summary>
        public static ErrorCode ConnectFilters(IFilterGraph2 graph, IPin outputPin, IBaseFilter filter, ref IPin newOutputPin, string filterName)
        {
            IPin inputPin = DsFindPin.ByDirection(filter, PinDirection.Input, 0);
            if (outputPin == null || inputPin == null)
            {
                Log.Error("ConnectFilters", filterName + ": no pin to connect");
                return ErrorCode.ERR_MEDIA_INIT_CONNECT_FILTERS_FAILED;
            }
            int hr = graph.Connect(outputPin, inputPin);
            CheckForError(hr, "ConnectFilters, " + filterName);
            if (hr < 0)
            {
                return ErrorCode.ERR_MEDIA_INIT_CONNECT_FILTERS_FAILED;
            }
            newOutputPin = DsFindPin.ByDirection(filter, PinDirection.Output, 0) ?? newOutputPin;
            return ErrorCode.OK;
        }

        /// <summary>
        /// Sets the grabber to video of the subtype and hands each sample to the callback: the media sample itself
        /// (SampleCB) when grabMediaSample, else a copy of its buffer (BufferCB); samples are not kept.
        /// </summary>
        public static ErrorCode ConfigSampleGrabber(Guid subtype, ISampleGrabberCB callback, ISampleGrabber sampleGrabber, bool grabMediaSample)
        {
            var mediaType = new AMMediaType { majorType = MediaType.Video, subType = subtype, formatType = FormatType.VideoInfo };
            try
            {
                int hr = sampleGrabber.SetMediaType(mediaType);
                CheckForError(hr, "ConfigSampleGrabber, SetMediaType");
                if (hr >= 0)
                {
                    hr = sampleGrabber.SetBufferSamples(false);
                }
                if (hr >= 0)
                {
                    hr = sampleGrabber.SetOneShot(false);
                }
                if (hr >= 0)
                {
                    hr = sampleGrabber.SetCallback(callback, grabMediaSample ? 0 : 1);
                }
                CheckForError(hr, "ConfigSampleGrabber");
                return hr < 0 ? ErrorCode.goErr_VGAddSampleGrabberFailed : ErrorCode.OK;
            }
            finally
            {
                DsUtils.FreeAMMediaType(mediaType);
            }
        }

        /// <summary>Removes every filter from the graph.</summary>
        public static void RemoveAllFilters(IFilterGraph2 graph)
        {
            if (graph == null || graph.EnumFilters(out IBaseFilter[] filters) < 0 || filters == null)
            {
                return;
            }
            foreach (var filter in filters)
            {
                CheckForError(graph.RemoveFilter(filter), "RemoveAllFilters");
            }
        }
    }
}

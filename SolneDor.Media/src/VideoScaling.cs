/*
 * Adds a scaling filter to a DirectShow filter graph and connects it after a given output pin. The
 * public AddScaler calls the private overload, which creates the filter, adds it to the graph and
 * sets its target size. It then hands videoOutputPin by reference to DSHelper.ConnectFilters
 * together with the new filter. A width and height of both zero means no scaling, so nothing is
 * added or connected.
 */
using System;
using DirectShowLib;
using SolneDor.Base;
using SolneDor.Media.FilterImport;

namespace SolneDor.Media {
    public class VideoScaling {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VideoScaling));

        public ErrorCode AddScaler(ref CSIR_RTVC_ScaleFilter scalerFilter, ref IPin videoOutputPin,
            CameraResolution outputResolution, IFilterGraph2 filterGraph) {
            var ret = AddScaler(ref scalerFilter, filterGraph, outputResolution.Width, outputResolution.Height);
            // Negative codes are failures; a zero target size also lands here as no error, and the
            // connect is skipped so videoOutputPin stays as it was.
            if (ret < 0 || (outputResolution.Width == 0 && outputResolution.Height == 0))
                return ret;

            // The COM import class is cast through object to reach its IBaseFilter interface.
            ret = DSHelper.ConnectFilters(filterGraph, videoOutputPin, (IBaseFilter)(object)scalerFilter, ref videoOutputPin, "ScaleFilter");
            return ret;
        }

        private ErrorCode AddScaler(ref CSIR_RTVC_ScaleFilter scaler, IFilterGraph2 filterGraph,
            int targetWidth, int targetHeight) {
            ErrorCode retvalue = 0;

            // Only both dimensions being zero skips scaling; a single zero still builds a filter
            // with that value.
            if (targetWidth == 0 && targetHeight == 0)
                return ErrorCode.ERR_NOERROR;

            string height = targetHeight.ToString();
            string width = targetWidth.ToString();

            try {
                scaler = (CSIR_RTVC_ScaleFilter)Activator.CreateInstance(typeof(CSIR_RTVC_ScaleFilter));

                // The graph name carries the size, e.g. 640 and 480 give "Scaling Filter
                // (640x480)".
                int ri = filterGraph.AddFilter((IBaseFilter)(object)scaler, "Scaling Filter (" + width + "x" + height + ")");
                DSHelper.CheckForError(ri, "AddFilterToVideoPipeline, Error Adding Scaling Filter to FilterGraph");
                // A negative HRESULT from AddFilter is a failure.
                if (ri < 0) {
                    return ErrorCode.ERR_MEDIA_INIT_CONNECT_FILTERS_FAILED;
                }

                var pSettings = (object)scaler as ISettingsInterface;

                Log.Info("AddScaler", "Setting Target Size to: " + width + "x" + height);
                // If the filter does not expose ISettingsInterface, no size is set and the method
                // still returns success.
                if (pSettings != null) {
                    pSettings.SetParameter("targetwidth", width);
                    pSettings.SetParameter("targetheight", height);
                }
            }
            catch (Exception e) {
                // Creating the COM object throws if the filter is not registered, which this catch
                // turns into an error code.
                Log.Error("AddScaler",
                    "Error Adding Scale Filter to Pipeline, make sure it is installed on your system" + e);
                return (ErrorCode.ERR_MEDIA_INIT_CONNECT_FILTERS_FAILED);
            }

            return retvalue;
        }
    }
}

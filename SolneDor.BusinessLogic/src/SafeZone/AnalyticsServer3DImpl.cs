/*
 * Wraps one SDK OutputStream as the channel through which RGB24 frames are pushed to an analytics
 * server. CreateChannel must succeed before PutFrame can return OK. It replaces any existing
 * stream by disposing it first, and DestroyChannel releases the stream and clears the field. The
 * remaining methods report the stream's hash, URI and last error, and fall back to fixed text when
 * no stream exists.
 */
using System;
using System.Collections.Generic;
using DBF.SafeZoneSdk;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.SafeZone
{
    public class AnalyticsServer3DImpl : IAnalyticsServerInterface
    {
        private OutputStream _dbStream;
        private readonly List<Tuple<string, string>> _extraData = new List<Tuple<string, string>>();
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof (AnalyticsServer3DImpl));

        public Error CreateChannel(string uri, int maxImageSize)
        {
            if (_dbStream != null)
            {
                // Recreating replaces the old stream: it is disposed and the field nulled, then
                // the thread blocks for 500 ms before the new exclusive stream is constructed.
                DestroyChannel();
                System.Threading.Thread.Sleep(500);
            }
            try
            {
                _dbStream = new OutputStream(OutputStream.EStreamType.StreamTypeExclusive, maxImageSize, uri);
                return Error.OK;
            }
            catch (Exception exp)
            {
                _log.Error("CreateChannel", "Error creating DbStream: " + exp.Message);
                return Error.Unknown;
            }
        }

        public Error DestroyChannel()
        {
            if (_dbStream != null)
            {
                _dbStream.Dispose();
                _dbStream = null;
            }
            return Error.OK;
        }

        public string GetStreamHash()
        {
            if (_dbStream != null)

                return "OutputStream@" + _dbStream.GetHashCode();

            return "null";
        }

        public string GetLastErrorMessage()
        {
            // The field is read once into a local, so a concurrent DestroyChannel that sets it to
            // null cannot cause a null dereference between the check and the call.
            var dbStreamCopy = _dbStream;
            if (dbStreamCopy == null)
            {
                return "DBStream is null.";
            }
            try
            {
                return dbStreamCopy.GetLastErrorMessage();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }


        public string GetUri()
        {
            return _dbStream == null ? String.Empty : _dbStream.GetUri();
        }

        public Error PutFrame(byte[] image, int width, int height)
        {
            // Error.Unknown covers two cases: no channel has been created, or the SDK's PutFrame
            // returned false.
            return _dbStream != null &&
                   _dbStream.PutFrame(image, width, height, OutputStream.EPixelFormat.PixelFormatRgb24, _extraData)
                ? Error.OK
                : Error.Unknown;
        }
    }
}

// Stand-in for the SafeZone analytics SDK that 059's 3D analytics channel and setup-tool opener call. The analytics
// server can't be had here: an OutputStream takes the frames that fit its size and keeps nothing else; the setup tool
// is started from its path when it exists.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace DBF.SafeZoneSdk
{
    public class OutputStream : IDisposable
    {
        public enum EStreamType
        {
            StreamTypeShared,
            StreamTypeExclusive,
        }

        public enum EPixelFormat
        {
            PixelFormatRgb24,
        }

        private readonly int _maxImageSize;
        private readonly string _uri;
        private string _lastError = string.Empty;
        private bool _disposed;

        public OutputStream(EStreamType type, int maxImageSize, string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentException("The stream needs a uri.", nameof(uri));
            }
            _maxImageSize = maxImageSize;
            _uri = uri;
        }

        public bool PutFrame(byte[] image, int width, int height, EPixelFormat format, List<Tuple<string, string>> extraData)
        {
            if (_disposed || image == null)
            {
                _lastError = _disposed ? "The stream is closed." : "No image.";
                return false;
            }
            if (image.Length > _maxImageSize || image.Length < width * height * 3)
            {
                _lastError = "The image does not fit the stream.";
                return false;
            }
            return true;
        }

        public string GetLastErrorMessage()
        {
            return _lastError;
        }

        public string GetUri()
        {
            return _uri;
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }

    public class SafeZoneServer
    {
        public class SafeZoneStream
        {
            public string StreamName { get; set; }

            public int StreamId { get; set; }
        }

        public string CustomName { get; set; }

        public string IpAddress { get; set; }

        public int IpPort { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool UseHttps { get; set; }

        public List<SafeZoneStream> Streams { get; set; } = new List<SafeZoneStream>();
    }

    public class SafeZoneSetup
    {
        public string SetupToolFilePath { get; set; }

        public string LastErrorMessage { get; private set; }

        public bool Start(List<SafeZoneServer> servers, DirectoryInfo logDirectory, Guid toolGuid, bool readOnly, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(SetupToolFilePath) || !File.Exists(SetupToolFilePath))
            {
                LastErrorMessage = "The setup tool was not found: " + SetupToolFilePath;
                return false;
            }
            try
            {
                Process.Start(SetupToolFilePath);
                LastErrorMessage = string.Empty;
                return true;
            }
            catch (Exception e)
            {
                LastErrorMessage = e.Message;
                return false;
            }
        }
    }
}

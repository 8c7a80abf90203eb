// Stand-in for the managed API of the plate-reader image SDK (gallera, decompiled C++/CLI over a native library
// that can't be had): the calls 070's LPR module makes. No GX device (dongle or PCIe card) is attached, and no engine
// is installed in the property tree, so the licence checks built on it find none.
using System;
using System.Collections.Generic;
using System.IO;

namespace gallera
{
    public class gxException : Exception
    {
        public gxException(string message) : base(message)
        {
        }
    }

    /// <summary>One attached GX device, as ListDevices reports it.</summary>
    public class gxDeviceInfo
    {
        private string _type;
        private string _name;
        private uint _serial;
        private int _priority;

        public string GetName() => _name;
        public new string GetType() => _type;
        public uint GetSerial() => _serial;
        public int GetPriority() => _priority;
    }

    public static class gxSystem
    {
        private static string _lastError = string.Empty;

        public static void ClearError()
        {
            _lastError = string.Empty;
        }

        /// <summary>The attached devices of the given type filter: none are attached here.</summary>
        public static Array ListDevices(uint filter, gxDeviceInfo template)
        {
            return new gxDeviceInfo[0];
        }
    }

    /// <summary>The SDK's property tree (engine defaults and the installed engines under it).</summary>
    public class gxProperty
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string GetProperty(string name)
        {
            lock (Values)
            {
                if (!Values.TryGetValue(name, out var value))
                {
                    throw new gxException("Property not found: " + name);
                }
                return value;
            }
        }

        public void SetProperty(string name, string value)
        {
            lock (Values)
            {
                Values[name] = value;
            }
        }

        /// <summary>The names directly below a path ("/" is the root).</summary>
        public string[] GetProperties(string path)
        {
            var prefix = path.TrimStart('/');
            var names = new List<string>();
            lock (Values)
            {
                foreach (var key in Values.Keys)
                {
                    if (key.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        var name = key.Substring(prefix.Length).Split('/')[0];
                        if (name.Length > 0 && !names.Contains(name))
                        {
                            names.Add(name);
                        }
                    }
                }
            }
            return names.ToArray();
        }

        public string[] GetAllProperties(string path) => GetProperties(path);
    }

    /// <summary>An image in memory: created blank in a pixel format or loaded from a file or encoded bytes.</summary>
    public class gxImage
    {
        public int PixelFormat { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public byte[] Data { get; private set; } = new byte[0];

        public void Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new gxException("File not found: " + fileName);
            }
            Data = File.ReadAllBytes(fileName);
        }

        public void Create(int pixelFormat, int width, int height, int stride)
        {
            if (width < 0 || height < 0 || stride < 0)
            {
                throw new gxException("Invalid image size");
            }
            PixelFormat = pixelFormat;
            Width = width;
            Height = height;
            Data = new byte[stride * height];
        }

        /// <summary>Loads bytes: raw pixels into a created image (format -1), else an encoded picture.</summary>
        public void LoadFromMem(byte[] buffer, int format)
        {
            if (buffer == null)
            {
                throw new gxException("No data");
            }
            if (format == -1 && Data.Length > 0)
            {
                Array.Copy(buffer, Data, Math.Min(buffer.Length, Data.Length));
            }
            else
            {
                Data = (byte[])buffer.Clone();
            }
        }
    }

    /// <summary>A quadrangle: the four corners of a found plate or character.</summary>
    public class gxPG4
    {
        public int x1, y1, x2, y2, x3, y3, x4, y4;
    }
}

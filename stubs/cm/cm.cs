// Stand-in for the managed API of the plate-reading engine (cm, decompiled C++/CLI over a native engine that
// can't be had): the calls 070's LPR module makes. No engine is licensed (there is no dongle), and the engine finds no
// plate in any image.
using System.Collections.Generic;
using gallera;

namespace cm
{
    public class cmLicenseInfo
    {
        private string _licdesc = string.Empty;

        public string GetLicDesc() => _licdesc;
    }

    /// <summary>One character of a found plate with its frame.</summary>
    public class cmCharacter
    {
        public gxPG4 frame = new gxPG4();
    }

    public class cmAnpr
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        /// <summary>Creates the engine set as default ("default/cmanpr").</summary>
        public cmAnpr() : this(string.Empty)
        {
        }

        public cmAnpr(string engine)
        {
            Engine = engine;
        }

        public string Engine { get; }

        public bool SetProperty(string name, string value)
        {
            _properties[name] = value;
            return true;
        }

        public bool SetProperty(string name, int value) => SetProperty(name, value.ToString());

        public string GetProperty(string name)
        {
            if (!_properties.TryGetValue(name, out var value))
            {
                throw new gxException("Property not found: " + name);
            }
            return value;
        }

        /// <summary>Whether a licence for the engine is on an attached dongle or card: none is attached.</summary>
        public bool CheckLicenses4Engine(string engine, int flags) => gxSystem.ListDevices(0, new gxDeviceInfo()).Length > 0;

        /// <summary>Looks for the first plate in the image; the stand-in engine reads none.</summary>
        public bool FindFirst(gxImage image)
        {
            if (image == null)
            {
                throw new gxException("No image");
            }
            return false;
        }

        public string GetText() => throw new gxException("No plate found");
        public float GetConfidence() => throw new gxException("No plate found");
        public new int GetType() => throw new gxException("No plate found");
        public gxPG4 GetFrame() => throw new gxException("No plate found");
        public cmCharacter GetCharacter(int index) => throw new gxException("No plate found");
    }
}

using System;

namespace SolneDor.UpdateServer.Enums
{
    /// <summary>
    /// A part of the names of the patch files a feature needs, for one OEM or for all
    /// (Oem.UNSPECIFIC); a feature may name several.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PatchFileName : Attribute
    {
        public string StringValue { get; }

        public Oem Oem { get; }

        public PatchFileName(string value, Oem oem)
        {
            StringValue = value;
            Oem = oem;
        }
    }
}

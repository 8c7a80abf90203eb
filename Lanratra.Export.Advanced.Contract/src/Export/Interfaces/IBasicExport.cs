/*
 * Cloneable description of an export, holding its sequences, whether a time code is drawn, and its
 * protection mode.
 */
using Lanratra.Export.Advanced.Contract.Export.Enums;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    public interface IBasicExport : ICloneable
    {
        IList<ISequence> Sequences { get; set; }

        bool DrawTimeCode { get; set; }

        ProtectionMode ProtectionMode { get; set; }

        /// <summary>
        /// File path, password and AVI permission carry XmlIgnore, which marks them as left out of
        /// an export's XML form.
        /// </summary>
        [XmlIgnore]
        string FilePath { get; set; }

        [XmlIgnore]
        string Password { get; set; }

        [XmlIgnore]
        bool IsExportAviAllowed { get; set; }
    }
}

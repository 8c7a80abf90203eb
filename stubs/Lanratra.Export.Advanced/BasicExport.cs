// Stand-in for the export model of Lanratra's advanced export library: an export (its sequences and options) and
// a sequence (a camera's span with its masking shapes), as 061's export designer fills them and its .qec files hold.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Lanratra.Export.Advanced.Contract.Export.Enums;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.Contract.Shapes.Interfaces;
using VMS.Contract.Controller;

namespace Lanratra.Export.Advanced.Export
{
    public class BasicExport : IBasicExport
    {
        public List<ISequence> Sequences { get; set; } = new List<ISequence>();

        IList<ISequence> IBasicExport.Sequences
        {
            get => Sequences;
            set => Sequences = value.ToList();
        }

        public bool DrawTimeCode { get; set; }

        public ProtectionMode ProtectionMode { get; set; }

        [XmlIgnore]
        public string FilePath { get; set; }

        [XmlIgnore]
        public string Password { get; set; }

        [XmlIgnore]
        public bool IsExportAviAllowed { get; set; }

        /// <summary>
        /// The copy has copies of the sequences, so editing one export leaves the other as it was.
        /// </summary>
        public object Clone()
        {
            var clone = (BasicExport)MemberwiseClone();
            clone.Sequences = Sequences.Select(sequence => (ISequence)sequence.Clone()).ToList();
            return clone;
        }
    }

    public class Sequence : ISequence
    {
        private Guid _sequenceId;
        private IVideoSourceProperties _camera;
        private DateTime _from;
        private DateTime _to;
        private IList<IGeometricalShape> _shapes = new List<IGeometricalShape>();

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid SequenceId { get => _sequenceId; set => Set(ref _sequenceId, value); }

        public IVideoSourceProperties Camera { get => _camera; set => Set(ref _camera, value); }

        public DateTime From { get => _from; set => Set(ref _from, value); }

        public DateTime To { get => _to; set => Set(ref _to, value); }

        public IList<IGeometricalShape> Shapes { get => _shapes; set => Set(ref _shapes, value); }

        /// <summary>
        /// A sequence without length exports the one image at its start.
        /// </summary>
        public bool IsSingleImage => From == To;

        public object Clone()
        {
            var clone = (Sequence)MemberwiseClone();
            clone.PropertyChanged = null;
            clone._shapes = Shapes.Select(shape => (IGeometricalShape)shape.Clone()).ToList();
            return clone;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Export times as the media contract counts them: milliseconds since 1970-01-01 UTC, a time without a
    /// kind taken as local time.
    /// </summary>
    internal static class ExportTime
    {
        public static long ToLong(DateTime time) => new DateTimeOffset(time).ToUnixTimeMilliseconds();
    }
}

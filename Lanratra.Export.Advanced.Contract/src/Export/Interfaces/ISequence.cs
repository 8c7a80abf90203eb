/*
 * Cloneable time slice of one camera's video, running from From to To, with the shapes drawn over
 * it. It raises property-change notifications. IsSingleImage is read-only.
 */
using Lanratra.Export.Advanced.Contract.Shapes.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VMS.Contract.Controller;

namespace Lanratra.Export.Advanced.Contract.Export.Interfaces
{
    public interface ISequence : INotifyPropertyChanged, ICloneable
    {
        Guid SequenceId { get; set; }

        IVideoSourceProperties Camera { get; set; }

        DateTime From { get; set; }

        DateTime To { get; set; }

        IList<IGeometricalShape> Shapes { get; set; }

        bool IsSingleImage { get; }
    }
}

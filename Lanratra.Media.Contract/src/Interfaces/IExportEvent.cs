/*
 * Describes one export job: its camera, time span and output file.
 */
using System;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IExportEvent
    {
        ICameraIdentifier Camera { get; }
        DateTime Start { get; }
        DateTime Stop { get; }
        string Filename { get; }
    }
}

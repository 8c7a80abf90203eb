// Stand-in for ExportManager of Lanratra's advanced export library: it turns a designed export into the media
// contract's export settings (one export sequence per sequence, the image processors its subclass adds) and runs
// it through the AVI export handler that the given factory creates, one exporter per export.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lanratra.Export.Advanced.Contract.Export.Enums;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using Lanratra.Export.Advanced.Processors;
using Lanratra.Export.Contract.Enums;
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;
using VMS.Contract.Controller;
using ShapeProcessor = Lanratra.Export.Advanced.Contract.Processors.Interfaces.IImageProcessor;

namespace Lanratra.Export.Advanced.Export
{
    public abstract class ExportManager : IExportManager
    {
        private readonly IAviExportHandlerFactory _aviExportHandlerFactory;
        private readonly IFileSystem _fileSystem;
        private readonly List<Exporter> _exporters = new List<Exporter>();

        protected ExportManager(IAviExportHandlerFactory aviExportHandlerFactory, IFileSystem fileSystem = null)
        {
            _aviExportHandlerFactory = aviExportHandlerFactory ?? throw new ArgumentNullException(nameof(aviExportHandlerFactory));
            _fileSystem = fileSystem ?? new FileSystem();
        }

        public IExporter AddExport(IBasicExport export, AviEncoder encoder = AviEncoder.MJPEG)
        {
            var sequences = export.Sequences
                .Select(s => (IExportSequence)new ExportSequence(CreateCameraIdentifier(s.Camera),
                    new ExportRange(ExportTime.ToLong(s.From), ExportTime.ToLong(s.To))))
                .ToList();
            IExportSettings settings = new ExportSettings(export.FilePath, ExportFormat.AVI, sequences) { Encoder = encoder };
            AddImageProcessors(ref settings, export);
            var exporter = new Exporter(_aviExportHandlerFactory, settings, export.ProtectionMode, _fileSystem);
            lock (_exporters)
                _exporters.Add(exporter);
            return exporter;
        }

        public bool AllExportsCompleted()
        {
            lock (_exporters)
                return _exporters.All(exporter => exporter.IsExportCompleted());
        }

        public void CancelAllExports()
        {
            lock (_exporters)
                _exporters.ForEach(exporter => exporter.Cancel());
        }

        /// <summary>
        /// The processors that show an export's masks on the designer's images.
        /// </summary>
        public List<ShapeProcessor> GetImageProcessors(IBasicExport basicExport)
        {
            var processors = new List<ShapeProcessor>();
            if (basicExport.Sequences.Any(s => s.Shapes.Any()))
                processors.Add(new ShapeImageProcessor());
            return processors;
        }

        public void Dispose()
        {
            CancelAllExports();
        }

        protected abstract void AddImageProcessors(ref IExportSettings exportSettings, IBasicExport export);

        protected abstract ICameraIdentifier CreateCameraIdentifier(IVideoSourceProperties videoSourceProperties);
    }

    /// <summary>
    /// Runs one export and reports its course; its file is the export's file path. A protected export is
    /// refused: packing the file under a password needs the archive packer, which isn't here.
    /// </summary>
    internal class Exporter : IExporter
    {
        private readonly IAviExportHandlerFactory _factory;
        private readonly IExportSettings _settings;
        private readonly ProtectionMode _protectionMode;
        private readonly IFileSystem _fileSystem;
        private readonly ManualResetEventSlim _completed = new ManualResetEventSlim();
        private IExportHandler _handler;
        private bool _cancelled;
        private string _exportedFile;

        public Exporter(IAviExportHandlerFactory factory, IExportSettings settings, ProtectionMode protectionMode, IFileSystem fileSystem)
        {
            _factory = factory;
            _settings = settings;
            _protectionMode = protectionMode;
            _fileSystem = fileSystem;
        }

        public event Action ExportStarted;
        public event Action ProtectingStarted;
        public event Action<double, TimeSpan> ProgressChanged;
        public event Action<IExportSummary> ExportFailed;
        public event Action<string> ExportCompleted;
        public event Action ExportCancelled;

        public async Task StartExportAsync()
        {
            try
            {
                if (_protectionMode != ProtectionMode.NONE)
                    throw new ExportException("A protected export can't be made here");
                var directory = Path.GetDirectoryName(_settings.ExportFileName);
                if (!string.IsNullOrEmpty(directory))
                    _fileSystem.Directory.CreateDirectory(directory);
                ExportStarted?.Invoke();
                lock (_completed)
                {
                    if (_cancelled)
                        return;
                    _handler = _factory.Create(_settings);
                    _handler.StatusChanged = OnStatusChanged;
                }
                await _handler.StartAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                OnStatusChanged(new ExportSummary(ex as ExportException ?? new ExportException(ex.Message)));
            }
        }

        public string WaitForCompletion(int timeout)
        {
            _completed.Wait(timeout);
            return _exportedFile;
        }

        public void Cancel()
        {
            IExportHandler handler;
            lock (_completed)
            {
                if (_completed.IsSet)
                    return;
                _cancelled = true;
                handler = _handler;
            }
            if (handler != null)
                handler.Cancel();
            else
                OnStatusChanged(new ExportSummary(ExportStatus.CANCELLED));
        }

        public bool IsExportCompleted() => _completed.IsSet;

        private void OnStatusChanged(IExportSummary summary)
        {
            if (summary.Status == ExportStatus.RUNNING)
            {
                ProgressChanged?.Invoke(summary.TotalDuration > 0 ? summary.GetPercent() : 0, summary.Runtime);
                return;
            }
            lock (_completed)
            {
                if (_completed.IsSet)
                    return;
                if (summary.Status == ExportStatus.FINISHED)
                    _exportedFile = _settings.ExportFileName;
                _completed.Set();
            }
            if (summary.Status == ExportStatus.FINISHED)
                ExportCompleted?.Invoke(_exportedFile);
            else if (summary.Status == ExportStatus.CANCELLED)
                ExportCancelled?.Invoke();
            else
                ExportFailed?.Invoke(summary);
        }
    }
}

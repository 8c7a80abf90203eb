// Stand-in for the export manager of Lanratra's export designer: it starts each export it is given through the
// export manager and lists them with their progress and outcome; its window shows that list.
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;

namespace Lanratra.Export.Advanced.UI.ViewModels
{
    public interface IExportManagerViewModel
    {
        void AddExport(IBasicExport export);
    }

    public class ExportManagerViewModel : ViewModelBase, IExportManagerViewModel
    {
        private readonly IExportManager _exportManager;

        public ExportManagerViewModel(IExportManager exportManager)
        {
            _exportManager = exportManager;
            CancelAllCommand = new RelayCommand(() => _exportManager.CancelAllExports());
        }

        public ObservableCollection<ExportJobViewModel> Exports { get; } = new ObservableCollection<ExportJobViewModel>();

        public ICommand CancelAllCommand { get; }

        public void AddExport(IBasicExport export)
        {
            var exporter = _exportManager.AddExport(export);
            Exports.Add(new ExportJobViewModel(export.FilePath, exporter));
            _ = exporter.StartExportAsync();
        }
    }

    public class ExportJobViewModel : ObservableObject
    {
        private double _progress;
        private string _state = "Waiting";

        public ExportJobViewModel(string filePath, IExporter exporter)
        {
            FilePath = filePath;
            exporter.ExportStarted += () => State = "Running";
            exporter.ProgressChanged += (percent, runtime) => Progress = percent;
            exporter.ExportCompleted += file => { Progress = 100; State = "Finished"; };
            exporter.ExportFailed += summary => State = "Failed: " + summary.Exception?.Message;
            exporter.ExportCancelled += () => State = "Cancelled";
        }

        public string FilePath { get; }

        public double Progress { get => _progress; private set => Set(ref _progress, value); }

        public string State { get => _state; private set => Set(ref _state, value); }
    }
}

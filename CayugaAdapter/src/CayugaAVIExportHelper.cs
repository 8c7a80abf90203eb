/*
 * Tracks one AVI export for a camera. StartAVIExport creates an ID, builds an AVI export handler
 * from the given settings and the adapter's token, connects its status callback and starts it on a
 * background task before returning. The handler then reports through OnStatusChanged, which
 * updates the shared progress and state fields that GetProgress, GetExportState and Cancel read.
 * StartAVIExport must run first, because it sets the handler that Cancel uses.
 */
using Ocularis;
using DortaVo;
using Lanratra.Export;
using Lanratra.Export.Contract.Enums;
using Lanratra.Export.Contract.Interfaces;
using System;
using System.Threading.Tasks;
using SolneDor.Media.Adapter.Export;
using SolneDor.Media.Adapter.Helper;

using ILogger = DortaVo.Logging.ILogger;

using ExportStatus = Lanratra.Export.Contract.Enums.ExportStatus;
namespace CayugaAdapter
{
    
    class CayugaAVIExportHelper
    {
        ILogger _log;
        CayugaCamera _camera;
        string _guid;
        ExportState _state;
        IExportHandler _aviExportHandler;
        int _process = 0;
        internal CayugaAVIExportHelper(CayugaCamera parentCam, ILogger log)
        {
            _log = log;
            _camera = parentCam;
        }

        // Starts Export and returns AVI Export ID.
        internal string StartAVIExport(ExportSettings settings)
        {
            //Return ID cannot be null. So, GUID is assigned even if export is not successful.
            _guid = Guid.NewGuid().ToString();
            _log.Info("Export is started for camera : " + _camera.GetDisplayName()+" Export ID :  "+ _guid);
            // A new handler replaces any earlier one on each call, so the helper only follows the
            // latest export and its ID.
            _aviExportHandler = new Lanratra.Export.Avi.AviExportHandler(new ExportRenderFacadeFactory(), new ExportCameraGridObjectFactory(), new MediaFrameParserWrapper(), settings, new ExportEventAgent(_camera._adapter.Install.TokenAgent.Token));
            _aviExportHandler.StatusChanged = OnStatusChanged;
            // StartAsync is not awaited, so the ID is returned while the export is still running;
            // its progress and outcome are seen only through OnStatusChanged.
            Task task = new Task(() => {_aviExportHandler.StartAsync().ConfigureAwait(false); });
            task.Start();
            return _guid;
        }

        /// <summary>
        /// Idle is the state while the handler reports RUNNING, and Cancel only acts in that state.
        /// </summary>
        void OnStatusChanged(IExportSummary exportSummary)
        {
            if (exportSummary.Status.Equals(ExportStatus.RUNNING))
            {
                _state = ExportState.Idle;
                // If GetPercent yields a fraction, the cast truncates it, e.g. 99.7 becomes 99;
                // the clamp below turns 120 into 100.
                _process = (int)exportSummary.GetPercent();
                //Keep the progress within 0 to 100.
                if (_process > 100)
                    _process = 100;
                else if (_process < 0)
                    _process = 0;
                _log.Trace(string.Format("Export is still running for camera : {0} Export ID : {1} Progress : {2}", _camera.GetDisplayName(), _guid, _process));
            }
            else if (exportSummary.Status.Equals(ExportStatus.FINISHED))
            {
                _log.Info("Export is completed for camera : " + _camera.GetDisplayName() + " Export ID : " + _guid);
                _state = ExportState.Finished;
                _process = 100;
            }
            else if (exportSummary.Status.Equals(ExportStatus.CANCELLED))
            {
                _log.Info("Export is cancelled for camera : " + _camera.GetDisplayName() + "  Export ID : " + _guid);
                // Progress keeps its last reported value.
                _state = ExportState.Cancelled;
            }
            else if (exportSummary.Status.Equals(ExportStatus.ERROR))
            {
                _log.Error(String.Format("Error occurred during the export for camera : {0} Error : {1}", _camera.GetDisplayName(),exportSummary.Exception));
                //Sometimes even if exception occurs during the export, the entire output is done. In such cases progress = 100
                // Hence, in such cases, evaluate state as finished.
                if (!_process.Equals(100))
                {
                    _state = ExportState.Error;
                }
                else
                {
                    _log.Error("Despite error, progress reached %100 for the export for camera : " + _camera.GetDisplayName()+" Export ID : "+_guid);
                    _state = ExportState.Finished;
                }
            }
        }

        internal string GetGUID()
        {
            return _guid;
        }

        internal int GetProgress()
        {
            return _process;
        }

        internal ExportState GetExportState()
        {
            return _state;
        }

        internal void Cancel()
        {
            // After Finished, Cancelled or Error the call does nothing.
            if (_state.Equals(ExportState.Idle))
            {
                _aviExportHandler.Cancel();
            }
        }
    }
}

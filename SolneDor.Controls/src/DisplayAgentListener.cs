using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls
{
    /// <summary>
    /// Makes this client a video wall display agent: it shows the layers that the video wall
    /// dispatcher sends to the screen modules this workstation displays (the modules whose display
    /// host is this machine), one window per module, and follows every change.
    /// </summary>
    public class DisplayAgentListener : IDisposable
    {
        private readonly IInstallationRepository _installations;
        private readonly Action<GridLayerEntity, int> _showLayer;
        private readonly List<DisplayAgentInterface> _listenedScreens = new List<DisplayAgentInterface>();
        private readonly Dictionary<DisplayAgentInterface, int> _windowIndices = new Dictionary<DisplayAgentInterface, int>();

        /// <param name="installations">The installations to look for screen modules in; null: the logged-in installations.</param>
        /// <param name="showLayer">Shows a layer in the window with the index; null: in the client's windows as a video wall layer.</param>
        public DisplayAgentListener(IInstallationRepository installations, Action<GridLayerEntity, int> showLayer)
        {
            _installations = installations ?? InstallationManager.GetInstance();
            _showLayer = showLayer ?? ShowLayerInWindow;
        }

        public void StartDisplayAgent()
        {
            StopDisplayAgent();
            int windowIndex = 0;
            foreach (var screenModule in GetLocalScreenModules())
            {
                var screen = DisplayAgentInterface.GetInstance(screenModule);
                if (screen == null)
                {
                    continue;
                }
                _windowIndices[screen] = windowIndex++;
                screen.OnVideowallScreenContentChanged += OnScreenContentChanged(screen);
                _listenedScreens.Add(screen);
                var currentLayer = screen.GetLayerFromVideowall();
                if (currentLayer != null)
                {
                    _showLayer(currentLayer, _windowIndices[screen]);
                }
            }
        }

        public void StopDisplayAgent()
        {
            _listenedScreens.Clear();
            _windowIndices.Clear();
            DisplayAgentInterface.MyDispose();
        }

        private Action<GridLayerEntity> OnScreenContentChanged(DisplayAgentInterface screen)
        {
            return layer =>
            {
                if (layer != null && _windowIndices.ContainsKey(screen))
                {
                    _showLayer(layer, _windowIndices[screen]);
                }
            };
        }

        private IEnumerable<VideowallScreenModuleEntity> GetLocalScreenModules()
        {
            foreach (var installationID in _installations.GetInstallationIDs())
            {
                var entityAgent = _installations.GetInstallationFacade(installationID)?.EntityAgent;
                if (entityAgent == null)
                {
                    continue;
                }
                foreach (var module in entityAgent.GetLightweightEntitiesByType(EntityType.VideowallModule))
                {
                    var screenModule = entityAgent.GetHeavyweightEntityByID<VideowallScreenModuleEntity>(module.ID).ReturnValue;
                    if (screenModule != null && string.Equals(screenModule.DisplayHostName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    {
                        yield return screenModule;
                    }
                }
            }
        }

        private static void ShowLayerInWindow(GridLayerEntity layer, int windowIndex)
        {
            DelegateUtils.Invoke(new Action(() =>
                ApplicationViewModel.ViewModel.ShowGridLayer(GridLayerViewModel.CreateGridLayer(layer), DisplayMode.Videowall, windowIndex)));
        }

        public void Dispose()
        {
            StopDisplayAgent();
        }
    }
}

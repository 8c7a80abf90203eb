using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.PTZ;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The PTZ panel's controls (CameraFullControl: zoom slider, preset list) through the PTZ view model, on the
    /// active camera of a PTZ manager.
    /// </summary>
    public class CameraTileJobTests
    {
        private Mock<IPTZCamera> _camera;
        private Mock<IPTZManager> _manager;
        private PTZViewModel _ptz;

        [SetUp]
        public void PanelOnAPtzCamera()
        {
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
            _camera = new Mock<IPTZCamera>();
            _manager = new Mock<IPTZManager>();
            _manager.Setup(manager => manager.PTZCameraProxy).Returns(_camera.Object);
            _ptz = new PTZViewModel();
            _ptz.SetPTZManager(_manager.Object);
        }

        [Test]
        public void TheZoomSliderZoomsAtItsDeflectionAndItsReleaseStops()
        {
            _ptz.Zoom = 0.5;
            _ptz.Zoom = 0;

            _camera.Verify(camera => camera.ContinuousZoom(0.5f), Times.Once);
            _camera.Verify(camera => camera.ContinuousZoom(0f), Times.Once);
        }

        [Test]
        public void AChosenPresetMovesTheCameraToIt()
        {
            _ptz.SelectedPreset = new PresetPositionEntity(7, "Gate", new byte[0]);

            _camera.Verify(camera => camera.MoveToPreset("Gate"), Times.Once);
        }
    }
}

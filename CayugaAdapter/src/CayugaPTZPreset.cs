/*
 * Wraps one preset entity together with the camera it belongs to, so callers can select the
 * preset, show its name and get its identifier. Selection is handed back to the owning camera, and
 * the identifier is built by that camera's adapter from the entity's ID.
 */
using SolneDor.BusinessLogic;
using SolneDor.Media;
using Ocularis;
using SolneDor.BusinessLogic.Camera;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using Lanratra.Media.Contract.Interfaces;
using Lanratra.Media.Contract.DataClasses;

namespace CayugaAdapter
{
    class CayugaPTZPreset : IPTZPreset
    {
        internal CayugaPTZPreset(LightweightEntity preset, CayugaCamera camera)
        {
            _camera = camera;
            _preset = preset;
        }
        internal LightweightEntity _preset = null;
        internal CayugaCamera _camera = null;
        public void Select()
        {
            // The camera performs the selection; the preset only passes itself along.
            _camera.SelectPTZPreset(this);
        }
        public string GetDisplayName()
        {
            return _preset.Name;
        }
        public string GetID()
        {
            return _camera._adapter.CreatePTZPresetID(_preset.ID);
        }
        public override string ToString()
        {
            return GetDisplayName();
        }
        internal LightweightEntity GetLightweightEntity()
        {
            return _preset;
        }
    }
}

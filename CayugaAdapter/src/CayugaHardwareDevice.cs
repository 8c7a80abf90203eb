/*
 * Represents one video server as a hardware device that holds a list of cameras. Init must run
 * first, because it creates the camera list and stores the lightweight entity and the parent
 * adapter that the other members read. The heavyweight server entity is fetched through the parent
 * adapter's entity agent only when first requested, and is then kept.
 */
using Ocularis;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Collections.Generic;

namespace CayugaAdapter
{
    public class CayugaHardwareDevice : IHardwareDevice
    {
        private string m_strGuid;
        private string m_strDisplayName;
        private List<ICamera> m_cameras;

        private LightweightEntity _lwEntity;
        private VideoServerEntity _hwEntity;

        private CayugaAdapter _parentAdapter = null;

        internal void Init(string guid, LightweightEntity lwEntity, CayugaAdapter parent)
        {
            m_strDisplayName = lwEntity.Name;
            m_strGuid = guid;
            m_cameras = new System.Collections.Generic.List<ICamera>();
            _lwEntity = lwEntity;
            _parentAdapter = parent;
        }

        internal LightweightEntity GetLightweightEntity()
        {
            return _lwEntity;
        }

        internal VideoServerEntity GetHeavyweightVideoServerEntity()
        {
            // Only a successful lookup is cached. When the lookup fails the field stays null, so
            // null is returned and the next call asks the entity agent again.
            if (_hwEntity == null)
            {
                MethodResult<VideoServerEntity> result = _parentAdapter.Install.EntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(_lwEntity.ID);
                if (result.IsOK())
                {
                    _hwEntity = result.ReturnValue;
                }
            }

            return _hwEntity;
        }

        public void AddCamera(ICamera camera)
        {
            m_cameras.Add(camera);
        }

        public IEnumerable<ICamera> GetCameras()
        {
            return m_cameras;
        }

        public string GetID()
        {
            return m_strGuid;
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

    }
}

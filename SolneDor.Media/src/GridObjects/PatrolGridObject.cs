/*
 * Shows a patrol in a grid cell by playing one camera at a time while a PatrolRunner, given this
 * object as its callback, steps through the entries. The base class starts with the video source
 * of the first playable entry, or else the patrol entity. ShowEntity handles one entry: it
 * switches to and plays a video source, switches to a digital preset's parent source and applies
 * the preset, or triggers a PTZ preset. Init and _runner.Continue() move the runner on. While
 * hidden, playback and PTZ moves are skipped, and unhiding re-inits and plays.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.BusinessLogic.Patrols;
using System;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// Class representing one patrol in a grid.
    /// </summary>
    public class PatrolGridObject : CameraGridObjectImpl, IPatrolRunnerCallback
    {
        private readonly PatrolRunner _runner;
        private readonly ThreadingTimerAdapter _timer;
        private bool _isHidden;

        /// <summary>
        /// Callback for applying digital presets of a patrol.
        /// </summary>
        public Action<long> ApplyDigitalPreset { get; set; }

        /// <summary>
        /// Callback for reacting on video source changing.
        /// </summary>
        public Action OnVideoSourceChanged { get; set; }

        /// <summary>
        /// Current Patrol Entity
        /// </summary>
        public Patrol PatrolEntity { get; }

        public override bool IsHidden
        {
            get { return _isHidden; }

            set
            {                
                // Only a change from hidden to visible resumes the patrol; hiding it, or setting
                // false again, just stores the flag.
                bool resume = IsHidden && !value;
                _isHidden = value;
                if (resume)
                {
                    Init();
                    Play();
                }
            }
        }

        /// <summary>
        /// The entity for the base constructor comes from a static helper, because no instance
        /// member can run before the base constructor; PatrolEntity still keeps the patrol itself.
        /// </summary>
        public PatrolGridObject(HeavyweightEntity entity, StreamMode streamType, PrivacyWarmup privacyWarmup = null)
            : base(GetHeavyweightEntity(entity), streamType, privacyWarmup, null)
        {
            PatrolEntity = (Patrol)entity;
            _timer = new ThreadingTimerAdapter();
            _runner = new PatrolRunner(this, _timer, CreateParser(PatrolEntity));
        }

        private static HeavyweightEntity GetHeavyweightEntity(HeavyweightEntity entity)
        {
            // The first entry comes from its own freshly created parser, separate from the one the
            // constructor later gives the runner.
            var entry = CreateParser((Patrol)entity).GetFirstPlayableEntry();
            var lightweightEntity = GetLightweightEntity(entry.InstallationID, entry.EntityID);
            if (lightweightEntity != null)
            {
                if (lightweightEntity.IsEqualOrSubtypeOf(EntityType.VideoSource))
                {
                    return LoadEntity(lightweightEntity.InstallationID, lightweightEntity.ID);
                }
                else if (lightweightEntity.IsEqualOrSubtypeOf(EntityType.VsDigitalPreset))
                {
                    // A digital preset is shown on its logical parent, so that parent is loaded as
                    // the starting camera.
                    return LoadEntity(lightweightEntity.InstallationID, lightweightEntity.LogicalParentID);
                }
            }

            // Reached when the entry's entity is not found or is neither kind; LoadEntity above
            // can instead return null if the installation is unknown or loading fails.
            return entity;
        }

        private static PatrolParser CreateParser(Patrol patrol)
        {
            return new PatrolParser(TimeSpan.FromSeconds(1), patrol);
        }

        private static ILightweightEntity GetLightweightEntity(Guid installationId, long entityId)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationId);
            return installation?.EntityAgent.GetLightweightEntity(entityId);
        }

        private static HeavyweightEntity LoadEntity(Guid installationId, long entityId)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationId);
            if (installation != null)
            {
                MethodResult<HeavyweightEntity> mr = installation.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(entityId);
                if (mr.Result == Error.OK)
                {
                    return mr.ReturnValue;
                }
            }

            return null;
        }

        public override void Dispose()
        {
            base.Dispose();
            _timer.Dispose();
        }

        public override Error Init()
        {
            Error error = Error.OK;
            // The base initialisation runs only when the current entity is a video source, so a
            // cell that kept the patrol entity still starts its runner.
            if (EntityProperty is VideoSourceEntity)
            {
                error = base.Init();
            }

            // Continue runs on every Init, which is how PlayIfNotHidden and the IsHidden setter
            // advance the patrol.
            _runner.Continue();
            return error;
        }        

        public void ShowEntity(Guid installationId, long entityId)
        {
            var lightweightEntity = GetLightweightEntity(installationId, entityId);
            if (lightweightEntity == null)
            {
                _runner.Continue();
                return;
            }

            // Entities that cannot be found, and types other than the three handled here, skip
            // straight to the next entry through Continue.
            if (lightweightEntity.IsEqualOrSubtypeOf(EntityType.VsDigitalPreset))
            {
                ShowDigitalPreset(installationId, entityId, lightweightEntity);
            }
            else if (lightweightEntity.IsEqualOrSubtypeOf(EntityType.VsPtzPreset))
            {
                MoveToPreset(installationId, lightweightEntity);
            }
            else if (lightweightEntity.IsEqualOrSubtypeOf(EntityType.VideoSource))
            {                
                ShowVideoSource(installationId, entityId);
            }
            else
            {
                _runner.Continue();
            }
        }
        
        private bool IsDifferentVideoSource(HeavyweightEntity newVideoSource)
        { 
            return newVideoSource.ID != EntityProperty.ID;
        }

        /// <summary>
        /// Switch video source and pause current playback
        /// </summary>
        /// <param name="videoSource"></param>
        private void SwitchToDifferentVideoSource(HeavyweightEntity videoSource)
        {
            // EntityProperty is replaced before the caller's Init, so base.Init then initialises
            // the new source rather than the old one.
            this.EntityProperty = videoSource;            
            Pause();
            OnVideoSourceChanged();
        }

        private void ShowVideoSource(Guid installationId, long entityId)
        {
            var videoSource = LoadEntity(installationId, entityId) as VideoSourceEntity;
            if (videoSource != null)
            {
                // A plain video source entry passes -1 to ApplyDigitalPreset in place of a preset
                // ID, before any source switch.
                ApplyDigitalPreset(-1);
                if (IsDifferentVideoSource(videoSource))
                {
                    SwitchToDifferentVideoSource(videoSource);
                }

                // Playback restarts even when the source is unchanged, and the Init inside it
                // continues the runner.
                PlayIfNotHidden();
            }
            else
            {
                _runner.Continue();
            }
        }

        private void ShowDigitalPreset(Guid installationId, long entityId, ILightweightEntity lightweightEntity)
        {
            var videoSource = LoadEntity(installationId, lightweightEntity.LogicalParentID) as VideoSourceEntity;
            if (videoSource != null)
            {
                // On a new source the preset is applied after the switch and before playback,
                // whose Init continues the runner.
                if (IsDifferentVideoSource(videoSource))
                {
                    SwitchToDifferentVideoSource(videoSource);
                    ApplyDigitalPreset(entityId);
                    PlayIfNotHidden();
                }
                else if (!IsHidden)
                {
                    ApplyDigitalPreset(entityId);
                    _runner.Continue();
                }
            }
            else
            {
                _runner.Continue();
            }
        }

        private void PlayIfNotHidden()
        {
            if (!IsHidden)
            {
                Init();
                Play();
            }
        }

        private void MoveToPreset(Guid installationId, ILightweightEntity lightweightEntity)
        {
            var videoSource = LoadEntity(installationId, lightweightEntity.LogicalParentID) as VideoSourceEntity;
            if (videoSource != null)
            {
                // The PTZ preset action runs with the installation's current token only while
                // visible. A hidden object neither moves the camera nor continues the runner here,
                // which leaves resuming to the IsHidden setter.
                if (!IsHidden)
                {
                    IInstallationFacade installation = InstallationManager.GetInstance().GetInstallationFacade(installationId);
                    installation.EntityAgent.TriggerAction(lightweightEntity.ID, installation.TokenAgent.Token);
                    _runner.Continue();
                }
            }
            else
            {
                _runner.Continue();
            }
        }
    }
}

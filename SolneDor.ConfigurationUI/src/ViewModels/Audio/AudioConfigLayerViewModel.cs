/*
 * Configuration layer for an audio source. Init resolves the given entity's physical parent to a
 * live heavyweight entity, stores it in AudioServerHeavyweightEntity and only then hands off to
 * the base Init. CreateConfigPages adds a general page and a recording page, and GetRightTypes
 * names the audio-source rights.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Audio
{
    using global::System;
    using Base;
    using BusinessLogic;
    using BusinessLogic.HeavyweightEntities;
    using BusinessLogic.LightweightEntities;
    using Controls.ViewModels.Configuration;
    using TextResources;

    public class AudioConfigLayerViewModel : ConfigLayerViewModel
    {
        public HeavyweightEntity AudioServerHeavyweightEntity { get; set; }

        private AudioGeneralConfigPageViewModel _generalConfigPage;
        private AudioRecordingConfigPageViewModel _recordingConfigPage;

        /// <summary>
        /// Returns NO_VALID_ENTITY_ID when the entity has no physical parent. A failed lookup
        /// returns its own error. In both cases base.Init is skipped, so the server entity is
        /// always set before base initialisation runs.
        /// </summary>
        public override Error Init(LightweightEntity entity)
        {
            LightweightEntity authorityLW = entity.GetPhysicalParent();
            if (authorityLW != null)
            {
                MethodResult<HeavyweightEntity> aliveAuthorityHW = InstallationManager.GetInstance().GetInstallation(authorityLW.InstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(authorityLW.ID);
                if (aliveAuthorityHW.Result != Error.OK)
                {
                    return aliveAuthorityHW.Result;
                }

                AudioServerHeavyweightEntity = aliveAuthorityHW.ReturnValue;
            }
            else
            {
                return new Error(ErrorCode.NO_VALID_ENTITY_ID);
            }

            return base.Init(entity);
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new AudioGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _recordingConfigPage = new AudioRecordingConfigPageViewModel();
            AddConfigPage(_recordingConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The base class reads the tuple in this order: modify, delete, add.
            return new Tuple<RightType, RightType, RightType>(RightType.ModifyAudioSource, RightType.DeleteAudioSource, RightType.AddAudioSource);
        }

        public AudioConfigLayerViewModel() : base(null)
        {
        }
    }
}

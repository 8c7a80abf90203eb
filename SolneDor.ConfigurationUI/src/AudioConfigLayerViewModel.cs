/*
 * Builds the configuration layer for an audio entity. Init takes the entity's physical parent,
 * loads it as a heavyweight entity through the entity agent of the parent's installation, and
 * stores it in AudioServerHeavyweightEntity. Only then does Init hand over to the base Init.
 * CreateConfigPages registers a general page and a recording page, and GetRightTypes supplies the
 * audio server rights.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class AudioConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// Returned, cast to ErrorCode, when the entity has no physical parent.
        /// </summary>
        private const int AudioServerWasNotFoundErrorCode = -33001;

        #region Properties
        /// <summary>
        /// Init overwrites this only when the parent lookup returns Error.OK. On any failure it
        /// keeps its previous value.
        /// </summary>
        public HeavyweightEntity AudioServerHeavyweightEntity { get; set; }
        #endregion

        #region Members
        AudioGeneralConfigPageViewModel _generalConfigPage;
        AudioRecordingConfigPageViewModel _recordingConfigPage;
        #endregion

        #region Public

        #region ConfigPageViewModel

        public override Error Init(LightweightEntity entity)
        {
            Error rt = Error.Unknown;

            LightweightEntity audioServerEntity = entity.GetPhysicalParent();

            if (audioServerEntity != null)
            {
                // The installation is chosen by the parent's InstallationID, and the parent is
                // then fetched from that installation by its own ID.
                var res_heavyweight = EntityRepositoryExtensions.GetHeavyweightEntityByID<HeavyweightEntity>(InstallationManager.GetInstance().GetInstallation(audioServerEntity.InstallationID).EntityAgent, audioServerEntity.ID);

                // Any result other than OK is returned unchanged, and base.Init is not reached.
                if(res_heavyweight.Result != Error.OK)
                {
                    return res_heavyweight.Result;
                }
                AudioServerHeavyweightEntity = res_heavyweight.ReturnValue;
            }
            else
            {
                return new Error((ErrorCode)AudioServerWasNotFoundErrorCode);
            }

            // base.Init runs only after a parent was found and loaded.
            return base.Init(entity);
        }

        #endregion

        #endregion

        #region Protected

        #region ConfigPageViewModel

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            _generalConfigPage = new AudioGeneralConfigPageViewModel();
            // The pages are added general first, then recording, and the fields keep references to
            // both.
            AddConfigPage(_generalConfigPage);

            _recordingConfigPage = new AudioRecordingConfigPageViewModel();
            AddConfigPage(_recordingConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The tuple order is add, delete, edit.
            return new Tuple<RightType, RightType, RightType>(RightType.AddAudioServer, RightType.DeleteAudioServer, RightType.EditAudioServer);
        }

        #endregion ConfigPageViewModel

        #endregion
    }
}

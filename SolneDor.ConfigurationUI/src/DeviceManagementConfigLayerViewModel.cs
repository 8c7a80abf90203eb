/*
 * Configures a camera management entity together with the multimedia database found among its
 * logical children. Init loads the database's heavyweight entity before handing off to the base
 * class, and CreateConfigPages then decides from that loaded entity which pages exist.
 * SaveConfiguration writes the camera management entity through the base class first and the
 * database entity second. Pages read the loaded entities through the public properties declared
 * here.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The camera management entity lives in the base class's Entity and LightweightEntity, while
    /// the multimedia database entities are kept in MDBLightweightEntity and MDBHeavyweightEntity.
    /// </summary>
    public class DeviceManagementConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Private Members

        /// <summary>
        /// General configuration page.
        /// </summary>
        private DeviceManagementGeneralConfigPageViewModel _generalConfigPage;

        /// <summary>
        /// Options configuration page.
        /// </summary>
        private DeviceManagementOptionsConfigPageViewModel _optionsConfigPage;

        /// <summary>
        /// Image data export configuration page.
        /// </summary>
        private DeviceManagementImageDataExportConfigPageViewModel _imageDataExportConfigPage;

        #endregion

        #region Constructor

        /// <summary>
        /// Passes null to the base constructor; the entities are supplied later through Init.
        /// </summary>
        public DeviceManagementConfigLayerViewModel()
            : base(null)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Property storing the loaded Camera management lightweight entity.
        /// </summary>
        public LightweightEntity CMLightweightEntity
        {
            get
            {
                return this.LightweightEntity;
            }
        }

        /// <summary>
        /// Property storing the loaded Camera management heavyweight entity.
        /// </summary>
        public CameraManagement CMHeavyweightEntity
        {
            get
            {
                // Casts the base Entity, so an entity of another type makes this getter throw
                // InvalidCastException, while a null Entity yields null.
                return (CameraManagement)this.Entity;
            }
        }

        /// <summary>
        /// Property storing the loaded Multimedia database lightweight entity.
        /// </summary>
        public LightweightEntity MDBLightweightEntity
        {
            get;
            private set;
        }

        /// <summary>
        /// Property storing the loaded Multimedia database heavyweight entity.
        /// </summary>
        public MultimediaDatabase MDBHeavyweightEntity
        {
            get;
            private set;
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// See <see cref="IConfigPageViewModel.Init" />
        /// </summary>
        /// <param name="entity"></param>
        public override Error Init(LightweightEntity entity)
        {
            // Get multimedia database
            this.MDBLightweightEntity = entity.GetLogicalChildren().Find(c => c.IsEqualOrSubtypeOf(EntityType.MultimediaDatabase));
            // The database may be missing, for example after it was deleted. Then only a warning
            // is shown, the database properties are not set here and base.Init still runs, and
            // CreateConfigPages adds only the general page while MDBHeavyweightEntity is null.
            if (this.MDBLightweightEntity != null)
            {
                MethodResult<MultimediaDatabase> mdbEntityResult = InstallationManager.GetInstance().GetInstallation(this.MDBLightweightEntity.InstallationID).EntityAgent.GetHeavyweightEntityByID<MultimediaDatabase>(this.MDBLightweightEntity.ID, null);
                // A failed load returns its error before base.Init is reached, so the base class
                // is not initialized in that case.
                if (mdbEntityResult.Result != Error.OK)
                {
                    return mdbEntityResult.Result;
                }

                this.MDBHeavyweightEntity = mdbEntityResult.ReturnValue;
            }
            else
            {
                VmsDialogs.ShowWarning(string.Empty, string.Empty, new Error(ErrorCode.VMS_REMOVED_MULTIMEDIA_DATABASE_ERROR));
            }

            return base.Init(entity);
        }

        /// <summary>
        /// See <see cref="ConfigLayerViewModel.SaveConfiguration" />.
        /// </summary>
        /// <returns></returns>
        protected override Error SaveConfiguration()
        {
            // Saving has to run on the UI thread. From a worker thread the call re-enters this
            // same method through Dispatcher.Invoke, where CheckAccess returns true and the else
            // branch runs, and the calling thread blocks until it gets the Error back.
            if (Application.Current.Dispatcher != null && !Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(new Func<Error>(this.SaveConfiguration));
            }
            else
            {
                Error error = base.SaveConfiguration();

                // If the base save fails, the database entity is not written at all.
                if (error != Error.OK)
                {
                    return error;
                }

                // With no database loaded, the base result, which is Error.OK at this point, is
                // returned unchanged.
                if (this.MDBHeavyweightEntity != null)
                {
                    error = this.EntityAgent.SetEntity(this.MDBHeavyweightEntity);

                    return error;
                }
                else
                {
                    return error;
                }
            }
        }

        protected override void CreateConfigPages()
        {
            this.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

            this._generalConfigPage = new DeviceManagementGeneralConfigPageViewModel();
            // The general page is added in every case; the options and image data export pages are
            // added only when a database entity was loaded in Init.
            this.AddConfigPage(this._generalConfigPage);

            // MDB is null if MDB has been deleted
            if (this.MDBHeavyweightEntity != null)
            {
                this._optionsConfigPage = new DeviceManagementOptionsConfigPageViewModel();
                this.AddConfigPage(this._optionsConfigPage);

                this._imageDataExportConfigPage = new DeviceManagementImageDataExportConfigPageViewModel();
                this.AddConfigPage(this._imageDataExportConfigPage);
            }
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // Rights are listed in the order general, options, image data export, the same order
            // in which CreateConfigPages adds its pages.
            return new Tuple<RightType, RightType, RightType>(RightType.ConfigurationDeviceManagementServerGeneral, RightType.ConfigurationDeviceManagementServerOptions, RightType.ConfigurationDeviceManagementImageDataExport);
        }

        #endregion
    }
}

/*
 * Edits a videowall screen entity and keeps its module children in step with it. UpdateViewModel
 * copies the entity's fields into dependency properties under IgnoreModified, fills AvailableSGSs
 * from the entity agent and sets the type flags. UpdateEntity copies the properties back, then
 * calls UpdateVideowallScreenModules. That method fetches the screen's children, deletes those
 * beyond ModuleNumberX × ModuleNumberY, and updates or adds one module per grid cell with values
 * copied from the screen. DataValid checks the name and, for one screen type, the IP address text.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Reflection;
using System.Windows;

using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class VideowallScreenConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// One logger for the class, named after its declaring type.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties

        /// <summary>
        /// Every property registered below except SGSEnabledProperty uses OnPagePropertyChanged, so
        /// a change to any of them takes the same path as the page's other edits.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name",
            typeof(string),
			typeof(VideowallScreenConfigPageViewModel),
			new UIPropertyMetadata(OnPagePropertyChanged));

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// This callback fires only when the whole list object is replaced. A change of selection
        /// inside the list is forwarded separately by the handler added in the constructor.
        /// </summary>
        public static readonly DependencyProperty AvailableSGSsProperty = DependencyProperty.Register("AvailableSGSs",
                    typeof(GenericListViewModel<LightweightEntity>),
                    typeof(VideowallScreenConfigPageViewModel),
                    new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty VideowallTypeProperty = DependencyProperty.Register("VideowallType",
            typeof(String),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Set from the entity type in UpdateViewModel, where it also decides whether SGSEnabled
        /// becomes true.
        /// </summary>
        public static readonly DependencyProperty IsEyevisProperty = DependencyProperty.Register("IsEyevis",
            typeof(bool),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty IsSolneDorProperty = DependencyProperty.Register("IsSolneDor",
            typeof(bool),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty WallNameProperty = DependencyProperty.Register("WallName",
            typeof(String),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty IPAdressProperty = DependencyProperty.Register("IPAdress",
            typeof(String),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// Module grid width; together with ModuleNumberY, its product is the number of module
        /// children UpdateVideowallScreenModules keeps.
        /// </summary>
        public static readonly DependencyProperty ModuleNumberXProperty = DependencyProperty.Register("ModuleNumberX",
            typeof(long),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty ModuleNumberYProperty = DependencyProperty.Register("ModuleNumberY",
            typeof(long),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty PortProperty = DependencyProperty.Register("Port",
            typeof(int),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled",
            typeof(bool),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password",
            typeof(String),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName",
            typeof(String),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        /// <summary>
        /// It has no change callback, so changes to it never go through OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SGSEnabledProperty = DependencyProperty.Register("SGSEnabled",
            typeof(bool),
            typeof(VideowallScreenConfigPageViewModel),
            new UIPropertyMetadata(false));

        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        public long ModuleNumberY
        {
            get { return (long)GetValue(ModuleNumberYProperty); }
            set { SetValue(ModuleNumberYProperty, value); }
        }

        public long ModuleNumberX
        {
            get { return (long)GetValue(ModuleNumberXProperty); }
            set { SetValue(ModuleNumberXProperty, value); }
        }

        public bool IsEyevis
        {
            get { return (bool)GetValue(IsEyevisProperty); }
            set { SetValue(IsEyevisProperty, value); }
        }

        public bool IsSolneDor
        {
            get { return (bool)GetValue(IsSolneDorProperty); }
            set { SetValue(IsSolneDorProperty, value); }
        }

        public String WallName
        {
            get { return (string) GetValue(WallNameProperty); }
            set { SetValue(WallNameProperty, value); }
        }

        public GenericListViewModel<LightweightEntity> AvailableSGSs
        {
            get { return (GenericListViewModel<LightweightEntity>) GetValue(AvailableSGSsProperty); }
            set { SetValue(AvailableSGSsProperty, value); }
        }

        public String IPAdress
        {
            get { return (string)GetValue(IPAdressProperty); }
            set { SetValue(IPAdressProperty, value); }
        }

        public string VideowallType
        {
            get { return (string)GetValue(VideowallTypeProperty); }
            set { SetValue(VideowallTypeProperty, value); }
        }

        public String Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public String UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public bool SGSEnabled
        {
            get { return (bool)GetValue(SGSEnabledProperty); }
            set { SetValue(SGSEnabledProperty, value); }
        }
        /// <summary>
        /// Uses as, so it is null for an entity of another type. The members of this class
        /// dereference it without a check and expect a screen entity.
        /// </summary>
        public VideowallScreenEntity VideowallScreenEntity
        {
            get { return LayerHeavyweightEntity as VideowallScreenEntity; }
        }
        #endregion Properties

        public VideowallScreenConfigPageViewModel()
        {
            // Held true while the SGS list is created and hooked up, so setup is not treated as an
            // edit.
            IgnoreModified = true;

            PageCaption = Resource1.Common_General;

            AvailableSGSs = new GenericListViewModel<LightweightEntity>();

            // Selecting an SGS does not change the AvailableSGSs property value, so
            // SelectionChanged is forwarded to OnPropertyChanged with the list as sender.
            AvailableSGSs.SelectionChanged += item => OnPropertyChanged(AvailableSGSs, EventArgs.Empty);

            IgnoreModified = false;
        }

        #region UpdateViewModel, UpdateEntity

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // Unlike the constructor, the base call here runs before IgnoreModified is set true.
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            Enabled = VideowallScreenEntity.Enabled;

            // The list is refilled with all SGS entities before the entity's SGSID is looked up
            // and selected.
            AvailableSGSs.Elements.ClearAndAddRange(EntityAgent.GetLightweightEntitiesByType(EntityType.TYPE_SGS));


            Name = LayerHeavyweightEntity.Name;

            AvailableSGSs.SelectedItem = EntityAgent.GetLightweightEntity(VideowallScreenEntity.SGSID);

            // The displayed type text comes from the device definition for the entity's type.
            VideowallType = Definitions.GetDeviceDefinition(VideowallScreenEntity.Type).Name;
            // Port is loaded only for this type. For other types the property keeps its earlier
            // value (0 on a new page), yet UpdateEntity still writes it back to the entity.
            if (VideowallScreenEntity.Type == ((EntityType)DC_VIDEOWALLSCREEN_VALUES.EYEVIS))
            {

                Port = VideowallScreenEntity.Port;
                // IsEyevis and IsSolneDor are only ever set to true here. Once set, a flag stays
                // true if the page is reused for a screen of another type.
                IsEyevis = true;
            }
            else if (VideowallScreenEntity.Type == ((EntityType)DC_VIDEOWALLSCREEN_VALUES.SOLNEDOR))
            {
                IsSolneDor = true;
            }

            ModuleNumberX = VideowallScreenEntity.ModuleNumberX;
            ModuleNumberY = VideowallScreenEntity.ModuleNumberY;
            // HostIP is shown as IPAdress, which DataValid parses for one screen type.
            IPAdress = VideowallScreenEntity.HostIP;
            WallName = VideowallScreenEntity.DisplayHostName;
            UserName = VideowallScreenEntity.SGSUserName;
            Password = VideowallScreenEntity.SgsPassword;
            // SGSEnabled becomes true only when the configuration switch is on and IsEyevis is
            // set; nothing in this class sets it back to false.
            if (ConfigurationManager.Conf.EnableEyevisSGSSupport && IsEyevis)
            {
                SGSEnabled = true;
            }
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LayerHeavyweightEntity.Name = Name;
            VideowallScreenEntity.Enabled = Enabled;


            // With no selection, the entity keeps its current SGSID.
            if (AvailableSGSs.SelectedItem != null)
            {
                VideowallScreenEntity.SGSID = AvailableSGSs.SelectedItem.ID;
            }

            VideowallScreenEntity.Port = Port;
            VideowallScreenEntity.ModuleNumberX = ModuleNumberX;
            VideowallScreenEntity.ModuleNumberY = ModuleNumberY;
            VideowallScreenEntity.HostIP = IPAdress;
            VideowallScreenEntity.DisplayHostName = WallName;
            VideowallScreenEntity.SGSUserName = UserName;
            VideowallScreenEntity.SgsPassword = Password;

            // Modules are rebuilt from the entity fields just written, so the copying above has to
            // come first. UpdateEntity does not read the Error this call returns.
            UpdateVideowallScreenModules();
        }

        private Error UpdateVideowallScreenModules()
        {
            VideowallScreenModuleEntity videowallScreenModuleEntity;
            System.Collections.Generic.List<VideowallScreenModuleEntity> toBeUpdated = new System.Collections.Generic.List<VideowallScreenModuleEntity>();
            //update existing modules from VideowallScreen

            MethodResult<HeavyweightEntity> mResult = EntityAgent.GetHeavyweightEntitiesAsTree(VideowallScreenEntity.ID,
                new System.Collections.Generic.List<int>(),
                2);

            // The screen is fetched as a tree two levels deep. If that fetch fails, nothing is
            // changed and the method still returns Error.OK.
            if (mResult.Result == Error.OK)
            {
                //remove nodes if needed
                if (mResult.ReturnValue.ChildCount > VideowallScreenEntity.ModuleNumberX * VideowallScreenEntity.ModuleNumberY)
                {
                    // Deletes fetched children from the last one down to index N = ModuleNumberX ×
                    // ModuleNumberY. With 6 children and a 2 × 2 grid, indices 5 and 4 are
                    // deleted. A 0 in either count makes N 0, so every child is deleted and the
                    // loops below create nothing.
                    for (int i = mResult.ReturnValue.ChildCount - 1; i > ((VideowallScreenEntity.ModuleNumberX * VideowallScreenEntity.ModuleNumberY) - 1); i--)
                    {
                        EntityAgent.DeleteEntity(mResult.ReturnValue.Children[i].ID);
                    }
                }

                // x runs over ModuleNumberX and y over ModuleNumberY, so the loops visit cells in
                // index order from 0 to N − 1.
                for (int x = 0; x < VideowallScreenEntity.ModuleNumberX; x++)
                {
                    for (int y = 0; y < VideowallScreenEntity.ModuleNumberY; y++)
                    {
                        bool add = false;
                        // Row-major index with y as the inner axis: for ModuleNumberY = 3, cell
                        // (1,2) maps to 1 × 3 + 2 = 5. Because realIndex stays below N, the
                        // children deleted above are never read.
                        int realIndex = (int)(x * VideowallScreenEntity.ModuleNumberY) + y;
                        // Cells past the fetched child count get a new module with the entity
                        // agent's next ID. Every other cell reuses the existing child at the same
                        // index.
                        if (x * VideowallScreenEntity.ModuleNumberY + y > mResult.ReturnValue.ChildCount - 1)
                        {
                            videowallScreenModuleEntity = new VideowallScreenModuleEntity();
                            videowallScreenModuleEntity.ID = EntityAgent.NextId;
                            add = true;
                        }
                        else
                        {
                            // The as cast yields null if that child is not a
                            // VideowallScreenModuleEntity.
                            videowallScreenModuleEntity = mResult.ReturnValue.Children[realIndex] as VideowallScreenModuleEntity;
                        }
                        videowallScreenModuleEntity.Enabled = VideowallScreenEntity.Enabled;
                        // The module name is the screen name plus the cell, so a screen named Wall
                        // gives Wall(1/2) for cell x = 1, y = 2.
                        videowallScreenModuleEntity.Name = VideowallScreenEntity.Name + "(" + x.ToString() + "/" + y.ToString() + ")";
                        videowallScreenModuleEntity.HostIP = VideowallScreenEntity.HostIP;
                        videowallScreenModuleEntity.DisplayHostName = VideowallScreenEntity.DisplayHostName;
                        videowallScreenModuleEntity.IsLocalScreen = VideowallScreenEntity.IsLocalScreen;
                        videowallScreenModuleEntity.ModuleNumberX = VideowallScreenEntity.ModuleNumberX;
                        videowallScreenModuleEntity.ModuleNumberY = VideowallScreenEntity.ModuleNumberY;
                        videowallScreenModuleEntity.ModuleIndexX = x;
                        videowallScreenModuleEntity.ModuleIndexY = y;
                        videowallScreenModuleEntity.ModuleResolutionX = VideowallScreenEntity.ModuleResolutionX;
                        videowallScreenModuleEntity.ModuleResolutionY = VideowallScreenEntity.ModuleResolutionY;
                        // Every module gets the same fixed MediaID, whatever the screen type.
                        videowallScreenModuleEntity.MediaID = (long)DC_SUBSTREAMS_VALUES.SIXTEEN_BY_NINE_EYEVIS;
                        videowallScreenModuleEntity.Port = VideowallScreenEntity.Port;
                        // The module type follows the screen type, with GENERIC for any type other
                        // than the two checked.
                        if (VideowallScreenEntity.Type == ((EntityType)DC_VIDEOWALLSCREEN_VALUES.SOLNEDOR))
                            videowallScreenModuleEntity.Type = (EntityType)DC_VIDEOWALLSCREENMODULE_VALUES.SOLNEDOR;
                        else if (VideowallScreenEntity.Type == ((EntityType)DC_VIDEOWALLSCREEN_VALUES.EYEVIS))
                            videowallScreenModuleEntity.Type = (EntityType)DC_VIDEOWALLSCREENMODULE_VALUES.EYEVIS;
                        else
                            videowallScreenModuleEntity.Type = (EntityType)DC_VIDEOWALLSCREENMODULE_VALUES.GENERIC;
                        videowallScreenModuleEntity.SGSID = VideowallScreenEntity.SGSID;
                        videowallScreenModuleEntity.SGSPassword = VideowallScreenEntity.SgsPassword;
                        videowallScreenModuleEntity.SGSUserName = VideowallScreenEntity.SGSUserName;

                        toBeUpdated.Add(videowallScreenModuleEntity);

                        if (add)
                        {
                            // New modules are added under the screen at position realIndex. The
                            // first failed add or set is logged and returned, so later cells are
                            // left as they were while earlier ones stay written.
                            Error error = EntityAgent.AddEntity(videowallScreenModuleEntity, VideowallScreenEntity.ID, realIndex, VideowallScreenEntity.ID, realIndex);
                            if (error != Error.OK)
                            {
                                Log.Debug("UpdateVideowallScreenModules", "Error adding VideowallScreenModule child: " + error.ToString());
                                return error;
                            }
                        }
                        else
                        {
                            // Existing modules are written back in place with SetEntity.
                            Error error = EntityAgent.SetEntity(videowallScreenModuleEntity);
                            if (error != Error.OK)
                            {
                                Log.Debug("UpdateVideowallScreenModules", "Error setting VideowallScreenModule child: " + error.ToString());
                                return error;
                            }
                        }
                    }
                }
            }
            return Error.OK;
        }

        #endregion

        public override DataValidResult DataValid()
        {

            var nameValid = NameValid(Name);
            if (!nameValid.IsValid)
            {
                // If NameValid gives an empty message, the default "not unique" text formatted
                // with Name is used instead.
                var defaultMsgNotSet = string.IsNullOrEmpty(nameValid.Message);
                var defaultNotValidMsg = string.Format(Resource1.AddEntityNameNotUniqueDefault, Name);
                var realMsg = defaultMsgNotSet ? defaultNotValidMsg : nameValid.Message;
                return new DataValidResult(false, realMsg);
            }

            // The IP text is checked only for this type. IPAddress.TryParse rejects null, empty or
            // malformed text, and the parsed value is thrown away.
            if (VideowallScreenEntity.Type == (EntityType)DC_VIDEOWALLSCREEN_VALUES.EYEVIS)
            {
                IPAddress dummy;
                if (!IPAddress.TryParse(IPAdress, out dummy))
                {
                    return new DataValidResult(false, Resource1.InvalidIPAdress);
                }
            }
            return base.DataValid();
        }
    }
}

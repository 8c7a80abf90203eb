using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing.Imaging;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using System.Collections;
using SolneDor.VersatileApplicationBase.GatewayService;

namespace SolneDor.GatewayService
{
    //*****************************************************************************************
    internal class VideoWallHandling : Handling
    {
        /// <summary>
        /// ID of the entity holding all configured entity numbers.
        /// </summary>
        private const long EntityNumbersEntityID = 1061;

        /// <summary>
        /// Holds the layout-change callbacks registered through
        /// Register_Callback_Changes_VideowallLayer and sends them the layouts built by
        /// SendVideowallEvent.
        /// </summary>
        internal readonly CallbackManagerVideowall CallbackManager;

        /// <summary>
        /// Resolves the videowall interface for ShowEntity_OnVideowallDisplay. The field is
        /// internal and can be replaced. If it is null, the null-conditional call yields null and
        /// the request ends with the not-found error.
        /// </summary>
        internal Func<IShowEntityOnVideowall, IVideoWallInterface> GetVideoWallInterfaceFunction;

        #region Construction and Initialisation
        /// <summary>
        /// Constructor of <see cref="VideoWallHandling"/>.
        /// </summary>
        /// <param name="gatewayServiceLogic"><see cref="IGatewayServiceLogic"/> object to access functions of the gateway service.</param>
        /// <param name="installationFacade">Interface to access installation agents.</param>
        public VideoWallHandling(IGatewayServiceLogic gatewayServiceLogic, SolneDor.BusinessLogic.IInstallationFacade installationFacade)
            : base(gatewayServiceLogic, installationFacade)
        {
            // Init is called in the constructor so the manager is set up before this handler
            // serves any registration or event.
            CallbackManager = new CallbackManagerVideowall(gatewayServiceLogic, new DefaultTimeService(), new ThreadingTimerAdapter());
            CallbackManager.Init();

            // The default resolver applies the priority rules of GetVideoWallInterface.
            this.GetVideoWallInterfaceFunction = GetVideoWallInterface;
        }
        #endregion

        #region Request Handling
        /// <summary>
        /// Sends a list of all videowall displays which are configured on the server. The users rights are checked and 
        /// only displays which the user is allowed to see are included in the list.
        /// </summary>
        /// <param name="context">SessionContact which is used to check the users rights.</param>
        /// <returns>A list of all accessible videwall displays.</returns>
        public Entities Request_VideowallDisplay_List(SessionContext context)
        {
            // The session check comes first. On a non-zero code the list is returned untouched and
            // no entity is loaded.
            Entities ret = new Entities();
            ret.ErrorCode = (int)this.GatewayServiceLogic.CheckSessionState(context.SessionID);

            if (ret.ErrorCode != 0)
            {
                return ret;
            }

            try
            {
                // Visibility is decided per layout, not per display: a display is listed if it
                // sits on any layout the user may view.
                IEnumerable<LightweightEntity> ieVideowallLayouts = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.VideoWallLayout);

                foreach (LightweightEntity videowallLayout in ieVideowallLayouts)
                {
                    if (this.GatewayServiceLogic.CheckUserRights(context, videowallLayout.ID, RightType.View))
                    {
                        MethodResult<VideowallScreenLayoutEntity> screenLayout = Installation.EntityAgent.GetHeavyweightEntityByID<VideowallScreenLayoutEntity>(videowallLayout.ID);

                        if (screenLayout.Result == Error.OK)
                        {
                            // The elements of a screen layout are taken as display entity IDs.
                            // Elements whose entity no longer exists are skipped.
                            foreach (MapElement layoutElement in ((MapEntity)screenLayout.ReturnValue).LayoutElements)
                            {
                                LightweightEntity display = Installation.EntityAgent.GetLightweightEntity(layoutElement.ID);

                                if(display != null)
                                {
                                    EntityInfo newDisplay = new EntityInfo(display.Name, display.ID);

                                    // A display can sit on several viewable layouts. Contains
                                    // keeps it from being added twice. Displays that are disabled,
                                    // have an error, or have a disabled or failed parent are left
                                    // out.
                                    if (!ret.Entity.Contains(newDisplay) && Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(display.ID))
                                    {
                                        ret.Entity.Add(newDisplay);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A layout that fails to load only drops its own displays. The other
                            // layouts are still processed and the call still reports OK.
                            Log.Error("Request_VideowallDisplay_List", "Could not load VideowallScreenLayoutEntity with ID:" + videowallLayout.ID + screenLayout.Result);
                        }
                    }
                }

                //sort list
                ret.Entity.Sort();              

                //set OK
                ret.SetError(ErrorCode.OK, context.Culture);
            }
            catch (Exception exc)
            {
                Log.Error("Request_VideowallDisplay_List", " Exception occurred: " + exc.Message);
                ret.SetError(ErrorCode.UndefinedFailure);
                // Any exception discards the whole list, so a client never gets a partly filled
                // result.
                ret.Entity = null; //do not send uninitialised list
                return ret;
            }

            Log.Info("Request_VideowallDisplay_List", " Sent video wall list to session with session ID: " + context.SessionID);
            return ret;
        }

        /// <summary>
        /// Sends a list of all entity numbers together with their entity ID configured on the server.
        /// The users rights are not checked since the numbers are only known to users who are allowed to use them.
        /// </summary>
        /// <param name="context">SessionContact </param>
        /// <returns>A list of all entities and their number.</returns>
        public EntityNumbersInfo Request_EntityNumber_List(SessionContext context)
        {
            EntityNumbersInfo ret = new EntityNumbersInfo();
            ret.ErrorCode = (int)this.GatewayServiceLogic.CheckSessionState(context.SessionID);

            if (ret.ErrorCode != 0)
            {
                return ret;
            }

            try
            {
                // All numbers of every kind live in the one entity with this fixed ID, so no
                // per-entity lookup is needed.
                MethodResult<EntityNumbers> result = Installation.EntityAgent.GetHeavyweightEntityByID<EntityNumbers>(EntityNumbersEntityID);
                {
                    if (result.Result == Error.OK)
                    {
                        AddEntityNumbers(result, ret);                       

                        //set OK
                        ret.SetError(ErrorCode.OK, context.Culture);
                    }
                    else
                    {
                        // The agent's error code is passed on to the client unchanged.
                        ret.SetError(result.Result.Code, context.Culture);
                        ret.EntityNumbers = null; //do not send uninitialised list
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error("Request_EntityNumber_List", " Exception occurred: " + exc.Message);
                ret.SetError(ErrorCode.UndefinedFailure);
                ret.EntityNumbers = null; //do not send uninitialised list
                return ret;
            }

            Log.Info("Request_EntityNumber_List", " Sent entity number list to session with session ID: " + context.SessionID);
            return ret;
        }


        /// <summary>
        /// Converts the EntityNumbers data object into EntityNumbersInfo and adds it for transfer to the client.
        /// </summary>
        /// <param name="result">EntityNumbers that should be included in the transfer.</param>
        /// <param name="ret">EnityNumberInfo object in which the entity numbers are merged. </param>
        private static void AddEntityNumbers(MethodResult<EntityNumbers> result, EntityNumbersInfo ret)
        {
            // Entries are appended by kind in a fixed order: video sources, webpages, clients,
            // layers, maps, then tiles. The list is not sorted afterwards.
            foreach (EntityNumberEntry videoSourceNumber in result.ReturnValue.VideoSourceNumbers)
            {
                ret.EntityNumbers.Add(new EntityNumberInfo(videoSourceNumber.EntityID, videoSourceNumber.Number, EntityNumberType.VideoSourceNumber));
            }

            foreach(EntityNumberEntry webageNumber in result.ReturnValue.WebpageNumbers)
            {
                ret.EntityNumbers.Add(new EntityNumberInfo(webageNumber.EntityID, webageNumber.Number, EntityNumberType.WebpageNumber));
            }

            foreach (EntityNumberEntry clientNumber in result.ReturnValue.ClientNumbers)
            {
                ret.EntityNumbers.Add(new EntityNumberInfo(clientNumber.EntityID, clientNumber.Number, EntityNumberType.ClientNumber));
            }

            foreach (EntityNumberEntry layerNumber in result.ReturnValue.LayerNumbers)
            {
                ret.EntityNumbers.Add(new EntityNumberInfo(layerNumber.EntityID, layerNumber.Number, EntityNumberType.LayerNumber));
            }

            foreach (EntityNumberEntry mapNumber in result.ReturnValue.MapNumbers)
            {
                ret.EntityNumbers.Add(new EntityNumberInfo(mapNumber.EntityID, mapNumber.Number, EntityNumberType.MapNumber));
            }

            foreach (TileNumberEntry tileNumber in result.ReturnValue.TileNumbers)
            {
                // A tile entry holds an inclusive range that is expanded into one entry per
                // number, all pointing to the same videowall module. For example, NumberFrom 11
                // and NumberTo 14 give four entries, 11 to 14. If NumberTo is below NumberFrom, no
                // entries are added.
                for (int i = tileNumber.NumberFrom; i <= tileNumber.NumberTo; i++)
                {
                    ret.EntityNumbers.Add(new EntityNumberInfo(tileNumber.VideowallModuleEntityID, i, EntityNumberType.TileNumber));
                }
            }
        }


        /// <summary>
        /// Sends the layout of a videowall via the ID of the videowall display.
        /// </summary>
        /// <param name="context">SessionContact which is used to check the users rights.</param>
        /// <param name="videoWallDisplayID">ID of the videowall display.</param>
        /// <returns>VideoWallLayerInfo with a list of all positions and the ID/number of all elements.</returns>
        public VideoWallLayerInfo Request_Layer_FromVideowallDisplay(SessionContext context, long videoWallDisplayID)
        {
            VideoWallLayerInfo ret = new VideoWallLayerInfo();
            ret.ErrorCode = (int)this.GatewayServiceLogic.CheckSessionState(context.SessionID);

            if (ret.ErrorCode != 0)
            {
                return ret;
            }

            try
            {
                // Rights are checked before the interface is looked up. An unauthorised session
                // gets NotAuthorised whether or not the display exists.
                if (HasVideoWallUserRights(context, videoWallDisplayID))
                {
                    VideoWallInterface videowall = VideoWallInterface.GetInstanceByModuleID(Installation.InstallationID, videoWallDisplayID);

                    if (videowall != null)
                    {
                        GridLayerEntity layer = videowall.GetLayerFromVideowall();

                        if (layer != null)
                        {
                            // CalculateVideoWallLayerInfo returns a new object, which replaces
                            // ret. The error code must be set after this assignment, or it would
                            // be lost.
                            ret = CalculateVideoWallLayerInfo(layer);
                        }

                        // A display without a current layer still reports OK, with an empty layer
                        // info.
                        ret.SetError(ErrorCode.OK, context.Culture);
                    }
                    else
                    {
                        ret.SetError(ErrorCode.ErrorVideoWallInterfaceWithEntityNumberNotFoundOrNotDefined, context.Culture);
                    }
                }
                else
                {
                    ret.SetError(ErrorCode.NotAuthorised, context.Culture);

                    Log.Info("Request_Layer_FromVideowallDisplay", " Session with session ID: " + context.SessionID + " doesn't have the rights to access videowall display " + videoWallDisplayID);
                }
            }
            catch (Exception exc)
            {
                Log.Error("Request_Layer_FromVideowallDisplay", " Exception occurred: " + exc.Message);
                ret.SetError(ErrorCode.UndefinedFailure);
            }

            // Only successful requests are logged here. Failures are logged where they occur.
            if (ret.ErrorCode == 0)
            {
                Log.Info("Request_Layer_FromVideowallDisplay", " Sent layer info for videowall " + videoWallDisplayID + " to session with session ID: " + context.SessionID);
            }

            return ret;
        }

        /// <summary>
        /// Provides the layout of a videowall based on the number. The function tries to resolve the number to a videowall display which is
        /// either configured as display number or tile number on the server. If a tile number is passed the layout of the videowall is 
        /// retrieved that the queried tile belongs to.
        /// </summary>
        /// <param name="context">SessionContact which is used to check the users rights.</param>
        /// <param name="clientDisplayNumber">Number of the videowall display (or  videowall tile) configured on the server.</param>
        /// <returns>VideoWallLayerInfo with a list of all positions and the ID/number of all elements.</returns>
        public VideoWallLayerInfo Request_Layer_FromVideowallDisplay_ByEntityNumber(SessionContext context, int clientDisplayNumber)
        {
            VideoWallLayerInfo ret = new VideoWallLayerInfo();
            ret.ErrorCode = (int)this.GatewayServiceLogic.CheckSessionState(context.SessionID);

            if (ret.ErrorCode != 0)
            {
                return ret;
            }

            try
            {
                // Unlike the request by ID, the number is resolved first. Rights are then checked
                // on the screen module the number resolved to.
                VideoWallInterface videowall = VideoWallInterface.GetInstanceByDisplayModuleNumber(Installation.InstallationID, clientDisplayNumber);

                if (videowall != null)
                {
                    if (HasVideoWallUserRights(context, videowall.ScreenModuleEnitityID))
                    {
                        GridLayerEntity layer = videowall.GetLayerFromVideowall();

                        if (layer != null)
                        {
                            ret = CalculateVideoWallLayerInfo(layer);
                        }

                        ret.SetError(ErrorCode.OK, context.Culture);
                    }
                    else
                    {
                        ret.SetError(ErrorCode.NotAuthorised, context.Culture);

                        Log.Info("Request_Layer_FromVideowallDisplay_ByEntityNumber", " Session with session ID: " + context.SessionID + " doesn't have the rights to access videowall display " + videowall.ScreenModuleEnitityID);
                    }
                }
                else
                {
                    ret.SetError(ErrorCode.ErrorVideoWallInterfaceWithEntityNumberNotFoundOrNotDefined, context.Culture);
                }
            }
            catch (Exception exc)
            {
                Log.Error("Request_Layer_FromVideowallDisplay_ByEntityNumber", " Exception occurred: " + exc.Message);
                ret.SetError(ErrorCode.UndefinedFailure);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("Request_Layer_FromVideowallDisplay_ByEntityNumber", " Sent layer info for videowall to session with session ID: " + context.SessionID);
            }

            return ret;
        }
        #endregion

        #region Helper
        /// <summary>
        /// Checks if the session has the rights to access the videowall using the SessionContext.
        /// Users have the needed rights if they are in the admin group or have the defined rights via a role.
        /// </summary>
        /// <param name="sessionContext">Context holding the session and user information.</param>
        /// <param name="videoWallDisplayID">The ID of the videowall (display) entity to check access on.</param>
        /// <returns>True if the user has the rights.</returns>
        private bool HasVideoWallUserRights(SessionContext sessionContext, long videoWallDisplayID)
        {
            UserCheck userCheck = new UserCheck();
            bool hasUserRights = false;

            // Members of the administrators group may access every display without any layout
            // check.
            if (userCheck.IsMemberOfAdministratorsGroup(sessionContext.Token, Installation.AuthAgent.GetAllGroups()))
            {
                return true;
            }

            // This is the same rule as in Request_VideowallDisplay_List: a display is accessible
            // if it sits on any layout the user may view. Every layout is loaded on each call.
            IEnumerable<LightweightEntity> ieVideowallLayouts = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.VideoWallLayout);

            foreach (LightweightEntity videowallLayout in ieVideowallLayouts)
            {
                if (this.GatewayServiceLogic.CheckUserRights(sessionContext, videowallLayout.ID, RightType.View))
                {
                    if (IsDisplayOnScreenLayout(videoWallDisplayID, videowallLayout))
                    {
                        return true;
                    }
                }
            }

            // This is reached only when no viewable layout contains the display, so the result is
            // false.
            return hasUserRights;
        }


        /// <summary>
        /// Checks if the provided display is part of the provided screen layout.
        /// </summary>
        /// <param name="videoWallDisplayID">ID of the display to check if it is part of the layout.</param>
        /// <param name="videowallScreenLayoutEntity">Screenlayout to search in.</param>
        /// <returns>True if the display is part of the layout, otherwise false.</returns>
        private bool IsDisplayOnScreenLayout(long videoWallDisplayID, LightweightEntity videowallScreenLayoutEntity)
        {
            MethodResult<VideowallScreenLayoutEntity> screenLayout = Installation.EntityAgent.GetHeavyweightEntityByID<VideowallScreenLayoutEntity>(videowallScreenLayoutEntity.ID);

            // A layout that cannot be loaded counts as not containing the display. The error is
            // logged under the caller's name.
            if (screenLayout.Result == Error.OK && screenLayout.ReturnValue != null)
            {
                if (((MapEntity)screenLayout.ReturnValue).LayoutElements.Cast<MapElement>().Any(layoutElement => layoutElement.ID == videoWallDisplayID))
                {
                    return true;
                }
            }
            else
            {
                Log.Error("HasVideoWallUserRights", string.Format("Could not load \"{0}\" ({1}): {2}", videowallScreenLayoutEntity.Name, videowallScreenLayoutEntity.ID, screenLayout.Result)); //only log error
            }

            return false;
        }

        /// <summary>
        /// Converts a GridLayer into a VideoWallLayerInfo with all GridElements information.
        /// </summary>
        /// <param name="layer">Layer info which is gathered from the GatewayService.</param>
        /// <returns>Gridlayerinfo build in a videowallformat with VideoWallGridElements.</returns>
        private VideoWallLayerInfo CalculateVideoWallLayerInfo(GridLayerEntity layer)
        {
            // A null layer gives an empty info with no error code set. The caller decides the
            // error code.
            if (layer == null)
            {
                return new VideoWallLayerInfo();
            }

            VideoWallLayerInfo ret = new VideoWallLayerInfo();
            // The layer's own ID and name are the defaults. DisplayAgent always keeps the layer's
            // own name.
            ret.LayerID = layer.ID;
            ret.DisplayAgent = layer.Name;

            // When the layer refers to an original entity, that entity's ID replaces LayerID and
            // its name becomes LayerName. If the entity cannot be found, LayerName stays unset.
            if (layer.OriginalEntityID > 0)
            {
                ret.LayerID = layer.OriginalEntityID;
                LightweightEntity le = Installation.EntityAgent.GetLightweightEntity(layer.OriginalEntityID);

                if (le != null)
                {
                    ret.LayerName = le.Name;
                }
            }

            // This runs after the OriginalEntityID override, so the number belongs to the ID
            // actually sent to the client.
            EntityNumberHelper.GetEntityNumberForEntityID(Installation.InstallationID, ret.LayerID, out ret.LayerNumber);

            // The callback runs once per grid element. Each element also gets its entity number
            // looked up, so the client can address items by number.
            UpdateGridElementInformation(layer, delegate(long itemId, GeneralEntityType type, float x, float y, float width, float height, string borderColor)
            {
                VideoWallGridElementInfo info = new VideoWallGridElementInfo(itemId, type, x, y, width, height, borderColor);
                EntityNumberHelper.GetEntityNumberForEntityID(Installation.InstallationID, itemId, out info.EntityNumber);

                ret.GridElements.Add(info);
            });

            return ret;
        }



        /// <summary>
        /// Show a entity on a videowall display. 
        /// 
        /// </summary>
        /// <param name="entityOnVideowall">Provides the information of the entity which should be displayed on the videowall.
        /// To find the right videowall display the information from the TitleNumber and the ClientDisplayNumber of this interface is used.
        /// The ClientDisplayNumber has a higher priority. So the videowall display will be searched by the ClientDisplayNumber first.
        /// After that the videowall will be checked against the TitleNumber (if provided).</param>
        /// <param name="ignoreSessionState">The global check that tests if the session is ready to handle requests will be ignored if this flag is set. Should be set to default otherwise.</param>
        /// <returns>a ErrorObject class that contains the error code and an specific error message when the error is different from 0.</returns>
        public ErrorObject ShowEntity_OnVideowallDisplay(IShowEntityOnVideowall entityOnVideowall, bool ignoreSessionState = false)
        {
            ErrorObject ret = new ErrorObject();
            // With ignoreSessionState set, this preset 0 is what lets the request go on without a
            // session check.
            ret.ErrorCode = 0;


            if (!ignoreSessionState)
            {
                ret = new ErrorObject { ErrorCode = (int) this.GatewayServiceLogic.CheckSessionState(entityOnVideowall.Context.SessionID) };
            }

            if (ret.ErrorCode != 0)
            {
                return ret;
            }

            try
            {
                // Which display is targeted depends on the resolver. A null resolver or a null
                // result both lead to the not-found error below.
                IVideoWallInterface videoWallInterface = this.GetVideoWallInterfaceFunction?.Invoke(entityOnVideowall);

                if (videoWallInterface != null)
                {
                    Log.Info("ShowEntity_OnVideowallDisplay", $" Session with session ID {entityOnVideowall.Context} requesting to show {entityOnVideowall.EntityType} number {entityOnVideowall.EntityNumber} on tile number ({entityOnVideowall.TileNumber}) on Display ({entityOnVideowall.ClientDisplayNumber}).");

                    //a API entity ID of -1 means the provided parameters in the API have to be used instead
                    //if an EntityID is given, this should be used instead and not queried for according to the numbering

                    if (entityOnVideowall.EntityID == -1)
                    {
                        // If the number cannot be resolved, the request ends here, before any
                        // rights check.
                        var error = entityOnVideowall.GetEntityIDForEntityNumber(Installation.InstallationID);

                        if (error != ErrorCode.OK)
                        {
                            ret.SetError(error, entityOnVideowall.Context.Culture);
                            Log.Info("ShowEntity_OnVideowallDisplay", " Session with session ID " + entityOnVideowall.Context.SessionID +
                                                                      " can't get entity numbering to access videowall " + videoWallInterface.ScreenModuleEnitityID + ".");
                            return ret;
                        }
                    }

                    // Two separate checks must both pass: the right to the entity itself, then the
                    // right to the targeted videowall display.
                    if (entityOnVideowall.HasUserRights(this.GatewayServiceLogic))
                    {
                        if (HasVideoWallUserRights(entityOnVideowall.Context, videoWallInterface.ScreenModuleEnitityID))
                        {
                            var error = entityOnVideowall.SendEntityToVideowall(videoWallInterface, Installation.InstallationID);
                            // The result of sending is passed on as is. It is set without a
                            // culture, unlike the other error paths.
                            ret.SetError(error);

                        }
                        else
                        {
                            ret.SetError(ErrorCode.NotAuthorised, entityOnVideowall.Context.Culture);

                            Log.Info("ShowEntity_OnVideowallDisplay", " Session with session ID " + entityOnVideowall.Context.SessionID +
                                                                      " doesn't have the rights to access videowall " + videoWallInterface.ScreenModuleEnitityID + ".");
                        }
                    }
                    else
                    {
                        ret.SetError(ErrorCode.NotAuthorised, entityOnVideowall.Context.Culture);

                        Log.Info("ShowEntity_OnVideowallDisplay", " Session with session ID " + entityOnVideowall.Context.SessionID
                                            + " doesn't have the rights to access " + entityOnVideowall.EntityType + " " + entityOnVideowall.EntityID + ".");

                    }
                }
                else
                {
                    ret.SetError(ErrorCode.ErrorVideoWallInterfaceWithEntityNumberNotFoundOrNotDefined, entityOnVideowall.Context.Culture);
                }
            }
            catch (Exception exc)
            {
                Log.Error("ShowEntity_OnVideowallDisplay", " Exception occurred: " + exc.Message);
                ret.SetError(ErrorCode.UndefinedFailure);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("ShowEntity_OnVideowallDisplay", " Sending " + entityOnVideowall.EntityType + " to videowall for session with session ID " + entityOnVideowall.Context.SessionID +
                    " " + entityOnVideowall.EntityType + " number " + entityOnVideowall.EntityNumber + " and videowall tile " + entityOnVideowall.TileNumber);
            }

            return ret;
        }



        /// <summary>
        /// Finds the video wall interface depending on whether the display should be shown on.
        /// </summary>
        /// <param name="entityOnVideowall">The information of the entity which should be displayed on the videowall.</param>
        /// <returns>The interface.</returns>
        private VideoWallInterface GetVideoWallInterface(IShowEntityOnVideowall entityOnVideowall)
        {
            // Resolution order: ClientDisplayNumber wins whenever it is not -1. Otherwise the tile
            // number is used when ClientDisplayID is -1. Otherwise ClientDisplayID is used. For
            // example, ClientDisplayNumber 5 is used even when a ClientDisplayID is also given.
            if (entityOnVideowall.ClientDisplayNumber != -1)
            {
                return VideoWallInterface.GetInstanceByDisplayModuleNumber(Installation.InstallationID, entityOnVideowall.ClientDisplayNumber);
            }

            if (entityOnVideowall.ClientDisplayID == -1)
            {
                return VideoWallInterface.GetInstanceByTileNumber(Installation.InstallationID, entityOnVideowall.TileNumber);
            }

            return VideoWallInterface.GetInstanceByModuleID(Installation.InstallationID, entityOnVideowall.ClientDisplayID);
        }

        /// <summary>
        /// Function which searches for a alarm or alarm scenario from the Entity number, specified clientDisplayNumber and shows them on the specified video wall
        /// </summary>
        /// <param name="context">Context holding the session and user information.</param>
        /// <param name="alarmScenarioID">The ID of the alarm or alarm scenario to be shown.</param>
        /// <param name="alarmEventID">The ID of the alarm that needs to triggered before showing the alarm under the scenario type,equal to 0 suppresses all events
        /// and the scenario is sent to the videowall, 
        /// alarmScenarioID >0 && alarmEventID > 0 is undesirable and action is set to none.</param>
        /// <param name="clientDisplayNumbers">Entity numbers of Video wall module's displays whose associated videowall
        /// is to be opening the the alarm or alarm scenario</param>
        /// <returns>Exit with success or exit with a error.</returns>
        public ErrorObject ShowAlarm_OnVideowallDisplays_ByEntityNumber(SessionContext context, long alarmScenarioID, long alarmEventID, List<int> clientDisplayNumbers)
        {
            ErrorObject ret = new ErrorObject();
            ret.ErrorCode = (int)this.GatewayServiceLogic.CheckSessionState(context.SessionID);

            if (ret.ErrorCode != 0)
            {
                return ret;
            }

            try
            {
                // The ID is looked up as an alarm scenario, both for the existence check and for
                // the profile check.
                Alarm alarm = Installation.AlarmAgent.GetAlarmScenario(alarmScenarioID);

                if (alarm != null)
                {
                    Log.Info("ShowAlarm_OnVideowallDisplays_ByEntityNumber", " Session with session ID: " + (context == null ? null : context.ToString()) + " requesting to show  Alarm " +
                                            alarm.Name + "' on Videowall (" + (clientDisplayNumbers == null ? null : string.Join(", ", clientDisplayNumbers)) + ").");

                    // The user's profile must be listed on the alarm. A null profile list counts
                    // as not authorised.
                    if (alarm.ProfileIDs != null && alarm.ProfileIDs.Contains(context.UserProfile.ID))
                    {
                        bool userHasrights = true;
                        long videoWallDisplayID = -1;

                        // Every listed display must pass the rights check. The loop stops at the
                        // first failure, so videoWallDisplayID then holds the display named in the
                        // log. An empty list leaves userHasrights true.
                        foreach (int clientDisplayNumber in clientDisplayNumbers)
                        {
                            EntityNumberHelper.GetEntityIDForDisplayAgentNumber(Installation.InstallationID, clientDisplayNumber, out videoWallDisplayID);
                            userHasrights = this.HasVideoWallUserRights(context, videoWallDisplayID);

                            if (!userHasrights)
                            {
                                break;
                            }
                        }

                        if (userHasrights)
                        {
                            // The displays are passed on by number, not by the IDs resolved above.
                            ErrorCode error = VideoWallInterface.ShowAlarmOnVideowallDisplay(Installation.InstallationID, alarmScenarioID, alarmEventID, clientDisplayNumbers);
                            ret.SetError(error, context.Culture);
                        }
                        else
                        {
                            ret.SetError(ErrorCode.NotAuthorised, context.Culture);
                            Log.Info("ShowAlarm_OnVideowallDisplays_ByEntityNumber", " Session with session ID: " + context.SessionID + " doesn't have the rights to access videowall " + videoWallDisplayID.ToString() + ".");
                        }
                    }
                    else
                    {
                        ret.SetError(ErrorCode.NotAuthorised, context.Culture);
                        Log.Info("ShowAlarm_OnVideowallDisplays_ByEntityNumber", " Session with session ID: " + context.SessionID + " doesn't have the rights to access alarm " + alarmScenarioID.ToString() + ".");
                    }
                }
                else
                {
                    ret.SetError(ErrorCode.ErrorVideoWallInterfaceWithEntityNumberNotFoundOrNotDefined, context.Culture);
                }
            }
            catch (Exception exc)
            {
                Log.Error("ShowAlarm_OnVideowallDisplays_ByEntityNumber", " Exception occurred: " + exc.Message);
                ret.SetError(ErrorCode.UndefinedFailure);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("ShowAlarm_OnVideowallDisplays_ByEntityNumber", " Sending Alarm to Videowall for session with session ID: " + context.SessionID + " AlarmID: " + alarmScenarioID + " and videowall " + (clientDisplayNumbers == null ? null : string.Join(", ", clientDisplayNumbers)));
            }

            return ret;
        }

        #endregion


        /// <summary>
        /// Registers the current session for callback when ever the layout of a videowall changes.
        /// </summary>
        /// <param name="context">Represents the current session of the client.</param>
        /// <param name="host">Is the server which should be called by the gateway service if an event happens.</param>
        /// <param name="port">Is the port which should be used to call the server which is registered.</param>
        /// <param name="url">Is the server url to which the call will be executed when the event happens.</param>
        /// <returns>A CallbackInfo class with the result of the function.</returns>
        public CallbackInfo Register_Callback_Changes_VideowallLayer(SessionContext context, string host, int port, string url, bool https)
        {
            CallbackInfo ret = new CallbackInfo();
            ret.ErrorCode = (int)this.GatewayServiceLogic.CheckSessionState(context.SessionID);

            if (ret.ErrorCode != 0)
            {
                return ret;
            }

            try
            {
                // The lease returned by the manager is handed to the client together with OK.
                long lease = CallbackManager.RegisterCallback(context, url, host, port, https);

                ret.SetError(ErrorCode.OK, context.Culture);
                ret.Lease = lease;
            }
            catch (Exception exc)
            {
                Log.Error("Register_Callback_Changes_VideowallLayer", " Exception occurred: " + exc.Message);
                ret.SetError(ErrorCode.UndefinedFailure);
            }

            if (ret.ErrorCode == 0)
            {
                Log.Info("Register_Callback_Changes_VideowallLayer", " Registering callback for videowall changes for session ID: " + context.SessionID);
            }

            return ret;
        }


        /// <summary>
        /// Function which handles the event of changing a video wall
        /// </summary>
        /// <param name="sourceID">Event Source</param>
        public void SendVideowallEvent(long sourceID)
        {
            MethodResult<VideowallScreenModuleEntity> videowallModuleResult = Installation.EntityAgent.GetHeavyweightEntityByID<VideowallScreenModuleEntity>(sourceID);

            if (videowallModuleResult.Result == Error.OK) //check if deletion of videowall module still in progress
            {
                // A module without a current grid layer still sends an event, with an empty layer
                // info marked OK.
                VideoWallLayerInfo videoWallLayerInfo = CalculateVideoWallLayerInfo(videowallModuleResult.ReturnValue.MyCurrentGridLayerEntity);
                videoWallLayerInfo.SetError(ErrorCode.OK);
                // Registered clients receive the same layer info that
                // Request_Layer_FromVideowallDisplay would return.
                CallbackManager.SendVideowallEvent(videoWallLayerInfo);
            }
        }
    }
}

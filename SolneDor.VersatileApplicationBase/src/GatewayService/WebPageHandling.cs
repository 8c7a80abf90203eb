/*
 * Answers web page requests for a session: one method lists every web page the user may read, the
 * other returns a single page's name and URL. Both filter through the user's read rights and
 * through the entity agent's check that the page and all its parents are enabled and free of
 * errors. Both report outcomes as error codes rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.GatewayService
{
    internal class WebPageHandling : Handling
    {
        public WebPageHandling(IGatewayServiceLogic gatewayServiceLogic)
            : base(gatewayServiceLogic)
        {
        }

        /// <summary>
        /// Returns a list of all WebPages
        /// </summary>
        public WebPageEntities Request_WebPage_List(SessionContext context)
        {
            var webpages = new WebPageEntities();

            try
            {
                List<LightweightEntity> allWebPages = SolneDor.BusinessLogic.EntityRepositoryExtensions.GetLightweightEntitiesByType(Installation.EntityAgent, EntityType.WebPage);
                List<long> webPageIds = new List<long>();

                foreach (var info in allWebPages)
                {
                    // Rights and the enabled check run on lightweight entities first, so only
                    // permitted pages are loaded in full below.
                    if (GatewayServiceLogic.CheckUserRights(context, info.ID, RightType.Read)&& Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(info.ID))
                    {
                        webPageIds.Add(info.ID);
                    }
                }

                // Loads all remaining pages in one call with an explicit timeout.
                var hwResult = Installation.EntityAgent.GetHeavyweightEntitiesByID(webPageIds,new VmsTimeout(5000));

                // A null or empty result leaves the list empty and still reports OK.
                if (hwResult != null && hwResult.ReturnValue.Count > 0)
                {
                    // Each returned entity is cast to WebPage; an entity of another type raises an
                    // exception that ends in the catch block.
                    foreach (WebPage wp in hwResult.ReturnValue)
                    {
                        webpages.Entities.Add(new WebPageEntityInfo(wp.Name, wp.ID,wp.URL));
                    }
                }

                webpages.SetError(ErrorCode.OK, context.Culture);
            }
            catch (Exception ex)
            {   
                Log.Error("Request_WebPage_List", " Exception occured: " + ex.Message);
                webpages.SetError(ErrorCode.Unknown);
                // On failure the list is replaced by null, so callers get no list at all rather
                // than an empty one.
                webpages.Entities = null;
                return webpages;
            }

            // Only the success path is logged here; the failure path returns early from the catch
            // block.
            Log.Info("Request_WebPage_List", " Sent webpage list to session with session ID: " + context.SessionID);
            return webpages;
        }

        /// <summary>
        /// Returns Information for a specific WebPage
        /// </summary>
        /// <param name="webPageEntityID">the WebPage entity you need the info for</param>
        public WebPageEntityInfo Request_WebPage_Info(SessionContext context, long webPageEntityID)
        {
            WebPageEntityInfo webpage = default(WebPageEntityInfo);
            try
            {
                var webPageResult = Installation.EntityAgent.GetHeavyweightEntityByID<WebPage>(webPageEntityID, null);
                var webpageIsValidType = false;

                // A failed lookup or a non-OK result reports WebPage_NotExisting;
                // webpageIsValidType then stays false, so no rights or enabled checks follow.
                if (webPageResult != null && webPageResult.Result == Error.OK)
                {
                    // A found entity that is not a WebPage or subtype is reported as not existing.
                    webpageIsValidType = Installation.EntityAgent.IsEqualOrSubtypeOf(EntityType.WebPage, webPageResult.ReturnValue.Type);
                    if (!webpageIsValidType)
                    {
                        webpage.SetError(ErrorCode.WebPage_NotExisting, context.Culture);
                    }
                }
                else
                {
                    webpage.SetError(ErrorCode.WebPage_NotExisting, context.Culture);
                }

                // Checks run in this order: existence and type, then read rights, then enabled
                // state, so a missing page reports WebPage_NotExisting even to a user without
                // rights.
                if (webpageIsValidType)
                {
                    if (GatewayServiceLogic.CheckUserRights(context, webPageEntityID, RightType.Read))
                    {
                        // A disabled page or one with a disabled or failing parent is reported
                        // as not existing, with no data filled in.
                        if (Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(webPageEntityID))
                        {
                            webpage.EntityID = webPageResult.ReturnValue.ID;
                            webpage.EntityName = webPageResult.ReturnValue.Name;
                            webpage.URL = webPageResult.ReturnValue.URL;

                            webpage.SetError(ErrorCode.OK, context.Culture);
                        }
                        else
                        {
                            webpage.SetError(ErrorCode.WebPage_NotExisting, context.Culture);
                        }
                    }
                    else
                    {
                        webpage.SetError(ErrorCode.NoRightsOnWebPage, context.Culture);
                    }
                }
            }
            catch (Exception ex)
            {   
                Log.Error("Request_WebPage_Info", " Exception occured: " + ex.Message);
                // Unlike the other outcomes, the Unknown error is set without the session culture.
                webpage.SetError(ErrorCode.Unknown);
                return webpage;
            }

            return webpage;
        }
    }
}

/*
 * Picks a configuration tree visitor from a list of requested entity types. An empty or missing
 * list, or one containing EVERYTHING, yields a plain default visitor. Otherwise the type lists in
 * EntityTypeLists are tested in a fixed order, and the first list sharing any type with the
 * request decides the visitor class. Only the group, user and map visitors take agents from the
 * installation facade. The chosen visitor then records the requested types in CurrentEntityTypes.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class ConfigurationTreeVisitorFactory
    {
        /// <summary>
        /// Aus den übergebenen Typen wird der am wenigsten allgemeine Visitor erstellt.
        /// </summary>
        /// <param name="installationFacade"> Wird für den GroupConfigurationTreeVisitor gebraucht. </param>
        internal static IConfigurationTreeVisitor GetVisitorForTypes(List<EntityType> types, IInstallationFacade installationFacade)
        {
            // The default instance is created up front so it serves both as the early-return
            // result and as the fallback when no list below matches; in that fallback case it
            // still receives the requested types at the end.
            DefaultConfigurationTreeVisitor visitorToCreate = new DefaultConfigurationTreeVisitor();

            // The null check must come first, since the Exists calls below would fail on a null
            // list; this early return leaves CurrentEntityTypes untouched.
            if (types == null || types.Count == 0 || types.Contains(EntityType.EVERYTHING))
            {
                // Alle erlaubt? Dann Default-Visitor
                return visitorToCreate;
            }

            // The order of these tests sets precedence: if the request holds one type from the
            // Server list and one from the Group list, the Server test succeeds first and the
            // group visitor is never built.
            if (types.Exists(t => EntityTypeLists.System.Contains(t)))
            {
                visitorToCreate = new SystemConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.Server.Contains(t)))
            {
                visitorToCreate = new ServerConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.LPR.Contains(t)))
            {
                visitorToCreate = new LicensePlateGroupTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.Group.Contains(t)))
            {
                // Only the group, user and map visitors read installationFacade; other branches
                // work even when it is null.
                visitorToCreate = new GroupConfigurationTreeVisitor(installationFacade.EventAgent, installationFacade.AuthAgent, installationFacade.EntityAgent);
            }
            else if (types.Exists(t => EntityTypeLists.User.Contains(t)))
            {
                // Takes the same three agents as the group visitor.
                visitorToCreate = new UserConfigurationTreeVisitor(installationFacade.EventAgent, installationFacade.AuthAgent, installationFacade.EntityAgent);
            }
            else if (types.Exists(t => EntityTypeLists.Profile.Contains(t)))
            {
                visitorToCreate = new ProfileConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.TimeRange.Contains(t)))
            {
                visitorToCreate = new TimeRangeConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.Video.Contains(t)))
            {
                visitorToCreate = new VideoConfigurationConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.OtherHardware.Contains(t)))
            {
                visitorToCreate = new OtherHardwareTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.EventInterfaces.Contains(t)))
            {
                visitorToCreate = new AccessControlConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.Button.Contains(t)))
            {
                visitorToCreate = new ButtonConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.Alarm.Contains(t)))
            {
                visitorToCreate = new AlarmConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.Patrol.Contains(t)))
            {
                visitorToCreate = new PatrolConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.Sequence.Contains(t)))
            {
                visitorToCreate = new SequenceConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.Map.Contains(t)))
            {
                // The map visitor needs only the license agent from the facade.
                visitorToCreate = new MapConfigurationTreeVisitor(installationFacade.LicenseAgent);
            }
            else if (types.Exists(t => EntityTypeLists.Layer.Contains(t)))
            {
                visitorToCreate = new LayerConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.VideoWall.Contains(t)))
            {
                visitorToCreate = new VideowallMapConfigurationTreeVisitor();
            }
            else if (types.Exists(t => EntityTypeLists.WebPage.Contains(t)))
            {
                visitorToCreate = new WebpageConfigurationTreeVisitor();
            }

            // Every requested type is appended, including those that did not decide the visitor,
            // so a mixed request keeps all of them; the assignments above compile only because
            // each visitor class derives from DefaultConfigurationTreeVisitor.
            visitorToCreate.CurrentEntityTypes.AddRange(types);

            return visitorToCreate;
        }
    }
}

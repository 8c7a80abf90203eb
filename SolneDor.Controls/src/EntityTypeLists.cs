/*
 * Keeps one shared, fixed set of entity-kind lists for the configuration tree, and pairs each list
 * with a factory that builds the tree visitor for that group. Callers go through the static
 * fields, enumerate or index an EntityTypeList like any read-only list, and call
 * CreateConfigurationTreeVisitor with an installation facade to get a visitor. Most factories
 * ignore the facade. User and Group read its event, auth and entity agents, and Map reads its
 * license agent. Each field is built once when the class is first used, and every caller shares
 * it.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.Controls
{
    /// <summary>
    /// Holds the static lists. One field is named System, so inside this class that name refers to
    /// the field and not to the namespace.
    /// </summary>
    public static class EntityTypeLists
    {
        /// <summary>
        /// The entity kind that stands for "no list chosen yet" in the configuration tree; no entity has it.
        /// </summary>
        public const EntityType TYPELIST_NONE = EntityType.None;

        /// <summary>
        /// The ten folder kinds that group other entities in the tree. All of them get a
        /// DefaultConfigurationTreeVisitor, and the facade is not used.
        /// </summary>
        public static readonly EntityTypeList SpecialFolders =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.FolderCameraGroup,     // Kameras
                    EntityType.FolderGroupGroups,     // Gruppen
                    EntityType.FolderProfiles,        // Profile
                    EntityType.FolderUsers,           // Benutzer
                    EntityType.FolderOther,           // Andere Hardware
                    EntityType.FolderMap,             // Karte
                    EntityType.FolderLicensePlateFolder,    // KFZ Nummernschilder
                    EntityType.FolderTimeRanges,      // Zeitbereiche
                    EntityType.FolderCompanyCalendar,
                    EntityType.FolderSequences
                },
                _ => new DefaultConfigurationTreeVisitor());
        /// <summary>
        /// Twelve installation-wide kinds, from the installation and server down to options,
        /// extensions, metadata, customizing and alarm synchronisation. They are handled by
        /// SystemConfigurationTreeVisitor.
        /// </summary>
        public static readonly EntityTypeList System =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.Installation,          //Installation
                    EntityType.OPCTestClient,         //OPCTestClient
                    EntityType.AccountingClient,      //AccountingClient
                    EntityType.Server,                //Server
                    EntityType.PerdatoCounting,       //PerdatoCounting
                    EntityType.ClientCounting,
                    EntityType.MultiHeadClientCounting,

                    EntityType.GeneralOption,         //GeneralOption
                    EntityType.Extensions,              //SolneDorExtensions
                    EntityType.MetaDataConfiguration,       //Metadata definition
                    EntityType.Customizing,
                    EntityType.AlarmSynchronisation

                },
                _ => new SystemConfigurationTreeVisitor());

        /// <summary>
        /// Sixteen kinds that are configured below a server, such as recording servers, devices,
        /// virtual cameras, videowall mirrors and history. They are handled by
        /// ServerConfigurationTreeVisitor.
        /// </summary>
        public static readonly EntityTypeList Server =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.RecordingServer,           //RecordingServer
                    EntityType.AccountingSource,          //AccounitingSource
                    EntityType.OPCTestSource,             //OPCTestSource
                    EntityType.ExportRecorder,            //ExportRecorder
                    EntityType.ProcessingClient,          //ProcessingClient
                    EntityType.CameraProfileConfiguration,//CameraProfile
                    EntityType.Device,                    //Device
                    EntityType.AsynchronousIO,            //AsynchronousIO
                    EntityType.VectorInput,
                    EntityType.MDE,
                    EntityType.CbrVideoanalytics,
                    EntityType.VirtualCamera,
                    EntityType.VideowallMirror,
                    EntityType.VideoConfiguration,
                    EntityType.VideowallMirror_AutomaticConfiguration,
                    EntityType.History
                },
                _ => new ServerConfigurationTreeVisitor());

        public static readonly EntityTypeList LPR =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.LicensePlateGroup,           // KFZ Kennzeichengruppe
                },
                _ => new LicensePlateGroupTreeVisitor());

        /// <summary>
        /// This factory and the one for Group need the facade. They pass its event, auth and entity
        /// agents into the visitor, so the facade must have these set.
        /// </summary>
        public static readonly EntityTypeList User =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.User
                },
                iface => new UserConfigurationTreeVisitor(iface.EventAgent, iface.AuthAgent, iface.EntityAgent));

        public static readonly EntityTypeList Group =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.UserGroup
                },
                iface => new GroupConfigurationTreeVisitor(iface.EventAgent, iface.AuthAgent, iface.EntityAgent));

        /// <summary>
        /// Camera groups and watchdog profiles share one visitor, so both kinds appear in the same
        /// profile branch.
        /// </summary>
        public static readonly EntityTypeList Profile =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.CameraGroup,
                    EntityType.WatchdogProfile
                },
                _ => new ProfileConfigurationTreeVisitor());

        public static readonly EntityTypeList TimeRange =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.TimeRange
                },
                _ => new TimeRangeConfigurationTreeVisitor());

        public static readonly EntityTypeList CompanyCalendar =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.CompanyCalendar
                },
                _ => new CompanyCalendarConfigurationTreeVisitor());

        /// <summary>
        /// Cameras and microphones, including their IO variants, are handled together by one
        /// visitor.
        /// </summary>
        public static readonly EntityTypeList Video =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.Camera,
                    EntityType.Microphone,
                    EntityType.IOCamera,
                    EntityType.IOMicrophone
                },
                _ => new VideoConfigurationConfigurationTreeVisitor());

        /// <summary>
        /// Twenty-three pin, event-interface, IO-board and siren kinds. All of them go through
        /// OtherHardwareTreeVisitor.
        /// </summary>
        public static readonly EntityTypeList OtherHardware =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.OutputPin,
                    EntityType.LogicOutputPin,
                    EntityType.SyncOutputPin,
                    EntityType.LogicInputPin,
                    EntityType.IOInputPin,
                    EntityType.IOOutputPin,
                    EntityType.IOLogicPin,
                    EntityType.RawInputPin,
                    EntityType.EmailEvent,
                    EntityType.EmailEvent_PinEvent,
                    EntityType.EmailEvent_DigitalEvent,
                    EntityType.ExtMessageEvent,
                    EntityType.CloudEvent,
                    EntityType.ISDEREventInterface,
                    EntityType.ISDEREventInterface_Adress,
                    EntityType.ISDEREventInterface_Area,
                    EntityType.ISDEREventInterface_Detector,
                    EntityType.TeleatIOBoard,
                    EntityType.TeleatIOBoard_OutputPin,
                    EntityType.TeleatIOBoard_InputPin,
                    EntityType.RawInputPinGroup,
                    EntityType.SirenPinGroup,
                    EntityType.SirenPin

                },
                _ => new OtherHardwareTreeVisitor());

        /// <summary>
        /// Despite its name, this list holds only access-control kinds: the controller, its doors
        /// and its readers. They are visited by AccessControlConfigurationTreeVisitor.
        /// </summary>
        public static readonly EntityTypeList EventInterfaces =
           new EntityTypeList(
               new List<EntityType>
               {
                    EntityType.AccessControl,
                    EntityType.AccessControl_Door,
                    EntityType.AccessControl_Reader,
               },
               _ => new AccessControlConfigurationTreeVisitor());


        public static readonly EntityTypeList Button =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.Button
                },
                _ => new ButtonConfigurationTreeVisitor());

        public static readonly EntityTypeList Alarm =
            new EntityTypeList(
                new List<EntityType> { EntityType.Alarm },
                _ => new AlarmConfigurationTreeVisitor());

        public static readonly EntityTypeList Patrol =
            new EntityTypeList(
                new List<EntityType> { EntityType.Patrol },
                _ => new PatrolConfigurationTreeVisitor());

        public static readonly EntityTypeList Sequence =
            new EntityTypeList(
                new List<EntityType> { EntityType.Sequence },
                _ => new SequenceConfigurationTreeVisitor());

        /// <summary>
        /// Map and VideowallMap share a visitor that is built with the facade's license agent, so
        /// the facade must provide one.
        /// </summary>
        public static readonly EntityTypeList Map =
            new EntityTypeList(
                new List<EntityType>
                {
                     EntityType.Map,
                     EntityType.VideowallMap
                },
                iface => new MapConfigurationTreeVisitor(iface.LicenseAgent));

        public static readonly EntityTypeList Layer =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.Layer,
                },
                _ => new LayerConfigurationTreeVisitor());

        public static readonly EntityTypeList VideoWall =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.VideowallMap_Wall,
                },
                _ => new VideowallMapConfigurationTreeVisitor());

        public static readonly EntityTypeList WebPage =
            new EntityTypeList(
                new List<EntityType>
                {
                    EntityType.WebPage,
                },
                _ => new WebpageConfigurationTreeVisitor());
        /// <summary>
        /// Wraps a list of kinds together with its visitor factory. It implements IReadOnlyList,
        /// but the indexer also has a setter.
        /// </summary>
        public class EntityTypeList : IReadOnlyList<EntityType>
        {
            /// <summary>
            /// This is the same list instance that was passed to the constructor. It is not copied,
            /// so Count and enumeration reflect it directly.
            /// </summary>
            private readonly IList<EntityType> _entityTypes;
            /// <summary>
            /// Called each time a visitor is requested. Every lambda shown constructs a new
            /// visitor, so callers do not share visitor state.
            /// </summary>
            private readonly Func<IInstallationFacade, IConfigurationTreeVisitor> _createTreeVisitor;

            /// <summary>
            /// Internal, so only code in this assembly can define new lists. Everything else must
            /// use the static fields above.
            /// </summary>
            internal EntityTypeList(IList<EntityType> entityTypes,
                Func<IInstallationFacade, IConfigurationTreeVisitor> createTreeVisitor)
            {
                _entityTypes = entityTypes;
                _createTreeVisitor = createTreeVisitor;
            }

            public IEnumerator<EntityType> GetEnumerator() => _entityTypes.GetEnumerator();
            /// <summary>
            /// The global:: prefix is required. Without it, System here would resolve to the
            /// EntityTypeLists.System field instead of the namespace.
            /// </summary>
            global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            public int Count => _entityTypes.Count;

            public EntityType this[int index]
            {
                get => _entityTypes[index];
                // Writing through the indexer replaces the entry in the shared static list. Every
                // user of that field sees the change.
                set => _entityTypes[index] = value;
            }

            /// <summary>
            /// Hands the facade to the stored factory. For the lists whose lambda discards its
            /// argument, the facade is ignored.
            /// </summary>
            internal IConfigurationTreeVisitor CreateConfigurationTreeVisitor(IInstallationFacade facade) =>
                _createTreeVisitor(facade);
        }
    }
}

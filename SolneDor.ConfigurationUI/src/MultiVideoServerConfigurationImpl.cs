/*
 * Presents one or more selected video server entities as a single editable configuration, in which
 * each property merges the servers' values into a MultiConfigEx wrapper. Most getters start from
 * the first server or the first device definition and compare every server against it. On any
 * difference they put in a placeholder value and set IsUndefined. Setters either copy the edited
 * value to every server when ChangeOnMultiConfig is set, or put each server back to its entry at
 * the same position in OriginalVideoServers. VideoServers, OriginalVideoServers and
 * DeviceDefinitions are read by the same index throughout, so they must list matching devices in
 * the same order, and most getters need at least one server. Digital input and output items are
 * cached after their first build, and their setters write edited items back into the paired high
 * and low child entities.
 */
using GalaSoft.MvvmLight.CommandWpf;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.ConfigurationUI.ViewModels.Video;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.ConfigurationUI
{
    public class MultiVideoServerConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoServerConfiguration
    {
        /// <summary>logger instance</summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public List<Guid> AffectedInstallationIDs
        {
            // Collects each server's InstallationID without duplicates, keeping the order of first
            // appearance. For example, servers in installations A, B, A give [A, B]. A new list is
            // built on every read, so changing the returned list does not affect later reads.
            get
            {
                List<Guid> affectedInstallationIDs = new List<Guid>();
                foreach (VideoServerEntity vse in this.VideoServers)
                {
                    Guid InstallationID = vse.InstallationID;

                    if (!affectedInstallationIDs.Contains(InstallationID))
                        affectedInstallationIDs.Add(InstallationID);
                }

                return affectedInstallationIDs;
            }
        }

        /// <summary>
        /// Multi Selection of different types will lead to this function 
        /// returns Guid.Empty additionally to founding all relevant branches
        /// </summary>
        public Guid SingleInstallationID
        {
            get
            {
                // Returns the one installation shared by all servers, and Guid.Empty whenever the
                // list holds zero or two or more installations. RE relies on this to decide
                // whether a camera list can be offered at all.
                List<Guid> Installations = AffectedInstallationIDs;
                if (Installations.Count != 1)
                    return Guid.Empty;
                else
                    return Installations[0];
            }
        }

        public List<long> AffectedBranchIDs
        {
            get
            {
                // Once computed, the branch list is kept in _affectedBranchIDsCache and returned
                // as is. Later reads therefore do not query the installations again.
                if (this._affectedBranchIDsCache != null)
                    return this._affectedBranchIDsCache;

                List<long> branchIds = new List<long>();
                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    // Each server's branch is read from its lightweight counterpart in its own
                    // installation's entity agent, so servers from different installations are
                    // resolved separately. The result is distinct and in first-appearance order.
                    IEntityAgent agent = InstallationManager.GetInstance().GetInstallation(vs.InstallationID).EntityAgent;
                    LightweightEntity vsLight = agent.GetLightweightEntity(vs.ID);
                    long branchId = vsLight.GetBranchID();
                    if (!branchIds.Contains(branchId))
                        branchIds.Add(branchId);
                }

                this._affectedBranchIDsCache = branchIds;
                return branchIds;
            }
        }

        /// <summary>
        /// Multi Selection of different types will lead to this function 
        /// returns -1 additionally to founding all relevant branches
        /// </summary>
        public long SingleBranchID
        {
            get
            {
                // Yields -1 unless all servers sit in exactly one branch. For example, branches
                // [12] give 12, while [12, 15] give -1. It reads the cached AffectedBranchIDs
                // list.
                List<long> Branches = AffectedBranchIDs;
                if (Branches.Count != 1)
                    return -1;
                else
                    return Branches[0];
            }
        }

        /// <summary>
        /// These explicit interface members return the base class lists directly. No copy is made
        /// here, so interface callers work on the lists this class reads.
        /// </summary>
        List<VideoServerEntity> MultiVideoServerConfiguration.VideoServers
        {
            get { return base.VideoServers; }
        }

        List<VideoServerEntity> MultiVideoServerConfiguration.OriginalVideoServers
        {
            get { return base.OriginalVideoServers; }
        }

        List<DeviceDefinition> MultiVideoServerConfiguration.DeviceDefinitions
        {
            get { return base.DeviceDefinitions; }
        }

        public MultiConfigEx<bool> Enabled
        {
            get
            {
                // Merged flag that starts from the first server. Any server that differs turns the
                // result into false with IsUndefined set. For example, Enabled values true, false,
                // true give false and undefined: the second server differs from true, and the
                // third then differs from the new value false.
                MultiConfigEx<bool> mconfig = new MultiConfigEx<bool>(this.IsMultiConfig, true, VideoServers[0].Enabled);

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.Enabled != mconfig.Value)
                    {
                        mconfig.Value = false;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
            set
            {
                // Setter pattern shared by most properties here. Nothing happens unless the value
                // is available and defined. With ChangeOnMultiConfig the value goes to every
                // server; otherwise each server is restored from the OriginalVideoServers entry at
                // the same index, so that list must be at least as long as VideoServers.
                if(value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.Enabled = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.Enabled = OriginalVideoServers[i].Enabled;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> UseVirtualCameras
        {
            get
            {
                // Availability comes from the first device definition's virtual camera capability
                // alone. It is then withdrawn when more than one server is selected, and for the
                // one manufacturer value tested below.
                MultiConfigEx<bool> mconfig = new MultiConfigEx<bool>(this.IsMultiConfig, this.DeviceDefinitions[0].VirtualCameraDefinition.CanVirtualCamera, VideoServers[0].UseVirtualCameras);

                if (this.VideoServers.Count != 1)
                    mconfig.IsAvailable = false;

                //Virtual Cameras (VK) Cameras do not support the Virtual Camera (MultiVideoServerConfigurationImpl.cs -> UseVirtualCameras)
                if (this.DeviceDefinitions[0].Manufacturer == "Grandeye")
                {
                    mconfig.IsAvailable = false;
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // Besides the server flag, each video source configuration in VideoSources is
                    // told through EnableVCam to switch the same way. This keeps server and source
                    // settings in step.
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.UseVirtualCameras = value.Value;
                    foreach (IMultiVideoSourceConfiguration vsrc in this.VideoSources)
                    {
                       vsrc.EnableVCam(value.Value);
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.UseVirtualCameras = OriginalVideoServers[i].UseVirtualCameras;
                        i++;
                    }
                    // The restore pass over VideoSources reuses OriginalVideoServers by position:
                    // the i-th source configuration gets the flag of the i-th original server.
                    // There must therefore be no more source configurations than original servers.
                    i = 0;
                    foreach (IMultiVideoSourceConfiguration vsrc in this.VideoSources)
                    {
                        vsrc.EnableVCam(OriginalVideoServers[i].UseVirtualCameras);
                        i++;
                    }
                }
            }
        }

            public MultiConfigEx<string> Name
        {
            get
            {
                // A single server shows its own name. With several servers the name cannot be
                // edited: the value becomes the multiple-video-server text, marked undefined and
                // unavailable.
                MultiConfigEx<string> mconfig = new MultiConfigEx<string>(this.IsMultiConfig, true, VideoServers[0].Name);

                if (VideoServers.Count > 1)
                {
                    mconfig.Value = Resource1.Configuration_MultipleVideoServer;
                    mconfig.IsUndefined = true;
                    mconfig.IsAvailable = false;
                }

                return mconfig;
            }
            set
            {
                // Applies only when exactly one server is selected. Unlike the other setters, it
                // does not check IsAvailable, IsUndefined or ChangeOnMultiConfig.
                if (VideoServers.Count == 1)
                {
                    VideoServers[0].Name = value.Value;
                    // handle the case of a dedicated modem (VideoServer + modem)
                    // the video source needs to have the same beautiful name
                    if (VideoSources.Count == 1)
                        VideoSources[0].VideoSources[0].Name = value.Value;
                }
            }
        }

        public MultiConfigEx<long> MediaID
        {
            get
            {
                // Differing MediaID values collapse to -1 marked undefined; equal values are shown
                // as they are.
                MultiConfigEx<long> mconfig = new MultiConfigEx<long>(this.IsMultiConfig, true, VideoServers[0].MediaID);

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.MediaID != mconfig.Value)
                    {
                        mconfig.Value = -1;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.MediaID = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.MediaID = OriginalVideoServers[i].MediaID;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<LightweightEntity> RE
        {
            get
            {
                // The first server's related entity is looked up only for a positive REID. Zero or
                // a negative REID yields null, and that null may also be added to the camera
                // choices below.
                LightweightEntity REEntity = VideoServers[0].REID > 0 ? InstallationManager.GetInstance().GetInstallation(VideoServers[0].InstallationID).EntityAgent.GetLightweightEntity(VideoServers[0].REID) : null;
                MultiConfigEx<LightweightEntity> mconfig = new MultiConfigEx<LightweightEntity>(this.IsMultiConfig, true, REEntity);

                mconfig.SupportedValues = new List<LightweightEntity>();

                // always fetch the entities not only for multi configs
                if (SingleInstallationID != Guid.Empty)
                {
                    // Offers every camera entity in the single branch and its sub-branches as a
                    // choice. When the servers span several installations, SingleInstallationID is
                    // Guid.Empty and SupportedValues stays empty. Within one installation,
                    // SingleBranchID is -1 if the servers lie in different branches.
                    var list = new EntitySelectionListViewModel(InstallationManager.GetInstance().GetInstallation(SingleInstallationID).EntityAgent, SingleBranchID, EntitySelectionBranches.SelectedBranchAndSubBranchesOnly, new List<EntityType>() { EntityType.Camera }, dm => false, dm => true);
                    mconfig.SupportedValues.AddRange(list.Elements.ToList().ConvertAll(e => e.Entity));

                    // Keeps the current value selectable even when it is not among the listed
                    // cameras. This may add null when no related entity is set.
                    if (!mconfig.SupportedValues.Contains(mconfig.Value))
                        mconfig.SupportedValues.Add(mconfig.Value);
                }
                // Each server's related entity is resolved the same way and compared with !=
                // against the running value. Any difference clears the value to null and marks it
                // undefined.
                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    LightweightEntity tmp = vs.REID > 0 ? InstallationManager.GetInstance().GetInstallation(vs.InstallationID).EntityAgent.GetLightweightEntity(vs.REID) : null;
                    if (tmp != mconfig.Value)
                    {
                        mconfig.Value = null;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        // The new REID comes from the chosen entity, -1 when none is chosen;
                        // AdditionalREID is left as is.
                        vs.REID = value.Value != null ? value.Value.ID : -1;
                        i++;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restoring puts back both REID and AdditionalREID from the original at the
                    // same index, whereas the change branch above writes only REID.
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.REID = OriginalVideoServers[i].REID;
                        vs.AdditionalREID = OriginalVideoServers[i].AdditionalREID;
                        i++;
                    }
                }
            }
        }

        public long ID
        {
            get
            {
                // Returns the sum of all server IDs, which equals the server's own ID when only
                // one is selected. For example, IDs 5 and 7 give 12.
                long ID = 0;
                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    ID += vs.ID;
                }

                return ID;
            }
        }

        public MultiConfigEx<string> HardwareHost
        {
            get
            {
                MultiConfigEx<string> mconfig = new MultiConfigEx<string>(this.IsMultiConfig, true, VideoServers[0].HardwareHost);

                // Several servers share one host field only when all of them belong to the
                // MultiVideoSource device group. Otherwise the field is shown as undefined and
                // unavailable, and the getter returns at once.
                if (VideoServers.Count > 1 && !this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.MultiVideoSource) )
                {
                    mconfig.Value = Resource1.Configuration_Undefined;
                    mconfig.IsUndefined = true;
                    mconfig.IsAvailable = false;

                    return mconfig;
                }

                // The first server whose host differs ends the scan with the undefined text.
                // Unlike the group case above, IsAvailable is left unchanged here.
                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.HardwareHost != mconfig.Value)
                    {
                        mconfig.Value = Resource1.Configuration_Undefined;
                        mconfig.IsUndefined = true;
                        return mconfig;
                    }
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.HardwareHost = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.HardwareHost = OriginalVideoServers[i].HardwareHost;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<int> HttpPort
        {
            get
            {
                // HTTP port availability follows UseHttps. It is enabled when HTTPS is available
                // and off, stays enabled when HTTPS is unavailable, and is disabled whenever
                // UseHttps is undefined. For example, servers that all use HTTPS give false, and
                // mixed HTTPS settings give undefined and therefore false.
                var useHTTPS = UseHttps;

                var enabled = true;
                if (useHTTPS.IsAvailable)
                    enabled = !useHTTPS.Value;

                if (useHTTPS.IsUndefined)
                    enabled = false;

                MultiConfigEx<int> mconfig = new MultiConfigEx<int>(this.IsMultiConfig, enabled, VideoServers[0].HardwarePort);
                mconfig.MinValue = 1;       // minimum tcp/udp port
                mconfig.MaxValue = 65535;   // maximum tcp/udp port

                // A single device definition that cannot change its HTTP port makes the field
                // unavailable for the whole selection. The loop stops at the first such
                // definition.
                foreach (var dd in DeviceDefinitions)
                {
                    if (!dd.DeviceNetworkDefinition.CanChangeHttpPort)
                    {
                        mconfig.IsAvailable = false;
                        break;
                    }
                }

                // Differing ports fall back to MinValue, i.e. 1, with IsUndefined set. This
                // happens before the merged value is handed to the bounds check.
                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.HardwarePort != mconfig.Value)
                    {
                        mconfig.Value = mconfig.MinValue;
                        mconfig.IsUndefined = true;
                    }
                }

                MultiVideoSourceConfigurationImpl.CheckBounds(nameof(HttpPort), mconfig);

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.HardwarePort = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.HardwarePort = OriginalVideoServers[i].HardwarePort;
                        ++i;
                    }
                }
            }
        }

        public MultiConfigEx<int> HttpsPort
        {
            get
            {
                var useHTTPS = UseHttps;

                // The HTTPS port is available exactly when the merged UseHttps value is true.
                // Because an undefined or unsupported UseHttps reports false, a mixed selection or
                // a device without HTTPS leaves this field unavailable.
                MultiConfigEx<int> mconfig = new MultiConfigEx<int>(this.IsMultiConfig, useHTTPS.Value, VideoServers[0].HardwareHttpsPort);
                mconfig.MinValue = 1;       // minimum tcp/udp port
                mconfig.MaxValue = 65535;   // maximum tcp/udp port

                foreach (var dd in DeviceDefinitions)
                {
                    // The field is unavailable as soon as any definition cannot change its HTTPS
                    // port. Differing ports then show MinValue, which is 1.
                    if (!dd.DeviceNetworkDefinition.CanChangeHttpsPort)
                    {
                        mconfig.IsAvailable = false;
                        break;
                    }
                }

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.HardwareHttpsPort != mconfig.Value)
                    {
                        mconfig.Value = mconfig.MinValue;
                        mconfig.IsUndefined = true;
                    }
                }

                MultiVideoSourceConfigurationImpl.CheckBounds(nameof(HttpsPort), mconfig);

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.HardwareHttpsPort = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.HardwareHttpsPort = OriginalVideoServers[i].HardwareHttpsPort;
                        ++i;
                    }
                }
            }
        }

        public MultiConfigEx<bool> UseHttps
        {
            get
            {
                MultiConfigEx<bool> mconfig = new MultiConfigEx<bool>(this.IsMultiConfig, true, VideoServers[0].UseHttps);

                // If any device definition lacks HTTPS support, the value is forced to false and
                // the field is made unavailable. The loop below then compares each server against
                // false, so a server with HTTPS switched on still marks the result undefined.
                foreach (var dd in DeviceDefinitions)
                {
                    if (!dd.DeviceNetworkDefinition.CanHttps)
                    {
                        mconfig.Value = false;
                        mconfig.IsAvailable = false;
                        break;
                    }
                }

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.UseHttps != mconfig.Value)
                    {
                        mconfig.Value = false;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.UseHttps = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.UseHttps = OriginalVideoServers[i].UseHttps;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<long> CustomVideoStreamNetworkTimeout
        {
            get
            {
                // The timeout is editable only when every selected device belongs to the
                // CustomVideoStreamNetworkTimeout group.
                bool isAvailable = this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.CustomVideoStreamNetworkTimeout);

                MultiConfigEx<long> mconfig = new MultiConfigEx<long>(this.IsMultiConfig, isAvailable, VideoServers[0].CustomVideoStreamNetworkTimeout);
                // The allowed range is the overlap of all definitions: the largest minimum and the
                // smallest maximum. For example, minimums 1000 and 2000 with maximums 30000 and
                // 20000 give 2000..20000. Max and Min throw InvalidOperationException if
                // DeviceDefinitions is empty.
                mconfig.MinValue = (from a in DeviceDefinitions select a.DeviceNetworkDefinition.MinVideoStreamNetworkTimeout).Max();
                mconfig.MaxValue = (from a in DeviceDefinitions select a.DeviceNetworkDefinition.MaxVideoStreamNetworkTimeout).Min();

                // Differing timeouts show MinValue, the lower end of that common range, marked
                // undefined.
                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.CustomVideoStreamNetworkTimeout != mconfig.Value)
                    {
                        mconfig.Value = mconfig.MinValue;
                        mconfig.IsUndefined = true;
                    }
                }

                MultiVideoSourceConfigurationImpl.CheckBounds(nameof(CustomVideoStreamNetworkTimeout), mconfig);

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.CustomVideoStreamNetworkTimeout = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.CustomVideoStreamNetworkTimeout = OriginalVideoServers[i].CustomVideoStreamNetworkTimeout;
                        ++i;
                    }
                }
            }
        }

        public void ResetCustomVideoStreamNetworkTimeout()
        {
            // Walks servers and definitions by the same index. Members of the
            // CustomVideoStreamNetworkTimeout group get their definition's default timeout, and
            // every other server gets -1.
            int i = 0;
            foreach (VideoServerEntity vs in this.VideoServers)
            {
                if (this.DeviceDefinitions[i].IsMemberOfDeviceGroup(DeviceGroups.CustomVideoStreamNetworkTimeout))
                    vs.CustomVideoStreamNetworkTimeout = this.DeviceDefinitions[i].DeviceNetworkDefinition.DefaultVideoStreamNetworkTimeout;
                else
                    vs.CustomVideoStreamNetworkTimeout = -1;

                ++i;
            }
        }

        public MultiConfigEx<EntityType> VideoServerType
        {
            get
            {
                // Differing types collapse to EntityType.Undefined with IsUndefined set. The
                // setter can overwrite every server's Type, or restore each one from its original.
                MultiConfigEx<EntityType> mconfig = new MultiConfigEx<EntityType>(this.IsMultiConfig, true, VideoServers[0].Type);
                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.Type != mconfig.Value)
                    {
                        mconfig.Value = EntityType.Undefined;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.Type = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.Type = OriginalVideoServers[i].Type;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<string> VideoServerModelName
        {
            get
            {
                // Read-only. It compares the device definitions rather than the servers, so
                // servers of one model show that name, and mixed models show the
                // multiple-video-server text as undefined.
                MultiConfigEx<string> mconfig = new MultiConfigEx<string>(this.IsMultiConfig, true, DeviceDefinitions[0].Name);

                foreach (DeviceDefinition dd in DeviceDefinitions)
                {
                    if (dd.Name != mconfig.Value)
                    {
                        mconfig.Value = Resource1.Configuration_MultipleVideoServer;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
        }

        public MultiConfigEx<string> VideoServerManufacturer
        {
            get
            {
                // Same merge as VideoServerModelName, applied to the definitions' Manufacturer
                // values.
                MultiConfigEx<string> mconfig = new MultiConfigEx<string>(this.IsMultiConfig, true, DeviceDefinitions[0].Manufacturer);

                foreach (DeviceDefinition dd in DeviceDefinitions)
                {
                    if (dd.Manufacturer != mconfig.Value)
                    {
                        mconfig.Value = Resource1.Configuration_MultipleVideoServer;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
        }

        public MultiConfigEx<string> VideoServerFirmware
        {
            get
            {
                MultiConfigEx<string> mconfig = new MultiConfigEx<string>(this.IsMultiConfig, true, DeviceDefinitions[0].Signature);

                // An empty signature on the first definition makes the field undefined and
                // unavailable, and the getter returns before any comparison or splitting.
                if (DeviceDefinitions[0].Signature.Length == 0)
                {
                    mconfig.Value = Resource1.Configuration_Undefined;
                    mconfig.IsUndefined = true;
                    mconfig.IsAvailable = false;

                    return mconfig;
                }

                // Any differing signature sets the undefined text and makes the field unavailable.
                // The loop keeps running, but later servers only repeat the same result.
                foreach (DeviceDefinition dd in DeviceDefinitions)
                {
                    if (dd.Signature != mconfig.Value)
                    {
                        mconfig.Value = Resource1.Configuration_Undefined;
                        mconfig.IsAvailable = false;
                        mconfig.IsUndefined = true;
                    }
                }

                // Only the part before the first "%%" separator is shown. Empty pieces are
                // dropped, so a leading separator does not produce an empty result. This also runs
                // on the undefined text, which is changed only if it contains that separator.
                mconfig.Value = mconfig.Value.Split(new string[] { "%%" }, StringSplitOptions.RemoveEmptyEntries)[0];

                return mconfig;
            }
        }

        private List<string> SupportedAPIVersions
        {
            get
            {
                // Builds the intersection of all definitions' SupportedApiVersions, starting from
                // the first definition's list and keeping its order. For example, [A, B, C] and
                // [B, C, D] give [B, C]. The first definition is compared with itself, which
                // removes nothing.
                List<string> supportedVersions = new List<string>(DeviceDefinitions[0].SupportedApiVersions);
                foreach (DeviceDefinition dd in DeviceDefinitions)
                {
                    // Removals are gathered first and applied after the inner loop. Removing from
                    // supportedVersions while foreach enumerates it would throw
                    // InvalidOperationException.
                    List<string> removeList = new List<string>();
                    foreach (string sv in supportedVersions)
                    {
                        if (!dd.SupportedApiVersions.Contains(sv))
                            removeList.Add(sv);
                    }
                    foreach (string rv in removeList)
                        supportedVersions.Remove(rv);
                    removeList.Clear();
                }

                return supportedVersions;
            }
        }

        public MultiConfigEx<string> API
        {
            get
            {
                MultiConfigEx<string> mconfig = new MultiConfigEx<string>(this.IsMultiConfig, true, VideoServers[0].API);
                // SupportedValues is the freshly built intersection, so the additions below change
                // only this wrapper. If no version is common to all definitions, the field is
                // unavailable.
                mconfig.SupportedValues = SupportedAPIVersions;
                if (mconfig.SupportedValues.Count == 0)
                {
                    mconfig.IsAvailable = false;
                }

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    // Each differing server sets the undefined text and appends it to
                    // SupportedValues, so the current value stays among the choices. With several
                    // differing servers it is appended once per mismatch.
                    if (vs.API != mconfig.Value)
                    {
                        mconfig.Value = Resource1.Configuration_Undefined;
                        mconfig.SupportedValues.Add(mconfig.Value);
                        mconfig.IsUndefined = true;
                    }
                }

                // Applies to a single server with a defined, available value that no definition
                // lists, and only when no query is running. The first supported version then
                // replaces the value, and ModifiedOnLoad records that the loaded data was changed.
                // Multi selections and running queries are left as loaded.
                if (!this.IsQueryInProgress && !this.IsMultiConfig && !mconfig.IsUndefined && mconfig.IsAvailable && !mconfig.SupportedValues.Contains(mconfig.Value) && mconfig.SupportedValues.Count > 0)
                {
                    mconfig.Value = mconfig.SupportedValues[0];
                    this.ModifiedOnLoad = true;
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.API = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.API = OriginalVideoServers[i].API;
                        i++;
                    }
                }
            }
        }

        // Authentication
        public MultiConfigEx<bool> UseAuthentication
        {
            get
            {
                // Authentication is editable unless every selected device belongs to the
                // CUseWithoutAuthentication group; a single device outside that group keeps the
                // field available.
                bool authenticationSupported = !this.AreAllDevicesMemberOfDeviceGroup(DeviceGroups.CUseWithoutAuthentication);
                MultiConfigEx<bool> mconfig = new MultiConfigEx<bool>(this.IsMultiConfig, authenticationSupported, VideoServers[0].UseAuthorization);

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    // Mixed settings collapse to false and undefined. That false in turn makes
                    // UserName and Password unavailable.
                    if (vs.UseAuthorization != mconfig.Value)
                    {
                        mconfig.Value = false;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.UseAuthorization = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.UseAuthorization = OriginalVideoServers[i].UseAuthorization;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<string> UserName
        {
            get
            {
                // Availability follows the merged UseAuthentication value, so credentials are
                // editable only when all servers have authorization switched on. Differing user
                // names show the undefined text.
                MultiConfigEx<string> mconfig = new MultiConfigEx<string>(this.IsMultiConfig, this.UseAuthentication.Value, VideoServers[0].User);

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.User != mconfig.Value)
                    {
                        mconfig.Value = Resource1.Configuration_Undefined;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.User = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.User = OriginalVideoServers[i].User;
                        i++;
                    }
                }
            }
        }

        public MultiConfigEx<string> Password
        {
            get
            {
                // Same merge as UserName. Differing values are replaced by the undefined text,
                // never by another server's password.
                MultiConfigEx<string> mconfig = new MultiConfigEx<string>(this.IsMultiConfig, this.UseAuthentication.Value, VideoServers[0].Password);

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    if (vs.Password != mconfig.Value)
                    {
                        mconfig.Value = Resource1.Configuration_Undefined;
                        mconfig.IsUndefined = true;
                    }
                }

                return mconfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoServerEntity vs in this.VideoServers)
                        vs.Password = value.Value;
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in this.VideoServers)
                    {
                        vs.Password = OriginalVideoServers[i].Password;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Branch list stored by the AffectedBranchIDs getter after its first computation.
        /// </summary>
        private List<long> _affectedBranchIDsCache;

        /// <summary>
        /// Cached input items. While this is non-null, the MultiDigitalInputItems getter returns it
        /// as is, and the setter replaces it.
        /// </summary>
        public List<MultiConfigEx<MultiDigitalInputItem>> MultiDigitalInputItemsProperty;

        /// <summary>
        /// Cached output items, used the same way by MultiDigitalOutputItems.
        /// </summary>
        public List<MultiConfigEx<MultiDigitalOutputItem>> MultiDigitalOutputItemsProperty;

        public int NumberOfDigitalInputs
        {
            get
            {
                // Smallest input count among all definitions, i.e. the number every selected
                // device offers. Min throws InvalidOperationException on an empty definition list.
                return (from a in DeviceDefinitions select a.NoOfInputs).Min();
            }
        }

        public int NumberOfDigitalOutputs
        {
            get
            {
                // Smallest output count among all definitions; for example, definitions with 2 and
                // 4 outputs give 2.
                return (from a in DeviceDefinitions select a.NoOfOutputs).Min();
            }
        }

        public List<MultiConfigEx<MultiDigitalInputItem>> MultiDigitalInputItems
        {
            get
            {
                // A built list is returned from the cache, so edits made through the item view
                // models persist across repeated reads until the list is replaced.
                if (this.MultiDigitalInputItemsProperty != null)
                    return this.MultiDigitalInputItemsProperty;

                List<MultiConfigEx<MultiDigitalInputItem>> mconfigs = new List<MultiConfigEx<MultiDigitalInputItem>>();

                // within each video server device / encoder/ decoder:
                // a list containing all the digiInput high/low tuples
                List<Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>>> HwE_DIs_list = new List<Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>>>();

                // nDeviceIndex walks DeviceDefinitions in step with VideoServers, so entry i of
                // each must describe the same device.
                int nDeviceIndex = 0;
                int nMaxInputNumber = 0;

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    List<Tuple<DigitalInputHigh, DigitalInputLow>> tuples = new List<Tuple<DigitalInputHigh, DigitalInputLow>>();

                    // reduce the count of children of the devices to the highest needed within
                    // the currently supported device description, not more
                    List<DigitalInputHigh> highList = new List<DigitalInputHigh>();
                    List<DigitalInputLow> lowList = new List<DigitalInputLow>();

                    // number of inputs here means number of digital input connectors on the device not a certain input with its configuration
                    int nNumInputs = 0;

                    // retrieve the current number of IOs of the device
                    foreach (var device_definition in this.DeviceDefinitions[nDeviceIndex].AvailableIOs)
                    {
                        if(device_definition == InputOutputCapabilities.UIInput)
                            nNumInputs++;
                    }

                    // retrieve the first n DigitalInputHigh
                    int count = 0;
                    // Takes high children in child order until nNumInputs of them are collected;
                    // any further high children are ignored. For example, with 4 UIInput entries
                    // and 6 high children, only the first 4 are used.
                    foreach (HeavyweightEntity child in vs.Children)
                    {
                        if (child as DigitalInputHigh != null)
                        {
                            highList.Add(child as DigitalInputHigh);
                            count++;
                        }
                        if (count >= nNumInputs)
                            break;
                    }
                    // retrieve the first n DigitalInputLow
                    count = 0;
                    // Low children are capped the same way, counted independently of the high
                    // ones.
                    foreach (HeavyweightEntity child in vs.Children)
                    {
                        if (child as DigitalInputLow != null)
                        {
                            lowList.Add(child as DigitalInputLow);
                            count++;
                        }
                        if (count >= nNumInputs)
                            break;
                    }

                    foreach (DigitalInputHigh high in highList)
                    {
                        // Each high is paired with the collected low of the same InputNumber. The
                        // low is null when none with that number was collected.
                        DigitalInputLow low = lowList.Find(e => e.InputNumber == high.InputNumber);
                        tuples.Add(new Tuple<DigitalInputHigh, DigitalInputLow>(high, low));
                    }
                    HwE_DIs_list.Add(new Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>>(vs, tuples));

                    nDeviceIndex++;
                }

                // find the maximum number of connectors accross all device instances (in case of an encoder matrix, for example)
                foreach (Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>> item in HwE_DIs_list)
                {
                    foreach (Tuple<DigitalInputHigh, DigitalInputLow> tup in item.Item2)
                    {
                        // find the max of inputnumber amongst all HDs
                        nMaxInputNumber = nMaxInputNumber > tup.Item1.InputNumber ? nMaxInputNumber : tup.Item1.InputNumber;
                    }
                }

                // ----------------------------------

                for (int i = 0; i <= nMaxInputNumber; i++)
                {
                    // Input number i becomes an item only if every server has a high with that
                    // number. For example, with server A having inputs 1 and 2 and server B having
                    // 1, 2 and 3, the maximum is 3. Numbers 0 and 3 are skipped, and items are
                    // built for 1 and 2.
                    bool allDevicesHaveInput = true;
                    foreach (Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>> item in HwE_DIs_list)
                    {
                        if (item.Item2.Find(e => e.Item1.InputNumber == i) == null)
                            allDevicesHaveInput = false;
                    }
                    if (allDevicesHaveInput == false)
                        continue;

                    List<Tuple<DigitalInputHigh, DigitalInputLow>> inputs = new List<Tuple<DigitalInputHigh, DigitalInputLow>>();
                    foreach (Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>> item in HwE_DIs_list)
                    {
                        var tup = item.Item2.Find(e => e.Item1.InputNumber == i);
                        inputs.Add(tup);
                    }

                    // The first server's pair supplies the initial values. Every server's pair is
                    // kept in CorrespondingEntities so the setter can write back to all of them.
                    var actualDi = HwE_DIs_list[0].Item2.Find(e => e.Item1.InputNumber == i);

                    List<CustomMediaEntry> ButtonCustomMedia = new List<CustomMediaEntry>();
                    // Fetches the CustomMediaInfo entity with the fixed ID shown from the
                    // configuration-mode installation. Its images join the symbol choices only
                    // when the lookup returns OK with a value; the constant button IDs are added
                    // in every case.
                    var result = InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent
                        .GetHeavyweightEntityByID<CustomMediaInfo>(1067L);
                    if (result.Result == SolneDor.Base.Error.OK && result.ReturnValue != null)
                        ButtonCustomMedia.AddRange(result.ReturnValue.Images);

                    var loMDII = new MultiDigitalInputItem();
                    loMDII.CorrespondingEntities = inputs;
                    loMDII.InputNumber = new MultiConfigViewModel<long>(new MultiConfigEx<long>(this.IsMultiConfig, true, actualDi.Item1.InputNumber));
                    loMDII.Enabled = new MultiConfigViewModel<bool>(new MultiConfigEx<bool>(this.IsMultiConfig, true, actualDi.Item1.Enabled));
                    // Each editable property forwards its ValueChanged to the item's
                    // OnItemPropertyChanged. InputNumber is the one property without this hook.
                    loMDII.Enabled.ValueChanged = loMDII.OnItemPropertyChanged;

                    loMDII.NameClosed = new MultiConfigViewModel<string>(new MultiConfigEx<string>(this.IsMultiConfig, true, actualDi.Item1.Name));
                    loMDII.NameClosed.ValueChanged = loMDII.OnItemPropertyChanged;
                    // The current symbol is built from the entity's own installation and MediaID
                    // at size 16. The choices below use the configuration-mode installation
                    // instead.
                    loMDII.SymbolClosed = new MultiConfigViewModel<ImageIdentifier>(new MultiConfigEx<ImageIdentifier>(this.IsMultiConfig, true, new ImageIdentifier(actualDi.Item1.InstallationID, actualDi.Item1.MediaID, 16)));
                    loMDII.SymbolClosed.SupportedValues = new List<ImageIdentifier>();
                    loMDII.SymbolClosed.SupportedValues.AddRange(ButtonCustomMedia.ToList().ConvertAll(ii => new ImageIdentifier(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ii.BlobID, ii.Name, 16)));
                    loMDII.SymbolClosed.SupportedValues.AddRange(ConstantUiBlobIDs.ButtonIDs.ConvertAll(ii => new ImageIdentifier(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ii, null, 16)));
                    loMDII.SymbolClosed.ValueChanged = loMDII.OnItemPropertyChanged;

                    loMDII.NameOpen = new MultiConfigViewModel<string>(new MultiConfigEx<string>(this.IsMultiConfig, true, actualDi.Item2.Name));
                    loMDII.NameOpen.ValueChanged = loMDII.OnItemPropertyChanged;
                    loMDII.SymbolOpen = new MultiConfigViewModel<ImageIdentifier>(new MultiConfigEx<ImageIdentifier>(this.IsMultiConfig, true, new ImageIdentifier(actualDi.Item2.InstallationID, actualDi.Item2.MediaID, 16)));
                    loMDII.SymbolOpen.SupportedValues = new List<ImageIdentifier>();
                    loMDII.SymbolOpen.SupportedValues.AddRange(ButtonCustomMedia.ToList().ConvertAll(ii => new ImageIdentifier(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ii.BlobID, ii.Name, 16)));
                    loMDII.SymbolOpen.SupportedValues.AddRange(ConstantUiBlobIDs.ButtonIDs.ConvertAll(ii => new ImageIdentifier(ApplicationViewModel.ViewModel.ConfigModeInstallationID, ii, null, 16)));
                    loMDII.SymbolOpen.ValueChanged = loMDII.OnItemPropertyChanged;

                    // Dead time is stored in milliseconds and shown in whole seconds by integer
                    // division; for example, 2500 ms shows as 2. The range set below accepts any
                    // value from 0 up.
                    loMDII.DeadTime = new MultiConfigViewModel<long>(new MultiConfigEx<long>(this.IsMultiConfig, true, actualDi.Item1.DeadTime / 1000)); //seconds instead of milliseconds
                    loMDII.DeadTime.ValueChanged = loMDII.OnItemPropertyChanged;
                    loMDII.DeadTime.MinValue = 0;
                    loMDII.DeadTime.MaxValue = long.MaxValue;

                    // Set to true whenever any server's pair differs from the first one in the
                    // loop below, and passed as the fourth MultiConfigEx argument.
                    bool everythingSucceeded = false;
                    try
                    {
                        List<string> onvifTypes = new List<string>();
                        // ONVIF event types come from the first definition only. For the
                        // CameraIPSony110 type, only names containing "input" in any letter case
                        // are kept. The list is sorted before being added to the item.
                        foreach (var onviveEventDef in DeviceDefinitions[0].SupportedOnvifEvents)
                        {
                            if (DeviceDefinitions[0].Type == EntityType.CameraIPSony110 && !onviveEventDef.EventType.ToLower().Contains("input"))
                            {
                                continue;
                            }
                            onvifTypes.Add(onviveEventDef.EventType);
                        }
                        onvifTypes.Sort();
                        loMDII.OnvifTypes.AddRange(onvifTypes);

                        //selecteditem auf ursprüngliches setzen
                        if (!string.IsNullOrEmpty(actualDi.Item2.OnvifEventType) && loMDII.OnvifTypes.Count > 0 && loMDII.OnvifTypes.Contains(actualDi.Item2.OnvifEventType))
                            loMDII.SelectedOnvifType = actualDi.Item2.OnvifEventType;
                    }
                    catch (Exception ex)
                    {
                        // A failure while reading the event definitions is logged, and the item is
                        // still built and added below.
                        Log.Error("MultiMotionDetectionItems.get", "Exception: " + ex);
                    }

                    // Compares every server's pair for input i with the first server's values. A
                    // differing field gets a neutral value (-1, false, the undefined text or null)
                    // and IsUndefined.
                    foreach (Tuple<HeavyweightEntity, List<Tuple<DigitalInputHigh, DigitalInputLow>>> item in HwE_DIs_list)
                    {
                        Tuple<DigitalInputHigh, DigitalInputLow> tup = item.Item2.Find(e => e.Item1.InputNumber == i);
                        if (loMDII.InputNumber.Value != tup.Item1.InputNumber)
                        {
                            loMDII.InputNumber.Value = -1;
                            loMDII.InputNumber.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        if (loMDII.Enabled.Value != tup.Item1.Enabled)
                        {
                            loMDII.Enabled.Value = false;
                            loMDII.Enabled.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        if (loMDII.NameClosed.Value != tup.Item1.Name)
                        {
                            loMDII.NameClosed.Value = Resource1.Configuration_Undefined;
                            loMDII.NameClosed.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        // Symbols differ when exactly one side is empty, or when both are set with
                        // different MediaIDs. On the entity, the empty MediaID counts as no
                        // symbol.
                        if((loMDII.SymbolClosed.Value == null && tup.Item1.MediaID != ImageIdentifier.Empty.MediaID) ||
                            (loMDII.SymbolClosed.Value != null && tup.Item1.MediaID == ImageIdentifier.Empty.MediaID) ||
                            (loMDII.SymbolClosed.Value != null && loMDII.SymbolClosed.Value.MediaID != tup.Item1.MediaID))
                        {
                            loMDII.SymbolClosed.Value = null;
                            loMDII.SymbolClosed.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        if (loMDII.NameOpen.Value != tup.Item2.Name)
                        {
                            loMDII.NameOpen.Value = Resource1.Configuration_Undefined;
                            loMDII.NameOpen.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        if ((loMDII.SymbolOpen.Value == null && tup.Item2.MediaID != ImageIdentifier.Empty.MediaID) ||
                            (loMDII.SymbolOpen.Value != null && tup.Item2.MediaID == ImageIdentifier.Empty.MediaID) ||
                            (loMDII.SymbolOpen.Value != null && loMDII.SymbolOpen.Value.MediaID != tup.Item2.MediaID))
                        {
                            loMDII.SymbolOpen.Value = null;
                            loMDII.SymbolOpen.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        // Dead times are compared in whole seconds, so 2500 ms and 2900 ms count
                        // as equal.
                        if (loMDII.DeadTime.Value != tup.Item1.DeadTime / 1000)
                        {
                            loMDII.DeadTime.Value = -1; 
                            loMDII.DeadTime.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                    }
                    mconfigs.Add(new MultiConfigEx<MultiDigitalInputItem>(this.IsMultiConfig, true, loMDII, everythingSucceeded));
                }

                // Items are ordered by input number. An undefined number shows as -1 and so sorts
                // first.
                mconfigs.Sort((lhs, rhs) => lhs.Value.InputNumber.Value.CompareTo(rhs.Value.InputNumber.Value));

                this.MultiDigitalInputItemsProperty = mconfigs;

                return this.MultiDigitalInputItemsProperty;
            }
            set
            {
                // The assigned list becomes the cache first, so the loop below reads these same
                // items back through the getter; a null list would make the getter build a fresh
                // one.
                this.MultiDigitalInputItemsProperty = value;
                foreach (MultiConfigEx<MultiDigitalInputItem> config in MultiDigitalInputItems)
                {
                    if (config.ChangeOnMultiConfig)
                    {
                        // Every paired high and low entity receives the same number, enabled flag,
                        // dead time and ONVIF type. Names and symbols differ per side, and an
                        // empty symbol writes the empty MediaID.
                        foreach (Tuple<DigitalInputHigh, DigitalInputLow> tup in config.Value.CorrespondingEntities)
                        {
                            tup.Item1.InputNumber = (int)config.Value.InputNumber.Value;
                            tup.Item1.Enabled = config.Value.Enabled.Value;
                            tup.Item1.Name = config.Value.NameClosed.Value;
                            tup.Item1.MediaID = config.Value.SymbolClosed.Value != null ? config.Value.SymbolClosed.Value.MediaID : ImageIdentifier.Empty.MediaID;
                            // Seconds are turned back into milliseconds; for example, 2 becomes
                            // 2000.
                            tup.Item1.DeadTime = config.Value.DeadTime.Value * 1000L;
                            tup.Item1.OnvifEventType = config.Value.SelectedOnvifType;

                            tup.Item2.InputNumber = (int)config.Value.InputNumber.Value;
                            tup.Item2.Enabled = config.Value.Enabled.Value;
                            tup.Item2.Name = config.Value.NameOpen.Value;
                            tup.Item2.MediaID = config.Value.SymbolOpen.Value != null ? config.Value.SymbolOpen.Value.MediaID : ImageIdentifier.Empty.MediaID;
                            tup.Item2.DeadTime = config.Value.DeadTime.Value * 1000L;
                            tup.Item2.OnvifEventType = config.Value.SelectedOnvifType;
                        }
                    }
                }
            }
        }

        public List<MultiConfigEx<MultiDigitalOutputItem>> MultiDigitalOutputItems
        {
            get
            {
                // Cached like the input items. The build below follows MultiDigitalInputItems, but
                // for outputs, with hold time and without symbols or ONVIF types.
                if (this.MultiDigitalOutputItemsProperty != null)
                    return this.MultiDigitalOutputItemsProperty;

                List<MultiConfigEx<MultiDigitalOutputItem>> mconfigs = new List<MultiConfigEx<MultiDigitalOutputItem>>();

                // within each video server device / encoder/ decoder:
                // a list containing all the digiOutput high/low tuples
                List<Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>>> HwE_DOs_list = new List<Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>>>();

                int nDeviceIndex = 0;
                int nMaxOutputNumber = 0;

                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    List<Tuple<DigitalOutputHigh, DigitalOutputLow>> tuples = new List<Tuple<DigitalOutputHigh, DigitalOutputLow>>();

                    // reduce the count of children of the devices to the highest needed within
                    // the currently supported device description, not more
                    List<DigitalOutputHigh> highList = new List<DigitalOutputHigh>();
                    List<DigitalOutputLow> lowList = new List<DigitalOutputLow>();

                    // number of outputs here means number of digital output connectors on the device not a certain output with its configuration
                    int nNumOutputs = 0;

                    // retrieve the current number of IOs of the device
                    foreach (var device_definition in this.DeviceDefinitions[nDeviceIndex].AvailableIOs)
                    {
                        if (device_definition == InputOutputCapabilities.UIOutput)
                            nNumOutputs++;
                    }

                    // retrieve the first n DigitalOutputHigh
                    int count = 0;
                    // High outputs are capped at the number of UIOutput entries in the matching
                    // definition.
                    foreach (HeavyweightEntity child in vs.Children)
                    {
                        if (child as DigitalOutputHigh != null)
                        {
                            highList.Add(child as DigitalOutputHigh);
                            count++;
                        }
                        if (count >= nNumOutputs)
                            break;
                    }
                    // retrieve the first n DigitalOutputLow
                    foreach (HeavyweightEntity child in vs.Children)
                    {
                        // Unlike the input case, every low output child is collected rather than
                        // the first n. Pairing by OutputNumber below leaves out any low without a
                        // matching high.
                        if (child as DigitalOutputLow != null)
                            lowList.Add(child as DigitalOutputLow);
                    }

                    foreach (DigitalOutputHigh high in highList)
                    {
                        DigitalOutputLow low = lowList.Find(e => e.OutputNumber == high.OutputNumber);
                        tuples.Add(new Tuple<DigitalOutputHigh, DigitalOutputLow>(high, low));
                    }
                    HwE_DOs_list.Add(new Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>>(vs, tuples));

                    nDeviceIndex++;
                }

                // find the maximum number of connectors accross all device instances (in case of an encoder matrix, for example)
                foreach (Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>> item in HwE_DOs_list)
                {
                    foreach (Tuple<DigitalOutputHigh, DigitalOutputLow> tup in item.Item2)
                    {
                        // find the max of outputnumber amongst all HDs
                        nMaxOutputNumber = nMaxOutputNumber > tup.Item1.OutputNumber ? nMaxOutputNumber : tup.Item1.OutputNumber;
                    }
                }

                // ----------------------------------

                for (int i = 0; i <= nMaxOutputNumber; i++)
                {
                    // Output number i is kept only if every server has a high output with that
                    // number.
                    bool allDevicesHaveOutput = true;
                    foreach (Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>> item in HwE_DOs_list)
                    {
                        if (item.Item2.Find(e => e.Item1.OutputNumber == i) == null)
                            allDevicesHaveOutput = false;
                    }
                    if (allDevicesHaveOutput == false)
                        continue;

                    List<Tuple<DigitalOutputHigh, DigitalOutputLow>> outputs = new List<Tuple<DigitalOutputHigh, DigitalOutputLow>>();
                    foreach (Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>> item in HwE_DOs_list)
                    {
                        var tup = item.Item2.Find(e => e.Item1.OutputNumber == i);
                        outputs.Add(tup);
                    }

                    // The first server's pair seeds the values, and all pairs are kept for writing
                    // back.
                    var actualDO = HwE_DOs_list[0].Item2.Find(e => e.Item1.OutputNumber == i);


                    var loMDIO = new MultiDigitalOutputItem();
                    loMDIO.CorrespondingEntities = outputs;
                    loMDIO.OutputNumber = new MultiConfigViewModel<long>(new MultiConfigEx<long>(this.IsMultiConfig, true, actualDO.Item1.OutputNumber));
                    loMDIO.Enabled = new MultiConfigViewModel<bool>(new MultiConfigEx<bool>(this.IsMultiConfig, true, actualDO.Item1.Enabled));
                    loMDIO.Enabled.ValueChanged = loMDIO.OnItemPropertyChanged;
                    loMDIO.NameClosed = new MultiConfigViewModel<string>(new MultiConfigEx<string>(this.IsMultiConfig, true, actualDO.Item1.Name));
                    loMDIO.NameClosed.ValueChanged = loMDIO.OnItemPropertyChanged;
                    loMDIO.NameOpen = new MultiConfigViewModel<string>(new MultiConfigEx<string>(this.IsMultiConfig, true, actualDO.Item2.Name));
                    loMDIO.NameOpen.ValueChanged = loMDIO.OnItemPropertyChanged;
                    // Hold time is shown in whole seconds; for example, 1500 ms shows as 1. Unlike
                    // dead time on inputs, no range limits are set here.
                    loMDIO.HoldTime = new MultiConfigViewModel<long>(new MultiConfigEx<long>(this.IsMultiConfig, true, actualDO.Item1.HoldTime / 1000)); //seconds instead of milliseconds
                    loMDIO.HoldTime.ValueChanged = loMDIO.OnItemPropertyChanged;

                    bool everythingSucceeded = false;
                    foreach (Tuple<HeavyweightEntity, List<Tuple<DigitalOutputHigh, DigitalOutputLow>>> item in HwE_DOs_list)
                    {
                        Tuple<DigitalOutputHigh, DigitalOutputLow> tup = item.Item2.Find(e => e.Item1.OutputNumber == i);
                        if (loMDIO.OutputNumber.Value != tup.Item1.OutputNumber)
                        {
                            loMDIO.OutputNumber.Value = -1;
                            loMDIO.OutputNumber.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        if (loMDIO.Enabled.Value != tup.Item1.Enabled)
                        {
                            loMDIO.Enabled.Value = false;
                            loMDIO.Enabled.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        // Differing names become null here, whereas the input items use the
                        // undefined text.
                        if (loMDIO.NameClosed.Value != tup.Item1.Name)
                        {
                            loMDIO.NameClosed.Value = null;
                            loMDIO.NameClosed.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        if (loMDIO.NameOpen.Value != tup.Item2.Name)
                        {
                            loMDIO.NameOpen.Value = null;
                            loMDIO.NameOpen.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                        if (loMDIO.HoldTime.Value != tup.Item1.HoldTime / 1000)
                        {
                            loMDIO.HoldTime.Value = -1;
                            loMDIO.HoldTime.IsUndefined = true;
                            everythingSucceeded = true;
                        }
                    }
                    mconfigs.Add(new MultiConfigEx<MultiDigitalOutputItem>(this.IsMultiConfig, true, loMDIO, everythingSucceeded));
                }

                // Outputs are ordered by number; an undefined number of -1 sorts first.
                mconfigs.Sort((lhs, rhs) => lhs.Value.OutputNumber.Value.CompareTo(rhs.Value.OutputNumber.Value));

                this.MultiDigitalOutputItemsProperty = mconfigs;

                return this.MultiDigitalOutputItemsProperty;
            }
            set
            {
                // Writes each changed item to all paired high and low entities. Hold time goes
                // back as seconds × 1000, so 1 becomes 1000 ms.
                this.MultiDigitalOutputItemsProperty = value;
                foreach (MultiConfigEx<MultiDigitalOutputItem> config in MultiDigitalOutputItems)
                {
                    if (config.ChangeOnMultiConfig)
                    {
                        foreach (Tuple<DigitalOutputHigh, DigitalOutputLow> tup in config.Value.CorrespondingEntities)
                        {
                            tup.Item1.OutputNumber = (int)config.Value.OutputNumber.Value;
                            tup.Item1.Enabled = config.Value.Enabled.Value;
                            tup.Item1.Name = config.Value.NameClosed.Value;
                            tup.Item1.HoldTime = config.Value.HoldTime.Value * 1000L;

                            tup.Item2.OutputNumber = (int)config.Value.OutputNumber.Value;
                            tup.Item2.Enabled = config.Value.Enabled.Value;
                            tup.Item2.Name = config.Value.NameOpen.Value;
                            tup.Item2.HoldTime = config.Value.HoldTime.Value * 1000L;
                        }
                    }
                }
            }
        }

        protected IEntityAgent EntityAgent
        {
            get
            { 
                // Uses the first server's installation, and falls back to the configuration-mode
                // installation when that entry is null. An empty server list still fails on the
                // [0] access.
                if (this.VideoServers[0] != null)
                    return InstallationManager.GetInstance().GetInstallation(this.VideoServers[0].InstallationID).EntityAgent; 
                else
                    return InstallationManager.GetInstance().GetInstallation(ApplicationViewModel.ViewModel.ConfigModeInstallationID).EntityAgent;
            }
        }

        private MultiConfigEx<long> AudioSourceID
        {
            get
            {
                // With a single server, the value is its AudioSourceID and the choices are the IDs
                // of its VideoSourceEntity children. With several servers the value is -1,
                // undefined and unavailable.
                MultiConfigEx<long> mconfig = new MultiConfigEx<long>(this.IsMultiConfig, true, this.VideoServers[0].AudioSourceID);

                if (this.VideoServers.Count > 1)
                {
                    mconfig.Value = -1;
                    mconfig.IsUndefined = true;
                    mconfig.IsAvailable = false;
                }
                else
                {
                    mconfig.SupportedValues = new List<long>();
                    foreach (HeavyweightEntity child in this.VideoServers[0].Children)
                    {
                        if (child is VideoSourceEntity)
                            mconfig.SupportedValues.Add(child.ID);
                    }
                }

                return mconfig;
            }
        }

        public MultiConfigEx<LightweightEntity> AudioSource
        {
            get
            {
                // Turns the ID-based audio source into lightweight entities through EntityAgent,
                // including one entity for each supported ID.
                MultiConfigEx<long> audioID = this.AudioSourceID;
                MultiConfigEx<LightweightEntity> audioEntity = new MultiConfigEx<LightweightEntity>(this.IsMultiConfig, audioID.IsAvailable, null);
                audioEntity.SupportedValues = new List<LightweightEntity>();

                if (audioID.IsAvailable)
                {
                    audioEntity.Value = EntityAgent.GetLightweightEntity(audioID.Value);
                    audioEntity.IsUndefined = false;

                    foreach (long l in audioID.SupportedValues)
                    {
                        audioEntity.SupportedValues.Add(this.EntityAgent.GetLightweightEntity(l));
                    }
                }

                // override the availability from before
                if (this.DeviceDefinitions[0].AudioCapabilities.CanAudio == false)
                {
                    // A first definition without audio support disables the field and also empties
                    // its choices.
                    audioEntity.IsAvailable = false;
                    audioEntity.SupportedValues.Clear();
                }
                // AudioCodec.SupportedValues is the intersection of all definitions' codecs, so an
                // empty intersection disables audio source selection too.
                if (AudioCodec.SupportedValues.Count == 0)
                {
                    audioEntity.IsAvailable = false;
                }

                return audioEntity;
            }
            set
            {
                // Only a change applied to all servers is handled; there is no restore branch.
                // After AudioSourceID is set, every video source configuration gets
                // DisableAudioInAllProfiles with the new source ID.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (var vs in this.VideoServers)
                    {
                        vs.AudioSourceID = value.Value.ID;
                    }
                    foreach (IMultiVideoSourceConfiguration vsrc in this.VideoSources)
                    {
                        vsrc.DisableAudioInAllProfiles(value.Value.ID);
                    }
                }
            }
        }

        private List<AudioCodecDefinition> SupportedAudioCodecs
        {
            get
            {
                // Intersection of the definitions' audio codecs in the first definition's order,
                // matched through Contains and so through AudioCodecDefinition equality. Removals
                // are deferred for the same reason as in SupportedAPIVersions.
                List<AudioCodecDefinition> supportedVersions = new List<AudioCodecDefinition>(DeviceDefinitions[0].AudioCapabilities.AudioCodecs);
                foreach (DeviceDefinition dd in DeviceDefinitions)
                {
                    List<AudioCodecDefinition> removeList = new List<AudioCodecDefinition>();
                    foreach (AudioCodecDefinition sv in supportedVersions)
                    {
                        if (!dd.AudioCapabilities.AudioCodecs.Contains(sv))
                            removeList.Add(sv);
                    }
                    foreach (AudioCodecDefinition rv in removeList)
                        supportedVersions.Remove(rv);
                    removeList.Clear();
                }

                return supportedVersions;
            }
        }

        public MultiConfigEx<AudioCodecDefinition> AudioCodec
        {
            get
            {
                // The value pairs the first server's codec with its default bitrate, and both must
                // match on every server for the value to stay defined.
                AudioCodecDefinition audioCodecDefinition = new AudioCodecDefinition(VideoServers[0].AudioCodec, VideoServers[0].AudioDefaultBitrate);
                MultiConfigEx<AudioCodecDefinition> multiConfig = new MultiConfigEx<AudioCodecDefinition>(this.IsMultiConfig, true, audioCodecDefinition);
                multiConfig.SupportedValues = new List<AudioCodecDefinition>(SupportedAudioCodecs);
                if (multiConfig.SupportedValues.Count == 0)
                {
                    multiConfig.IsAvailable = false;
                }

                // Any definition that cannot do audio makes the field unavailable, even when a
                // common codec exists.
                foreach (DeviceDefinition dd in this.DeviceDefinitions)
                {
                    if (!dd.AudioCapabilities.CanAudio)
                    {
                        multiConfig.IsAvailable = false;
                    }
                }

                foreach (VideoServerEntity vs in VideoServers)
                {
                    // The first difference returns at once with codec Undefined and the first
                    // server's bitrate, skipping the adjustment below.
                    if (vs.AudioDefaultBitrate != multiConfig.Value.Bitrate || vs.AudioCodec != multiConfig.Value.AudioCodec)
                    {
                        multiConfig.Value = new AudioCodecDefinition(SolneDor.Base.MediaCodec.Undefined, VideoServers[0].AudioDefaultBitrate);
                        multiConfig.IsUndefined = true;
                        return multiConfig;
                    }
                }
                // For a single server outside a query, a codec and bitrate pair that no definition
                // supports is replaced by the first supported pair, and ModifiedOnLoad is set.
                // First cannot throw here, because IsAvailable is false whenever SupportedValues
                // is empty.
                if  ( !this.IsQueryInProgress && !multiConfig.IsMultiConfig && multiConfig.IsAvailable && !multiConfig.SupportedValues.Contains(multiConfig.Value))
                {
                    multiConfig.Value = multiConfig.SupportedValues.First();
                    this.ModifiedOnLoad = true;
                }
                return multiConfig;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    // Codec and bitrate are always written together, either from the edited value
                    // or from the original at the same index.
                    foreach (VideoServerEntity vs in VideoServers)
                    {
                        vs.AudioCodec = value.Value.AudioCodec;
                        vs.AudioDefaultBitrate = value.Value.Bitrate;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int i = 0;
                    foreach (VideoServerEntity vs in VideoServers)
                    {
                        vs.AudioCodec = OriginalVideoServers[i].AudioCodec;
                        vs.AudioDefaultBitrate = OriginalVideoServers[i].AudioDefaultBitrate;
                        ++i;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the interface list to the public VideoSources field. Setting it replaces the list
        /// that the virtual camera, name and audio setters forward changes to.
        /// </summary>
        List<IMultiVideoSourceConfiguration> MultiVideoServerConfiguration.MultiVideoSources
        {
            get { return VideoSources; }
            set { VideoSources = value; }
        }

        public bool IsMultiConfig
        {
            get
            {
                // True only for two or more servers. The value is passed to every MultiConfigEx
                // built here, and the API getter adjusts unsupported values only when it is false.
                return this.VideoServers.Count > 1;
            }
        }

        public List<MultiConfigEx<MultiGenericEventTriggerItem>> MultiGenericTriggerItems
        {
            get
            {
                // Built anew on every read, unlike the digital IO items. Generic triggers are
                // matched across servers by GenericEventType, and only types present on the first
                // server are considered.
                List<MultiConfigEx<MultiGenericEventTriggerItem>> mconfigs = new List<MultiConfigEx<MultiGenericEventTriggerItem>>();

                // within each video server device / encoder/ decoder:
                List<Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>> Hw_GetIEs = new List<Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>>();
                foreach (VideoServerEntity vs in this.VideoServers)
                {
                    List<GenericEventTriggerInput> getIEs = new List<GenericEventTriggerInput>();
                    foreach (HeavyweightEntity child in vs.Children)
                    {
                        if (child as GenericEventTriggerInput != null)
                            getIEs.Add(child as GenericEventTriggerInput);
                    }
                    Hw_GetIEs.Add(new Tuple<HeavyweightEntity, List<GenericEventTriggerInput>>(vs, getIEs));
                }
                // Hw_GetIEs[0] holds the first server's triggers, and their order decides the
                // order of the items.
                List<GenericEventTriggerInput> firstSetOf_GetIEntities = Hw_GetIEs[0].Item2;

                // ----------------------------------

                foreach (GenericEventTriggerInput genericEventTriggerInputEntity in firstSetOf_GetIEntities)
                {
                    bool allDevicesHaveGenericTrigger = true;
                    foreach (Tuple<HeavyweightEntity, List<GenericEventTriggerInput>> item in Hw_GetIEs)
                    {
                        // A type is skipped unless every server has a trigger of that type. Find
                        // uses the first match when a server has several of one type.
                        if (item.Item2.Find(e => e.GenericEventType == genericEventTriggerInputEntity.GenericEventType) == null)
                            allDevicesHaveGenericTrigger = false;
                    }
                    if (allDevicesHaveGenericTrigger == false)
                        continue;

                    List<GenericEventTriggerInput> GenericTriggers = new List<GenericEventTriggerInput>();
                    foreach (Tuple<HeavyweightEntity, List<GenericEventTriggerInput>> item in Hw_GetIEs)
                    {
                        GenericEventTriggerInput gtt = item.Item2.Find(e => e.GenericEventType == genericEventTriggerInputEntity.GenericEventType);
                        GenericTriggers.Add(gtt);
                    }
                    MultiGenericEventTriggerItem loMGTI = new MultiGenericEventTriggerItem();
                    loMGTI.GenericEventTriggerEntity = GenericTriggers;
                    // Fields are copied from the first server's trigger, and dead time becomes
                    // whole seconds by integer division.
                    loMGTI.Enabled = genericEventTriggerInputEntity.Enabled;
                    loMGTI.Name = genericEventTriggerInputEntity.Name;
                    loMGTI.DeadTime = genericEventTriggerInputEntity.DeadTime / 1000;       // seconds instead of milliseconds
                    loMGTI.GenericTriggerType = genericEventTriggerInputEntity.GenericEventType;
                    loMGTI.RecordOnMotion = genericEventTriggerInputEntity.RecordOnMotion;
                    loMGTI.SourceNumber = genericEventTriggerInputEntity.SourceNumber;

                    bool everythingSucceeded = false;
                    foreach (Tuple<HeavyweightEntity, List<GenericEventTriggerInput>> item in Hw_GetIEs)
                    {
                        GenericEventTriggerInput gtt = item.Item2.Find(e => e.GenericEventType == genericEventTriggerInputEntity.GenericEventType);
                        // A difference resets the field to false, an empty name or -1, but sets no
                        // IsUndefined flag. Only the fourth wrapper argument records that
                        // something differed.
                        if (loMGTI.Enabled != gtt.Enabled)
                        {
                            loMGTI.Enabled = false;
                            everythingSucceeded = true;
                        }
                        if (loMGTI.RecordOnMotion != gtt.RecordOnMotion)
                        {
                            loMGTI.RecordOnMotion = false;
                            everythingSucceeded = true;
                        }
                        if (loMGTI.Name != gtt.Name)
                        {
                            loMGTI.Name = string.Empty;
                            everythingSucceeded = true;
                        }
                        if (loMGTI.DeadTime != gtt.DeadTime / 1000)
                        {
                            loMGTI.DeadTime = -1;
                            everythingSucceeded = true;
                        }
                    }
                    mconfigs.Add(new MultiConfigEx<MultiGenericEventTriggerItem>(this.IsMultiConfig, true, loMGTI, everythingSucceeded));
                }

                return mconfigs;
            }
            set
            {
                foreach (MultiConfigEx<MultiGenericEventTriggerItem> config in value)
                {
                    // Only items that are both available and flagged for change are written, and
                    // each is written to every matched trigger entity.
                    if (config.ChangeOnMultiConfig && config.IsAvailable)
                    {
                        foreach (var gtt in config.Value.GenericEventTriggerEntity)
                        {
                            if (gtt.RecordOnMotion != config.Value.RecordOnMotion)
                            {
                                // Turning RecordOnMotion on for a disabled trigger enables both
                                // the trigger and the item, so the Enabled assignment just after
                                // keeps it enabled.
                                if (!gtt.Enabled && config.Value.RecordOnMotion)
                                {
                                    config.Value.Enabled = true;
                                    gtt.Enabled = true;
                                }
                                gtt.RecordOnMotion = config.Value.RecordOnMotion;
                            }
                            gtt.Enabled = config.Value.Enabled;
                            gtt.Name = config.Value.Name;
                            if (gtt.DeadTime != config.Value.DeadTime / 1000L)  //muldti config values in seconds instead of milliseconds
                            {
                                // The item holds seconds and the entity milliseconds; for example,
                                // 3 is stored as 3000.
                                gtt.DeadTime = config.Value.DeadTime * 1000L;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// checks, if FirstChannelLicensing is used and set it into all Entities
        /// </summary>
        public void CheckFirstChannelLicensing()
        {
            // Works through servers and definitions by the same index.
            int nDeviceIndex = 0;
            foreach (VideoServerEntity vs in this.VideoServers)
            {
                bool doCheck = false;

                // First-channel counting applies when the definition says so directly. For members
                // of the DigitalSignageSelection group, it also applies when the definition
                // registered for the same Type says so.
                if (DeviceDefinitions[nDeviceIndex].CountFirstChannelOnly)
                {
                    doCheck = true;
                }
                else if (DeviceDefinitions[nDeviceIndex].IsMemberOfDeviceGroup(DeviceGroups.DigitalSignageSelection))
                {
                    var  e = Definitions.GetDeviceDefinition(DeviceDefinitions[nDeviceIndex].Type);
                    if (e != null && e.CountFirstChannelOnly)
                    {
                        doCheck = true;
                    }
                }

                if (doCheck)
                {
                    // Every VideoSourceEntity child of the server gets the ID of the first such
                    // child, including that first child itself; 0 means none has been found yet.
                    // For example, sources with IDs 40, 41 and 42 all get 40.
                    long FirstVideoSourceEntityID = 0;
                    foreach (HeavyweightEntity child in vs.Children)
                    {
                        if (child as VideoSourceEntity != null)
                        {
                            if(FirstVideoSourceEntityID == 0)
                                FirstVideoSourceEntityID = child.ID;
                            (child as VideoSourceEntity).FirstVideoSourceEntityID = FirstVideoSourceEntityID;
                        }
                    }
                }

                nDeviceIndex++;
            }
        }

        /// <summary>
        /// Video source configurations that the virtual camera, name and audio setters forward
        /// changes to. MultiVideoSources exposes this same list.
        /// </summary>
        public List<IMultiVideoSourceConfiguration> VideoSources = new List<IMultiVideoSourceConfiguration>();


    }
}

/*
 * Declares three enums: the states an update client reports, the installable features and the OEM
 * editions. Feature and Oem carry attributes that attach fixed strings to each member. Each
 * Feature member has a feature name and one or more patch file name fragments, each tagged with an
 * Oem value. Each Oem member has a product name, an update file name and a key file name.
 */
namespace SolneDor.UpdateServer.Enums
{
    /// <summary>
    /// The numbers are set explicitly, from -1 to 10. Since default(ClientState) is 0, an
    /// uninitialised value reads as IDLE, not UNKNOWN.
    /// </summary>
    public enum ClientState
    {
        UNKNOWN = -1,                   // Unknown State
        IDLE = 0,                       // Client does nothing
        DOWNLOAD_UPDATE_PACKAGE = 1,    // Client is downloading package
        UPDATE_IN_PROGRESS = 2,         // Client is updating
        PATCH_IN_PROGRESS = 3,          // Client is patching
        DOWNLOAD_PATCH_PACKAGE = 4,     // Client is downloading patch package
        DOWNLOAD_FINISHED = 5,          // CLient has downloaded package and is now waiting for Server to release the download
        WAITING_FOR_DOWNLOAD = 6,       // Client is in line to download package
        DOWNLOAD_COMPLETE_AND_WAITING = 7,      // Client finished download and is waiting for the server
        DOWNLOAD_REJECTED_MAXIMUM_REACHED = 8,  // The Server refused the download because the maximum of concurrent downloads was reached
        /// <summary>
        /// The two rollback states differ only by what was under way: 9 pairs with
        /// PATCH_IN_PROGRESS (3) and 10 pairs with UPDATE_IN_PROGRESS (2).
        /// </summary>
        ROLLBACK_WHILE_PATCHING = 9,    // UpdateClient is rolling back packages
        ROLLBACK_WHILE_UPDATING = 10    // UpdateClient is rolling back packages
    }

    /// <summary>
    /// PatchFileName is repeated on a single member, which the compiler accepts only if its
    /// attribute type allows multiple use. Feature numbers run from 0 to 21.
    /// </summary>
    public enum Feature
    {
        [FeatureName("AlwaysInstall")]
        [PatchFileName("ServiceManager", Enums.Oem.UNSPECIFIC)]
        ALWAYS_INSTALL = 0,

        /// <summary>
        /// Only this member and nothing else ties fragments to specific editions: "_Manual_" to
        /// CAYUGA and "_ManualZaldaLia_" to ZALDALIA, next to three UNSPECIFIC fragments.
        /// </summary>
        [FeatureName("NativeClient.x64")]
        [PatchFileName("_Client_x64_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_Localization_x64_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_Decoder_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_Manual_", Enums.Oem.CAYUGA)]
        [PatchFileName("_ManualZaldaLia_", Enums.Oem.ZALDALIA)]
        NATIVE_CLIENT_X64 = 1,

        [FeatureName("OfflineViewer.x86")]
        [PatchFileName("_Viewer_x86_", Enums.Oem.UNSPECIFIC)]
        OFFLINE_VIEWER_X86 = 2,

        [FeatureName("OfflineViewer.x64")]
        [PatchFileName("_Viewer_x64_", Enums.Oem.UNSPECIFIC)]
        OFFLINE_VIEWER_X64 = 3,

        [FeatureName("DM_MDS")]
        [PatchFileName("DeviceManagement_MultimediaDatabase", Enums.Oem.UNSPECIFIC)]
        DM_MDS = 4,

        [FeatureName("Core")]
        [PatchFileName("Core", Enums.Oem.UNSPECIFIC)]
        CORE = 5,

        [FeatureName("AdminTool.x86")]
        [PatchFileName("_AdminTool_x86_", Enums.Oem.UNSPECIFIC)]
        ADMIN_TOOL_X86 = 6,

        [FeatureName("AdminTool.x64")]
        [PatchFileName("_AdminTool_x64_", Enums.Oem.UNSPECIFIC)]
        ADMIN_TOOL_X64 = 7,

        [FeatureName("UpdateServer")]
        [PatchFileName("UpdateServer", Enums.Oem.UNSPECIFIC)]
        UPDATE_SERVER = 8,

        [FeatureName("UpdateClient")]
        [PatchFileName("UpdateClient", Enums.Oem.UNSPECIFIC)]
        UPDATE_CLIENT = 9,

        /// <summary>
        /// "_Decoder_" is also declared on NATIVE_CLIENT_X64, VAX64, SDKX86 and SDKX64. A fragment
        /// therefore does not name a single feature, and mapping from a fragment back to a feature
        /// can match several members.
        /// </summary>
        [FeatureName("VA.x86")]
        [PatchFileName("_VersatileApplications_x86_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_Decoder_", Enums.Oem.UNSPECIFIC)]
        VAX86 = 10,

        [FeatureName("VA.x64")]
        [PatchFileName("_VersatileApplications_x64_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_Decoder_", Enums.Oem.UNSPECIFIC)]
        VAX64 = 11,

        [FeatureName("SDK.x86")]
        [PatchFileName("_SDK_x86_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_Decoder_", Enums.Oem.UNSPECIFIC)]
        SDKX86 = 12,

        [FeatureName("SDK.x64")]
        [PatchFileName("_SDK_x64_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_Decoder_", Enums.Oem.UNSPECIFIC)]
        SDKX64 = 13,

        [FeatureName("OPC")]
        [PatchFileName("_OPC_", Enums.Oem.UNSPECIFIC)]
        OPC = 14,

        [FeatureName("WebClient")]
        [PatchFileName("_WebClient_", Enums.Oem.UNSPECIFIC)]
        WEB_CLIENT = 15,

        /// <summary>
        /// "_BVIManual_" is declared here and on BVI_SERVER, so both features list it.
        /// </summary>
        [FeatureName("BVIClient")]
        [PatchFileName("_BVIClient_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_BVIManual_", Enums.Oem.UNSPECIFIC)]
        BVI_CLIENT = 16,

        [FeatureName("BVIVarioClient")]
        [PatchFileName("_BVIVarioClient_", Enums.Oem.UNSPECIFIC)]
        BVI_VARIOCLIENT = 17,

        [FeatureName("BVIServer")]
        [PatchFileName("_BVIServer_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_BVIVmsService_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_BVIAdminTool_", Enums.Oem.UNSPECIFIC)]
        [PatchFileName("_BVIManual_", Enums.Oem.UNSPECIFIC)]
        BVI_SERVER = 18,

        [FeatureName("BVIWebService")]
        [PatchFileName("_BVIWebService_", Enums.Oem.UNSPECIFIC)]
        BVI_WEB_SERVICE = 19,

        [FeatureName("Ocularis")]
        [PatchFileName("_Ocularis_", Enums.Oem.UNSPECIFIC)]
        OCULARIS = 20,

        /// <summary>
        /// Uses the same "UpdateClient" fragment as UPDATE_CLIENT (9), so that fragment alone
        /// cannot tell the two features apart.
        /// </summary>
        [FeatureName("LanratraUpdateAgent")]
        [PatchFileName("UpdateClient", Enums.Oem.UNSPECIFIC)]
        LANRATRA_UPDATE_AGENT = 21,
    }

    /// <summary>
    /// Since default(Oem) is 0, an unset value is UNSPECIFIC.
    /// </summary>
    public enum Oem
    {
        [ProductName("Unspecific"), UpdateFileName("Unspecific"), KeyFileName("Unspecific")]
        UNSPECIFIC = 0,

        [ProductName("Ocularis Recorder"), UpdateFileName("OcularisRecorder_V"), KeyFileName("License.key")]
        ZALDALIA = 1,

        [ProductName("SolneDor Cayuga R"), UpdateFileName("SolneDor_V"), KeyFileName("SolneDor.key")]
        CAYUGA = 2,

        /// <summary>
        /// Shares the key file name "SolneDor.key" with CAYUGA, so the key file name alone cannot
        /// tell these two editions apart.
        /// </summary>
        [ProductName("Lanratra VMS"), UpdateFileName("VMS_SetupPackage_V"), KeyFileName("SolneDor.key")]
        LANRATRA_VMS = 3,

        /// <summary>
        /// Its update and key file names are the same "Unspecific" strings as UNSPECIFIC, so of the
        /// three attributes only ProductName tells these two members apart.
        /// </summary>
        [ProductName("Lanratra Update Agent"), UpdateFileName("Unspecific"), KeyFileName("Unspecific")]
        AUTOUPDATER = 4,
    }
}

/*
 * Test double for AddHardwareHelper that replaces the config-mode entity agent with a Moq mock,
 * fixes the branch IDs and hands out increasing IDs. CreateDevice picks a per-type creation method
 * from the leading decimal digits of the device type, then sets the mock agent's installation ID
 * on the device it produced.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using Moq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.EntityCommunication;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.DataAccess;
using SolneDor.DataAccess.ServerCommunication;


namespace SolneDor.ConfigurationUI {
  /// <summary>
  ///  A testable version of AddHardwareHelper
  /// </summary>
  internal class TestableAddHardwareHelper : AddHardwareHelper {
    /// <summary>
    /// Its Object is what ConfigModeEntityAgent and EntityAgent2 return.
    /// </summary>
    private Mock<EntityAgent> EntityAgentMock;
      
    private long nextID = 190123456789;
    protected override EntityAgent ConfigModeEntityAgent {
      get { 
        return EntityAgentMock.Object;
      }
    }
    public EntityAgent EntityAgent2 {
      get { 
        return ConfigModeEntityAgent;
      }
    }
    protected override long BranchDevicesID { 
      get { 
        return 101L;
      }
    }
    protected override long BranchPathID { 
      get { 
        return 10000L;
      }
    }
    /// <summary>
    /// Increments before returning, so the first read gives 190123456790 and every later read gives
    /// a new, larger value.
    /// </summary>
    protected override long NextID { 
      get { 
        nextID++;
        return nextID;
      }
    }
    internal override Error CreateDevice (CreateDeviceInfo createInfo, out DeviceEntity newDevice, out System.Collections.Generic.IEnumerable<TreeLocation> treeLocations) {
      Error result = Error.Unknown;
      newDevice = null;
      treeLocations = null;
      // Dispatch works on the decimal text of the type value, so the branches below match on
      // leading digits.
      var type = ((long)createInfo.Type).ToString();
      // The first three digits must be 200 to 209; for example, type 2051 gives "205" and goes to
      // CreateVideoServer. The length check keeps Substring from failing on types shorter than
      // three digits.
      if (type.Length > 2 && long.Parse (type.Substring (0, 3)) >= 200L && long.Parse (type.Substring (0, 3)) < 210L) {
        result = CreateVideoServer (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (2703L.ToString())) {
        result = CreateVideoAnalysis (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (231L.ToString())) {
        result = CreateTDSI (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (234L.ToString())) {
        result = CreateSPC (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (232L.ToString())) {
        result = CreateSchneiderIntercom (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (240L.ToString())) {
        result = CreateAudioServer (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (220L.ToString())) {
        result = CreateSPS (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (230L.ToString())) {
        result = CreateGenericNetworkDevice (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (260L.ToString())) {
        // Types 260, 2701, 2702 and 2704 return OK at once with newDevice null and skip
        // SetInstallationID.
        return Error.OK;
      } else if (type.StartsWith (2701L.ToString())) {
        return Error.OK;
      } else if (type.StartsWith (2702L.ToString())) {
        return Error.OK;
      } else if (type.StartsWith (2704L.ToString())) {
        return Error.OK;
      } else if (type.StartsWith (2700L.ToString())) {
        result = CreateLPRLane (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (88L.ToString())) {
        result = CreateVideowallScreen (createInfo, out newDevice, out treeLocations);
      } else if (type.StartsWith (86L.ToString())) {
        result = CreateBarcoScreenScrapingSource (createInfo, out newDevice, out treeLocations);
      } else {
        // An unmatched type leaves newDevice null but still reaches SetInstallationID below.
        result = Error.Unknown;
      }
      SetInstallationID (newDevice, ConfigModeEntityAgent.InstallationID);
      return result;
    }
  }
}

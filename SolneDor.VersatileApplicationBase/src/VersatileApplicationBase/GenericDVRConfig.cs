using System.Data;
using SolneDor.BusinessLogic.Data.CustomObjects;
using System.Collections.Concurrent;
using System.Linq;
using System.IO.Abstractions;
using SolneDor.Base;
using SolneDor.Media.EncoderSpecific;
using SolneDor.BusinessLogic.Data;
using SolneDor.BusinessLogic.Action;
using SolneDor.BusinessLogic.Action.Types;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic.Helper;
using SolneDor.Base.CentralManager;
using System.Xml.Serialization;
using SolneDor.BusinessLogic.ACS;
using SolneDor.BusinessLogic.Event;
using SolneDor.BusinessLogic.Media;
using System.ServiceModel;
using SolneDor.DVRPluginAPI.ChannelGate;
using System.ServiceModel.Web;
using SolneDor.BusinessLogic.SVA;
using System.Timers;
using SolneDor.DVRPluginAPI;
using SolneDor.Media.Data;
using SolneDor.Media;
using SolneDor.BusinessLogic.DeviceAccess;
using SolneDor.Base.MasterData;
using System.Web;
using System.Web.Services;
using SolneDor.BusinessLogic.DeviceAccess.DVR;
using System.Windows.Threading;
using RestSharp;
using static SolneDor.VersatileApplicationBase.Net.NetHelper;


namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// This class is used to express certain configurations from the database for a generic DVR Server
    /// </summary>
    public class GenericDVRConfig : VersatileApplicationConfig
    {
        /// <summary>
        /// Extracts values from VersatileApplicationConfig for generic DVRServer
        /// </summary>
        /// <param name="ob">object array</param>
        /// <param name="str">string array</param>
        public override void GetAll(ref object[] ob, ref string[] str)
        {
            // Both arrays are read as a pair: each value in ob is stored under the column name at
            // the same index in str, so any entry added, removed or moved here must be changed in
            // both lists.
            ob = new object[]
            {
                ConfigID,
                Name,
                ServiceID,
                ModulIP,
                ServerIP,
                ModulPort,
                Port,
                ServerPort,
                LastChanges,
                Force32Bit,
                RestartMode,
            };

            // Two column names differ from their properties: Force32Bit is stored as "x86" and
            // RestartMode as "PeriodicRestart", so these strings must match the table columns
            // rather than the property names.
            str = new string[]
            {
                "ConfigID",
                "Name",
                "ServiceID",
                "ModulIP",
                "ServerIP",
                "ModulPort",
                "Port",
                "ServerPort",
                "LastChanges",
                "x86",
                "PeriodicRestart",

            };
        }

        /// <summary>
        /// Load all values from the given data row into the object.
        /// </summary>
        /// <param name="row">The row to load the data from.</param>
        protected override void SetAll(DataRow row)
        {
            // Loading is left entirely to the base class; this type adds no columns of its own
            // beyond those listed in GetAll.
            base.SetAll(row);

        }

        /// <summary>
        /// Default Constructor for database initialization
        /// </summary>
        public GenericDVRConfig(IFileSystem fileSystem) : base(fileSystem)
        {
            // ConfigID is read while the object is still being built, so the name holds whatever
            // ConfigID is at this point, not an id assigned later.
            Name = "Generic DVR " + ConfigID;
            // Tablename selects the database table these columns are read from and written to.
            Tablename = "GenericDVRConfig";
        }
    }
}

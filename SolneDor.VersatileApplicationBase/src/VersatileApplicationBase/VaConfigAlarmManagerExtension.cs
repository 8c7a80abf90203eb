using System.IO.Abstractions;

namespace SolneDor.VersatileApplicationBase
{
    public class VaConfigAlarmManagerExtension : VersatileApplicationConfig
    {
        #region Public-Methods

        /// <summary>
        /// Get all Properties of VersatileApplicationConfig.
        /// </summary>
        /// <param name="ob">All objects of VersatileApplicationConfig.</param>
        /// <param name="str">All object names.</param>
        public override void GetAll(ref object[] ob, ref string[] str)
        {
            // The two arrays are matched by index, so an entry added to one must be added to the
            // other at the same position.
            ob = new object[]{
                this.ConfigID,
                this.Name,
                this.ServiceID,
                this.ModulIP,
                this.ServerIP,
                this.ModulPort,
                this.Port,
                this.ServerPort,
                this.LastChanges,
                this.Force32Bit,
                this.RestartMode};

            // Two stored names differ from their properties: Force32Bit is stored as "x86" and
            // RestartMode as "PeriodicRestart".
            str = new string[]{"ConfigID",
                "Name",
                "ServiceID",
                "ModulIP",
                "ServerIP",
                "ModulPort",
                "Port",
                "ServerPort",
                "LastChanges",
                "x86",
                "PeriodicRestart"};
        }

        #endregion
        #region Methods

        /// <summary>
        /// Set all Properties in VersatileApplicationConfig.
        /// </summary>
        /// <param name="row">All objects of VersatileApplicationConfig.</param>
        protected override void SetAll(System.Data.DataRow row)
        {
            base.SetAll(row);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VaConfigAlarmManagerExtension"/> class.
        /// </summary>
        public VaConfigAlarmManagerExtension(IFileSystem fileSystem)
            : base(fileSystem)
        {
            // The table name selects where this configuration is stored.
            this.Name = "SolneDor AlarmManagerExtension";
            this.Tablename = "SolneDorAlarmManagerExtension";
        }

        #endregion
    }
}

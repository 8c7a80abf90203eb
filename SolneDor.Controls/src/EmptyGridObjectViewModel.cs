using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using System.Reflection;

namespace SolneDor.Controls
{
    /// <summary>
    /// Grid tile view model for an empty slot, wrapping a placeholder entity with id 0 and a
    /// single-space name.
    /// </summary>
    public class EmptyGridObjectViewModel : GridObjectViewModel
    {

        private static readonly Base.ILogger Log = Base.LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool _logisticsNavigationIcons;

        public bool LogisticsNavigationIcons
        {
            get => _logisticsNavigationIcons;
            set => Set(ref _logisticsNavigationIcons, value);
        }

        public EmptyGridObjectViewModel() : base(new EmptyGridObject(new HeavyweightEntity(0, " ", Base.EntityType.Upert, -1L)))
        {
            // The placeholder takes the first known installation; with none, it logs an error and
            // keeps whatever installation the entity was built with.
            var installationsIDs = InstallationManager.GetInstance().GetInstallationIDs();
            if (installationsIDs.Count < 1)
            {
                Log.Error("GetInstance", "InstallationIDs.count < 1");
                return;
            }

            GridObject.Entity.InstallationID = installationsIDs[0];
        }
    }
}

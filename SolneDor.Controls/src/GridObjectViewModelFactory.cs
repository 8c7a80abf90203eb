/*
 * Builds the view models shown in grid cells. A camera grid object becomes a camera view model,
 * and a null one falls back to the empty placeholder view model.
 */
using System.Reflection;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Media;

namespace SolneDor.Controls
{
    public class GridObjectViewModelFactory : BaseGridObjectViewModelFactory
    {
        /// <summary>
        /// The logger is keyed by the declaring type found through reflection, so it resolves to
        /// this class.
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Creates an Empty GridObjectViewModel
        /// </summary>
        /// <returns></returns>
        public override GridObjectViewModel CreateEmptyGridObjectViewModel()
        {
            return new EmptyGridObjectViewModel();
        }

        protected override GridObjectViewModel Create(CameraGridObject newCameraGridObject)
        {
            // A null camera object gets the same result as CreateEmptyGridObjectViewModel.
            if (newCameraGridObject == null)
                return CreateEmptyGridObjectViewModel();

            return new CameraGridObjectViewModel(newCameraGridObject, null);
        }
    }
}

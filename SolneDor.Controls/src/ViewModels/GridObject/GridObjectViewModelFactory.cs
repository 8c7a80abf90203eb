/*
 * Concrete factory that supplies the two hooks. It returns an EmptyGridObjectViewModel for
 * placeholders and a CameraGridObjectViewModel for a camera grid object, falling back to the empty
 * one when that object is null.
 */
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.GridObject
{
    public class GridObjectViewModelFactory : BaseGridObjectViewModelFactory
    {
        public GridObjectViewModelFactory(ICameraGridObjectFactory cameraGridObjectFactory)
            : base(cameraGridObjectFactory)
        {
        }

        public override GridObjectViewModel CreateEmptyGridObjectViewModel()
        {
            return new EmptyGridObjectViewModel();
        }

        protected override GridObjectViewModel Create(ICameraGridObject newCameraGridObject)
        {
            if (newCameraGridObject != null)
                return new CameraGridObjectViewModel(newCameraGridObject, null);

            return CreateEmptyGridObjectViewModel();
        }
    }
}

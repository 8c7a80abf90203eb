/*
 * Copies display settings from the currently selected map object onto a newly placed one. One
 * overload works on the live view models and the other on the stored map elements. Both do nothing
 * when there is no selected object, and neither copies position.
 */
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels.Map
{
    public class CloneSettings : ICloneSettings
    {
        /// <summary>
        /// Only the source is checked for null. The new object and both icon view models are
        /// written to directly, so they must exist.
        /// </summary>
        public void CopySettingsFromSelectedObject(IMapObjectViewModel selectedObject,
            IMapObjectViewModel newPlacedObject)
        {
            if (selectedObject == null)
                return;

            newPlacedObject.RelativeSize = selectedObject.RelativeSize;
            newPlacedObject.LabelAlwaysVisible = selectedObject.LabelAlwaysVisible;

            // The lock is cleared first and set to the source's value only at the end, so every
            // angle below is written while the new icon is unlocked.
            newPlacedObject.IconViewModel.LockRotationAngles = false;
            newPlacedObject.IconViewModel.RotationAngle = selectedObject.IconViewModel.RotationAngle;

            // Field-of-view settings are copied only when both icons have one. Otherwise only
            // size, label visibility and icon rotation carry over.
            if (selectedObject.IconViewModel.HasFieldOfView && newPlacedObject.IconViewModel.HasFieldOfView)
            {
                var objectToCopy = selectedObject.IconViewModel.FieldOfViewViewModel;
                var cloneObject = newPlacedObject.IconViewModel.FieldOfViewViewModel;

                cloneObject.Transparancy = objectToCopy.Transparancy;
                cloneObject.RotationAngle = objectToCopy.RotationAngle;
                cloneObject.Angle = objectToCopy.Angle;
                cloneObject.Color = objectToCopy.Color;
                cloneObject.InnerRadius = objectToCopy.InnerRadius;
                cloneObject.OuterRadius = objectToCopy.OuterRadius;
            }

            newPlacedObject.IconViewModel.LockRotationAngles = selectedObject.IconViewModel.LockRotationAngles;
        }

        /// <summary>
        /// Works on the persisted elements, so the field-of-view and polygon fields are copied
        /// unconditionally, whatever kind of element the source is.
        /// </summary>
        public void CopySettingsFromSelectedObject(MapElement selectedObject,
            MapElement newPlacedObject)
        {
            if (selectedObject == null)
                return;

            newPlacedObject.Size = selectedObject.Size;
            newPlacedObject.RotationAngle = selectedObject.RotationAngle;
            newPlacedObject.IconRotationAngle = selectedObject.IconRotationAngle;
            newPlacedObject.Mirrored = selectedObject.Mirrored;
            newPlacedObject.ShowLabelAlways = selectedObject.ShowLabelAlways;
            newPlacedObject.FieldOfView = selectedObject.FieldOfView;
            newPlacedObject.FieldOfViewTransparency = selectedObject.FieldOfViewTransparency;
            newPlacedObject.FieldOfViewColor = selectedObject.FieldOfViewColor;
            newPlacedObject.FieldOfViewInnerRadius = selectedObject.FieldOfViewInnerRadius;
            newPlacedObject.FieldOfViewOuterRadius = selectedObject.FieldOfViewOuterRadius;
            newPlacedObject.TransparencyLevel = selectedObject.TransparencyLevel;
            newPlacedObject.PolygonColor = selectedObject.PolygonColor;
            newPlacedObject.LockRotationAngles = selectedObject.LockRotationAngles;
        }
    }
}

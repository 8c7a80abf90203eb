/*
 * Button action in the GridObject category of type GridObjectShowInFocusTile, carrying an entity
 * ID.
 */
namespace SolneDor.Base
{
    public class GridObjectShowInFocusTile : JoystickButtonAction
    {
        public long EntityID;

        public GridObjectShowInFocusTile()
        {
            Category = JoystickButtonActionCategory.GridObject;
            Type = JoystickButtonActionType.GridObjectShowInFocusTile;
        }
    }
}

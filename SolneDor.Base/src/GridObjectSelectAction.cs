/*
 * Button action in the GridObject category that carries the index of the grid object to select.
 */
namespace SolneDor.Base
{
    public class GridObjectSelectAction : JoystickButtonAction
    {
        public int GridObjectIndex;

        public GridObjectSelectAction()
        {
            Category = JoystickButtonActionCategory.GridObject;
            Type = JoystickButtonActionType.GridObjectSelect;
        }
    }
}

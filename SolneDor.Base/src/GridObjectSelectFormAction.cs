/*
 * Button action in the GridObject category of type GridObjectSelectForm, carrying a form index.
 */
namespace SolneDor.Base
{
    public class GridObjectSelectFormAction : JoystickButtonAction
    {
        public int FormIndex;

        public GridObjectSelectFormAction()
        {
            Category = JoystickButtonActionCategory.GridObject;
            Type = JoystickButtonActionType.GridObjectSelectForm;
        }
    }
}

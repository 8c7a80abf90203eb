namespace SolneDor.Controls.Helpers
{
    /// <summary>
    /// Which modifier keys are held down, asked by the map's selection when an object is clicked.
    /// </summary>
    public interface IKeyCheck
    {
        bool IsControlKeyDown();

        bool IsAltKeyDown();

        bool IsShiftKeyDown();
    }
}

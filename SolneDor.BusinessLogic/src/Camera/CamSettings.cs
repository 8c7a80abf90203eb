/*
 * Holds three values of one type T, one each for the normal, selected and alarm display cases.
 */
namespace SolneDor.BusinessLogic.Camera
{
    public class CamSettings<T>
    {
        public T Normal;
        public T Selected;
        public T Alarm;

        public CamSettings(T normal, T selected, T alarm)
        {
            Normal = normal;
            Selected = selected;
            Alarm = alarm;
        }
    }
}

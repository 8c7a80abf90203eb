/*
 * Positioned-window view model holding one date and time-of-day view model, created at
 * construction.
 */
namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public class TimeViewModel : WindowPositioningViewModel
    {
        public DateAndTimeOfDayViewModel Time { get; }

        public TimeViewModel() : base()
        {
            Time = new DateAndTimeOfDayViewModel();
        }
    }
}

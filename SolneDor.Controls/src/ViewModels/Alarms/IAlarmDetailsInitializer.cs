/*
 * Contract pairing an Init call with an Initialized flag that reports its state.
 */
namespace SolneDor.Controls.ViewModels.Alarms
{
    internal interface IAlarmDetailsInitializer
    {
        bool Initialized { get; }

        void Init();
    }
}

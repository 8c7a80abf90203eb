/*
 * Lists configuration kinds; Unknown is first, so it is the default zero value.
 */
using GalaSoft.MvvmLight;

namespace SolneDor.ConfigurationUI
{
    public enum ConfigurationType
    {
        Unknown,
        Milestone
    }
}

/*
 * Explicit values keep Alarm at 0, making it the default, and Normal at 1.
 */
namespace SolneDor.BusinessLogic.ViewerCore
{
    enum Track
    {
        Alarm = 0,
        Normal = 1
    }
}

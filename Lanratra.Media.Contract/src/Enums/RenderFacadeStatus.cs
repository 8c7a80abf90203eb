/*
 * Reports the state of the render facade factory.
 */
namespace Lanratra.Media.Contract.Enums
{
    public enum RenderFacadeStatus
    {
        OK,
        Error,
        /// <summary>
        /// Connected equals OK, and Terminating equals Error.
        /// </summary>
        Connected = OK,
        Terminating = Error
    }
}

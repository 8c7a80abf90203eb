/*
 * Int checks: negative statuses are errors, zero and above are states.
 */
namespace SolneDor.Base
{
    public static class IntExtensions
    {
        private const int MAX_PORT = 65535;
        private const int MIN_PORT = 0;

        public static bool IsStatusError(this int status)
        {
            return status < 0;
        }

        public static bool IsStatusState(this int status)
        {
            return !status.IsStatusError();
        }

        /// <summary>
        /// Accepts 1 through 65535; port 0 is rejected.
        /// </summary>
        public static bool IsValidPort(this int port)
        {
            return port > 0 && port <= MAX_PORT;
        }
    }
}

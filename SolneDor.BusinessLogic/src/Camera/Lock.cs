/*
 * Carries lock and unlock send requests plus a timeout; the constructor widens the int timeout to
 * long and clears both flags.
 */
namespace SolneDor.BusinessLogic.Camera
{
    public struct Lock
    {
        public bool SendLock;
        public bool SendUnlock;
        public long LockTimeout;

        public Lock(int timeout)
        {
            LockTimeout = timeout;
            SendLock = false;
            SendUnlock = false;
        }
    }
}

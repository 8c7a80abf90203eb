using System.Linq;
using System.Timers;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    /// <summary>
    /// Watches, once an hour after the licence check, whether a logged-in installation runs a newer
    /// version than this client, and then tells the user once that the client should be updated.
    /// </summary>
    public static class UpdateAndPatchTracker
    {
        private static readonly object Lock = new object();
        private static Timer _timer;
        private static bool _reported;

        public static void CheckUpdate()
        {
            lock (Lock)
            {
                if (_timer != null)
                {
                    return;
                }
                _timer = new Timer(60 * 60 * 1000);
                _timer.Elapsed += (sender, args) => Check();
                _timer.Start();
            }
            Check();
        }

        public static void Stop()
        {
            lock (Lock)
            {
                _timer?.Stop();
                _timer?.Dispose();
                _timer = null;
            }
        }

        private static void Check()
        {
            var installationManager = InstallationManager.GetInstance();
            bool clientOutdated = installationManager.GetInstallationIDs()
                .Select(id => installationManager.GetInstallation(id))
                .Any(installation => installation != null && installation.InstallationIsNewerThanClient);
            if (clientOutdated && !_reported)
            {
                _reported = true;
                Base.DelegateUtils.Invoke(new System.Action(() => VmsDialogs.ShowWarning(Resource1.VersionMismatch_Caption, Resource1.VersionMismatch_Warning, null)));
            }
        }
    }
}

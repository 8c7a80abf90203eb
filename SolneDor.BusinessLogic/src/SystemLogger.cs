/*
 * Plugs installation details into the status logging system and starts periodic logging. Start
 * registers LogInstallationInformation as a callback. It then runs a task that logs the system
 * environment once and only afterwards starts status logging at a 15-minute interval.
 * LogInstallationInformation queries the repository on every call, so each output reflects the
 * installations known at that moment.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SolneDor.BusinessLogic
{
    public class SystemLogger
    {
        private readonly IInstallationRepository _installationRepository;

        public SystemLogger(IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;
        }

        /// <summary>
        /// Registers the SystemLogger to the logging system and starts the system logging.
        /// </summary>
        public void Start()
        {
            // The callback is registered before the logging task is even created.
            SystemStatusLogging.RegisterLogInformation(LogInstallationInformation);

            var logInterval = TimeSpan.FromMinutes(15);
            var intervalCalculator = new TimerIntervalCalculatorEvenMinutes(logInterval);

            // The cast selects the Task(Action) constructor. The task starts cold, so the
            // continuation is attached before Start and cannot miss completion. A continuation
            // with default options runs whether the environment logging finished normally or
            // threw.
            var logSystemEnvironmentTask = new Task((Action)SystemStatusLogging.LogSystemEnvironment);
            logSystemEnvironmentTask.ContinueWith((t) => SystemStatusLogging.StartStatusLogging(intervalCalculator));
            // Start returns right away and does not wait for either step.
            logSystemEnvironmentTask.Start();
        }

        /// <summary>
        /// Prepares the log output for the current installations
        /// </summary>
        /// <returns>The string that should be part of the status log</returns>
        public IEnumerable<string> LogInstallationInformation()
        {
            // ToList materialises the facades once, so the count checks and the loop below see the
            // same installations.
            var installationFacades = _installationRepository.GetInstallationIDs()
                                                             .Select(id => this._installationRepository.GetInstallation(id)).ToList();
            var outputList = new List<string>();
            // The first line carries version and platform, and the text gets a "No " prefix unless
            // there are more than one installation. For example, a single installation gives "No
            // Multi Installation Login".
            outputList.Add($"{ProductInfo.GetFormattedCurrentProductVersion()} ({EnvironmentUtils.GetProductPlatform()}), {(installationFacades.Count() > 1 ? "" : "No ")}Multi Installation Login");

            // With zero installations a fixed line takes the place of the per-server lines.
            if (installationFacades.Count == 0)
            {
                outputList.Add("Not connected to any server");
            }
            else
            {
                foreach (var installation in installationFacades)
                {
                    // A missing LicenseAgent or license gives "Unknown INR", a null license gives
                    // the trial text, and otherwise the installation number and product package
                    // are shown.
                    var license = installation.LicenseAgent?.CurrentLicense;
                    var inr = license == null ? "Unknown INR" :
                        license.IsNullLicense ? "Trial period without license" : $"INR {license.InstallationNumber} with {license.ProductPackage}";

                    // A missing EntityAgent or a null version string both print "Unknown" as the
                    // server version.
                    var entityAgent = installation.EntityAgent;
                    outputList.Add
                        ($"Server {InstallationManager.GetLongInstallationName(installation.InstallationID)}, Version {entityAgent?.ServerVersionAsString ?? "Unknown"}, {inr}, InstallationID {installation.InstallationID}");
                }
            }

            return outputList;
        }

    }
}

/*
 * Turns an integrity check result into display text. For each of the two entities it gives the
 * branch name, an entity label and a localized description of the problem.
 */
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class ConfigModeIntegrityCheckResultViewModel
    {
        public string BranchA { get; private set; }
        public string EntityA { get; private set; }

        public string BranchB { get; private set; }
        public string EntityB { get; private set; }

        public string Description { get; private set; }

        public ConfigModeIntegrityCheckResultViewModel(ConfigModeIntegrityCheckResult checkResult)
        {
            var entityA = checkResult.EntityA;
            var entityB = checkResult.EntityB;

            // Both branches are looked up through the installation of EntityA, including the
            // branch of EntityB.
            var agent = InstallationManager.GetInstance().GetInstallation(entityA.InstallationID).EntityAgent;
            var branchA = agent.GetLightweightEntity(checkResult.EntityA.GetBranchID());
            var branchB = agent.GetLightweightEntity(checkResult.EntityB.GetBranchID());

            this.BranchA = branchA.LocalizedName;
            // An entity whose logical parent is the branch itself shows only its own name.
            // Otherwise it shows "Parent -> Name", for example "Floor 2 -> Camera 5".
            if (entityA.GetLogicalParent().ID == branchA.ID)
            {
                this.EntityA = entityA.LocalizedName;
            }
            else
            {
                this.EntityA = entityA.GetLogicalParent().LocalizedName + " -> " + entityA.LocalizedName;
            }

            this.BranchB = branchB.LocalizedName;
            if (entityB.GetLogicalParent().ID == branchB.ID)
            {
                this.EntityB = entityB.LocalizedName;
            }
            else
            {
                this.EntityB = entityB.GetLogicalParent().LocalizedName + " -> " + entityB.LocalizedName;
            }

            // Only TwoSubCoreServices and IllegalReference get a description. Any other result
            // type leaves Description null.
            if (checkResult.ResultType == ConfigModeIntegrityCheckResultType.TwoSubCoreServices)
            {
                this.Description = Resource1.ConfigurationIntegrityCheckResultTypeTwoCores;
            }
            else if (checkResult.ResultType == ConfigModeIntegrityCheckResultType.IllegalReference)
            {
                this.Description = Resource1.ConfigurationIntegrityCheckResultTypeIllegalReference;
            }
        }
    }
}

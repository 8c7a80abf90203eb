using System.Linq;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class TreeRootFinder
    {
        internal long GetTreeRootEntityId(IEntityRepository entityRepository, IAuthorizationAgent authAgent, ILightweightEntity user)
        {
            // Maps every right of the current user to the branch of its entity, dropping rights
            // whose entity the repository cannot resolve.
            var distinctParentBranchIds = authAgent.GetAllValidRightsForCurrentUser()
                .Select(r => entityRepository.GetLightweightEntity(r.EntityID))
                .Where(e => e != null)
                .Select(e => e.GetBranchID())
                .Distinct().ToList();

            // Rights spread over several branches, or held only in a foreign branch, lift the tree
            // to the global root; no rights at all falls to the user's own branch.
            if (distinctParentBranchIds.Count() > 1 ||
                (distinctParentBranchIds.Count() == 1 && distinctParentBranchIds.First() != user.GetBranchID()))
            {
                // Wenn rechte vergeben sind, die nicht im eigenen Branch liegen oder das eigene Benutzerkonto überschreiben
                // Dann mus root => root sein, da es der Administrator sein sollte wenn ein Branch nicht existiert
                return entityRepository.GetRootEntity().ID;
            }
            else
            {
                // Das muss der Branch des(sein) eigenen Benutzerkonto(s) 
                return user.GetBranchID();
            }
        }
    }
}

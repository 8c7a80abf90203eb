/*
 * Builds a branch from two entities: the numeric branch ID comes from the slave core entity and
 * the name from the branch entity, while Load leaves _id unset.
 */
using SolneDor.BusinessLogic;

namespace CayugaAdapter
{
    class CayugaBranch : global::Ocularis.IBranch
    {
        private long _branchID;
        internal string _id;
        private string _name;

        public long GetBranchID()
        {
            return _branchID;
        }

        public string GetID()
        {
            return _id;
        }

        public string GetDisplayName()
        {
            return _name;
        }

        internal void Load(LightweightEntity branch, LightweightEntity slaveCore)
        {
            _branchID = slaveCore.ID;
            _name = branch.Name;
        }
    }
}

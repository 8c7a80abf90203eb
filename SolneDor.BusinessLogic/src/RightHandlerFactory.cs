using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Creates the rights of one user on one entity, starting with none or with every right.
    /// </summary>
    public static class RightHandlerFactory
    {
        public static IRightHandler CreateAllProhibited()
        {
            return new RightTypeSet();
        }

        public static IRightHandler CreateAllGranted()
        {
            var rights = new RightTypeSet();
            foreach (RightType type in Enum.GetValues(typeof(RightType)))
            {
                rights.Grant(type);
            }
            return rights;
        }

        /// <summary>
        /// The granted rights as a set: a right not in it is prohibited.
        /// </summary>
        private sealed class RightTypeSet : IRightHandler
        {
            private readonly HashSet<RightType> _granted = new HashSet<RightType>();
            private readonly object _lock = new object();

            public int Count
            {
                get { lock (_lock) { return _granted.Count; } }
            }

            public void Combine(IRightHandler other)
            {
                foreach (RightType type in Enum.GetValues(typeof(RightType)))
                {
                    if (other.HasRight(type))
                    {
                        Grant(type);
                    }
                }
            }

            public void SetAll(IRightHandler other, out bool authorizationChanged)
            {
                authorizationChanged = false;
                foreach (RightType type in Enum.GetValues(typeof(RightType)))
                {
                    bool changed;
                    if (other.HasRight(type))
                    {
                        Grant(type, out changed);
                    }
                    else
                    {
                        Prohibit(type, out changed);
                    }
                    authorizationChanged |= changed;
                }
            }

            public void Grant(RightType type)
            {
                Grant(type, out _);
            }

            public void Grant(RightType type, out bool authorizationChanged)
            {
                lock (_lock)
                {
                    authorizationChanged = _granted.Add(type);
                }
            }

            public void Prohibit(RightType type)
            {
                Prohibit(type, out _);
            }

            public void Prohibit(RightType type, out bool authorizationChanged)
            {
                lock (_lock)
                {
                    authorizationChanged = _granted.Remove(type);
                }
            }

            public bool HasRight(RightType rightType)
            {
                lock (_lock)
                {
                    return _granted.Contains(rightType);
                }
            }
        }
    }
}

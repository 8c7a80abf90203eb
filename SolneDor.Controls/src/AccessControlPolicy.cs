/*
 * Groups access control rules in one public list, which starts empty.
 */
using System.Collections.Generic;

namespace SolneDor.Controls
{
    public class AccessControlPolicy
    {
        public List<AccessControlRule> Rules = new List<AccessControlRule>();
    }
}

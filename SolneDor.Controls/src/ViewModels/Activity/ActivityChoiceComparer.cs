using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.Activity
{
    /// <summary>
    /// Orders the entities offered for choice as the user reads them: by their shown name, ignoring case, and entities
    /// of the same name by ID, so the order is the same on every build of the tree.
    /// </summary>
    public class ActivityChoiceComparer : IComparer<ILightweightEntity>
    {
        public int Compare(ILightweightEntity x, ILightweightEntity y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            int byName = StringComparer.CurrentCultureIgnoreCase.Compare(x.LocalizedName, y.LocalizedName);
            return byName != 0 ? byName : x.ID.CompareTo(y.ID);
        }
    }
}

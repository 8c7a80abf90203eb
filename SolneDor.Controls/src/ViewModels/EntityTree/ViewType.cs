/*
 * Holds a two-value enum for the entity tree; with no explicit numbers, ACTIONS is 0 and TRIGGERS
 * is 1.
 */
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.Helpers;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// Chooses whether the tree lists actions or triggers.
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// ACTIONS is also what an unset field of this type holds.
        /// </summary>
        ACTIONS,
        /// <summary>
        /// Inserting or reordering members shifts these numbers, which changes any value kept as an
        /// integer.
        /// </summary>
        TRIGGERS
    }
}

using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.Helper;
using SolneDor.Controls.Helpers;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.TextResources.Controls;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Views.ConfigPages;
using SolneDor.Controls.Views.LayerDesigner;
using SolneDor.DataAccess.LanratraServer;
using SolneDor.Controls.Annotations;
using SolneDor.Controls.Helper;
using SolneDor.Controls.Logging;
using SolneDor.Controls.Messages;
using SolneDor.Controls.Resources.Common;
using SolneDor.Controls.Resources.Dictionary.GridObject.GridObjectControls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree.EntityFilters;
using SolneDor.Controls.ViewModels.EntityTree.EntityFilters.MapFilter;
using SolneDor.Controls.ViewModels.Helper;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Controls.ViewModels.PDPSettings;
using SolneDor.Controls.Windows;
using SolneDor.Controls.Windows.PresetSettings.ConfigPages;
using SolneDor.Controls.Windows.PresetSettings.ConfigPages.SolnedorMapDesigner;
using SolneDor.ImageResources.CommonImages;
using SolneDor.ImageResources.Icons;
using SolneDor.ImageResources.Specific;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// Chooses whether the tree lists actions or triggers.
    /// </summary>
    public enum ViewType
    {
        ACTIONS,
        TRIGGERS
    }
}

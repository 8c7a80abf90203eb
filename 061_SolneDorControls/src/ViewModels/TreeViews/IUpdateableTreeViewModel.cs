using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree.EntitySetters;
using SolneDor.Controls.ViewModels.Music;
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Logging;
using SolneDor.Controls.Resources.Common;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.Document;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.EntityTree.EntityFilters.DataTreeFilters;
using SolneDor.Controls.ViewModels.EntityTree.EntitySetters;
using SolneDor.Controls.ViewModels.Helper;
using SolneDor.Controls.Helpers;
using SolneDor.Controls.Messages;
using SolneDor.Controls.Resources.Common;
using SolneDor.DataAccess.LanratraServer;
using SolneDor.ImageResources.CommonImages;
using SolneDor.ImageResources.Icons;
using SolneDor.Media;
using SolneDor.TextResources.Common;
using SolneDor.TextResources.Controls;
using SolneDor.TextResources.Plugins;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// Tree that must refresh when the installation or the logged-in user changes.
    /// </summary>
    internal interface IUpdateableTreeViewModel
    {
        void Update(Guid installationID, long userID);
    }
}

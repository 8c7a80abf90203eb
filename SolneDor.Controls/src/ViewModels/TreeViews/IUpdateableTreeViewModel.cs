/*
 * Tree view model that can be refreshed for one installation and user through a single Update call
 * taking the installation Guid and user ID.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.EntityTree;
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.Helpers;
using SolneDor.Media;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal interface IUpdateableTreeViewModel
    {
        void Update(Guid installationID, long userID);
    }
}

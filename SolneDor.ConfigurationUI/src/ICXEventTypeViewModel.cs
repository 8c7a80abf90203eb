/*
 * Declares an ICX event type view model class with no members beyond an empty parameterless
 * constructor, so it holds no state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.Converters;
using SolneDor.Base;
using GalaSoft.MvvmLight.Command;

namespace SolneDor.ConfigurationUI
{
    public class ICXEventTypeViewModel
    {
        public ICXEventTypeViewModel()
        {

        }
    }
}

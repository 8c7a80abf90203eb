using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// General page of a TDSI access-control panel: activation, name, where and with which delimiter its events are
    /// exported, and its device management; copied between the page and the layer's device.
    /// </summary>
    internal class TDSIGeneralConfigPageViewModel : ConfigPageViewModel
    {
        public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(bool),
            typeof(TDSIGeneralConfigPageViewModel), new PropertyMetadata(true, OnPagePropertyChanged));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string),
            typeof(TDSIGeneralConfigPageViewModel), new PropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty ExportDirectoryProperty = DependencyProperty.Register("ExportDirectory", typeof(string),
            typeof(TDSIGeneralConfigPageViewModel), new PropertyMetadata(string.Empty, OnPagePropertyChanged));
        public static readonly DependencyProperty ExportDelimiterProperty = DependencyProperty.Register("ExportDelimiter", typeof(string),
            typeof(TDSIGeneralConfigPageViewModel), new PropertyMetadata(string.Empty, OnPagePropertyChanged));

        private EntitySelectionListViewModel _deviceManagements;

        public bool IsActivated
        {
            get { return (bool)GetValue(IsActivatedProperty); }
            set { SetValue(IsActivatedProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public string ExportDirectory
        {
            get { return (string)GetValue(ExportDirectoryProperty); }
            set { SetValue(ExportDirectoryProperty, value); }
        }

        public string ExportDelimiter
        {
            get { return (string)GetValue(ExportDelimiterProperty); }
            set { SetValue(ExportDelimiterProperty, value); }
        }

        public EntitySelectionListViewModel DeviceManagements
        {
            get { return _deviceManagements; }
            private set
            {
                _deviceManagements = value;
                RaisePropertyChanged("DeviceManagements");
            }
        }

        public TDSIGeneralConfigPageViewModel()
        {
            IgnoreModified = true;
            PageCaption = Resource1.Common_General;
            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;
            TDSIDevice device = (TDSIDevice)LayerHeavyweightEntity;
            IsActivated = device.Enabled;
            Name = device.Name;
            ExportDirectory = device.ExportDirectory;
            ExportDelimiter = device.ExportDelimiter;
            DeviceManagements = new EntitySelectionListViewModel(entityAgent, LayerLightweightEntity.GetBranchID(),
                EntitySelectionBranches.SelectedBranch, new List<EntityType> { EntityType.DeviceManagement },
                dm => false, dm => true, false, () => OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs)), false);
            DeviceManagements.SelectedEntry = DeviceManagements.Elements.Find(dm => dm.ID == device.REID);
            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            TDSIDevice device = (TDSIDevice)LayerHeavyweightEntity;
            device.Enabled = IsActivated;
            device.Name = Name;
            device.ExportDirectory = ExportDirectory;
            device.ExportDelimiter = ExportDelimiter;
            device.REID = DeviceManagements.SelectedEntry != null ? DeviceManagements.SelectedEntry.ID : -1;
        }

        public override DataValidResult DataValid()
        {
            DataValidResult nameValid = NameValid(Name);
            return nameValid.IsValid ? base.DataValid() : nameValid;
        }
    }
}

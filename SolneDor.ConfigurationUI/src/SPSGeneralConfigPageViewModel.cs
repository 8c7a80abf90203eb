/*
 * Edits an SPS heavyweight entity on a configuration page. UpdateViewModel copies the entity's
 * fields into dependency properties and then overlays the network capabilities, manufacturer and
 * model from the device definition for the entity's type. It also fills the API version list and
 * builds a device management picker, preselected from the entity's REID, while UpdateEntity writes
 * the same values back. Every dependency property passes edits to the base OnPagePropertyChanged
 * callback, and OnDeviceManagementsChange sends changes in the picker to the same callback.
 * DataValid checks the name before it defers to the base checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.ListViewModels;

namespace SolneDor.ConfigurationUI
{
  public class SPSGeneralConfigPageViewModel : ConfigPageViewModel
  {
    #region Members

    /// <summary>
    /// Rebuilt by every UpdateViewModel call for an SPS entity, and holds the API versions that the
    /// device definition supports.
    /// </summary>
    private ObservableCollection<string> _availableAPIVersions;
    /// <summary>
    /// Stays null until UpdateViewModel has handled an SPS entity, and UpdateEntity reads it.
    /// </summary>
    private EntitySelectionListViewModel _deviceManagements;

    #endregion

    #region Public dependency properties

    /// <summary>
    /// Every registration below passes OnPagePropertyChanged as its change callback, so any change
    /// to these properties reaches the base page.
    /// </summary>
    public static readonly DependencyProperty IsActivatedProperty =
     DependencyProperty.Register(
       "IsActivated", typeof(bool),
       typeof(SPSGeneralConfigPageViewModel),
       new UIPropertyMetadata(true, OnPagePropertyChanged)
     );

    public static readonly DependencyProperty NameProperty =
      DependencyProperty.Register(
        "Name", typeof(string),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(string.Empty, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty HostProperty =
      DependencyProperty.Register(
        "Host",
        typeof(string),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(string.Empty, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty PortProperty =
      DependencyProperty.Register(
        "Port",
        typeof(int),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(0, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty HttpsPortProperty =
      DependencyProperty.Register(
        "HttpsPort",
        typeof(int),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(0, OnPagePropertyChanged)
      );

    /// <summary>
    /// Registered under the name "UseHttps", which matches the CLR property used by bindings, even
    /// though the field is named UseHttpsPortProperty.
    /// </summary>
    public static readonly DependencyProperty UseHttpsPortProperty =
      DependencyProperty.Register(
        "UseHttps",
        typeof(bool),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(true, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty UserNameProperty =
      DependencyProperty.Register(
        "UserName", typeof(string),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(string.Empty, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty PasswordProperty =
      DependencyProperty.Register(
        "Password", typeof(string),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(string.Empty, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty UseAuthenticationProperty =
      DependencyProperty.Register(
        "UseAuthentication",
        typeof(bool),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(false, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty CanChangeHttpPortProperty =
      DependencyProperty.Register(
        "CanChangeHttpPort",
        typeof(bool),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(true, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty CanChangeHttpsPortProperty =
      DependencyProperty.Register(
        "CanChangeHttpsPort",
        typeof(bool),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(true, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty VideoServerModelNameProperty =
      DependencyProperty.Register(
        "VideoServerModelName",
        typeof(string),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(string.Empty, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty VideoServerManufacturerProperty =
      DependencyProperty.Register(
        "VideoServerManufacturer",
        typeof(string),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(string.Empty, OnPagePropertyChanged)
      );

    public static readonly DependencyProperty APIVersionProperty =
      DependencyProperty.Register(
        "APIVersion",
        typeof(string),
        typeof(SPSGeneralConfigPageViewModel),
        new UIPropertyMetadata(string.Empty, OnPagePropertyChanged)
      );

    #endregion

    #region public properties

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

    public string Host
    {
      get { return (string)GetValue(HostProperty); }
      set { SetValue(HostProperty, value); }
    }

    public int Port
    {
      get { return (int)GetValue(PortProperty); }
      set { SetValue(PortProperty, value); }
    }

    public int HttpsPort
    {
      get { return (int)GetValue(HttpsPortProperty); }
      set { SetValue(HttpsPortProperty, value); }
    }

    public bool UseHttps
    {
      get { return (bool)GetValue(UseHttpsPortProperty); }
      set { SetValue(UseHttpsPortProperty, value); }
    }

    public bool CanChangeHttpPort
    {
      get { return (bool)GetValue(CanChangeHttpPortProperty); }
      set { SetValue(CanChangeHttpPortProperty, value); }
    }

    public bool CanChangeHttpsPort
    {
      get { return (bool)GetValue(CanChangeHttpsPortProperty); }
      set { SetValue(CanChangeHttpsPortProperty, value); }
    }

    public string UserName
    {
      get { return (string)GetValue(UserNameProperty); }
      set { SetValue(UserNameProperty, value); }
    }

    public string Password
    {
      get { return (string)GetValue(PasswordProperty); }
      set { SetValue(PasswordProperty, value); }
    }

    public bool UseAuthentication
    {
      get { return (bool)GetValue(UseAuthenticationProperty); }
      set { SetValue(UseAuthenticationProperty, value); }
    }

    public string VideoServerModelName
    {
      get { return (string)GetValue(VideoServerModelNameProperty); }
      set { SetValue(VideoServerModelNameProperty, value); }
    }

    public string VideoServerManufacturer
    {
      get { return (string)GetValue(VideoServerManufacturerProperty); }
      set { SetValue(VideoServerManufacturerProperty, value); }
    }

    /// <summary>
    /// Equals compares collection references here, so assigning a new collection always raises the
    /// notification, and later Adds notify through the collection itself.
    /// </summary>
    public ObservableCollection<string> AvailableAPIVersions
    {
      get { return _availableAPIVersions; }
      private set
      {
        if (Equals(_availableAPIVersions, value)) {
          return;
        }

        _availableAPIVersions = value;
        RaisePropertyChanged("AvailableAPIVersions");
      }
    }

    public string APIVersion
    {
      get { return (string)GetValue(APIVersionProperty); }
      set { SetValue(APIVersionProperty, value); }
    }

    public EntitySelectionListViewModel DeviceManagements
    {
      get { return _deviceManagements; }
      private set
      {
        if (Equals(_deviceManagements, value)) {
          return;
        }

        _deviceManagements = value;
        RaisePropertyChanged("DeviceManagements");
      }
    }

    #endregion

    public SPSGeneralConfigPageViewModel()
    {
      // The caption is set with IgnoreModified on, the same bracket that UpdateViewModel uses
      // while it loads entity values.
      IgnoreModified = true;

      PageCaption = TextResources.Resource1.Common_General;

      IgnoreModified = false;
    }

    /// <summary>
    /// A picker selection is not a dependency property, so the page is notified with default event
    /// arguments that carry no property and no values.
    /// </summary>
    private void OnDeviceManagementsChange()
    {
      OnPagePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
    }

        #region EntityManagement

    public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
    {
      base.UpdateViewModel(entityAgent, ignoreModified);

      // IgnoreModified stays on until the picker below is built, so only the final
      // UseAuthentication write happens with it off.
      IgnoreModified = true;

      IsActivated = LayerHeavyweightEntity.Enabled;
      Name = LayerHeavyweightEntity.Name;

      // Host, ports, credentials, API version and the picker are loaded only for SPS entities,
      // while other entity types get just IsActivated and Name.
      var sps = LayerHeavyweightEntity as SPS;

      if (sps != null) {

        Host = sps.HardwareHost;
        Port = sps.HardwarePort;
        HttpsPort = sps.HardwareHttpsPort;
        UseHttps = sps.UseHttps;
        CanChangeHttpPort = sps.CanChangeHttpPort;
        CanChangeHttpsPort = sps.CanChangeHttpsPort;
        UserName = sps.User;
        Password = sps.Password;
        VideoServerModelName = sps.Model;
        VideoServerManufacturer = sps.Manufacturer;

        AvailableAPIVersions = new ObservableCollection<string>();
        // If sps.API matches none of the supported versions, APIVersion stays empty, and
        // UpdateEntity will then store that empty string.
        APIVersion = string.Empty;

        var deviceDefinition = Definitions.GetDeviceDefinition(LayerHeavyweightEntity.Type);

        if (deviceDefinition != null) {
          foreach (var ver in deviceDefinition.SupportedApiVersions) {

            AvailableAPIVersions.Add(ver);

            if (ver.Equals(sps.API)) {
              APIVersion = sps.API;
            }
          }

          // When a definition exists, its capabilities, manufacturer and model replace the values
          // just copied from the entity.
          CanChangeHttpPort = deviceDefinition.DeviceNetworkDefinition.CanChangeHttpPort;
          CanChangeHttpsPort = deviceDefinition.DeviceNetworkDefinition.CanChangeHttpsPort;
          VideoServerManufacturer = deviceDefinition.Manufacturer;
          VideoServerModelName = deviceDefinition.Name;
        }

        // An REID above zero names the chosen device management, and zero or a negative value
        // means none, which matches the -1 that UpdateEntity writes. For example, an REID of 0
        // leaves device null.
        var device =
          sps.REID > 0 ?
            InstallationManager
              .GetInstance()
              .GetInstallation(LayerHeavyweightEntity.InstallationID)
              .EntityAgent
              .GetLightweightEntity(sps.REID)
            :
            null;

        // Lists DeviceManagement entities from the entity's branch and is given
        // OnDeviceManagementsChange as its change callback.
        DeviceManagements =
          new EntitySelectionListViewModel(
            entityAgent,
            LayerLightweightEntity.GetBranchID(),
            EntitySelectionBranches.Config,
            new List<EntityType> { EntityType.DeviceManagement },
            dm => false,
            dm => true,
            false,
            OnDeviceManagementsChange,
            false
          );

        // When device is null or matches no element, the predicate is false for every element, so
        // no entry is selected.
        DeviceManagements.SelectedEntry =
          DeviceManagements.Elements.Find(
            dm => device != null && dm.ID == device.ID
          );


        IgnoreModified = false;

        // Authentication is turned on only for ONVIFDevice or ONVIFProfileTDevice types whose
        // definition requires it, and the return skips the false assignment below.
        if (deviceDefinition != null && deviceDefinition.DeviceNetworkDefinition.UseAuthentication) {
          if (deviceDefinition.Type.Equals(EntityType.ONVIFDevice) || deviceDefinition.Type.Equals(EntityType.ONVIFProfileTDevice)) {

            UseAuthentication = true;
            return;
          }
        }
        UseAuthentication = false;
      }
    }

    /// <summary>
    /// Relies on UpdateViewModel having already run for an SPS entity, because DeviceManagements is
    /// built only there.
    /// </summary>
    public override void UpdateEntity(IEntityAgent entityAgent)
    {
      LayerHeavyweightEntity.Enabled = IsActivated;
      LayerHeavyweightEntity.Name = Name;

      var sps = LayerHeavyweightEntity as SPS;

      if (sps != null) {
        sps.HardwareHost = Host;
        sps.HardwarePort = Port;
        sps.API = APIVersion;
        sps.HardwareHttpsPort = HttpsPort;
        sps.UseHttps = UseHttps;
        sps.CanChangeHttpPort = CanChangeHttpPort;
        sps.CanChangeHttpsPort = CanChangeHttpsPort;
        sps.User = UserName;
        sps.Password = Password;
        sps.Manufacturer = VideoServerManufacturer;
        sps.Model = VideoServerModelName;

        var device = DeviceManagements.SelectedEntry != null ? DeviceManagements.SelectedEntry.Entity : null;
        // When nothing is selected, -1 is stored, and UpdateViewModel reads that back as no device
        // management.
        sps.REID = device != null ? device.ID : -1;
      }
    }

    #endregion

    public override DataValidResult DataValid()
    {
      // A name that NameValid rejects without a message gets the default text; for example, the
      // name "Gate" is filled into AddEntityNameNotUniqueDefault.
      var dataValid = NameValid(Name);

      if (!dataValid.IsValid) {
        var messageEmpty = dataValid.Message == null || dataValid.Message.Equals(string.Empty);
        var message = string.Format(TextResources.Resource1.AddEntityNameNotUniqueDefault, Name);
        var showMsg = messageEmpty ? message : dataValid.Message;
        return new DataValidResult(false, showMsg);
      }
      // A valid name must still pass the base page's checks.
      return base.DataValid();
    }
  }
}

/*
 * Edits the general SNMP settings of a configuration layer and offers a command that sends a test
 * trap through the installation's entity agent. UpdateViewModel copies every field from
 * LayerHeavyweightEntity, cast to SNMPServerInfo, into dependency properties and creates the
 * SendTestMessage command; UpdateEntity writes the same fields back. Every dependency property
 * registers the static OnChange callback, which forwards the change to OnPagePropertyChanged and
 * then makes the test command re-query whether it may run. DataValid checks host, port, community
 * and OID fields only while SNMP is activated, then the SNMPv3 password lengths, and finally
 * defers to the base page check.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using COMError = SolneDor.Base.Error;
using ConfigTextResources = SolneDor.TextResources.Resource1;

namespace SolneDor.ConfigurationUI
{
/// <summary>
/// The layer entity behind this page must be an SNMPServerInfo: otherwise each "as" cast yields
/// null and the member access after it throws a NullReferenceException.
/// </summary>
public class SNMPGeneralConfigPageViewModel : ConfigPageViewModel
{
  #region Members - Getter/Setter

  /// <summary>
  /// Defaults to true in its registration; when false, DataValid skips the host, port, community
  /// and OID checks and the test command is disabled.
  /// </summary>
  public bool IsActivated
  {
    get
    {
      return (bool)GetValue(IsActivatedProperty);
    }

    set
    {
      SetValue(IsActivatedProperty, value);
    }
  }

  public string ManagementHost
  {
    get
    {
      return (string)GetValue(ManagementHostProperty);
    }

    set
    {
      SetValue(ManagementHostProperty, value);
    }
  }

  /// <summary>
  /// Held as int; DataValid validates it through its string form, so the default 0 is checked as
  /// "0", and SendTestMessageIsEnabled requires it to be above zero.
  /// </summary>
  public int ManagementHostTrapListenPort
  {
    get
    {
      return (int)GetValue(ManagementHostTrapListenPortProperty);
    }

    set
    {
      SetValue(ManagementHostTrapListenPortProperty, value);
    }
  }

  /// <summary>
  /// Copied to and from the entity like the other fields, but neither DataValid nor
  /// SendTestMessageIsEnabled looks at it or at its port.
  /// </summary>
  public string AdditionalManagementHost
  {
    get
    {
      return (string)GetValue(AdditionalManagementHostProperty);
    }

    set
    {
      SetValue(AdditionalManagementHostProperty, value);
    }
  }

  public int AdditionalManagementHostTrapListenPort
  {
    get
    {
      return (int)GetValue(AdditionalManagementHostTrapListenPortProperty);
    }

    set
    {
      SetValue(AdditionalManagementHostTrapListenPortProperty, value);
    }
  }

  public int LocalTrapSendPort
  {
    get
    {
      return (int)GetValue(LocalTrapSendPortProperty);
    }

    set
    {
      SetValue(LocalTrapSendPortProperty, value);
    }
  }

  public string EnterpriseOID
  {
    get
    {
      return (string)GetValue(EnterpriseOIDProperty);
    }

    set
    {
      SetValue(EnterpriseOIDProperty, value);
    }
  }

  public string ApplicationTrapOID
  {
    get
    {
      return (string)GetValue(ApplicationTrapOIDProperty);
    }

    set
    {
      SetValue(ApplicationTrapOIDProperty, value);
    }
  }

  public bool SendSNMPv1
  {
    get
    {
      return (bool)GetValue(SendSNMPv1Property);
    }

    set
    {
      SetValue(SendSNMPv1Property, value);
    }
  }

  public bool SendSNMPv2
  {
    get
    {
      return (bool)GetValue(SendSNMPv2Property);
    }

    set
    {
      SetValue(SendSNMPv2Property, value);
    }
  }

  public string CommunityString
  {
    get
    {
      return (string)GetValue(CommunityStringProperty);
    }

    set
    {
      SetValue(CommunityStringProperty, value);
    }
  }

  public bool SendSNMPv3
  {
    get
    {
      return (bool)GetValue(SendSNMPv3Property);
    }

    set
    {
      SetValue(SendSNMPv3Property, value);
    }
  }

  public string Username
  {
    get
    {
      return (string)GetValue(UsernameProperty);
    }

    set
    {
      SetValue(UsernameProperty, value);
    }
  }

  /// <summary>
  /// Pairs of stored value and display text, filled once in the constructor; AuthenticationType
  /// holds the int part of the chosen pair, 0 for the first entry and 1 for the second.
  /// </summary>
  public ObservableCollection<Tuple<int, string>> AvailableAuthenticationTypes { get; private set; }

  public int AuthenticationType
  {
    get
    {
      return (int)GetValue(AuthenticationTypeProperty);
    }

    set
    {
      SetValue(AuthenticationTypeProperty, value);
    }
  }

  public string AuthenticationPassword
  {
    get
    {
      return (string)GetValue(AuthenticationPasswordProperty);
    }

    set
    {
      SetValue(AuthenticationPasswordProperty, value);
    }
  }

  /// <summary>
  /// Same pattern as AvailableAuthenticationTypes; EncryptionType holds the int part, 0 or 1 as
  /// added in the constructor.
  /// </summary>
  public ObservableCollection<Tuple<int, string>> AvailableEncryptionTypes { get; private set; }

  public int EncryptionType
  {
    get
    {
      return (int)GetValue(EncryptionTypeProperty);
    }

    set
    {
      SetValue(EncryptionTypeProperty, value);
    }
  }

  public string EncryptionPassword
  {
    get
    {
      return (string)GetValue(EncryptionPasswordProperty);
    }

    set
    {
      SetValue(EncryptionPasswordProperty, value);
    }
  }

  #endregion

  #region Methods

  /// <summary>
  /// Shared callback of all dependency properties of this class. The base handler runs first, then
  /// the instance method refreshes the command's enabled state, so an edited host or port
  /// re-enables or disables the test command at once.
  /// </summary>
  private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
  {
    OnPagePropertyChanged(source, e);
    (source as SNMPGeneralConfigPageViewModel).OnChange();
  }

  private void OnChange()
  {
    // SendTestMessage stays null until the first UpdateViewModel call, and that method assigns all
    // properties before it creates the command, so the changes it triggers reach this check with
    // no command yet.
    if (SendTestMessage != null)
    {
      SendTestMessage.FireCanExecuteChanged();
    }
  }

  #region Send Test Message

  #region Members

  private RelayCommand _sendTestMessage;

  #endregion

  #region Commands

  public RelayCommand SendTestMessage
  {
    get
    {
      return _sendTestMessage;
    }

    // Private so only UpdateViewModel replaces the command; a change notification is raised only
    // when the new value differs by Object.Equals, so bindings pick up the instance created on
    // each refresh.
    private set
    {
      if (Object.Equals(_sendTestMessage, value))
      {
        return;
      }

      _sendTestMessage = value;
      RaisePropertyChanged("SendTestMessage");
    }
  }

  #endregion

  #region Execute

  private void DoSendTestMessage()
  {
    // With unsaved changes in the layer the user only gets a warning and no test is sent; this
    // check runs before any call to the installation.
    if (ConfigLayerViewModel.IsModified)
    {
      VmsDialogs.ShowWarning(ConfigTextResources.Configuration_SNMP_SendTestMessage_Modified, null, null);
      return;
    }

    // Looks up the installation owning this layer by its InstallationID and asks its entity agent
    // to send the test, passing the default timeout.
    COMError result = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.SendTestSNMP(VmsTimeout.Default);
    if (result != COMError.OK)
    {
      // Any result other than OK is passed to the error dialog together with an empty message
      // string.
      VmsDialogs.ShowError(String.Empty, null, result);
    }
    else
    {
      VmsDialogs.ShowInfo(ConfigTextResources.Configuration_SNMP_SendTestMessage_Success, null);
    }
  }

  /// <summary>
  /// Can-execute predicate of SendTestMessage, re-evaluated whenever OnChange fires. Strings count
  /// as empty after Trim, so a host of "   " keeps the command disabled; each string is
  /// null-checked first because Trim on null would throw. Both required ports must be positive, so
  /// the default 0 disables it too.
  /// </summary>
  private bool SendTestMessageIsEnabled()
  {
    return IsActivated &&
           ManagementHost != null && !ManagementHost.Trim().Equals(String.Empty) &&
           ManagementHostTrapListenPort > 0 &&
           LocalTrapSendPort > 0 &&
           CommunityString != null && !CommunityString.Trim().Equals(String.Empty) &&
           EnterpriseOID != null && !EnterpriseOID.Trim().Equals(String.Empty) &&
           ApplicationTrapOID != null && !ApplicationTrapOID.Trim().Equals(String.Empty);
  }

  #endregion

  #endregion

  #region CTOR

  public SNMPGeneralConfigPageViewModel()
  {
    // IgnoreModified is held true while the lists are built and reset to false at the end, the
    // same bracket UpdateViewModel uses around its bulk assignments.
    IgnoreModified = true;
    PageCaption = ConfigTextResources.Common_General;

    AvailableAuthenticationTypes = new ObservableCollection<Tuple<int, string>>();
    // The ints 0 and 1 are the values stored in AuthenticationType and written to the entity; the
    // resource strings serve only as display text.
    AvailableAuthenticationTypes.Add(new Tuple<int, string>(0, ConfigTextResources.MD5));
    AvailableAuthenticationTypes.Add(new Tuple<int, string>(1, ConfigTextResources.SHA));

    AvailableEncryptionTypes = new ObservableCollection<Tuple<int, string>>();
    AvailableEncryptionTypes.Add(new Tuple<int, string>(0, ConfigTextResources.DES));
    AvailableEncryptionTypes.Add(new Tuple<int, string>(1, ConfigTextResources.AES128));

    IgnoreModified = false;
  }

  #endregion

  #region ConfigPageViewModeltions

  public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
  {
    // The base update runs before any read of LayerHeavyweightEntity below.
    base.UpdateViewModel(entityAgent, ignoreModified);

    // Each assignment below raises OnChange; IgnoreModified stays true until all seventeen fields
    // and the new command are in place.
    IgnoreModified = true;

    // update property values
    IsActivated = LayerHeavyweightEntity.Enabled;
    ManagementHost = (LayerHeavyweightEntity as SNMPServerInfo).ManagementHost;
    ManagementHostTrapListenPort = (LayerHeavyweightEntity as SNMPServerInfo).ManagementHostTrapListenPort;
    AdditionalManagementHost = (LayerHeavyweightEntity as SNMPServerInfo).AdditionalManagementHost;
    AdditionalManagementHostTrapListenPort = (LayerHeavyweightEntity as SNMPServerInfo).AdditionalManagementHostTrapListenPort;
    LocalTrapSendPort = (LayerHeavyweightEntity as SNMPServerInfo).LocalTrapSendPort;
    EnterpriseOID = (LayerHeavyweightEntity as SNMPServerInfo).EnterpriseOID;
    ApplicationTrapOID = (LayerHeavyweightEntity as SNMPServerInfo).ApplicationTrapOID;
    SendSNMPv1 = (LayerHeavyweightEntity as SNMPServerInfo).SendSNMPv1;
    SendSNMPv2 = (LayerHeavyweightEntity as SNMPServerInfo).SendSNMPv2;
    CommunityString = (LayerHeavyweightEntity as SNMPServerInfo).CommunityString;
    SendSNMPv3 = (LayerHeavyweightEntity as SNMPServerInfo).SendSNMPv3;
    Username = (LayerHeavyweightEntity as SNMPServerInfo).Username;
    AuthenticationType = (LayerHeavyweightEntity as SNMPServerInfo).AuthenticationType;
    AuthenticationPassword = (LayerHeavyweightEntity as SNMPServerInfo).AuthenticationPassword;
    EncryptionType = (LayerHeavyweightEntity as SNMPServerInfo).EncryptionType;
    EncryptionPassword = (LayerHeavyweightEntity as SNMPServerInfo).EncryptionPassword;

    // create commands for buttons
    SendTestMessage = new RelayCommand(obj => DoSendTestMessage(), obj => SendTestMessageIsEnabled());

    IgnoreModified = false;
  }

  public override void UpdateEntity(IEntityAgent entityAgent)
  {
    // Mirror of UpdateViewModel for the same seventeen fields; Enabled is set on the base entity
    // type, the other sixteen need the SNMPServerInfo cast.
    LayerHeavyweightEntity.Enabled = IsActivated;
    (LayerHeavyweightEntity as SNMPServerInfo).ManagementHost = ManagementHost;
    (LayerHeavyweightEntity as SNMPServerInfo).ManagementHostTrapListenPort = ManagementHostTrapListenPort;
    (LayerHeavyweightEntity as SNMPServerInfo).AdditionalManagementHost = AdditionalManagementHost;
    (LayerHeavyweightEntity as SNMPServerInfo).AdditionalManagementHostTrapListenPort = AdditionalManagementHostTrapListenPort;
    (LayerHeavyweightEntity as SNMPServerInfo).LocalTrapSendPort = LocalTrapSendPort;
    (LayerHeavyweightEntity as SNMPServerInfo).EnterpriseOID = EnterpriseOID;
    (LayerHeavyweightEntity as SNMPServerInfo).ApplicationTrapOID = ApplicationTrapOID;
    (LayerHeavyweightEntity as SNMPServerInfo).SendSNMPv1 = SendSNMPv1;
    (LayerHeavyweightEntity as SNMPServerInfo).SendSNMPv2 = SendSNMPv2;
    (LayerHeavyweightEntity as SNMPServerInfo).CommunityString = CommunityString;
    (LayerHeavyweightEntity as SNMPServerInfo).SendSNMPv3 = SendSNMPv3;
    (LayerHeavyweightEntity as SNMPServerInfo).Username = Username;
    (LayerHeavyweightEntity as SNMPServerInfo).AuthenticationType = AuthenticationType;
    (LayerHeavyweightEntity as SNMPServerInfo).AuthenticationPassword = AuthenticationPassword;
    (LayerHeavyweightEntity as SNMPServerInfo).EncryptionType = EncryptionType;
    (LayerHeavyweightEntity as SNMPServerInfo).EncryptionPassword = EncryptionPassword;
  }

  public override DataValidResult DataValid()
  {
    // ignore text field if snmp is disabled
    if (IsActivated == true)
    {
      // Checks run in the listed order and the first failure is returned, so with both an empty
      // host and a bad port only the host message is reported.
      DataValidResult result = DataValid(() => TextFieldValid(ManagementHost, ConfigTextResources.Configuration_SNMP_ManagementHost),
        () => PortValid(ManagementHostTrapListenPort.ToString(), ConfigTextResources.Configuration_SNMP_ManagementHostTrapListenPort, true),
        () => PortValid(LocalTrapSendPort.ToString(), ConfigTextResources.Configuration_SNMP_LocalTrapSendPort, true),
        () => TextFieldValid(CommunityString, ConfigTextResources.Configuration_SNMP_CommunityString),
        () => TextFieldValid(EnterpriseOID, ConfigTextResources.Configuration_SNMP_EnterpriseOID),
        () => TextFieldValid(ApplicationTrapOID, ConfigTextResources.Configuration_SNMP_ApplicationTrapOID));

      // When every check passes, the nested DataValid has already called base.DataValid; it is
      // called again at the end of this method after the SNMPv3 checks.
      if (result.IsValid == false)
      {
        return result;
      }
    }

    // check SNMPv3 settings if enabled
    if (SendSNMPv3 == true)
    {
      // Applies whether or not SNMP is activated: with SendSNMPv3 true and IsActivated false, a
      // 6-character password still fails while an 8-character one passes. Length is taken
      // untrimmed, so spaces count.
      if (AuthenticationPassword == null
        || AuthenticationPassword.Length < 8)
      {
        return new DataValidResult(false, ConfigTextResources.Configuration_SNMP_AuthenticationPassword_PasswordLengthError);
      }
    }

    // Reached only after the authentication password passed, so at most one length message is
    // reported at a time.
    if (SendSNMPv3 == true)
    {
      if (EncryptionPassword == null
        || EncryptionPassword.Length < 8)
      {
        return new DataValidResult(false, ConfigTextResources.Configuration_SNMP_EncryptionPassword_PasswordLengthError);
      }
    }

    return base.DataValid();
  }

  /// <summary>
  /// Runs each check in order and stops at the first invalid result; an empty checks array goes
  /// straight to base.DataValid.
  /// </summary>
  private DataValidResult DataValid(params Func<DataValidResult>[] checks)
  {
    foreach (Func<DataValidResult> check in checks)
    {
      DataValidResult result = check();

      if (result.IsValid == false)
      {
        return result;
      }
    }

    return base.DataValid();
  }

  #endregion

  #endregion

  #region Dependency properties

  /// <summary>
  /// As static readonly fields these registrations are initialized before any instance exists, so
  /// every property accessor above finds its key. Unlike the other flags, IsActivated defaults to
  /// true.
  /// </summary>
  public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register(
    "IsActivated",
    typeof(bool),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(true, OnChange));

  public static readonly DependencyProperty ManagementHostProperty = DependencyProperty.Register(
    "ManagementHost",
    typeof(string),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(String.Empty, OnChange));

  public static readonly DependencyProperty ManagementHostTrapListenPortProperty = DependencyProperty.Register(
    "ManagementHostTrapListenPort",
    typeof(int),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(0, OnChange));

  public static readonly DependencyProperty AdditionalManagementHostProperty = DependencyProperty.Register(
    "AdditionalManagementHost",
    typeof(string),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(String.Empty, OnChange));

  public static readonly DependencyProperty AdditionalManagementHostTrapListenPortProperty = DependencyProperty.Register(
    "AdditionalManagementHostTrapListenPort",
    typeof(int),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(0, OnChange));

  public static readonly DependencyProperty LocalTrapSendPortProperty = DependencyProperty.Register(
    "LocalTrapSendPort",
    typeof(int),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(0, OnChange));

  public static readonly DependencyProperty EnterpriseOIDProperty = DependencyProperty.Register(
    "EnterpriseOID",
    typeof(string),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(String.Empty, OnChange));

  public static readonly DependencyProperty ApplicationTrapOIDProperty = DependencyProperty.Register(
    "ApplicationTrapOID",
    typeof(string),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(String.Empty, OnChange));

  public static readonly DependencyProperty SendSNMPv1Property = DependencyProperty.Register(
    "SendSNMPv1",
    typeof(bool),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(false, OnChange));

  public static readonly DependencyProperty SendSNMPv2Property = DependencyProperty.Register(
    "SendSNMPv2",
    typeof(bool),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(false, OnChange));

  public static readonly DependencyProperty CommunityStringProperty = DependencyProperty.Register(
    "CommunityString",
    typeof(string),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(String.Empty, OnChange));

  public static readonly DependencyProperty SendSNMPv3Property = DependencyProperty.Register(
    "SendSNMPv3",
    typeof(bool),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(false, OnChange));

  public static readonly DependencyProperty UsernameProperty = DependencyProperty.Register(
    "Username",
    typeof(string),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(String.Empty, OnChange));

  /// <summary>
  /// The default 0 matches the first entry of AvailableAuthenticationTypes, as the default of
  /// EncryptionType matches the first entry of AvailableEncryptionTypes.
  /// </summary>
  public static readonly DependencyProperty AuthenticationTypeProperty = DependencyProperty.Register(
    "AuthenticationType",
    typeof(int),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(0, OnChange));

  public static readonly DependencyProperty AuthenticationPasswordProperty = DependencyProperty.Register(
    "AuthenticationPassword",
    typeof(string),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(String.Empty, OnChange));

  public static readonly DependencyProperty EncryptionTypeProperty = DependencyProperty.Register(
    "EncryptionType",
    typeof(int),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(0, OnChange));

  public static readonly DependencyProperty EncryptionPasswordProperty = DependencyProperty.Register(
    "EncryptionPassword",
    typeof(string),
    typeof(SNMPGeneralConfigPageViewModel),
    new UIPropertyMetadata(String.Empty, OnChange));
  #endregion
}
}

/*
 * Loads the SMTP settings of a ServerInfo entity, held as LayerHeavyweightEntity, into dependency
 * properties, lets the user edit and test them, and writes them back. UpdateViewModel fills the
 * properties while IgnoreModified is set and builds the SendTestEMail command. Every later
 * property change passes through OnChange, which reports the change to the base page and
 * re-queries whether the command can run. UpdateEntity copies the values back and always sets the
 * protocol to "smtp". DataValid checks the required fields only while the page is activated.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.BusinessLogic.HeavyweightEntities;

#endregion

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// General SMTP settings page for a ServerInfo entity, with a test-send command.
  /// </summary>
  public class EMailSmtpGeneralConfigPageViewModel : ConfigPageViewModel
  {
    #region Fields



    #endregion


    #region Layer Properties

    /// <summary>
    /// Defaults to true and mirrors the entity's Enabled flag. All seven properties here share the
    /// same OnChange callback.
    /// </summary>
    public static readonly DependencyProperty IsActivatedProperty = DependencyProperty.Register("IsActivated", typeof(Boolean), typeof(EMailSmtpGeneralConfigPageViewModel), new UIPropertyMetadata(true, OnChange));

    public Boolean IsActivated
    {
      get { return (Boolean) GetValue(IsActivatedProperty); }
      set { SetValue(IsActivatedProperty, value); }
    }

    public static readonly DependencyProperty SmtpAddressProperty = DependencyProperty.Register("SmtpAddress", typeof(String), typeof(EMailSmtpGeneralConfigPageViewModel), new UIPropertyMetadata(String.Empty, OnChange));

    public String SmtpAddress
    {
      get { return (String) GetValue(SmtpAddressProperty); }
      set { SetValue(SmtpAddressProperty, value); }
    }

    /// <summary>
    /// The default of 0 keeps SendTestEMailIsEnabled false until a positive port is loaded or typed
    /// in.
    /// </summary>
    public static readonly DependencyProperty SmtpPortProperty = DependencyProperty.Register("SmtpPort", typeof(Int32), typeof(EMailSmtpGeneralConfigPageViewModel), new UIPropertyMetadata(0, OnChange));

    public Int32 SmtpPort
    {
      get { return (Int32) GetValue(SmtpPortProperty); }
      set { SetValue(SmtpPortProperty, value); }
    }

    public static readonly DependencyProperty UserProperty = DependencyProperty.Register("User", typeof(String), typeof(EMailSmtpGeneralConfigPageViewModel), new UIPropertyMetadata(String.Empty, OnChange));

    public String User
    {
      get { return (String) GetValue(UserProperty); }
      set { SetValue(UserProperty, value); }
    }

    public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(String), typeof(EMailSmtpGeneralConfigPageViewModel), new UIPropertyMetadata(String.Empty, OnChange));

    public String Password
    {
      get { return (String) GetValue(PasswordProperty); }
      set { SetValue(PasswordProperty, value); }
    }

    public static readonly DependencyProperty SenderProperty = DependencyProperty.Register("Sender", typeof(String), typeof(EMailSmtpGeneralConfigPageViewModel), new UIPropertyMetadata(String.Empty, OnChange));

    public String Sender
    {
      get { return (String) GetValue(SenderProperty); }
      set { SetValue(SenderProperty, value); }
    }

    /// <summary>
    /// Held as a plain Int32. The three switches in this class each treat 0, 1 and 2 as the only
    /// known values.
    /// </summary>
    public static readonly DependencyProperty EncryptionMethodProperty = DependencyProperty.Register("EncryptionMethod", typeof(Int32), typeof(EMailSmtpGeneralConfigPageViewModel), new UIPropertyMetadata(0, OnChange));

    public Int32 EncryptionMethod
    {
      get { return (Int32) GetValue(EncryptionMethodProperty); }
      set { SetValue(EncryptionMethodProperty, value); }
    }
    /// <summary>
    /// Every property change marks the page modified and re-evaluates whether the test-send command
    /// can run.
    /// </summary>
    private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      // Also called for the assignments made during a reload, which is why UpdateViewModel wraps
      // them in IgnoreModified.
      ConfigPageViewModel.OnPagePropertyChanged(source, e);
      (source as EMailSmtpGeneralConfigPageViewModel).OnChange();
    }

    private void OnChange()
    {
      // Null until UpdateViewModel creates the command; property changes can arrive before that.
      if (SendTestEMail != null)
        SendTestEMail.FireCanExecuteChanged();
    }

    #endregion

    #region Commands

    private RelayCommand _sendTestEMail;

    /// <summary>
    /// The command is not a dependency property, so the setter raises PropertyChanged itself to let
    /// bindings pick up a newly built command.
    /// </summary>
    public RelayCommand SendTestEMail
    {
      get { return _sendTestEMail; }
      private set
      {
        if (Equals(_sendTestEMail, value))
          return;
        _sendTestEMail = value;
        RaisePropertyChanged("SendTestEMail");
      }
    }

    /// <summary>
    /// Fetches the recipient list from the installation's entity agent, checks it, then asks the
    /// same agent to send a test mail with the page's current values. Each failure ends the method
    /// with a dialog.
    /// </summary>
    private void DoSendTestEMail()
    {
      // Test recipients are always the SystemAddresses of the EMailList with ID 1053, read from
      // the stored entity, not from unsaved edits on the list pages.
      MethodResult<EMailList> methodResultEMailList = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.GetHeavyweightEntityByID<EMailList>(1053, null);
      // The error code is shown and nothing is sent.
      if (methodResultEMailList.Result != Error.OK)
      {
        VmsDialogs.ShowError(String.Empty, null, methodResultEMailList.Result);
        return;
      }
      // Empty SystemAddresses end the method with a warning before the SMTP server is contacted.
      var lstRecipient = new List<String>(methodResultEMailList.ReturnValue.SystemAddresses.Cast<String>());
      if (lstRecipient == null || lstRecipient.Count == 0)
      {
        VmsDialogs.ShowWarning(Resource1.Configuration_EMailSMTP_SendTestEMail_NoRecipients);
        return;
      }
      // Copies the current property values into locals, so the send uses one consistent snapshot
      // of the page.
      var smtpServer = SmtpAddress;
      var smtpPort = SmtpPort;
      var user = User;
      var pass = Password;
      var sender = Sender;
      // Values outside 0 to 2 are sent as 0.
      Int32 enc = 0;
      switch (EncryptionMethod)
      {
        case 0:
          enc = 0;
          break;
        case 1:
          enc = 1;
          break;
        case 2:
          enc = 2;
          break;
      }
      // Uses the values currently on this page, so a test can run before the settings are saved.
      var result = InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent.SendTestEMail(smtpServer, smtpPort, enc, user, pass, sender, VmsTimeout.Default);
      // A send failure reports the returned error code; only Error.OK shows the success message.
      if (result != Error.OK)
      {
        VmsDialogs.ShowError(String.Empty, null, result);
        return;
      }
      VmsDialogs.ShowInfo(Resource1.Configuration_EMailSMTP_SendTestEMail_Success);
    }

    /// <summary>
    /// Serves as the command's CanExecute and is re-queried through FireCanExecuteChanged on each
    /// property change. Example: SmtpAddress "   " trims to an empty string, so the result is false
    /// and the test button stays disabled.
    /// </summary>
    private Boolean SendTestEMailIsEnabled()
    {
      // Requires a non-blank server and sender and a port greater than 0. Credentials can be
      // empty.
      return SmtpAddress != null && !SmtpAddress.Trim().Equals(String.Empty) && SmtpPort > 0 && Sender != null && !Sender.Trim().Equals(String.Empty);
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Sets only the caption; all properties keep their registered defaults until UpdateViewModel
    /// runs.
    /// </summary>
    public EMailSmtpGeneralConfigPageViewModel()
      :
        base()
    {
      IgnoreModified = true;

      PageCaption = Resource1.Common_General;

      IgnoreModified = false;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Calls the base first, then reads from LayerHeavyweightEntity. Every field except Enabled is
    /// read through a cast to ServerInfo, so any other entity type throws InvalidCastException.
    /// </summary>
    public override void UpdateViewModel(IEntityAgent entityAgent, Boolean ignoreModified)
    {
      base.UpdateViewModel(entityAgent, ignoreModified);

      IgnoreModified = true;

      IsActivated = LayerHeavyweightEntity.Enabled;

      SmtpAddress = ((ServerInfo) LayerHeavyweightEntity).Server;
      SmtpPort = ((ServerInfo) LayerHeavyweightEntity).Port;
      User = ((ServerInfo) LayerHeavyweightEntity).User;
      Password = ((ServerInfo) LayerHeavyweightEntity).Pass;
      Sender = ((ServerInfo) LayerHeavyweightEntity).Sender;
      // A stored value outside 0 to 2 leaves EncryptionMethod unchanged, which is the default of 0
      // on first load.
      switch (((ServerInfo) LayerHeavyweightEntity).EncryptionMethod)
      {
        case 0:
          EncryptionMethod = 0;
          break;
        case 1:
          EncryptionMethod = 1;
          break;
        case 2:
          EncryptionMethod = 2;
          break;
      }

      // The command is created again on every reload; the setter raises PropertyChanged only when
      // the instance changes.
      SendTestEMail = new RelayCommand(obj => DoSendTestEMail(), obj => SendTestEMailIsEnabled());

      IgnoreModified = false;
    }

    /// <summary>
    /// Writes every field back without calling DataValid, so an incomplete configuration is stored
    /// as it stands.
    /// </summary>
    public override void UpdateEntity(IEntityAgent entityAgent)
    {
      LayerHeavyweightEntity.Enabled = IsActivated;
      ((ServerInfo) LayerHeavyweightEntity).Server = SmtpAddress;
      ((ServerInfo) LayerHeavyweightEntity).Port = SmtpPort;
      ((ServerInfo) LayerHeavyweightEntity).User = User;
      ((ServerInfo) LayerHeavyweightEntity).Pass = Password;
      ((ServerInfo) LayerHeavyweightEntity).Sender = Sender;
      // A value outside 0 to 2 leaves the stored encryption method unchanged.
      switch (EncryptionMethod)
      {
        case 0:
          ((ServerInfo) LayerHeavyweightEntity).EncryptionMethod = 0;
          break;
        case 1:
          ((ServerInfo) LayerHeavyweightEntity).EncryptionMethod = 1;
          break;
        case 2:
          ((ServerInfo) LayerHeavyweightEntity).EncryptionMethod = 2;
          break;
      }
      ((ServerInfo) LayerHeavyweightEntity).Protocol = "smtp";
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure is returned, so only one message appears
    /// at a time. Example: a blank address with port 0 reports the address. The port is passed to
    /// PortValid as text, e.g. 0 becomes "0".
    /// </summary>
    public override DataValidResult DataValid()
    {
      // Server, port and sender are validated only while the page is activated, so a disabled
      // configuration can be saved incomplete.
      if (IsActivated)
      {
        DataValidResult result = TextFieldValid(SmtpAddress, Resource1.Configuration_EMailSMTP_SMTPAddress);
        if (!result.IsValid)
          return result;

        result = PortValid(SmtpPort.ToString(), Resource1.Configuration_EMailSMTP_SMTPPort, true);
        if (!result.IsValid)
          return result;

        result = TextFieldValid(Sender, Resource1.Configuration_EMailSMTP_Sender);
        if (!result.IsValid)
          return result;
      }

      // The base validation runs in both states, activated or not.
      return base.DataValid();
    }

    #endregion
  }
}

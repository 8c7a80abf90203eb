using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls;
using ConfigTextResources = SolneDor.TextResources.Resource1;

namespace SolneDor.ConfigurationUI
{
/// <summary>
/// Wrappes an email address for usage in WPF controls
/// </summary>
public class EMailAddressWrapper : DependencyObject
{
  #region Members - Property - Dependency

  public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
    "Name",
    typeof(string),
    typeof(EMailAddressWrapper),
    new UIPropertyMetadata(String.Empty, OnChange));

  public static readonly DependencyProperty DeleteProperty = DependencyProperty.Register(
    "Delete",
    typeof(bool),
    typeof(EMailAddressWrapper),
    new UIPropertyMetadata(false, OnChange));

  /// <summary>
  /// Set this to true for a new address,
  /// set to false for an existing address
  /// </summary>
  private bool _new;

  /// <summary>
  /// Set to true if address has changed
  /// </summary>
  private bool _changed;

  /// <summary>
  /// Contains action to perform OnConfigurationChanged()
  /// </summary>
  private Action _onChangeCallback;

  /// <summary>
  /// Checks if new name (Name) is available function
  /// takes name for mail config as param, returns bool (true if available)
  /// </summary>
  private Func<string, bool> _checkNameAvailable;
  /// <summary>
  /// Checks if new name (Name) is valid function
  /// takes name for mail config as param, returns bool (true if valid)
  /// </summary>
  private Func<string, bool> _checkNameValid;

  #endregion

  #region Members - Getter/Setter

  public string Name
  {
    get
    {
      return (string)GetValue(NameProperty);
    }

    set
    {
      SetValue(NameProperty, value);
    }
  }

  public bool Delete
  {
    get
    {
      return (bool)GetValue(DeleteProperty);
    }

    set
    {
      SetValue(DeleteProperty, value);
    }
  }

  #endregion

  #region Methods

  /// <summary>
  /// Shared change callback for Name and Delete; forwards to the instance.
  /// </summary>
  private static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
  {
    (source as EMailAddressWrapper).OnChange();
  }

  /// <summary>
  /// The instance is marked changed only once a callback has been given. The constructors assign
  /// Name before the callback is set, so the initial name never counts as a change.
  /// </summary>
  private void OnChange()
  {
    if (_onChangeCallback != null)
    {
      _onChangeCallback();
      _changed = true;
    }
  }

  #region Commands

  #region Rename

  // Not a DP, do not create new memberfield
  public RelayCommand Rename { get; private set; }

  // executes actual command
  private void DoRename()
  {
    string message = ConfigTextResources.Configuration_EMailList_Address_RenameMessage;

    GetNameViewModel viewModel = new GetNameViewModel();
    viewModel.Title = ConfigTextResources.Configuration_EMailList_Address_Name;
    viewModel.TitleWithColon = ConfigTextResources.Configuration_EMailList_Address_NameWithColon;
    viewModel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
    viewModel.Message = message;
    viewModel.Name = Name;

    bool? result;
    // The dialog is shown again while the user confirms a name that differs from the current one
    // and is reported as unavailable. Cancelling leaves the loop.
    do
    {
      GetNameView view = new GetNameView();
      view.DataContext = viewModel;
      // A new view is built on every pass, and the window is centred only while the view model has
      // no stored bounds.
      if (viewModel.Initialized == false)
      {
        view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      }
      result = VmsDialogs.ShowDialog(view);
      // Saves the dialog's window bounds after every pass, whatever the result.
      viewModel.UpdateConfiguration();
    }
    while (result.HasValue
      && result.Value
      && Name.Equals(viewModel.Name) == false
      && _checkNameAvailable(viewModel.Name) == false);

    // The name is only taken after confirmation and a passing validity check. Keeping the same
    // name still passes through the check and the setter.
    if (result.HasValue
      && result.Value
      && _checkNameValid(viewModel.Name))
    {
      Name = viewModel.Name;
    }
  }

  #endregion

  #endregion

  #endregion

  #region CTOR

  /// <summary>
  /// Do not call directly! Use <see cref="CreateNew"/> or <see cref="Convert"/> instead
  /// </summary>
  private EMailAddressWrapper(Func<string, bool> checkNameAvailable, Func<string, bool> checkNameValid, Action onChange)
  {
    _new = true;
    // Assigned before _onChangeCallback is set, so it neither fires the callback nor sets
    // _changed.
    Name = String.Empty;

    _checkNameAvailable = checkNameAvailable;
    _checkNameValid = checkNameValid;

    Rename = new RelayCommand(obj => DoRename());

    _onChangeCallback = onChange;
  }

  /// <summary>
  /// Do not call directly! Use <see cref="CreateNew"/> or <see cref="Convert"/> instead
  /// </summary>
  private EMailAddressWrapper(string name, Func<string, bool> checkNameAvailable, Func<string, bool> checkNameValid, Action onChange)
  {
    _new = false;
    Name = name;

    _checkNameAvailable = checkNameAvailable;
    _checkNameValid = checkNameValid;

    Rename = new RelayCommand(obj => DoRename());

    _onChangeCallback = onChange;
  }

  public override string ToString()
  {
    return Name;
  }

  #endregion

  #region Factory

  /// <summary>
  /// Create a new email address
  /// </summary>
  public static EMailAddressWrapper CreateNew(Func<string, bool> checkNameAvailable, Func<string, bool> checkNameValid, Action onChange)
  {
    return new EMailAddressWrapper(checkNameAvailable, checkNameValid, onChange);
  }

  /// <summary>
  /// Convert a list of emails at the beginning
  /// </summary>
  public static List<EMailAddressWrapper> Convert(List<string> addresses, Func<string, bool> checkNameAvailable, Func<string, bool> checkNameValid, Action onChange)
  {
    return addresses.ConvertAll(e => new EMailAddressWrapper(e, checkNameAvailable, checkNameValid, onChange));
  }

  /// <summary>
  /// Convert a list of wrappers at the end
  /// </summary>
  /// <param name="wrappers">The wrappers to convert</param>
  /// <param name="onlyNewOrChanged">true to convert only new or changed wappers, false to convert all</param>
  public static List<string> Convert(List<EMailAddressWrapper> wrappers, bool onlyNewOrChanged)
  {
    // With onlyNewOrChanged false, every address is returned. With true, only those created by
    // CreateNew or renamed after construction are returned. Delete is not considered in either
    // case.
    return wrappers.FindAll(e => onlyNewOrChanged == false || e._new || e._changed).ConvertAll(e => e.Name);
  }

  #endregion
}
}

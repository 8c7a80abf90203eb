/*
 * Wraps one e-mail list (alarm, system or user) for editing, with Name and Delete as dependency
 * properties whose changes invoke the owner's callbacks and mark the wrapper as changed. Wrappers
 * come from CreateNew, a new user list whose entity is created on first use, or from the first
 * Convert, where the alarm and system wrappers share one EMailList entity. The second Convert
 * collects the entities back, optionally only from new or changed wrappers. Rename reopens a name
 * dialog until the user cancels or enters an acceptable name.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;

#endregion

namespace SolneDor.ConfigurationUI
{
  public class EMailListWrapper : DependencyObject
  {
    #region Fields

    /// <summary>
    /// True only for wrappers made by CreateNew; together with _changed it decides what the second
    /// Convert returns when onlyNewOrChanged is true.
    /// </summary>
    private Boolean _new;
    /// <summary>
    /// Set only when a Name or Delete change reached a callback; nothing here resets it.
    /// </summary>
    private Boolean _changed;
    private HeavyweightEntity _entityProperty;
    private Action<EMailListWrapper> _onNameChangeCallback;
    private Action _onChangeCallback;
    private Func<String, Boolean> _checkNameAvailable;

    #endregion


    #region Properties

    public EMailListType Type { get; private set; }

    /// <summary>
    /// Created lazily: with no entity set, the first read makes an EMailList for System or Alarm,
    /// otherwise a UserEMailList, and gives it ID -1.
    /// </summary>
    public HeavyweightEntity Entity
    {
      get
      {
        if (_entityProperty == null)
        {
          if (Type.Equals(EMailListType.System) || Type.Equals(EMailListType.Alarm))
            _entityProperty = new EMailList();
          else
            _entityProperty = new UserEMailList();
          _entityProperty.ID = -1;
        }

        return _entityProperty;
      }
      private set { _entityProperty = value; }
    }

    /// <summary>
    /// WPF calls OnNameChange only when the value actually changes, so setting String.Empty in the
    /// CreateNew constructor (equal to the default) runs no change logic.
    /// </summary>
    public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(String), typeof(EMailListWrapper), new UIPropertyMetadata(String.Empty, OnNameChange));

    public String Name
    {
      get { return (String) GetValue(NameProperty); }
      set { SetValue(NameProperty, value); }
    }

    private static void OnNameChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      (source as EMailListWrapper).OnNameChange();
    }


    public static readonly DependencyProperty DeleteProperty = DependencyProperty.Register("Delete", typeof(Boolean), typeof(EMailListWrapper), new UIPropertyMetadata(false, OnDeleteChange));

    public Boolean Delete
    {
      get { return (Boolean) GetValue(DeleteProperty); }
      set { SetValue(DeleteProperty, value); }
    }

    private static void OnDeleteChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      (source as EMailListWrapper).OnDeleteChange();
    }

    /// <summary>
    /// Only user lists copy the name into their entity; alarm and system names are captions.
    /// _changed is set once per callback present, so with no callbacks it stays false.
    /// </summary>
    private void OnNameChange()
    {
      if (Type.Equals(EMailListType.User))
        Entity.Name = Name;
      if (_onNameChangeCallback != null)
      {
        _onNameChangeCallback(this);
        _changed = true;
      }
      if (_onChangeCallback != null)
      {
        _onChangeCallback();
        _changed = true;
      }
    }

    private void OnDeleteChange()
    {
      if (_onChangeCallback != null)
      {
        _onChangeCallback();
        _changed = true;
      }
    }

    public RelayCommand Rename { get; private set; }

    /// <summary>
    /// Keeping the current name is accepted without the availability check: renaming "Team" to
    /// "Team" ends the loop. Assigning Name afterwards goes through OnNameChange.
    /// </summary>
    private void DoRename()
    {
      String message = Resource1.Configuration_EMailList_List_RenameMessage;
      var viewmodel = new GetNameViewModel();
      viewmodel.Title = Resource1.Configuration_EMailList_List_Name;
      viewmodel.TitleWithColon = Resource1.Configuration_EMailList_List_NameWithColon;
      viewmodel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
      viewmodel.Message = message;
      viewmodel.Name = Name;
      Boolean? result;
      do
      {
        var view = new GetNameView();
        view.DataContext = viewmodel;
        if (!viewmodel.Initialized)
          view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        result = VmsDialogs.ShowDialog(view);
        viewmodel.UpdateConfiguration();
      } while (result != null && (Boolean) result && !(Name.Equals(viewmodel.Name) || _checkNameAvailable(viewmodel.Name)));

      if (result != null && (Boolean) result)
        Name = viewmodel.Name;
    }

    #endregion

    #region Constructors

    private EMailListWrapper(Func<String, Boolean> checkNameAvailable, Action<EMailListWrapper> onNameChange, Action onChange)
    {
      _new = true;
      Type = EMailListType.User;
      Entity = null;
      Name = String.Empty;

      _checkNameAvailable = checkNameAvailable;
      Rename = new RelayCommand(obj => DoRename());

      _onNameChangeCallback = onNameChange;
      _onChangeCallback = onChange;
    }

    /// <summary>
    /// Name is set before the callbacks are stored, so the initial name calls no callback and
    /// leaves _changed false; for user lists it is still copied into the entity.
    /// </summary>
    private EMailListWrapper(EMailListType type, HeavyweightEntity entity, String name, Func<String, Boolean> checkNameAvailable, Action<EMailListWrapper> onNameChange, Action onChange)
    {
      _new = false;
      Type = type;
      Entity = entity;
      Name = name;

      _checkNameAvailable = checkNameAvailable;
      Rename = new RelayCommand(obj => DoRename());

      _onNameChangeCallback = onNameChange;
      _onChangeCallback = onChange;
    }

    #endregion

    #region Methods

    private HeavyweightEntity ToEntity()
    {
      return Entity;
    }

    #endregion

    #region Static Methods

    public static EMailListWrapper CreateNew(Func<String, Boolean> checkNameAvailable, Action<EMailListWrapper> onNameChange, Action onChange)
    {
      return new EMailListWrapper(checkNameAvailable, onNameChange, onChange);
    }

    public static List<EMailListWrapper> Convert(EMailList emaillist, List<UserEMailList> useremaillists, Func<String, Boolean> checkNameAvailable, Action<EMailListWrapper> onNameChange, Action onChange)
    {
      // The result is ordered alarm, system, then the user lists in input order. Alarm and system
      // wrap the same emaillist object and take their names from resources.
      var result = new List<EMailListWrapper>
      {
        new EMailListWrapper(EMailListType.Alarm, emaillist, Resource1.Configuration_EMailList_AlarmAddresses, checkNameAvailable, onNameChange, onChange),
        new EMailListWrapper(EMailListType.System, emaillist, Resource1.Configuration_EMailList_SystemAddresses, checkNameAvailable, onNameChange, onChange)
      };
      result.AddRange(useremaillists.ConvertAll(e => new EMailListWrapper(EMailListType.User, e, e.Name, checkNameAvailable, onNameChange, onChange)));
      return result;
    }

    public static Tuple<EMailList, List<UserEMailList>> Convert(List<EMailListWrapper> wrappers, bool onlyNewOrChanged)
    {
      // Find returns the first match. If onlyNewOrChanged is true and only the alarm wrapper
      // changed, emaillistSystem is null and the returned EMailList is null.
      var emaillistAlert = wrappers.Find(e => (!onlyNewOrChanged || e._new || e._changed) && e.Type.Equals(EMailListType.Alarm));
      var emaillistSystem = wrappers.Find(e => (!onlyNewOrChanged || e._new || e._changed) && e.Type.Equals(EMailListType.System));
      var useremaillists = wrappers.FindAll(e => (!onlyNewOrChanged || e._new || e._changed) && e.Type.Equals(EMailListType.User));
        // The shared EMailList is returned only when both wrappers have entities with equal
        // InstallationID and ID; otherwise the result holds null.
        EMailList emaillist = emaillistAlert != null && emaillistSystem != null && emaillistAlert.Entity != null && emaillistSystem.Entity != null && emaillistAlert.Entity.InstallationID.Equals(emaillistSystem.Entity.InstallationID) && emaillistAlert.Entity.ID == emaillistSystem.Entity.ID ? (EMailList) emaillistSystem.Entity : null;

      // Reading Entity here creates the entity of any CreateNew wrapper that has none yet.
      List<UserEMailList> useremaillist = useremaillists.ConvertAll(e => (UserEMailList) e.Entity);
      return new Tuple<EMailList, List<UserEMailList>>(emaillist, useremaillist);
    }

    #endregion
  }
}

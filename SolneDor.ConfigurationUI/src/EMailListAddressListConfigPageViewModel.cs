/*
 * Edits the addresses of one e-mail list as a configuration page. UpdateViewModel reads the
 * addresses from the wrapped list's entity into Entries, choosing the alert, system or user
 * collection by the list's Type, and wraps each address with this page's uniqueness check,
 * validity check and change callback. UpdateEntity clears that same collection and writes Entries
 * back into it. Add and Delete edit Entries, and every change to the collection or to an entry
 * reaches OnEntriesChange, which raises the page property change.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;

#endregion

namespace SolneDor.ConfigurationUI
{
  public class EMailListAddressListConfigPageViewModel : ConfigPageViewModel
  {
    #region Fields

    /// <summary>
    /// Source and target of the addresses; its Type picks which address collection of its entity is
    /// read and written.
    /// </summary>
    private EMailListWrapper _list;

    #endregion


    #region Properties

    public ObservableCollection<EMailAddressWrapper> Entries { get; private set; }

    /// <summary>
    /// Used both as the CollectionChanged handler and as each entry's change callback, so adds,
    /// removes and edits inside an entry all raise the page change.
    /// </summary>
    private void OnEntriesChange()
    {
      OnPagePropertyChanged(this, new DependencyPropertyChangedEventArgs());
    }

    /// <summary>
    /// Uses exact, case-sensitive String.Equals, so "a@x" and "A@x" count as different names. On a
    /// match it shows a warning and returns false.
    /// </summary>
    private Boolean CheckNameAvailable(String name)
    {
      var result = Entries.ToList().Exists(e => e.Name.Equals(name));
      if (result)
        VmsDialogs.ShowWarning(String.Format(Resource1.Configuration_EMailList_Address_NameNotUnique, name), String.Empty);
      return !result;
    }

    private Boolean CheckNameValid(String name)
    {
      // An address that fails the e-mail check is still accepted if the user answers Yes to the
      // question.
      return EnvironmentUtils.IsValidEMail(name) || VmsDialogs.ShowQuestion(String.Format(Resource1.Configuration_EMailList_Address_NameNotValidMessage, name), Resource1.Configuration_EMailList_Address_NameNotValidDescription, false) == VmsDialogResult.Yes;
    }


    public RelayCommand Add { get; private set; }

    private void DoAdd()
    {
      String message = Resource1.Configuration_EMailList_Address_AddMessage;
      var viewmodel = new GetNameViewModel();
      viewmodel.Title = Resource1.Configuration_EMailList_Address_Name;
      viewmodel.TitleWithColon = Resource1.Configuration_EMailList_Address_NameWithColon;
      viewmodel.Init(ConfigurationManager.Conf.ConfigModeGetNameWindowBounds);
      viewmodel.Message = message;
      viewmodel.Name = String.Empty;
      Boolean? result;
      // The same view model is reused on every pass, so the typed name carries over. The loop ends
      // on cancel (false or null) or on a name not yet in Entries.
      do
      {
        var view = new GetNameView();
        view.DataContext = viewmodel;
        if (!viewmodel.Initialized)
          view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        result = VmsDialogs.ShowDialog(view);
        // Runs after every dialog, including a cancelled one.
        viewmodel.UpdateConfiguration();
      } while (result != null && (Boolean) result && !CheckNameAvailable(viewmodel.Name));

      // Validity is checked only after the uniqueness loop; a No answer adds nothing and does not
      // reopen the dialog.
      if (result != null && (Boolean) result)
        if (CheckNameValid(viewmodel.Name))
        {
          // The new entry gets the same checks and callback as loaded entries; Entries.Add then
          // fires CollectionChanged.
          var entry = EMailAddressWrapper.CreateNew(CheckNameAvailable, CheckNameValid, OnEntriesChange);
          entry.Name = viewmodel.Name;
          Entries.Add(entry);
        }
    }


    public RelayCommand Delete { get; private set; }

    private void DoDelete()
    {
      // Filtering a copy keeps the order of the kept entries: [a, b(Delete), c] becomes [a, c].
      var result = new List<EMailAddressWrapper>(Entries);
      result.RemoveAll(e => e.Delete);
      Entries.ClearAndAddRange(result);
    }

    #endregion

    #region Constructors

    public EMailListAddressListConfigPageViewModel(EMailListWrapper list)
    {
      // Held true while the page is set up and reset at the end, the same pattern UpdateViewModel
      // uses around its reload.
      IgnoreModified = true;

      PageCaption = list.Name;

      _list = list;

      Entries = new ObservableCollection<EMailAddressWrapper>();
      Entries.CollectionChanged += (sender, e) => OnEntriesChange();

      Add = new RelayCommand(obj => DoAdd());
      Delete = new RelayCommand(obj => DoDelete());

      IgnoreModified = false;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Clear comes before AddRange in every case, so a reload replaces the entries instead of
    /// appending. Alarm and System cast the entity to EMailList but read different collections;
    /// User casts to UserEMailList. Any other type leaves Entries empty.
    /// </summary>
    public override void UpdateViewModel(IEntityAgent entityAgent, Boolean ignoreModified)
    {
      base.UpdateViewModel(entityAgent, ignoreModified);

      IgnoreModified = true;

      switch (_list.Type)
      {
        case EMailListType.Alarm:
          Entries.Clear();
          Entries.AddRange(EMailAddressWrapper.Convert(new List<String>(((EMailList) _list.Entity).AlertAddresses.Cast<String>()), CheckNameAvailable, CheckNameValid, OnEntriesChange));
          break;
        case EMailListType.System:
          Entries.Clear();
          Entries.AddRange(EMailAddressWrapper.Convert(new List<String>(((EMailList) _list.Entity).SystemAddresses.Cast<String>()), CheckNameAvailable, CheckNameValid, OnEntriesChange));
          break;
        case EMailListType.User:
          Entries.Clear();
          Entries.AddRange(EMailAddressWrapper.Convert(new List<String>(((UserEMailList) _list.Entity).Addresses.Cast<String>()), CheckNameAvailable, CheckNameValid, OnEntriesChange));
          break;
        default:
          Entries.Clear();
          break;
      }

      IgnoreModified = false;
    }

    /// <summary>
    /// Refreshes PageCaption so a renamed list shows its new name. Only the collection matching
    /// Type is rewritten; other types write nothing.
    /// </summary>
    public override void UpdateEntity(IEntityAgent entityAgent)
    {
      PageCaption = _list.Name;

      switch (_list.Type)
      {
        case EMailListType.Alarm:
          ((EMailList) _list.Entity).AlertAddresses.Clear();
          ((EMailList) _list.Entity).AlertAddresses.AddRange(EMailAddressWrapper.Convert(Entries.ToList(), false));
          break;
        case EMailListType.System:
          ((EMailList) _list.Entity).SystemAddresses.Clear();
          ((EMailList) _list.Entity).SystemAddresses.AddRange(EMailAddressWrapper.Convert(Entries.ToList(), false));
          break;
        case EMailListType.User:
          ((UserEMailList) _list.Entity).Addresses.Clear();
          ((UserEMailList) _list.Entity).Addresses.AddRange(EMailAddressWrapper.Convert(Entries.ToList(), false));
          break;
      }
    }

    #endregion
  }
}

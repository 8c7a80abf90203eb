/*
 * Backs a window for browsing, filtering, adding, editing and deleting people held in connected
 * access control systems, and for connecting to and disconnecting from such a system. Connection
 * settings, window geometry and the image toggle are read from the shared configuration at
 * construction and written back as they change. People loaded from each registered system go into
 * a master list, and a one-shot timer rebuilds the displayed collection from it on the UI thread.
 * Card reader events open the editor of the card's holder, or a new-person editor carrying the
 * card, while connected. Editors are modal dialogs whose Saved event and OK result both route back
 * here to persist changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls.ViewModels.AccessControl.CardReader;

namespace SolneDor.Controls.ViewModels.AccessControl
{
	/// <summary>
	/// Window position, size and state handling come from the base class; the overrides at the end
	/// copy each stored value into the configuration.
	/// </summary>
	public class AccessControlMasterDataEditorViewModel : WindowPositioningViewModel
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(AccessControlMasterDataEditorViewModel));

		/// <summary>
		/// Unfiltered list of every loaded person. FilteredItems is derived from it, so code that
		/// adds or removes a person either updates both or restarts the filter timer.
		/// </summary>
		private readonly List<AccessControlPersonViewModel> _allItems = new List<AccessControlPersonViewModel>();
		/// <summary>
		/// Created with the view model, so the reader context is opened as soon as this object is
		/// constructed.
		/// </summary>
		[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
		public CardReaderManager CardReaderManager = new CardReaderManager();

		/// <summary>
		/// Constructed with only a callback, so it stays idle until OnFilterTextChanged gives it a
		/// due time.
		/// </summary>
		private readonly Timer _filterTextChangedTimer;
		/// <summary>
		/// Set on close so that a filter callback already scheduled returns without touching the
		/// collections.
		/// </summary>
		private bool _isClosed;
		/// <summary>
		/// Tells ItemEditorVm_Saved whether a Saved event should add the person or update it; true
		/// while the new-person dialog is open until the first successful add.
		/// </summary>
		private bool _isNewItem;
		/// <summary>
		/// Prevents a second new-person dialog, for example when a card is presented while one is
		/// already showing.
		/// </summary>
		private bool _itemEditorViewAlreadyOpen;
		private string _filterText;

		private bool _showImages;

		public string FilterText
		{
			get { return _filterText; }
			set
			{
				// When Set reports a change the filter timer is restarted instead of filtering at
				// once, so a burst of typing leads to a single filter pass.
				if (Set(ref _filterText, value))
				{
					OnFilterTextChanged();
				}
			}
		}
		public bool ShowImages
		{
			get { return _showImages; }
			set
			{
				// Every change is written to the configuration, including the assignment made in
				// the constructor.
				if (Set(ref _showImages, value))
				{
					// ReSharper disable once PossibleNullReferenceException
					ConfigurationManager.Conf.AccessControlMasterDataEditorShowImages = value;
				}
			}
		}

		public ICommand AddNewItemCommand { get; private set; }
		public ICommand RemoveItemCommand { get; private set; }
		public ICommand EditItemCommand { get; private set; }
		public ICommand RefreshCommand { get; protected set; }
		public ICommand CloseCommand { get; protected set; }
		public ICommand ClearFilterTextCommand { get; set; }
		public ICommand ConnectCommand { get; protected set; }
		public ICommand DisconnectCommand { get; protected set; }
		public ICommand ToggleShowImagesCommand { get; protected set; }

		public ObservableCollection<AccessControlPersonViewModel> FilteredItems { get; protected set; }

		private AccessControlPersonViewModel _selectedItem;

		public AccessControlPersonViewModel SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				Set(ref _selectedItem, value);
			}
		}

		/// <summary>
		/// Card events are acted on only while this is true; it is set after a successful connect
		/// and cleared on disconnect or when a system raises Disconnected.
		/// </summary>
		private bool _connected = false;
		public bool Connected
		{
			get { return _connected; }
			set => Set(ref _connected, value);
		}

		private bool _autoConnect;
		public bool AutoConnect { get => _autoConnect; set => Set(ref _autoConnect, value); }
		private string _username = "";
		public string Username { get => _username; set => Set(ref _username, value); }
		private string _password = "";
		public string Password { get => _password; set => Set(ref _password, value); }
		private string _host = "";
		public string Host { get => _host; set => Set(ref _host, value); }
		private int _port;
		public int Port { get => _port; set => Set(ref _port, value); }
		/// <summary>
		/// Registered systems. Connect adds one, disconnect removes the first, and registration
		/// also subscribes this object to the system's events.
		/// </summary>
		public List<AccessControlSystem> AcSystems { get; protected set; }

		public AccessControlMasterDataEditorViewModel()
		{
			InitCommands();
			FilteredItems = new ObservableCollection<AccessControlPersonViewModel>();
			// The timer must exist before anything assigns FilterText, because the setter arms it.
			_filterTextChangedTimer = new Timer(FilterTextChangedTimerCallback);
			WindowPositionLeft = ConfigurationManager.Conf.AccessControlMasterDataEditorLocation.Left;
			WindowPositionTop = ConfigurationManager.Conf.AccessControlMasterDataEditorLocation.Top;
			WindowHeight = ConfigurationManager.Conf.AccessControlMasterDataEditorLocation.Height;
			WindowWidth = ConfigurationManager.Conf.AccessControlMasterDataEditorLocation.Width;
			WindowState = (WindowState)ConfigurationManager.Conf.AccessControlMasterDataEditorState;
			ShowImages = ConfigurationManager.Conf.AccessControlMasterDataEditorShowImages;
			AcSystems = new List<AccessControlSystem>();
			// ReSharper disable once PossibleNullReferenceException
			AutoConnect = ConfigurationManager.Conf.AccessControlMasterDataEditorAutoConnect;
			// ReSharper disable once PossibleNullReferenceException
			Host = ConfigurationManager.Conf.AccessControlMasterDataEditorHost;
			// ReSharper disable once PossibleNullReferenceException
			Port = ConfigurationManager.Conf.AccessControlMasterDataEditorPort;
			// ReSharper disable once PossibleNullReferenceException
			Username = ConfigurationManager.Conf.AccessControlMasterDataEditorAuthenticationSettings.Username;
			// ReSharper disable once PossibleNullReferenceException
			Password = ConfigurationManager.Conf.AccessControlMasterDataEditorAuthenticationSettings.Pass;
			// Runs after host, port and credentials are loaded, because the connect handler reads
			// them. On success it starts a background refresh before the constructor returns.
			if (AutoConnect)
			{
				ConnectCommandHandler();
			}

			// Subscribed before StartListening so that the first card detected is not missed.
			CardReaderManager.CardAttached += CardManager_CardAttached;
			CardReaderManager.StartListening();  
		}

		private void CardManager_CardAttached(AccessControlToken obj)
		{
			// The reader raises this from a timer thread; the call is re-dispatched with the same
			// argument, and this invocation returns so that the rest runs only on the UI thread.
			if (!DelegateUtils.CheckAccess())
			{
				// ReSharper disable once ExplicitCallerInfoArgument
				DelegateUtils.Invoke(new Action<AccessControlToken>(CardManager_CardAttached), obj);
				return;
			}

			if (Connected)
			{
				// Searches the unfiltered list, so a card still finds its holder when the filter
				// hides that person.
				foreach (AccessControlPersonViewModel person in _allItems)
				{
					if (person.Person.AccessTokens != null)
					{
						foreach (AccessControlToken card in person.Person.AccessTokens)
						{
							// IDs are compared with Equals, so a card read as "305419896" matches
							// only a token whose ID is exactly "305419896"; the first match opens
							// that person's editor.
							if (card.ID.Equals(obj.ID))
							{
								EditPerson(person);
								return;
							}
						}
					}
				}

				// No holder was found, so a new person is started with this card.
				AddNewItem(obj);
			}
		}

		private void InitCommands()
		{
			AddNewItemCommand = new RelayCommand(_ => AddNewItemCommandHandler());
			// This handler receives the command parameter, the current selection; the other
			// commands ignore theirs.
			RemoveItemCommand = new RelayCommand(RemoveItemCommandHandler);
			EditItemCommand = new RelayCommand(_ => EditItemCommandHandler());
			RefreshCommand = new RelayCommand(_ => RefreshCommandHandler());
			CloseCommand = new RelayCommand(_ => CloseCommandHandler());
			ConnectCommand = new RelayCommand(_ => ConnectCommandHandler());
			DisconnectCommand = new RelayCommand(_ => DisconnectCommandHandler());
			ToggleShowImagesCommand = new RelayCommand(_ => ToggleShowImagesCommandHandler());
			ClearFilterTextCommand = new RelayCommand(_ => FilterText = "");
		}

		private void AddNewItemCommandHandler()
		{
			AddNewItem(null);
		}

		private void AddNewItem(AccessControlToken card)
		{
			// Do not display more than one item editor view at a time
			if (_itemEditorViewAlreadyOpen)
			{
				return;
			}
			// Both flags are set before ShowDialog, which blocks while the Saved event may fire,
			// and they are reset only after the dialog closes.
			_isNewItem = true;
			_itemEditorViewAlreadyOpen = true;
			AccessControlMasterDataItemEditor itemEditor = new AccessControlMasterDataItemEditor();
			AccessControlMasterDataItemViewModel itemEditorVm = new AccessControlMasterDataItemViewModel(
				this, null, card);
			itemEditorVm.Saved += ItemEditorVm_Saved;
			itemEditor.DataContext = itemEditorVm;
			bool? dialogResult = itemEditor.ShowDialog();
			// If a Saved event already stored the person, IsModified was cleared, so closing with
			// OK does not add the person a second time.
			if (dialogResult == true && itemEditorVm.IsModified)
			{
				SaveNewItem(itemEditorVm);
			}

			itemEditorVm.Saved -= ItemEditorVm_Saved;
			_isNewItem = false;
			_itemEditorViewAlreadyOpen = false;
		}

		/// <summary>
		/// On failure the flags stay as they are, so a later Saved event retries the add. On
		/// success _isNewItem is cleared so further saves from the same dialog update instead of
		/// adding, and the new entry appears after the filter timer runs.
		/// </summary>
		private void SaveNewItem(AccessControlMasterDataItemViewModel itemEditorVm)
		{
			var item = itemEditorVm.Person;
			var error = item.System.AddPerson(item);
			if (error.IsError)
			{
				VmsDialogs.ShowError(TextResources.Resource1.AccessControlMasterDataEditor_ErrorOnSave_Msg, error.ErrorMsg);
				Log.Error("AddNewItem", "Failed to add person because of the following error: " + error.ErrorMsg);
				return;
			}
			_isNewItem = false;
			itemEditorVm.IsModified = false;
			AccessControlPersonViewModel res = new AccessControlPersonViewModel(itemEditorVm.Person);
			_allItems.Add(res);
			OnFilterTextChanged();
		}

		/// <summary>
		/// Unmodified editors are ignored. A successful update refreshes the matching entry and
		/// clears IsModified, so the caller's check after the dialog closes does not save again.
		/// </summary>
		private void ItemEditorVm_Saved(AccessControlMasterDataItemViewModel itemVm)
		{
			if (itemVm.IsModified)
			{
				if (_isNewItem)
				{
					SaveNewItem(itemVm);
				}
				else
				{
					AccessControlError error = itemVm.Person.System.SaveChanges(itemVm.Person);
					if (error.IsError)
					{
						VmsDialogs.ShowError(TextResources.Resource1.AccessControlMasterDataEditor_ErrorOnSave_Msg, error.ErrorMsg);
						Log.Error("ItemEditorVm_Saved", "Failed to save the item " + itemVm.LastName + "," + itemVm.FirstName + " due to the following errors: " + error.ErrorMsg);
					}
					else
					{
						UpdateResultItem(itemVm.Person);
						itemVm.IsModified = false;
					}
				}
			}
		}

		private void UpdateResultItem(AccessControlPerson person)
		{
			// Matches by ID within the unfiltered list; a person with no entry is left alone.
			AccessControlPersonViewModel result = _allItems.Find((item) => item.Person.ID == person.ID);
			if (result != null)
			{
				result.UpdateViewModel(person);
			}
		}

		private void RemoveItemCommandHandler(object commandParameter)
		{
			IList selectedItems = commandParameter as IList;
			// A null or empty selection returns before the confirmation question is asked.
			if (selectedItems == null || selectedItems.Count <= 0)
			{
				return;
			}
			if (VmsDialogs.ShowQuestion(TextResources.Resource1.AccessControlMasterDataEditor_DeletePerson_Msg) == VmsDialogResult.Yes)
			{
				List<AccessControlPersonViewModel> itemsToBeRemoved = new List<AccessControlPersonViewModel>();
				selectedItems.Cast<AccessControlPersonViewModel>().ForEach(item =>
					{
						AccessControlError deleted = item.Person.System.DeletePerson(item.Person);
						// A null result counts as neither success nor error: the person stays in
						// the lists and no message is shown.
						if (deleted != null)
						{
							if (deleted.IsError)
							{
								VmsDialogs.ShowError(String.Format(TextResources.Resource1.AccessControlMasterDataEditor_ErrorOnDelete_Msg, item.LastName + "," + item.FirstName), deleted.ErrorMsg);
								Log.Error("RemoveItemCommandHandler", "Failed to delete item with name " + item.LastName + "," + item.FirstName
																	  + " from system " + item.Person.System.Name + " with the following error: " + deleted.ErrorMsg);
							}
							else
							{
								itemsToBeRemoved.Add(item);
							}
						}
					});
				// Removal waits until every delete call has returned, so the collections are not
				// changed while the selection is being enumerated.
				itemsToBeRemoved.ForEach(RemoveResultItem);
			}
		}

		private void EditItemCommandHandler()
		{
			EditPerson(SelectedItem);
		}

		private void EditPerson(AccessControlPersonViewModel item)
		{
			// A null item, such as no selection, opens nothing.
			if (item != null)
			{
				AccessControlMasterDataItemEditor itemEditor = new AccessControlMasterDataItemEditor();
				AccessControlMasterDataItemViewModel itemVm = new AccessControlMasterDataItemViewModel(this, item.Person, null);
				itemEditor.DataContext = itemVm;
				itemVm.Saved += ItemEditorVm_Saved;
				bool? dialogResult = itemEditor.ShowDialog();
				if (dialogResult == true && itemVm.IsModified)
				{
					// The casts force reference comparison, so only the very instance the person
					// came from counts; a person whose system is no longer registered is not saved
					// here.
					AccessControlSystem system = AcSystems.Find(acSystem => (object)acSystem == (object)itemVm.Person.System);
					if (system != null)
					{
						AccessControlError error = system.SaveChanges(itemVm.Person);
						if (error.IsError)
						{
							VmsDialogs.ShowError(String.Format(TextResources.Resource1.AccessControlMasterDataEditor_ErrorOnDelete_Msg, itemVm.LastName + "," + itemVm.FirstName), error.ErrorMsg);
							Log.Error("EditItemCommandHandler", "Failed to update person with name " + item.Person.FirstName + " " + item.Person.LastName + " and ID " + item.Person.ID + " with the following error: " + error.ErrorMsg);
							// On a save error the editor opens again for the same item, repeating
							// until a save succeeds or the dialog ends without pending changes.
							EditPerson(item);
						}
						else
						{
							item.UpdateViewModel(itemVm.Person);
						}
					}
				}
				itemVm.Saved -= ItemEditorVm_Saved;
			}
		}

		private void RefreshCommandHandler()
		{
			// Both lists and the filter text are reset first; the text reset arms the filter
			// timer, which later rebuilds the view from whatever has loaded by then.
			_allItems.Clear();
			FilteredItems.Clear();
			FilterText = "";
			Task<List<Tuple<AccessControlError, List<AccessControlPerson>>>> refreshTask = new Task<List<Tuple<AccessControlError, List<AccessControlPerson>>>>(Refresh);
			refreshTask.ContinueWith(RefreshCallback);
			refreshTask.Start();
		}

		/// <summary>
		/// Runs on a task thread and produces one error/person-list pair per registered system, in
		/// registration order.
		/// </summary>
		private List<Tuple<AccessControlError, List<AccessControlPerson>>> Refresh()
		{
			List<Tuple<AccessControlError, List<AccessControlPerson>>> persons = new List<Tuple<AccessControlError, List<AccessControlPerson>>>();
			foreach (AccessControlSystem system in AcSystems)
			{
				Tuple<AccessControlError, List<AccessControlPerson>> p = system.GetPersons();
				persons.Add(p);
			}
			return persons;
		}

		private void RefreshCallback(Task<List<Tuple<AccessControlError, List<AccessControlPerson>>>> t)
		{
			// A faulted task is logged and nothing is loaded.
			if (t.IsFaulted)
			{
				if (t.Exception != null) Log.Error("RefreshCallback", "Task failed with the following error: " + t.Exception);
				return;
			}
			if (!DelegateUtils.CheckAccess())
			{
				// ReSharper disable once ExplicitCallerInfoArgument
				DelegateUtils.Invoke(new Action<Task<List<Tuple<AccessControlError, List<AccessControlPerson>>>>>(RefreshCallback), t);
				return;
			}
			foreach (var items in t.Result)
			{
				// Each system's result is handled alone: with two systems where the first reports
				// an error and the second returns three people, three entries are added.
				if (items.Item1.IsError)
				{
					Log.Error("RefreshCallback", "Failed to retrieve data from access control system: " + items.Item1.ErrorMsg);
					continue;
				}
				List<AccessControlPersonViewModel> res = new List<AccessControlPersonViewModel>();
				foreach (var item in items.Item2)
				{
					AccessControlPersonViewModel p = new AccessControlPersonViewModel(item);
					res.Add(p);
				}
				AddResultItems(res);
			}

		}
		
		/// <summary>
		/// Applies the current filter to the single new entry, so it shows at once only when the
		/// filter text is empty or matches.
		/// </summary>
		private void AddResultItems(AccessControlPersonViewModel item)
		{
			if (!DelegateUtils.CheckAccess())
			{
				// ReSharper disable once ExplicitCallerInfoArgument
				DelegateUtils.Invoke(new Action<AccessControlPersonViewModel>(AddResultItems), item);
				return;
			}
			if (item != null)
			{
				_allItems.Add(item);
				if (FilterText != string.Empty)
				{
					if (item.Person.MatchesSearchString(FilterText))
					{
						FilteredItems.Add(item);
					}
				}
				else
				{
					FilteredItems.Add(item);
				}
			}
		}

		private void AddResultItems(List<AccessControlPersonViewModel> items)
		{
			if (!DelegateUtils.CheckAccess())
			{
				// ReSharper disable once ExplicitCallerInfoArgument
				DelegateUtils.Invoke(new Action<List<AccessControlPersonViewModel>>(AddResultItems), items);
				return;
			}
			items.ForEach(item => AddResultItems(item));
		}

		private void OnFilterTextChanged()
		{
			// Due in 700 ms with a period of -1 (Timeout.Infinite), so it fires once; each call
			// pushes it back. Keystrokes at 0, 300 and 500 ms give one filter pass at about 1200
			// ms.
			_filterTextChangedTimer.Change(700, -1);
		}

		/// <summary>
		/// Called on a thread pool thread by the timer, so it checks for close, moves to the UI
		/// thread, and then rebuilds the displayed list in master list order.
		/// </summary>
		private void FilterTextChangedTimerCallback(object state)
		{
			if (_isClosed)
			{
				return;
			}
			if (!DelegateUtils.CheckAccess())
			{
				// ReSharper disable once ExplicitCallerInfoArgument
				DelegateUtils.Invoke(new Action<object>(FilterTextChangedTimerCallback), state);
				return;
			}
			FilteredItems.Clear();
			if (FilterText == string.Empty)
			{
				FilteredItems.AddRange(_allItems);
			}
			else
			{
				foreach (AccessControlPersonViewModel item in _allItems)
				{
					if (item.Person.MatchesSearchString(FilterText))
					{
						FilteredItems.Add(item);
					}
				}
			}
		}

		private void CloseCommandHandler()
		{
			// Set before anything is released so that a pending filter callback does nothing.
			// Systems are disconnected but stay registered, and the lists are not cleared.
			_isClosed = true;
			CardReaderManager.Dispose();
			foreach (AccessControlSystem system in AcSystems)
			{
				if (system.Disconnect().IsError)
				{
					Log.Error("CloseCommandHandler", "Failed to disconnect from " + system.Name);
				}
			}
		}

		/// <summary>
		/// Pair with RemoveAccessControlSystem, which drops these same subscriptions.
		/// </summary>
		public void AddAccessControlSystem(AccessControlSystem system)
		{
			AcSystems.Add(system);
			system.PersonDeleted += System_PersonDeleted;
			system.Disconnected += System_Disconnected;
		}

		public void RemoveAccessControlSystem(AccessControlSystem system)
		{
			system.PersonDeleted -= System_PersonDeleted;
			system.Disconnected -= System_Disconnected;
			AcSystems.Remove(system);
		}

		private void System_PersonDeleted(AccessControlPerson obj)
		{
			// Matches by ID and removes the entry from both lists.
			var itemToRemove = FilteredItems.Find((item) => item.Person.ID == obj.ID);
			RemoveResultItem(itemToRemove);
		}

		private void System_Disconnected(AccessControlSystem obj)
		{
			// The system is unregistered and the flag cleared; loaded people stay listed until a
			// refresh or disconnect.
			RemoveAccessControlSystem(obj);
			Connected = false;
		}

		private void RemoveResultItem(AccessControlPersonViewModel item)
		{
			// Removing an item that is not present returns false and changes nothing.
			_allItems.Remove(item);
			FilteredItems.Remove(item);
		}

		private void ConnectCommandHandler()
		{
			// Serves as a toggle: when already connected, the same command disconnects.
			if (Connected)
			{
				DisconnectCommandHandler();
				return;
			}

			SiPassAccessControlSystem siPass = new SiPassAccessControlSystem();
			siPass.SetCredentials(Username, Password);
			AccessControlError error = siPass.Connect(Host, Port);
			if (error.IsError)
			{
				VmsDialogs.ShowError(TextResources.Resource1.AccessControlMasterDataEditor_ErrorOnConnect_Msg);
				Log.Error("ConnectCommandHandler", "Failed to connect to access control system " + siPass.Name + " with the following error " + error.ErrorMsg);
			}
			else
			{
				Connected = true;
				AddAccessControlSystem(siPass);
				RefreshCommandHandler();
			}
			// These settings are written whether or not the connection succeeded, so values that
			// failed are also kept for the next start.
			ConfigurationManager.Conf.AccessControlMasterDataEditorAutoConnect = AutoConnect;
			ConfigurationManager.Conf.AccessControlMasterDataEditorHost = Host;
			ConfigurationManager.Conf.AccessControlMasterDataEditorPort = Port;
			ConfigurationManager.Conf.AccessControlMasterDataEditorAuthenticationSettings.Username = Username;
			ConfigurationManager.Conf.AccessControlMasterDataEditorAuthenticationSettings.Pass = Password;
		}

		private void DisconnectCommandHandler()
		{
			// Only the first registered system is disconnected and unregistered; with none
			// registered nothing happens and Connected is left unchanged.
			if (AcSystems.Count > 0)
			{
				AccessControlSystem system = AcSystems[0];
				AccessControlError disconnectError = system.Disconnect();
				if (disconnectError.IsError)
				{
					Log.Error("DisconnectCommandHandler", "Failed to disconnect from access control system " + system.Name + " with the following error: " + disconnectError.ErrorMsg);
				}
				// Unregistered even if Disconnect reported an error, and both lists are emptied.
				RemoveAccessControlSystem(system);
				_allItems.Clear();
				FilteredItems.Clear();
				Connected = false;
			}
		}

		private void ToggleShowImagesCommandHandler()
		{
			ShowImages = !ShowImages;
		}

		#region Overwritten Methods

		protected override void StoreNewWindowPositionLeft()
		{
			// The base class stores the value first; the cast to int drops any fractional part for
			// the configuration.
			base.StoreNewWindowPositionLeft();
			// ReSharper disable once PossibleNullReferenceException
			ConfigurationManager.Conf.AccessControlMasterDataEditorLocation.Left = (int)WindowPositionLeft;
		}

		protected override void StoreNewWindowPositionTop()
		{
			base.StoreNewWindowPositionTop();
			// ReSharper disable once PossibleNullReferenceException
			ConfigurationManager.Conf.AccessControlMasterDataEditorLocation.Top = (int)WindowPositionTop;
		}

		protected override void StoreNewWindowWidth()
		{
			base.StoreNewWindowWidth();
			// ReSharper disable once PossibleNullReferenceException
			ConfigurationManager.Conf.AccessControlMasterDataEditorLocation.Width = (int)WindowWidth;
		}

		protected override void StoreNewWindowHeight()
		{
			base.StoreNewWindowHeight();
			// ReSharper disable once PossibleNullReferenceException
			ConfigurationManager.Conf.AccessControlMasterDataEditorLocation.Height = (int)WindowHeight;
		}

		protected override void StoreNewWindowState()
		{
			// The enum is stored as its integer value and turned back into a WindowState by the
			// cast in the constructor.
			base.StoreNewWindowState();
			// ReSharper disable once PossibleNullReferenceException
			ConfigurationManager.Conf.AccessControlMasterDataEditorState = (int)WindowState;
		}

		#endregion
	}
}

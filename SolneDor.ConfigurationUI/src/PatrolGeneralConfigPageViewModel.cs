/*
 * Backs the general configuration page of a patrol. It loads a Patrol entity into a
 * PatrolViewModel tree of groups and their entries, and offers commands to add, reorder, edit and
 * delete items. Tree nodes dragged in from a PatrolTreeViewModel become new entries.
 * UpdateViewModel must run before anything else, because it creates the commands, PatrolEntity and
 * PatrolViewModel that every other method uses. Changes to SelectedEntry recompute the Enable*
 * flags. Edits raise Modified unless IgnoreModified is set, and UpdateEntity writes the name, the
 * default pause (seconds to milliseconds) and the groups back to the entity.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.Data;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolneDor.Base;
using System.Windows;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Acts as the page view model and, through DropTarget, as the drop handler for the patrol
	/// tree. DragOver and Drop below implement that interface.
	/// </summary>
	public class PatrolGeneralConfigPageViewModel : ConfigPageViewModel, DropTarget
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Properties

		private ICommand _newGroupCommand;
		private ICommand _newPauseCommand;
		private ICommand _newControlPointCommand;
		private ICommand _goUpCommand;
		private ICommand _goDownCommand;
		private ICommand _editCommand;
		private ICommand _deleteCommand;
		private PatrolTreeViewModel _patrolTreeViewModel;
		private PatrolViewModel _patrolViewModel;

		#endregion

		#region DependencyProperties

		/// <summary>
		/// Shares the OnPagePropertyChanged change callback with DefaultPause. Editing either value
		/// goes through the same page-level handling.
		/// </summary>
		public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name",
		typeof(string), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(
		new PropertyChangedCallback(OnPagePropertyChanged)));

		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		/// <summary>
		/// Bound to the item selected in the patrol tree, either a PatrolGroupViewModel or a
		/// PatrolEntryViewModel. Every change recomputes the Enable* flags through
		/// OnExtendedTreeSelectedEntryChanged.
		/// </summary>
		public static readonly DependencyProperty SelectedEntryProperty = DependencyProperty.Register("SelectedEntry",
		typeof(object), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(
		new PropertyChangedCallback(OnSelectedEntryChanged)));

		public object SelectedEntry
		{
			get { return GetValue(SelectedEntryProperty); }
			set { SetValue(SelectedEntryProperty, value); }
		}

		private static void OnSelectedEntryChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			PatrolGeneralConfigPageViewModel patrolGeneralConfigPageVM = (PatrolGeneralConfigPageViewModel)source;
			patrolGeneralConfigPageVM.OnExtendedTreeSelectedEntryChanged();
		}

		/// <summary>
		/// Each Enable* flag below defaults to false and stays false until a selection change
		/// computes it.
		/// </summary>
		public static readonly DependencyProperty EnableNewPauseProperty = DependencyProperty.Register("EnableNewPause",
		typeof(bool), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(false));

		public bool EnableNewPause
		{
			get { return (bool)GetValue(EnableNewPauseProperty); }
			set { SetValue(EnableNewPauseProperty, value); }
		}

		public static readonly DependencyProperty EnableNewControlPointProperty = DependencyProperty.Register("EnableNewControlPoint",
		typeof(bool), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(false));

		public bool EnableNewControlPoint
		{
			get { return (bool)GetValue(EnableNewControlPointProperty); }
			set { SetValue(EnableNewControlPointProperty, value); }
		}

		public static readonly DependencyProperty EnableUpProperty = DependencyProperty.Register("EnableUp",
		typeof(bool), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(false));

		public bool EnableUp
		{
			get { return (bool)GetValue(EnableUpProperty); }
			set { SetValue(EnableUpProperty, value); }
		}

		public static readonly DependencyProperty EnableDownProperty = DependencyProperty.Register("EnableDown",
		typeof(bool), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(false));

		public bool EnableDown
		{
			get { return (bool)GetValue(EnableDownProperty); }
			set { SetValue(EnableDownProperty, value); }
		}

		public static readonly DependencyProperty EnableDeleteProperty = DependencyProperty.Register("EnableDelete",
		typeof(bool), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(false));

		public bool EnableDelete
		{
			get { return (bool)GetValue(EnableDeleteProperty); }
			set { SetValue(EnableDeleteProperty, value); }
		}

		public static readonly DependencyProperty EnableEditProperty = DependencyProperty.Register("EnableEdit",
		typeof(bool), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(false));

		public bool EnableEdit
		{
			get { return (bool)GetValue(EnableEditProperty); }
			set { SetValue(EnableEditProperty, value); }
		}

		/// <summary>
		/// Held in whole seconds, while the entity keeps DefaultTime in milliseconds.
		/// UpdateViewModel divides by 1000 and UpdateEntity multiplies by 1000.
		/// </summary>
		public static readonly DependencyProperty DefaultPauseProperty = DependencyProperty.Register("DefaultPause",
		typeof(int), typeof(PatrolGeneralConfigPageViewModel),
		new UIPropertyMetadata(
		new PropertyChangedCallback(OnPagePropertyChanged)));

		public int DefaultPause
		{
			get { return (int)GetValue(DefaultPauseProperty); }
			set { SetValue(DefaultPauseProperty, value); }
		}

		#endregion

		#region Getter/Setter

		/// <summary>
		/// Each command setter is private and is only assigned in UpdateViewModel. Raising
		/// PropertyChanged lets bindings pick up the new instances on every reload.
		/// </summary>
		public ICommand NewGroupCommand
		{
			get
			{
				return _newGroupCommand;
			}
			private set
			{
				if (Object.Equals(_newGroupCommand, value)) return;
				_newGroupCommand = value;
				RaisePropertyChanged("NewGroupCommand");
			}
		}

		public ICommand NewPauseCommand
		{
			get
			{
				return _newPauseCommand;
			}
			private set
			{
				if (Object.Equals(_newPauseCommand, value)) return;
				_newPauseCommand = value;
				RaisePropertyChanged("NewPauseCommand");
			}
		}

		public ICommand NewControlPointCommand
		{
			get
			{
				return _newControlPointCommand;
			}
			private set
			{
				if (Object.Equals(_newControlPointCommand, value)) return;
				_newControlPointCommand = value;
				RaisePropertyChanged("NewControlPointCommand");
			}
		}

		public ICommand GoUpCommand
		{
			get
			{
				return _goUpCommand;
			}
			private set
			{
				if (Object.Equals(_goUpCommand, value)) return;
				_goUpCommand = value;
				RaisePropertyChanged("GoUpCommand");
			}
		}

		public ICommand GoDownCommand
		{
			get
			{
				return _goDownCommand;
			}
			private set
			{
				if (Object.Equals(_goDownCommand, value)) return;
				_goDownCommand = value;
				RaisePropertyChanged("GoDownCommand");
			}
		}

		public ICommand EditCommand
		{
			get
			{
				return _editCommand;
			}
			private set
			{
				if (Object.Equals(_editCommand, value)) return;
				_editCommand = value;
				RaisePropertyChanged("EditCommand");
			}
		}

		public ICommand DeleteCommand
		{
			get
			{
				return _deleteCommand;
			}
			private set
			{
				if (Object.Equals(_deleteCommand, value)) return;
				_deleteCommand = value;
				RaisePropertyChanged("DeleteCommand");
			}
		}

		public PatrolTreeViewModel PatrolTreeViewModel
		{
			get
			{
				return _patrolTreeViewModel;
			}
			set
			{
				if (Object.Equals(_patrolTreeViewModel, value)) return;
				_patrolTreeViewModel = value;
				RaisePropertyChanged("PatrolTreeViewModel");
			}
		}

		/// <summary>
		/// The same object as LayerHeavyweightEntity, cast to Patrol in UpdateViewModel. It is null
		/// until that method has run.
		/// </summary>
		public Patrol PatrolEntity { get; private set; }

		public PatrolViewModel PatrolViewModel
		{
			get
			{
				return _patrolViewModel;
			}
			private set
			{
				if (Object.Equals(_patrolViewModel, value)) return;
				_patrolViewModel = value;
				RaisePropertyChanged("PatrolViewModel");
			}
		}

		#endregion

		#region Constructor
		public PatrolGeneralConfigPageViewModel()
		{
			// The caption is set while IgnoreModified is true, so it is not reported as a user
			// edit.
			IgnoreModified = true;

			PageCaption = SolneDor.TextResources.Resource1.Common_General;

			IgnoreModified = false;
		}

		#endregion

		/// <summary>
		/// Derives the button states from the current selection. With nothing selected, all flags
		/// go off. Otherwise adding and deleting are allowed, and Edit depends on the item's type.
		/// Up and Down start on and are then cleared at the edges of their list. For example,
		/// selecting the only entry of a group turns both off, because it is both first and last.
		/// </summary>
		public void OnExtendedTreeSelectedEntryChanged()
		{
			//contains information about if and wich entry is selected
			if (PatrolViewModel.SelectedViewModel == null)
			{
				EnableDown = false;
				EnableUp = false;
				EnableDelete = false;
				EnableEdit = false;
				EnableNewControlPoint = false;
				EnableNewPause = false;

				return;
			}
			else
			{
				EnableNewControlPoint = true;
				EnableNewPause = true;
				EnableDelete = true;
			}

			// Edit is offered for groups and for the six entry types that Edit() can handle. Other
			// models, such as the PatrolActionEntry created by Drop, leave it off.
			if ((SelectedEntry is PatrolGroupViewModel) || ((SelectedEntry is PatrolEntryViewModel)  && ((((PatrolEntryViewModel)SelectedEntry).Model is PatrolWaitEntry)
																										 || (((PatrolEntryViewModel)SelectedEntry).Model is PatrolCameraEntry)
																										 || (((PatrolEntryViewModel)SelectedEntry).Model is PatrolLayoutEntry)
																										 || (((PatrolEntryViewModel)SelectedEntry).Model is PatrolLayerEntry)
																										 || (((PatrolEntryViewModel)SelectedEntry).Model is PatrolControlPointEntry)
																										 || (((PatrolEntryViewModel)SelectedEntry).Model is PatrolDigitalPresetEntry))))
			{
				EnableEdit = true;
			}
			else
			{
				EnableEdit = false;
			}

			// With no groups there is nothing to move, so the edge checks below are skipped.
			if (PatrolViewModel.Groups.Count <= 0)
			{
				EnableUp = false;
				EnableDown = false;

				return;
			}
			else
			{
				EnableUp = true;
				EnableDown = true;
			}

			// A selected group is checked against the whole Groups list. With a single group it is
			// both first and last, so both directions turn off.
			if (PatrolViewModel.IsGroupSelected())
			{
				if (PatrolViewModel.SelectedViewModel == PatrolViewModel.Groups[0])
				{
					EnableUp = false;
				}
				if (PatrolViewModel.SelectedViewModel == PatrolViewModel.Groups[PatrolViewModel.Groups.Count - 1])
				{
					EnableDown = false;
				}
			}

			// A selected entry is checked only against the entries of its own group. Moving never
			// crosses group boundaries.
			if (PatrolViewModel.IsEntrySelected())
			{
				if (IsFirstEntryInGroup(PatrolViewModel.SelectedPatrolEntryViewModel))
				{
					EnableUp = false;
				}
				if (IsLastEntryInGroup(PatrolViewModel.SelectedPatrolEntryViewModel))
				{
					EnableDown = false;
				}
			}
		}

		/// <summary>
		/// Finds the entry's owning group and compares references with that group's first entry.
		/// IsLastEntryInGroup does the same with the last entry.
		/// </summary>
		public bool IsFirstEntryInGroup(PatrolEntryViewModel entryVM)
		{
			PatrolGroupViewModel groupVM = PatrolViewModel.GetGroupForEntry(entryVM);

			if (PatrolViewModel.GetFirstInGroup(groupVM) == entryVM)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool IsLastEntryInGroup(PatrolEntryViewModel entryVM)
		{
			PatrolGroupViewModel groupVM = PatrolViewModel.GetGroupForEntry(entryVM);

			if (PatrolViewModel.GetLastInGroup(groupVM) == entryVM)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Reloads the page from the entity. The base class runs first, because it supplies
		/// LayerHeavyweightEntity and LayerLightweightEntity, which everything below reads.
		/// </summary>
		public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
		{
			base.UpdateViewModel(entityAgent, ignoreModified);

			// The assignments below are made while IgnoreModified is true, so loading is not
			// counted as an edit.
			IgnoreModified = true;

			PatrolEntity = (Patrol)LayerHeavyweightEntity;
			Name = LayerHeavyweightEntity.Name;
			// Integer division drops partial seconds, so a DefaultTime of 7500 ms shows as 7.
			DefaultPause = (int)(PatrolEntity.DefaultTime / 1000);

			NewGroupCommand = new Base.RelayCommand(param => NewGroup());
			NewPauseCommand = new Base.RelayCommand(param => NewPause());
			NewControlPointCommand = new Base.RelayCommand(param => NewControlPoint());

			GoUpCommand = new Base.RelayCommand(param => MoveUp());
			GoDownCommand = new Base.RelayCommand(param => MoveDown());

			EditCommand = new Base.RelayCommand(param => Edit());
			DeleteCommand = new Base.RelayCommand(param => Delete());

			// Looks up the lightweight entity of the patrol's branch through the entity agent of
			// the owning installation. It becomes the root of the tree that entries are dragged
			// from.
			LightweightEntity parentEntity = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID)
				.EntityAgent.GetLightweightEntity(LayerLightweightEntity.GetBranchID());

			PatrolTreeViewModel = new PatrolTreeViewModel(parentEntity);

			// PatrolViewModel is built from the lightweight entity and then filled with the groups
			// of the heavyweight Patrol by Init.
			PatrolViewModel = new PatrolViewModel(LayerLightweightEntity);
			PatrolViewModel.Init(PatrolEntity);

			IgnoreModified = false;
		}

		/// <summary>
		/// Writes the edited state back. Name and default pause are copied first, so the loop below
		/// compares against the new DefaultTime. A DefaultPause of 10 becomes 10000 ms.
		/// </summary>
		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			LayerHeavyweightEntity.Name = Name;
			PatrolEntity.DefaultTime = DefaultPause * 1000;

			// Patrol Group Model einzeln neu schreiben
			var entGrp = new ArrayList();

			// Each group pushes its view-model state into its model with UpdateModel. The models
			// are collected in display order, so the saved order matches the tree.
			foreach (PatrolGroupViewModel patGrp in PatrolViewModel.Groups)
			{
				// Patrol Group setzen
				patGrp.UpdateModel();
				entGrp.Add(patGrp.Model);
			}

			// DefaultTime auf allen Groups ersetzen, in Heavy
			foreach (PatrolGroupViewModel group in PatrolViewModel.Groups)
			{
				// Wait entries marked UseDefaultTime follow the patrol default. If the default
				// changed from 5000 to 10000 ms, every such entry is set to 10000, while entries
				// with their own time keep it.
				foreach (PatrolEntryViewModel entryModel in group.Entries)
				{
					if (entryModel.Model is PatrolWaitEntry)
					{
						PatrolWaitEntry eModel = (PatrolWaitEntry)entryModel.Model;
						if (eModel.UseDefaultTime && (eModel.Time != PatrolEntity.DefaultTime))
						{
							eModel.Time = PatrolEntity.DefaultTime;
						}
					}
				}
			}

			// The group list on the entity is replaced as a whole by the rebuilt list.
			PatrolEntity.PatrolGroups = entGrp;
		}

		#region Add

		/// <summary>
		/// Asks for a group name and appends a new group at the end of Groups. Cancelling the
		/// dialog or entering an empty name changes nothing. No selection is needed.
		/// </summary>
		public void NewGroup()
		{
			PatrolGroupNameDialog dialog = new PatrolGroupNameDialog();
			var dialogViewModel = new PatrolNewGroupOrControlPointNameViewModel();

			dialog.DataContext = dialogViewModel;

			bool? result = dialog.ShowDialog();
			if (result != true || dialogViewModel == null)
			{
				return;
			}

			string name = dialogViewModel.Name;
			if (name == null || name.Length <= 0)
			{
				return;
			}

			var patrol = new PatrolGroup();
			patrol.Name = name;

			var patrolVm = new PatrolGroupViewModel(PatrolEntity.InstallationID, patrol);
			PatrolViewModel.Groups.Add(patrolVm);

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		/// <summary>
		/// Adds a wait entry at the end of the group holding the selection, or of the selected
		/// group itself. The dialog opens with UseStandard true and DefaultPause prefilled.
		/// </summary>
		public void NewPause()
		{
			if (PatrolViewModel.SelectedViewModel == null)
			{
				return;
			}

			PatrolPauseDialog dialog = new PatrolPauseDialog();
			//Default-Werte setzen
			PatrolNewPauseViewModel patrolNewPauseViewModel = new PatrolNewPauseViewModel(true, DefaultPause, DefaultPause);

			dialog.DataContext = patrolNewPauseViewModel;

			bool? result = dialog.ShowDialog();
			if (result != true || patrolNewPauseViewModel == null)
			{
				return;
			}

			int duration;
			bool useStandard = patrolNewPauseViewModel.UseStandard;
			// The duration is stored in milliseconds. With the standard time, a DefaultPause of 4
			// gives 4000. A custom Duration of 3 gives 3000, and the entry records useStandard so
			// UpdateEntity can keep it in step with the default.
			if (useStandard)
			{
				duration = DefaultPause * 1000;
			}
			else
			{
				duration = patrolNewPauseViewModel.Duration * 1000;
			}
			PatrolGroupViewModel groupVM = null;
			if (PatrolViewModel.IsEntrySelected())
			{
				groupVM = PatrolViewModel.GetGroupForEntry(PatrolViewModel.SelectedViewModel as PatrolEntryViewModel);
			}
			else
			{
				groupVM = (PatrolGroupViewModel)SelectedEntry;
			}

			PatrolWaitEntry patrolWaitEntry = new PatrolWaitEntry(duration, useStandard);
			PatrolEntryViewModel patrolWaitEntryVM = new PatrolEntryViewModel(LayerHeavyweightEntity.InstallationID, patrolWaitEntry);
			groupVM.Entries.Add(patrolWaitEntryVM);

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		/// <summary>
		/// Like NewPause, this needs a selection and appends to the owning group. It also asks for
		/// a name, and cancelling or leaving it empty adds nothing.
		/// </summary>
		public void NewControlPoint()
		{
			if (PatrolViewModel.SelectedViewModel == null)
			{
				return;
			}

			PatrolControlPointNameDialog dialog = new PatrolControlPointNameDialog();
			var dialogViewModel = new PatrolNewGroupOrControlPointNameViewModel();

			dialog.DataContext = dialogViewModel;

			bool? result = dialog.ShowDialog();
			if (result != true || dialogViewModel == null)
			{
				return;
			}

			string name = dialogViewModel.Name;
			if (name == null || name.Length <= 0)
			{
				return;
			}

			PatrolGroupViewModel groupVM = null;
			if (PatrolViewModel.IsEntrySelected())
			{
				groupVM = PatrolViewModel.GetGroupForEntry(PatrolViewModel.SelectedViewModel as PatrolEntryViewModel);
			}
			else
			{
				groupVM = (PatrolGroupViewModel)SelectedEntry;
			}

			PatrolControlPointEntry patrolControlPointEntry = new PatrolControlPointEntry(name);
			PatrolEntryViewModel patrolControlPointEntryVM = new PatrolEntryViewModel(LayerHeavyweightEntity.InstallationID, patrolControlPointEntry);
			groupVM.Entries.Add(patrolControlPointEntryVM);

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		#endregion

		#region Up/Down

		/// <summary>
		/// The index is read before removal, so inserting at index - 1 in the shorter list puts the
		/// group before its former neighbour. For example, in [A,B,C] moving C (index 2) removes it
		/// to give [A,B], then inserts at 1 to give [A,C,B]. Called from MoveUp, which raises
		/// Modified.
		/// </summary>
		public void MoveUpGroup()
		{
			PatrolGroupViewModel groupVM = PatrolViewModel.SelectedPatrolGroupViewModel;
			int index = PatrolViewModel.GetGroupIndex(groupVM);

			PatrolViewModel.Groups.Remove(groupVM);
			PatrolViewModel.Groups.Insert(index - 1, groupVM);
		}

		/// <summary>
		/// In [A,B,C], moving A (index 0) gives [B,C] after removal, then insertion at 1 gives
		/// [B,A,C].
		/// </summary>
		public void MoveDownGroup()
		{
			PatrolGroupViewModel groupVM = PatrolViewModel.SelectedPatrolGroupViewModel;
			int index = PatrolViewModel.GetGroupIndex(groupVM);

			PatrolViewModel.Groups.Remove(groupVM);
			PatrolViewModel.Groups.Insert(index + 1, groupVM);
		}

		/// <summary>
		/// Uses the same remove-then-insert scheme as the group moves, within the entry list of the
		/// owning group.
		/// </summary>
		public void MoveUpEntry()
		{
			PatrolEntryViewModel entryVM = PatrolViewModel.SelectedPatrolEntryViewModel;
			PatrolGroupViewModel groupVM = PatrolViewModel.GetGroupForEntry(entryVM);
			int index = PatrolViewModel.GetEntryIndex(groupVM, entryVM);

			groupVM.Entries.Remove(entryVM);
			groupVM.Entries.Insert(index - 1, entryVM);

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		public void MoveDownEntry()
		{
			PatrolEntryViewModel entryVM = PatrolViewModel.SelectedPatrolEntryViewModel;
			PatrolGroupViewModel groupVM = PatrolViewModel.GetGroupForEntry(entryVM);
			int index = PatrolViewModel.GetEntryIndex(groupVM, entryVM);

			groupVM.Entries.Remove(entryVM);
			groupVM.Entries.Insert(index + 1, entryVM);

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		/// <summary>
		/// Does nothing without a selection. Otherwise it moves the selected entry if one is
		/// selected, or else the selected group.
		/// </summary>
		public void MoveUp()
		{
			if (PatrolViewModel.SelectedViewModel == null)
			{
				return;
			}

			if (PatrolViewModel.IsEntrySelected())
			{
				MoveUpEntry();
			}
			else
			{
				MoveUpGroup();
			}

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		public void MoveDown()
		{
			if (PatrolViewModel.SelectedViewModel == null)
			{
				return;
			}

			if (PatrolViewModel.IsEntrySelected())
			{
				MoveDownEntry();
			}
			else
			{
				MoveDownGroup();
			}

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		#endregion

		#region Edit
		/// <summary>
		/// Opens the control-point dialog prefilled with the current name and renames the model in
		/// place. Cancelling or entering an empty name leaves the entry unchanged.
		/// </summary>
		public void Edit(PatrolControlPointEntry entry)
		{
			PatrolControlPointNameDialog dialog = new PatrolControlPointNameDialog();
			var dialogViewModel = new PatrolNewGroupOrControlPointNameViewModel();

			dialog.DataContext = dialogViewModel;
			dialogViewModel.Name = entry.Name;

			bool? result = dialog.ShowDialog();
			if (result != true || dialogViewModel == null)
			{
				return;
			}

			string name = dialogViewModel.Name;
			if (name == null || name.Length <= 0)
			{
				return;
			}

			entry.Name = name;

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		/// <summary>
		/// Prefills the dialog with the entry's UseDefaultTime flag, the page default, and the
		/// entry's own time in seconds. On OK, choosing the standard time stores the current
		/// DefaultPause times 1000 ms.
		/// </summary>
		public void Edit(PatrolWaitEntry entry)
		{
			PatrolPauseDialog dialog = new PatrolPauseDialog();
			PatrolNewPauseViewModel pauseModel = new PatrolNewPauseViewModel(entry.UseDefaultTime, DefaultPause, (int)(entry.Time / 1000));

			dialog.DataContext = pauseModel;

			bool? result = dialog.ShowDialog();
			if (result != true || pauseModel == null)
			{
				return;
			}

			int duration;
			bool useStandard = pauseModel.UseStandard;
			if (useStandard)
			{
				duration = DefaultPause * 1000;
			}
			else
			{
				duration = pauseModel.Duration * 1000;
			}

			entry.Time = duration;
			entry.UseDefaultTime = useStandard;

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		/// <summary>
		/// Reads the window index from whichever of the four window-carrying entry types the model
		/// is, and writes it back after OK. Entry.Update then refreshes the view model from the
		/// changed model. For any other model type, nothing is read or written back.
		/// </summary>
		public void EditWindow(PatrolEntryViewModel entry)
		{
			PatrolWindowDialog dialog = new PatrolWindowDialog();
			PatrolWindowViewModel dialogModel = new PatrolWindowViewModel();

			dialog.DataContext = dialogModel;

			if (entry.Model is PatrolCameraEntry)
			{
				dialogModel.WindowIndex = (entry.Model as PatrolCameraEntry).Window;
			}
			else if (entry.Model is PatrolLayoutEntry)
			{
				dialogModel.WindowIndex = (entry.Model as PatrolLayoutEntry).Window;
			}
			else if (entry.Model is PatrolLayerEntry)
			{
				dialogModel.WindowIndex = (entry.Model as PatrolLayerEntry).Window;
			}
			else if (entry.Model is PatrolDigitalPresetEntry)
			{
				dialogModel.WindowIndex = (entry.Model as PatrolDigitalPresetEntry).Window;
			}

			bool? result = dialog.ShowDialog();
			if (result != true || dialogModel == null)
			{
				return;
			}

			if (entry.Model is PatrolCameraEntry)
			{
				(entry.Model as PatrolCameraEntry).Window = dialogModel.WindowIndex;
				entry.Update(PatrolEntity.InstallationID, (entry.Model as PatrolCameraEntry));
			}
			else if (entry.Model is PatrolLayoutEntry)
			{
				(entry.Model as PatrolLayoutEntry).Window = dialogModel.WindowIndex;
				entry.Update(PatrolEntity.InstallationID, (entry.Model as PatrolLayoutEntry));
			}
			else if (entry.Model is PatrolLayerEntry)
			{
				(entry.Model as PatrolLayerEntry).Window = dialogModel.WindowIndex;
				entry.Update(PatrolEntity.InstallationID, (entry.Model as PatrolLayerEntry));
			}
			else if (entry.Model is PatrolDigitalPresetEntry)
			{
				(entry.Model as PatrolDigitalPresetEntry).Window = dialogModel.WindowIndex;
				entry.Update(PatrolEntity.InstallationID, (entry.Model as PatrolDigitalPresetEntry));
			}

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		/// <summary>
		/// Dispatches on the selection. A group is renamed through its DisplayText, control points
		/// and wait entries get their own dialogs, and the remaining editable types go to
		/// EditWindow. The EnableEdit guard keeps types that the selection logic rejected from
		/// reaching that last branch.
		/// </summary>
		public void Edit()
		{
			if (!EnableEdit)
			{
				return;
			}

			if (PatrolViewModel.SelectedViewModel == null)
			{
				return;
			}

			if (PatrolViewModel.SelectedViewModel is PatrolGroupViewModel)
			{
				PatrolGroupViewModel groupVM = (PatrolGroupViewModel)PatrolViewModel.SelectedViewModel;

				PatrolGroupNameDialog dialog = new PatrolGroupNameDialog();
				var dialogViewModel = new PatrolNewGroupOrControlPointNameViewModel();

				dialog.DataContext = dialogViewModel;
				dialogViewModel.Name = groupVM.DisplayText;

				bool? result = dialog.ShowDialog();
				if (result != true || dialogViewModel == null)
				{
					return;
				}

				string name = dialogViewModel.Name;
				if (name == null || name.Length <= 0)
				{
					return;
				}

				groupVM.DisplayText = name;

				if (!IgnoreModified)
				{
					Modified(this, null);
				}
			}
			else
			{
				PatrolEntryViewModel entryVM = PatrolViewModel.SelectedViewModel as PatrolEntryViewModel;

				if (entryVM.Model is PatrolControlPointEntry)
				{
					Edit((PatrolControlPointEntry)entryVM.Model);
					// Update refreshes the entry view model, so the tree shows the model as edited
					// by the dialog.
					entryVM.Update(PatrolEntity.InstallationID, (PatrolControlPointEntry)entryVM.Model);

					if (!IgnoreModified)
					{
						Modified(this, null);
					}
				}
				else if (entryVM.Model is PatrolWaitEntry)
				{
					Edit((PatrolWaitEntry)entryVM.Model);
					entryVM.Update(PatrolEntity.InstallationID, (PatrolWaitEntry)entryVM.Model);

					if (!IgnoreModified)
					{
						Modified(this, null);
					}
				}
				else // cameraEntry, layoutEntry or LayerEntry
				{
					EditWindow(entryVM);
				}
			}
		}
		#endregion

		/// <summary>
		/// Removes the selected entry from its owning group, or, if no entry is selected, removes
		/// the selected group along with its Entries collection.
		/// </summary>
		public void Delete()
		{
			if (PatrolViewModel.SelectedViewModel == null)
			{
				return;
			}

			if (PatrolViewModel.SelectedPatrolEntryViewModel != null)
			{
				PatrolGroupViewModel groupVM = PatrolViewModel.GetGroupForEntry(PatrolViewModel.SelectedPatrolEntryViewModel);
				groupVM.Entries.Remove(PatrolViewModel.SelectedPatrolEntryViewModel);

				if (!IgnoreModified)
				{
					Modified(this, null);
				}
			}
			else
			{
				PatrolGroupViewModel groupVM = (PatrolGroupViewModel)PatrolViewModel.SelectedViewModel;
				PatrolViewModel.Groups.Remove(groupVM);

				if (!IgnoreModified)
				{
					Modified(this, null);
				}
			}
		}

		/// <summary>
		/// Resolves the entity agent of the installation that owns this patrol, so IDs of dragged
		/// tree nodes can be looked up.
		/// </summary>
		public IEntityAgent GetEntityAgent()
		{
			return InstallationManager.GetInstance().GetInstallation(LayerHeavyweightEntity.InstallationID).EntityAgent;
		}

		/// <summary>
		/// Accepts a drag only when a PatrolTreeNodeViewModel is dropped onto a group or an entry,
		/// and only for nodes of the camera, digital preset, layout, layer or action types. It then
		/// sets Effects to Move. In every other case Effects is left untouched.
		/// </summary>
		public void DragOver(DropInfo dropInfo)
		{
			if (dropInfo.DragInfo == null)
			{
				return;
			}

			DragInfo dragInfo = dropInfo.DragInfo;
			if (!(dragInfo.SourceItem is PatrolTreeNodeViewModel))
			{
				return;
			}
			if (!(dropInfo.TargetItem is PatrolGroupViewModel) && !(dropInfo.TargetItem is PatrolEntryViewModel))
			{
				return;
			}

			PatrolTreeNodeViewModel nodeVM = (PatrolTreeNodeViewModel)dragInfo.SourceItem;
			LightweightEntity nodeEntity = GetEntityAgent().GetLightweightEntity(nodeVM.ID);

			// OTHER_MATRIX is tested first, so a node of that type is rejected even if it would
			// also match one of the accepted types.
			if (nodeEntity.IsEqualOrSubtypeOf(EntityType.OTHER_MATRIX))
			{
				return;
			}
			else if (nodeEntity.IsEqualOrSubtypeOf(EntityType.CAMERA) ||
				nodeEntity.IsEqualOrSubtypeOf(EntityType.CAMERA_DIGITAL_PRESET) ||
				nodeEntity.IsEqualOrSubtypeOf(EntityType.LAYOUT) ||
				nodeEntity.IsEqualOrSubtypeOf(EntityType.LAYER) ||
				nodeEntity.IsEqualOrSubtypeOf(EntityType.ACTION)
				)
			{
				dropInfo.Effects = DragDropEffects.Move;
				return;
			}
			else
			{
				return;
			}
		}

		/// <summary>
		/// Repeats the checks of DragOver and then builds an entry matching the node's type. The
		/// entry is appended to the end of the target group, not at the drop position.
		/// </summary>
		public void Drop(DropInfo dropInfo)
		{
			if (dropInfo.DragInfo == null)
			{
				return;
			}

			DragInfo dragInfo = dropInfo.DragInfo;
			if (!(dragInfo.SourceItem is PatrolTreeNodeViewModel))
			{
				return;
			}
			if (!(dropInfo.TargetItem is PatrolGroupViewModel) && !(dropInfo.TargetItem is PatrolEntryViewModel))
			{
				return;
			}

			PatrolTreeNodeViewModel nodeVM = (PatrolTreeNodeViewModel)dragInfo.SourceItem;
			PatrolGroupViewModel groupVM = null;
			// Dropping on an entry targets the group that owns it. Dropping on a group targets
			// that group directly.
			if (dropInfo.TargetItem is PatrolEntryViewModel)
			{
				groupVM = PatrolViewModel.GetGroupForEntry(dropInfo.TargetItem as PatrolEntryViewModel);
			}
			else
			{
				groupVM = (PatrolGroupViewModel)dropInfo.TargetItem;
			}

			LightweightEntity nodeEntity = GetEntityAgent().GetLightweightEntity(nodeVM.ID);

			if (nodeEntity.IsEqualOrSubtypeOf(EntityType.OTHER_MATRIX))
			{
				return;
			}

			PatrolEntry entry;
			// The tests run in order, and the first match decides the entry type. Window-carrying
			// entries start with window index 0, which EditWindow can change later.
			if (nodeEntity.IsEqualOrSubtypeOf(EntityType.CAMERA))
			{
				entry = new PatrolCameraEntry(nodeEntity.ID, 0);
			}
			else if (nodeEntity.IsEqualOrSubtypeOf(EntityType.CAMERA_DIGITAL_PRESET))
			{
				entry = new PatrolDigitalPresetEntry(nodeEntity.ID, 0);
			}
			else if (nodeEntity.IsEqualOrSubtypeOf(EntityType.LAYOUT))
			{
				entry = new PatrolLayoutEntry(nodeEntity.ID, 0);
			}
			else if (nodeEntity.IsEqualOrSubtypeOf(EntityType.LAYER))
			{
				entry = new PatrolLayerEntry(nodeEntity.ID, 0);
			}
			else if (nodeEntity.IsEqualOrSubtypeOf(EntityType.ACTION))
			{
				entry = new PatrolActionEntry(nodeEntity.ID);
			}
			else
			{
				return;
			}

			PatrolEntryViewModel entryVM = new PatrolEntryViewModel(LayerHeavyweightEntity.InstallationID, entry);
			groupVM.Entries.Add(entryVM);

			if (!IgnoreModified)
			{
				Modified(this, null);
			}
		}

		/// <summary>
		/// Checks the name first through base.NameValid. If it is invalid and carries no message,
		/// the patrol-specific not-unique text, formatted with Name, is used instead. Only a valid
		/// name falls through to the base checks.
		/// </summary>
		public override DataValidResult DataValid()
		{
			DataValidResult nameNotValid = base.NameValid(Name);

			if (!nameNotValid.IsValid)
			{
				bool messageIsEmptyOrNull = nameNotValid.Message == null || nameNotValid.Message.Equals(string.Empty);
				string defaultMessage = string.Format(TextResources.Resource1.AddEntityNameNotUniquePatrol, Name);

				string message = messageIsEmptyOrNull ? defaultMessage : nameNotValid.Message;
				return new DataValidResult(false, message);
			}

			return base.DataValid();
		}
	}
}

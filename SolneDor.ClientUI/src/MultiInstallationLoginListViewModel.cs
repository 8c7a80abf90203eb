/*
 * Backs an editable list of installation logins with one shared form (Name, Host, Port,
 * UseNatMapping) that serves both for adding an installation and for editing a row. The base list
 * is built in MultiSelect mode with a filter that accepts every installation ID. Choosing a row
 * for editing copies its values into the form and sets EditMode. Saving writes the form back into
 * that row, and discarding reloads the row from its settings; both then reset the form. Adding
 * builds new settings from the form and connects, and a row for the installation joins the list
 * only inside the connection's success callback. Any change to the collection renumbers each
 * element's SortIndex to its position.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.SharedEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;
using SolneDor.Controls.Converter;

namespace SolneDor.ClientUI
{
    public class MultiInstallationLoginListViewModel : InstallationChoiceListViewModel
    {
        #region Dependency Properties

        /// <summary>
        /// Name, Host, Port and UseNatMapping make up the shared form, and each registers OnChange
        /// so that typing re-evaluates every command's CanExecute. The 60000 default is also
        /// restored by hand when the form is reset after edit or add, so keep those values in step.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnChange)));

        public static readonly DependencyProperty HostProperty =
            DependencyProperty.Register("Host", typeof(string), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnChange)));

        public static readonly DependencyProperty PortProperty =
            DependencyProperty.Register("Port", typeof(int), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(60000, new PropertyChangedCallback(OnChange)));

        public static readonly DependencyProperty UseNatMappingProperty =
            DependencyProperty.Register("UseNatMapping", typeof(bool), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(false, new PropertyChangedCallback(OnChange)));

        /// <summary>
        /// EditMode uses OnEditModeChange instead of OnChange, so changing it alone does not
        /// refresh command states.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register("EditMode", typeof(bool), typeof(MultiInstallationLoginListViewModel), new UIPropertyMetadata(false, new PropertyChangedCallback(OnEditModeChange)));
        #endregion
        #region Properties

        private Window ownerProperty;
        /// <summary>
        /// The getter falls back to VmsDialogs.DefaultWindow when no window was set. The setter
        /// pushes the window to rows that already exist, while rows added later get Owner assigned
        /// where they are created. The foreach casts each element, so every element must be a
        /// MultiInstallationLoginViewModel.
        /// </summary>
        public Window Owner
        {
            get { return ownerProperty == null ? VmsDialogs.DefaultWindow : ownerProperty; }
            set
            {
                ownerProperty = value;
                foreach (MultiInstallationLoginViewModel element in base.Elements)
                {
                    element.Owner = value;
                }
            }
        }
        /// <summary>
        /// Forwards the dependency property change to the instance OnChange override, which
        /// refreshes command states.
        /// </summary>
        protected static void OnChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as MultiInstallationLoginListViewModel).OnChange();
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
        public bool UseNatMapping
        {
            get { return (bool)GetValue(UseNatMappingProperty); }
            set { SetValue(UseNatMappingProperty, value); }
        }
        /// <summary>
        /// This is not a dependency property: it reads and writes the in-memory configuration
        /// directly and raises no change notification. SaveChanges below writes it to storage along
        /// with the rest.
        /// </summary>
        public bool UseSameCredentialsForAllInstallations
        {
            get { return ConfigurationManager.Conf.UseSameCredentialsForAllInstallations; }
            set { ConfigurationManager.Conf.UseSameCredentialsForAllInstallations = value; }
        }
        public bool EditMode
        {
            get { return (bool)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }
        private static void OnEditModeChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var view = source as MultiInstallationLoginListViewModel;
            if (view != null)
            {
                view.OnEditModeChange();
            }
        }
        /// <summary>
        /// Keeps the rule that EditMode can only be true while an element is being edited. Setting
        /// it to true with nothing chosen flips it back to false. That write re-enters this method
        /// with false and stops there.
        /// </summary>
        private void OnEditModeChange()
        {
            if (EditMode && EditedElement == null)
            {
                EditMode = false;
            }
        }
        private MultiInstallationLoginViewModel editedElementProperty;
        /// <summary>
        /// The setter is the single switch between edit mode and add mode. The backing field is
        /// assigned before EditMode is set to true; otherwise OnEditModeChange would still see null
        /// and reset EditMode. Null resets the form to empty text, port 60000 and NAT off.
        /// </summary>
        private MultiInstallationLoginViewModel EditedElement
        {
            get { return editedElementProperty; }
            set
            {
                editedElementProperty = value;
                if (EditedElement != null)
                {
                    EditMode = true;
                    Name = EditedElement.Name;
                    Host = EditedElement.Host;
                    Port = EditedElement.Port;
                    UseNatMapping = EditedElement.UseNatMapping;
                }
                else
                {
                    EditMode = false;
                    Name = string.Empty;
                    Host = string.Empty;
                    Port = 60000;
                    UseNatMapping = false;
                }
            }
        }
        #endregion
        #region Commands

        public RelayCommand EditCommand { get; private set; }
        /// <summary>
        /// Each selected element goes through Edit in turn, and each call replaces EditedElement,
        /// so with several rows selected the last one ends up in the form.
        /// </summary>
        private void EditExecute()
        {
            foreach (MultiInstallationLoginViewModel element in base.Elements.FindAll(e => e.IsSelected).Cast<MultiInstallationLoginViewModel>().ToList())
            {
                Edit(element);
            }
        }
        private bool EditCanExecute()
        {
            return base.Elements.Exists(e => e.IsSelected);
        }
        public void Edit(MultiInstallationLoginViewModel element)
        {
            EditedElement = element;
        }

        public RelayCommand RemoveCommand { get; private set; }
        private void RemoveExecute()
        {
            // The selection is copied to a list first, so removing elements inside the loop does
            // not change the sequence being iterated.
            foreach (MultiInstallationLoginViewModel element in base.Elements.FindAll(e => e.IsSelected).Cast<MultiInstallationLoginViewModel>().ToList())
            {
                Remove(element);
            }
        }
        private bool RemoveCanExecute()
        {
            return base.Elements.Exists(e => e.IsSelected);
        }
        /// <summary>
        /// Each element gets its own confirmation. On Yes, every configuration entry with the same
        /// InstallationID is removed, and then the row is removed, which triggers SortIndex
        /// renumbering. Nothing reaches storage until SaveChanges.
        /// </summary>
        public void Remove(MultiInstallationLoginViewModel element)
        {
            if (VmsDialogs.ShowQuestion(Owner, string.Format(Resource1.MultiInstallationLogin_Remove_Message, element.Name)) == VmsDialogResult.Yes)
            {
                ConfigurationManager.Conf.Installations.RemoveAll(e => e.InstallationID.Equals(element.InstallationID));
                base.Elements.Remove(element);
            }
        }

        public RelayCommand EditModeSaveCommand { get; private set; }
        /// <summary>
        /// The form values go into the row, and the row's SaveChanges copies them into its
        /// InstallationSettings and reloads its display. Clearing EditedElement then empties the
        /// form and leaves edit mode.
        /// </summary>
        private void EditModeSaveExecute()
        {
            EditedElement.Name = Name;
            EditedElement.Host = Host;
            EditedElement.Port = Port;
            EditedElement.UseNatMapping = UseNatMapping;
            EditedElement.SaveChanges();
            EditedElement = null;
        }
        private bool EditModeSaveCanExecute()
        {
            // Saving needs a non-empty Name and Host and a positive Port. For example, Port 0
            // keeps Save disabled. No upper port bound is checked here.
            return EditMode &&
                EditedElement != null &&
                Name != null && !Name.Equals(string.Empty) &&
                Host != null && !Host.Equals(string.Empty) &&
                Port > 0;
        }

        public RelayCommand EditModeDiscardCommand { get; private set; }
        private void EditModeDiscardExecute()
        {
            // The row reloads its displayed values from its settings, dropping edits made on the
            // row itself, and then the form is reset.
            EditedElement.DiscardChanges();
            EditedElement = null;
        }
        private bool EditModeDiscardCanExecute()
        {
            return EditMode && EditedElement != null;
        }

        public RelayCommand AddModeAddCommand { get; private set; }
        /// <summary>
        /// Settings are built from the form and handed to a temporary row with no owning list. The
        /// row is used only to run Connect, so its Edit and Remove do nothing.
        /// </summary>
        private void AddModeAddExecute()
        {
            InstallationSettings installationSettings = new InstallationSettings();
            installationSettings.Name = Name;
            installationSettings.EntityMgr.Host = Host;
            installationSettings.EntityMgr.Port = Port;
            installationSettings.UseNatMapping = UseNatMapping;

            MultiInstallationLoginViewModel viewModel = new MultiInstallationLoginViewModel(null, installationSettings, null)
            {
                Owner = Owner,
                ConnectFinishedCallback = installationID =>
                {
                    // The callback runs only on a successful login. It fetches the configuration
                    // entry stored under the returned ID and takes Name from the form as it is
                    // now. The form is cleared only after that, which is why the reset lines come
                    // last.
                    InstallationSettings newSettings = ConfigurationManager.Conf.Installations.Find(e => e.InstallationID.Equals(installationID));
                    newSettings.Name = Name;
                    MultiInstallationLoginViewModel newViewModel = (MultiInstallationLoginViewModel)CreateNew(newSettings);
                    newViewModel.IsSelectedEnabled = true;
                    newViewModel.Owner = Owner;
                    base.Elements.Add(newViewModel);

                    Name = string.Empty;
                    Host = string.Empty;
                    Port = 60000;
                    UseNatMapping = false;
                }
            };
            viewModel.Connect();
        }
        private bool AddModeAddCanExecute()
        {
            // Adding is blocked while an element is being edited, and otherwise needs the same
            // non-empty Name and Host and positive Port as saving.
            return !EditMode && EditedElement == null && Name != null && !Name.Equals(string.Empty) && Host != null && !Host.Equals(string.Empty) && Port > 0;
        }
        #endregion
        public MultiInstallationLoginListViewModel()
            : base(InstallationChoiceMode.MultiSelect, (Guid installationID) => { return true; })
        {
            // Each insert, removal or move in Elements renumbers SortIndex through
            // ElementsChanged.
            base.Elements.CollectionChanged += new NotifyCollectionChangedEventHandler(ElementsChanged);

            this.EditCommand = new RelayCommand(param => EditExecute(), param => EditCanExecute());
            this.RemoveCommand = new RelayCommand(param => RemoveExecute(), param => RemoveCanExecute());

            this.EditModeSaveCommand = new RelayCommand(param => EditModeSaveExecute(), param => EditModeSaveCanExecute());
            this.EditModeDiscardCommand = new RelayCommand(param => EditModeDiscardExecute(), param => EditModeDiscardCanExecute());

            this.AddModeAddCommand = new RelayCommand(param => AddModeAddExecute(), param => AddModeAddCanExecute());
        }
        /// <summary>
        /// Each command is checked for null because OnChange may run before the constructor has
        /// assigned it.
        /// </summary>
        protected override void OnChange()
        {
            base.OnChange();
            if (EditCommand != null)
            {
                EditCommand.FireCanExecuteChanged();
            }
            if (RemoveCommand != null)
            {
                RemoveCommand.FireCanExecuteChanged();
            }
            if (EditModeSaveCommand != null)
            {
                EditModeSaveCommand.FireCanExecuteChanged();
            }
            if (EditModeDiscardCommand != null)
            {
                EditModeDiscardCommand.FireCanExecuteChanged();
            }
            if (AddModeAddCommand != null)
            {
                AddModeAddCommand.FireCanExecuteChanged();
            }
        }
        /// <summary>
        /// The event arguments are ignored, and all positions are rewritten. For example, removing
        /// the first of three rows leaves SortIndex 0 and 1 on the remaining two.
        /// </summary>
        private void ElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].InstallationSettings.SortIndex = i;
            }
        }
        /// <summary>
        /// Writes the whole configuration, including removals, edits, added installations and the
        /// shared-credentials flag.
        /// </summary>
        public void SaveChanges()
        {
            ConfigurationManager.Save(ConfigurationManager.Conf);
        }
        /// <summary>
        /// OK stays enabled whatever the selection is.
        /// </summary>
        protected override bool OKCanExecute()
        {
            return true;
        }
    }
}

/*
 * Wraps one lightweight entity as a WPF dependency object that a numbers page can bind to, showing
 * the entity's branch name, logical parent name, own name and image, plus an editable number. The
 * constructor subscribes to the entity's PropertyChanged event, so any change to the model reruns
 * UpdateAll and refreshes every display property together. Only a change of Number goes through
 * OnNumberChanged to this object's own PropertyChanged event; the other properties raise nothing
 * there.
 */
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    #region Класс для биндинга
    public class EntityNumberEntryViewModel : DependencyObject
    {
        public static readonly DependencyProperty BranchProperty = DependencyProperty.Register("Branch", typeof(string), typeof(EntityNumberEntryViewModel));
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(EntityNumberEntryViewModel));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(EntityNumberEntryViewModel));
        public static readonly DependencyProperty ImageIdentifierProperty = DependencyProperty.Register("ImageIdentifier", typeof(ImageIdentifier), typeof(EntityNumberEntryViewModel));
        /// <summary>
        /// OnNumberChanged is registered in the metadata, so WPF calls it each time the effective
        /// value of Number changes, for example from the default 0 to -1 in the constructor.
        /// </summary>
        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register("Number", typeof(int), typeof(EntityNumberEntryViewModel), new PropertyMetadata(OnNumberChanged));
        private LightweightEntity _model;

        public EntityNumberEntryViewModel(LightweightEntity entity)
        {
            _model = entity;
            _model.PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                UpdateAll();
            };
            UpdateAll();
            // -1 marks an entry with no number: the page's UpdateEntity keeps only entries with
            // Number >= 0, so this entity is not saved until a number is set.
            Number = -1;
        }

        /// <summary>
        /// The event carries the dependency property change arguments rather than a property name,
        /// matching the PropertyChangedCallback signature.
        /// </summary>
        public event PropertyChangedCallback PropertyChanged;

        public string Branch
        {
            get { return (string)GetValue(BranchProperty); }
            set { SetValue(BranchProperty, value); }
        }

        public string Path
        {
            get { return (string)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public ImageIdentifier ImageIdentifier
        {
            get { return (ImageIdentifier)GetValue(ImageIdentifierProperty); }
            set { SetValue(ImageIdentifierProperty, value); }
        }

        public int Number
        {
            get { return (int)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }

        public long EntityID { get { return _model.ID; } }

        private void UpdateAll()
        {
            // The entity agent comes from the entity's own installation, so the branch lookup
            // below searches that installation.
            var entityAgent = InstallationManager.GetInstance().GetInstallation(_model.InstallationID).EntityAgent;

            // Branch shows the name of the entity found by the model's branch ID, not a name
            // stored on the model itself.
            Branch = entityAgent.GetLightweightEntity(_model.GetBranchID()).Name;
            Path = _model.GetLogicalParent().Name;
            Name = _model.Name;
            ImageIdentifier = new ImageIdentifier(_model.InstallationID, _model.MediaID, 16);
        }

        private void RaisePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        private static void OnNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by the registration, so the instance is recovered
            // from d before its event is raised.
            if (d is EntityNumberEntryViewModel)
                ((EntityNumberEntryViewModel)d).RaisePropertyChanged(e);
        }
    }
    #endregion
}

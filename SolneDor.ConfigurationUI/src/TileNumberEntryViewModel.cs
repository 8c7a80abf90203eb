/*
 * Represents one lightweight entity as a row showing its branch name, logical parent name, own
 * name and icon, plus editable from/to numbers and a grid layer choice. Display values are re-read
 * from the entity whenever it raises PropertyChanged, using the installation's entity agent.
 * Changes to NumberTo, NumberFrom, the AvailableGridLayers property, or the grid layer selection
 * are forwarded through this class's own PropertyChanged event. Both numbers start at -1.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.ImageResources;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class TileNumberEntryViewModel : DependencyObject
    {
        public static readonly DependencyProperty BranchProperty = DependencyProperty.Register("Branch", typeof(string), typeof(TileNumberEntryViewModel));
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(TileNumberEntryViewModel));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(TileNumberEntryViewModel));
        public static readonly DependencyProperty ImageIdentifierProperty = DependencyProperty.Register("ImageIdentifier", typeof(ImageIdentifier), typeof(TileNumberEntryViewModel));
        /// <summary>
        /// NumberTo, NumberFrom and AvailableGridLayers share OnNumberChanged. Branch, Path, Name
        /// and ImageIdentifier register no callback, so their changes are not forwarded.
        /// </summary>
        public static readonly DependencyProperty NumberToProperty = DependencyProperty.Register("NumberTo", typeof(int), typeof(TileNumberEntryViewModel), new PropertyMetadata(OnNumberChanged));
        public static readonly DependencyProperty NumberFromProperty = DependencyProperty.Register("NumberFrom", typeof(int), typeof(TileNumberEntryViewModel), new PropertyMetadata(OnNumberChanged));
        public static readonly DependencyProperty AvailableGridLayersProperty = DependencyProperty.Register("AvailableGridLayers", typeof(GenericListViewModel<HeavyweightEntityViewModel>), typeof(TileNumberEntryViewModel), new PropertyMetadata(OnNumberChanged));

        /// <summary>
        /// The wrapped entity is the source of every display value and of EntityID.
        /// </summary>
        private LightweightEntity _model;

        /// <summary>
        /// This static metadata callback receives the changed instance as d. The as-cast skips any
        /// object that is not this view model.
        /// </summary>
        private static void OnNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = d as TileNumberEntryViewModel;
            if (viewModel != null)
            {
                viewModel.RaisePropertyChanged(e);
            }
        }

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

        public int NumberTo
        {
            get { return (int)GetValue(NumberToProperty); }
            set { SetValue(NumberToProperty, value); }
        }

        public int NumberFrom
        {
            get { return (int)GetValue(NumberFromProperty); }
            set { SetValue(NumberFromProperty, value); }
        }

        public GenericListViewModel<HeavyweightEntityViewModel> AvailableGridLayers
        {
            get { return (GenericListViewModel<HeavyweightEntityViewModel>)GetValue(AvailableGridLayersProperty); }
            set { SetValue(AvailableGridLayersProperty, value); }
        }

        /// <summary>
        /// Uses the PropertyChangedCallback shape rather than INotifyPropertyChanged. Subscribers
        /// get the dependency property's change args, or empty args for selection changes.
        /// </summary>
        public event PropertyChangedCallback PropertyChanged;

        public long EntityID
        {
            get { return _model.ID; }
        }

        public TileNumberEntryViewModel(LightweightEntity entity)
        {
            _model = entity;
            _model.PropertyChanged += (sender, e) =>
            {
                UpdateAll();
            };

            // Display values are filled before the numbers are set.
            UpdateAll();

            // These setters go through OnNumberChanged, but nothing can have subscribed to
            // PropertyChanged inside the constructor, so nothing is raised.
            NumberTo = -1;
            NumberFrom = -1;
            AvailableGridLayers = new GenericListViewModel<HeavyweightEntityViewModel>();
            var availableGridLayers = new List<GridLayerEntity>(GridLayerEntity.GetGridLayerDefinitions());
            // Last() throws InvalidOperationException if GetGridLayerDefinitions yields no
            // definitions.
            availableGridLayers.Remove(availableGridLayers.Last()); //remove All (no need for the user, use 0 instead)

            foreach (var gridLayer in availableGridLayers)
            {
                AvailableGridLayers.Elements.Add(new HeavyweightEntityViewModel(gridLayer));
            }
            // A selection change is not tied to one dependency property, so it is forwarded with
            // empty args.
            AvailableGridLayers.SelectionChanged += AvailableGridLayersOnPropertyChanged;
        }

        private void AvailableGridLayersOnPropertyChanged(HeavyweightEntityViewModel obj)
        {
            RaisePropertyChanged(new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Resolves the installation through the InstallationManager instance from the entity's
        /// InstallationID, then reads the branch name through that installation's agent. Path holds
        /// only the logical parent's name. All four values are rebuilt on every entity change,
        /// whichever property changed. The icon is built from the installation ID, the media ID and
        /// 16.
        /// </summary>
        void UpdateAll()
        {
            var installation = InstallationManager.GetInstance().GetInstallation(_model.InstallationID);
            var entityAgent = installation.EntityAgent;
            Branch = entityAgent.GetLightweightEntity(_model.GetBranchID()).Name;
            Path = _model.GetLogicalParent().Name;
            Name = _model.Name;
            ImageIdentifier = new ImageIdentifier(_model.InstallationID, _model.MediaID, 16);
        }

        private void RaisePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The null check skips raising when there are no subscribers, as during construction.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
    }
}

/*
 * Represents one node in a tree of configuration pages, with its state held in WPF dependency
 * properties so a tree view can bind its name, selection and expansion. Each node owns an
 * observable ChildNodes collection. Whenever that collection is replaced, the node moves its
 * CollectionChanged subscription to the new one, so adding or removing children keeps IsExpanded
 * in step with whether any children exist. Level counts depth from a root at 0; the constructors
 * derive it from ParentNode and AddChild resets it. Nodes built by the two-argument constructor
 * keep Name in step with the page's PageCaption.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Specialized;
using System.ComponentModel;

namespace SolneDor.Controls
{
    public class ConfigLayerNodeEntry : DependencyObject
    {
        public static readonly DependencyProperty ChildNodesProperty = DependencyProperty.Register(
          "ChildNodes", typeof(ObservableCollection<ConfigLayerNodeEntry>), typeof(ConfigLayerNodeEntry), new UIPropertyMetadata(null, OnChildNodesChange));
        public ObservableCollection<ConfigLayerNodeEntry> ChildNodes
        {
            get { return (ObservableCollection<ConfigLayerNodeEntry>)GetValue(ConfigLayerNodeEntry.ChildNodesProperty); }
            set { SetValue(ConfigLayerNodeEntry.ChildNodesProperty, value); }
        }
        /// <summary>
        /// Static change callback for ChildNodes. It also fires for the assignment in each
        /// constructor (old value null), which is how every node gets its first CollectionChanged
        /// subscription.
        /// </summary>
        private static void OnChildNodesChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var moduleNavEntry = source as ConfigLayerNodeEntry;
            if (moduleNavEntry == null)
            {
                return;
            }

            var oldChildNodes = e.OldValue as ObservableCollection<ConfigLayerNodeEntry>;
            var newChildNodes = e.NewValue as ObservableCollection<ConfigLayerNodeEntry>;

            moduleNavEntry.OnChildNodesChange(oldChildNodes, newChildNodes);

        }
        /// <summary>
        /// Unhooks the old collection before hooking the new one, so a replaced collection no
        /// longer drives this node's IsExpanded.
        /// </summary>
        private void OnChildNodesChange(ObservableCollection<ConfigLayerNodeEntry> oldValue, ObservableCollection<ConfigLayerNodeEntry> newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnChildNodesCollectionChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += OnChildNodesCollectionChanged;
            }
        }

        /// <summary>
        /// Any add, remove, replace or reset recomputes expansion from the current count. For
        /// example, adding the first child expands the node and clearing all children collapses it.
        /// A collapsed node with children is expanded again when another child is added.
        /// </summary>
        private void OnChildNodesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsExpanded = ChildNodes.Count > 0;
        }

        /// <summary>
        /// Works as a toggle that will not open a leaf. An expanded node becomes collapsed. A
        /// collapsed node becomes expanded only when it has at least one child; with zero children
        /// it stays collapsed.
        /// </summary>
        public void UpdateIsExpandedState()
        {
            IsExpanded = !IsExpanded && ChildNodes.Count > 0;            
        }

        /// <summary>
        /// The page shown for this node; null for nodes built from a name alone.
        /// </summary>
        public IConfigPageViewModel ConfigPageViewModel;

        /// <summary>
        /// Null for a root; set by the constructors and by AddChild.
        /// </summary>
        public ConfigLayerNodeEntry ParentNode;

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name", typeof(string), typeof(ConfigLayerNodeEntry), new UIPropertyMetadata(string.Empty));
        public string Name
        {
            get { return (string)GetValue(ConfigLayerNodeEntry.NameProperty); }
            set { SetValue(ConfigLayerNodeEntry.NameProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the value is null until a view model is assigned.
        /// </summary>
        public static readonly DependencyProperty RecordOnMotionCheckedProperty = DependencyProperty.Register(
   "RecordOnMotionChecked", typeof(MultiConfigViewModel<bool>), typeof(ConfigLayerNodeEntry));

        public MultiConfigViewModel<bool> RecordOnMotionChecked
        {
            get { return (MultiConfigViewModel<bool>)GetValue(ConfigLayerNodeEntry.RecordOnMotionCheckedProperty); }
            set { SetValue(ConfigLayerNodeEntry.RecordOnMotionCheckedProperty, value); }
        }

        /// <summary>
        /// Defaults to true, unlike the other flags, which default to false.
        /// </summary>
        public static readonly DependencyProperty IsSelectableProperty = DependencyProperty.Register(
            "IsSelectable", typeof(bool), typeof(ConfigLayerNodeEntry), new UIPropertyMetadata(true));
        public bool IsSelectable
        {
            get { return (bool)GetValue(ConfigLayerNodeEntry.IsSelectableProperty); }   
            set { SetValue(ConfigLayerNodeEntry.IsSelectableProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(ConfigLayerNodeEntry), new UIPropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(ConfigLayerNodeEntry.IsSelectedProperty); }
            set { SetValue(ConfigLayerNodeEntry.IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
  "IsExpanded", typeof(bool), typeof(ConfigLayerNodeEntry), new UIPropertyMetadata(false));
        public bool IsExpanded
        {
            get { return (bool)GetValue(ConfigLayerNodeEntry.IsExpandedProperty); }
            set { SetValue(ConfigLayerNodeEntry.IsExpandedProperty, value); }
        }

        public static readonly DependencyProperty IsBaseProfileProperty = DependencyProperty.Register(
"IsBaseProfile", typeof(bool), typeof(ConfigLayerNodeEntry), new UIPropertyMetadata(false));
        public bool IsBaseProfile
        {
            get { return (bool)GetValue(ConfigLayerNodeEntry.IsBaseProfileProperty); }
            set { SetValue(ConfigLayerNodeEntry.IsBaseProfileProperty, value); }
        }

        public delegate string UpdateNameDelegate();

        public UpdateNameDelegate UpdateName;
        private int _levelProperty;

        /// <summary>
        /// A plain CLR property, not a dependency property, so changes raise no notification and
        /// bindings do not see later updates. Root nodes keep the default 0.
        /// </summary>
        public int Level
        {
            get
            {
                return this._levelProperty;
            }

            set
            {
                this._levelProperty = value;
            }
        }

        public ConfigLayerNodeEntry(string name)
        {
            this.Name = name;

            ChildNodes = new ObservableCollection<ConfigLayerNodeEntry>();
        }

        /// <summary>
        /// The page is dereferenced for the PropertyChanged subscription, so a null
        /// configPageViewModel throws NullReferenceException here.
        /// </summary>
        public ConfigLayerNodeEntry(IConfigPageViewModel configPageViewModel, ConfigLayerNodeEntry parentNode)
        {
            this.ParentNode = parentNode;
            if (ParentNode != null)
            {
                // Depth is one below the parent: a parent at Level 2 gives 3.
                this._levelProperty = ParentNode.Level + 1;
            }
            configPageViewModel.PropertyChanged += OnConfigPagePropertyChanged;
            this.Name = configPageViewModel.PageCaption;
            this.ConfigPageViewModel = configPageViewModel;

            ChildNodes = new ObservableCollection<ConfigLayerNodeEntry>();
        }

        /// <summary>
        /// Every property other than PageCaption is ignored.
        /// </summary>
        private void OnConfigPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (!string.Equals("PageCaption", e.PropertyName))
            {
                return;
            }

            // Name is a dependency property, which WPF lets only the owning thread set. When
            // DelegateUtils.CheckAccess reports false, the handler is re-run with the same
            // arguments through DelegateUtils.Invoke and this call returns.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new PropertyChangedEventHandler(OnConfigPagePropertyChanged), sender, e);
                return;
            }

            this.Name = ConfigPageViewModel.PageCaption;
        }

        /// <summary>
        /// Unlike the page constructor, this one takes the name explicitly and does not subscribe
        /// to the page, so later caption changes do not update Name.
        /// </summary>
        public ConfigLayerNodeEntry(string name, ConfigPageViewModel configPageViewModel, ConfigLayerNodeEntry parentNode)
        {
            this.ParentNode = parentNode;
            if (ParentNode != null)
            {
                this._levelProperty = ParentNode.Level + 1;
            }
            this.Name = name;
            this.ConfigPageViewModel = configPageViewModel;

            ChildNodes = new ObservableCollection<ConfigLayerNodeEntry>();
        }

        /// <summary>
        /// Reparents an existing node by setting its ParentNode and Level to one below this node,
        /// then adds it; through the collection handler, this also expands this node. Only the
        /// added node's Level is set; the levels of its own children stay as they were.
        /// </summary>
        public void AddChild(ConfigLayerNodeEntry configLayerNodeEntry)
        {
            configLayerNodeEntry.ParentNode = this;
            configLayerNodeEntry._levelProperty = this.Level + 1;
            ChildNodes.Add(configLayerNodeEntry);
        }

        /// <summary>
        /// The new node follows the page's caption and, once added, expands this node.
        /// </summary>
        public void AddChild(ConfigPageViewModel configPageViewModel)
        {
            ConfigLayerNodeEntry child = new ConfigLayerNodeEntry(configPageViewModel, this);
            child._levelProperty = this.Level + 1;
            ChildNodes.Add(child);
        }
    }
}

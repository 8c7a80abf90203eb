/*
 * Wraps either a plain label with a caller-chosen ID or a business entity as a checkable row for a
 * query panel, holding its state in WPF dependency properties the view can bind to. When built
 * from an entity, it subscribes to the entity's change notifications and copies the entity's
 * inherited enabled flag, inherited status and image into its own properties. Storing the status
 * also recomputes IsError. Toggling IsChecked raises IsCheckedChanged with the row's ID, which is
 * how owners learn of checkbox clicks, and several properties route reads and writes through the
 * dispatcher so background code can use them.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using System;
using System.ComponentModel;
using System.Windows;

namespace SolneDor.Controls
{
    public class QueryPanelItemViewModel : DependencyObject, IComparable
    {
        #region Dependency Properties

        /// <summary>
        /// Registered with a change callback, so every effective change of IsChecked, from code or
        /// a binding, fires IsCheckedChanged; setting the value it already holds raises nothing.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(QueryPanelItemViewModel), new UIPropertyMetadata(OnIsCheckedChanged));
        public static readonly DependencyProperty InheritedEnabledProperty =
            DependencyProperty.Register("InheritedEnabled", typeof(bool), typeof(QueryPanelItemViewModel));
        public static readonly DependencyProperty InheritedStatusProperty =
            DependencyProperty.Register("InheritedStatus", typeof(int), typeof(QueryPanelItemViewModel));
        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.Register("IsError", typeof(bool), typeof(QueryPanelItemViewModel));
        public static readonly DependencyProperty ImageIdentifierProperty =
            DependencyProperty.Register("ImageIdentifier", typeof(ImageIdentifier), typeof(QueryPanelItemViewModel));
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(QueryPanelItemViewModel), new UIPropertyMetadata(null));
        /// <summary>
        /// Defaults to true, so rows built by constructors that take no isCheckable flag stay
        /// checkable.
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty =
            DependencyProperty.Register("IsCheckable", typeof(bool), typeof(QueryPanelItemViewModel), new UIPropertyMetadata(true));

        #endregion

        #region Delegates

        public delegate void IsCheckedChangedEventHandler(long id, bool isChecked);

        #endregion

        #region Events

        /// <summary>
        /// Raised from OnIsCheckedChanged with ID and the new state; handlers attached after
        /// construction never see the constructors' initial IsChecked assignment.
        /// </summary>
        public event IsCheckedChangedEventHandler IsCheckedChanged;

        #endregion

        #region Properties

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }
        /// <summary>
        /// Set only by the entity constructors; null for rows built from a plain name.
        /// </summary>
        public LightweightEntity Entity { get; private set; }
        public string DisplayName
        {
            get
            {
                return (string)GetValue(DisplayNameProperty);
            }
            set
            {
                SetValue(DisplayNameProperty, value);
            }
        }
        /// <summary>
        /// For entity rows this is the entity's ID; for name rows it is the caller's value, such as
        /// the negative group markers the system panel passes.
        /// </summary>
        public long ID { get; private set; }
        public bool IsCheckable
        {
            get
            {
                return (bool)GetValue(IsCheckableProperty);
            }
            set
            {
                SetValue(IsCheckableProperty, value);
            }
        }
        public bool InheritedEnabled
        {
            get
            {
                // Off the owning thread the read is sent synchronously through Invoke and
                // re-enters this getter on the dispatcher thread, so the caller blocks until the
                // value comes back.
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => { return InheritedEnabled; });
                }
                else
                {
                    return (bool)GetValue(InheritedEnabledProperty);
                }
            }
            set
            {
                // Writes from other threads are queued with BeginInvoke and return at once, so a
                // read on the same thread right afterwards may still see the old value.
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => { InheritedEnabled = value; }));
                }
                else
                {
                    SetValue(InheritedEnabledProperty, value);
                }
            }
        }
        public int InheritedStatus
        {
            get
            {
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => { return InheritedStatus; });
                }
                else
                {
                    return (int)GetValue(InheritedStatusProperty);
                }
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => { InheritedStatus = value; }));
                }
                else
                {
                    SetValue(InheritedStatusProperty, value);
                    // Runs after SetValue so IsError is derived from the value just stored; a
                    // write queued from another thread recomputes IsError only when it finally
                    // executes.
                    UpdateError();
                }
            }
        }
        public ImageIdentifier ImageIdentifier
        {
            get
            {
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => { return ImageIdentifier; });
                }
                else
                {
                    return (ImageIdentifier)GetValue(ImageIdentifierProperty);
                }
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => { ImageIdentifier = value; }));
                }
                else
                {
                    SetValue(ImageIdentifierProperty, value);
                }
            }
        }
        public bool IsError
        {
            get
            {
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => { return IsError; });
                }
                else
                {
                    return (bool)GetValue(IsErrorProperty);
                }
            }
            private set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => { IsError = value; }));
                }
                else
                {
                    SetValue(IsErrorProperty, value);
                }
            }
        }
        /// <summary>
        /// Set only by the priority constructor; every other row keeps 0.
        /// </summary>
        public int Priority { get; private set; }

        #endregion

        #region Constructor

        public QueryPanelItemViewModel(string name, bool isCheckable, bool isChecked, long id)
            : this(name, isChecked, id)
        {
            // Applied after the chained constructor, so it overrides the registered default of
            // true.
            IsCheckable = isCheckable;
        }

        public QueryPanelItemViewModel(string name, bool isChecked, long id)
        {
            DisplayName = name;
            IsChecked = isChecked;
            ID = id;
        }

        public QueryPanelItemViewModel(LightweightEntity entity, bool isChecked, int priority)
            : this(entity, isChecked)
        {
            Priority = priority;
        }

        public QueryPanelItemViewModel(LightweightEntity entity, bool isChecked)
        {
            // With a null entity nothing is assigned: DisplayName stays null, ID stays 0 and
            // IsChecked stays false, whatever isChecked says.
            if (entity != null)
            {
                Entity = entity;
                Entity.PropertyChanged += OnEntityPropertyChanged;
                // Called once directly with null arguments, which the handler ignores, to seed the
                // inherited values and the image before any change arrives.
                OnEntityPropertyChanged(null, null);
                DisplayName = Entity.LocalizedName;
                ID = Entity.ID;
                IsChecked = isChecked;
            }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Static because WPF property callbacks are static; the instance comes from source, and
        /// the event is raised only when a handler is attached.
        /// </summary>
        private static void OnIsCheckedChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var def = (QueryPanelItemViewModel)source;
            if (def.IsCheckedChanged != null)
            {
                def.IsCheckedChanged(def.ID, (bool)args.NewValue);
            }
        }

        /// <summary>
        /// Refreshes all three mirrored values on any entity change, whichever property changed, so
        /// e is never read.
        /// </summary>
        private void OnEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InheritedEnabled = Entity.InheritedEnabled;
            InheritedStatus = Entity.InheritedStatus;
            ImageIdentifier = new ImageIdentifier(Entity.InstallationID, Entity.MediaID, 16);
        }

        private void UpdateError()
        {
            IsError = InheritedStatus.IsStatusError();
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Orders rows by DisplayName with the culture-sensitive string.CompareTo; any object that
        /// is not a QueryPanelItemViewModel compares as equal and yields 0.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj is QueryPanelItemViewModel)
            {
                var other = obj as QueryPanelItemViewModel;
                return DisplayName.CompareTo(other.DisplayName);
            }
            return 0;
        }

        #endregion
    }
}

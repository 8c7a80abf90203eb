using System.Windows;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Viewmodel for items in GenericDataFieldHeaderListViewModel
    /// </summary>
    public class GenericDataFieldHeaderItemViewModel : DependencyObject
    {
        public delegate void ChangeOccuredEventHandler();

        /// <summary>
        /// Raised whenever Title, IsObligatory or IsSearchable changes, including the three sets
        /// made in the constructor. No handler can be attached before those sets run, so they raise
        /// nothing.
        /// </summary>
        public event ChangeOccuredEventHandler OnHeaderItemChanged;

        public static readonly DependencyProperty TitleProperty =
           DependencyProperty.Register("Title", typeof(string), typeof(GenericDataFieldHeaderItemViewModel), new UIPropertyMetadata(OnPropertyChanged));

        public static readonly DependencyProperty IsObligatoryProperty =
           DependencyProperty.Register("IsObligatory", typeof(bool), typeof(GenericDataFieldHeaderItemViewModel), new UIPropertyMetadata(OnPropertyChanged));

        public static readonly DependencyProperty IsSearchableProperty =
            DependencyProperty.Register("IsSearchable", typeof(bool), typeof(GenericDataFieldHeaderItemViewModel), new UIPropertyMetadata(OnPropertyChanged));

        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // The direct cast is valid because these properties are registered only for this type.
            GenericDataFieldHeaderItemViewModel vm = (GenericDataFieldHeaderItemViewModel)source;
            if (vm.OnHeaderItemChanged != null)
                vm.OnHeaderItemChanged();
        }

        /// <summary>
        /// Gets the header.
        /// </summary>
        /// <value>The header.</value>
        public GenericDataFieldHeader Header { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is searchable.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is searchable; otherwise, <c>false</c>.
        /// </value>
        public bool IsSearchable
        {
            get
            {
                return (bool)GetValue(IsSearchableProperty);
            }
            set
            {
                SetValue(IsSearchableProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is obligatory.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is obligatory; otherwise, <c>false</c>.
        /// </value>
        public bool IsObligatory
        {
            get
            {
                return (bool)GetValue(IsObligatoryProperty);
            }
            set
            {
                SetValue(IsObligatoryProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericDataFieldHeaderItemViewModel"/> class.
        /// </summary>
        /// <param name="header">The handed over Header.</param>
        public GenericDataFieldHeaderItemViewModel(GenericDataFieldHeader header)
        {
            Header = header;
            // Copies the header's values into the editable properties. A null header throws here.
            Title = header.Title;
            IsObligatory = header.Obligation;
            IsSearchable = header.Searchable;
        }
    }
}

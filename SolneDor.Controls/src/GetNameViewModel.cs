/*
 * Holds the state of a dialog that asks for a name: its position, texts, the entered name and
 * whether OK is enabled. Changes to Message, Name and IsEditEnabled run OnPropertyChanged, which
 * recomputes ButtonOKEnabled through the virtual CalculateButtonOKEnabled so that subclasses can
 * add conditions. Init takes a WindowBounds and copies a stored position into Left/Top.
 * UpdateConfiguration later writes the position back, so Init must run first.
 */
using System.Windows;
using SolneDor.Base.Configuration;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class GetNameViewModel : DependencyObject
    {
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(int), typeof(GetNameViewModel), new UIPropertyMetadata(0));
        public int Top
        {
            get
            {
                return (int)GetValue(TopProperty);
            }
            set
            {
                SetValue(TopProperty, value);
            }
        }

        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(int), typeof(GetNameViewModel), new UIPropertyMetadata(0));
        public int Left
        {
            get
            {
                return (int)GetValue(LeftProperty);
            }
            set
            {
                SetValue(LeftProperty, value);
            }
        }

        /// <summary>
        /// Title and TitleWithColon default to localized text from Resource1 and can be overridden
        /// per dialog.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(GetNameViewModel), new UIPropertyMetadata(Resource1.Name));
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

        public static readonly DependencyProperty TitleWithColonProperty = DependencyProperty.Register("TitleWithColon", typeof(string), typeof(GetNameViewModel), new UIPropertyMetadata(Resource1.NameWithColon));
        public string TitleWithColon
        {
            get
            {
                return (string)GetValue(TitleWithColonProperty);
            }
            set
            {
                SetValue(TitleWithColonProperty, value);
            }
        }

        /// <summary>
        /// Changing Message also triggers a recalculation, although the base check only looks at
        /// Name.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(GetNameViewModel), new UIPropertyMetadata(string.Empty, OnPropertyChanged));
        public string Message
        {
            get
            {
                return (string)GetValue(MessageProperty);
            }
            set
            {
                SetValue(MessageProperty, value);
            }
        }

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(GetNameViewModel), new UIPropertyMetadata(string.Empty, OnPropertyChanged));
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Starts as true and is recalculated only after one of the properties that carry the
        /// OnPropertyChanged callback changes.
        /// </summary>
        public static readonly DependencyProperty ButtonOKEnabledProperty = DependencyProperty.Register("ButtonOKEnabled", typeof(bool), typeof(GetNameViewModel), new UIPropertyMetadata(true));
        public bool ButtonOKEnabled
        {
            get
            {
                return (bool)GetValue(ButtonOKEnabledProperty);
            }
            set
            {
                SetValue(ButtonOKEnabledProperty, value);
            }
        }

        public static readonly DependencyProperty IsEditEnabledProperty = DependencyProperty.Register("IsEditEnabled", typeof(bool), typeof(GetNameViewModel), new UIPropertyMetadata(true, OnPropertyChanged));
        public bool IsEditEnabled
        {
            get
            {
                return (bool)GetValue(IsEditEnabledProperty);
            }
            set
            {
                SetValue(IsEditEnabledProperty, value);
            }
        }
        /// <summary>
        /// Mirrors the stored bounds' Initialized flag as it was when Init ran.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// One static callback serves every registering property, including those of subclasses; it
        /// is a no-op when the object is not a GetNameViewModel.
        /// </summary>
        protected static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = d as GetNameViewModel;
            viewModel?.UpdateButtonOKEnabled();
        }

        protected virtual void UpdateButtonOKEnabled()
        {
            // Always goes through the virtual calculation, so a subclass override takes effect
            // without overriding this method.
            ButtonOKEnabled = CalculateButtonOKEnabled();
        }

        protected virtual bool CalculateButtonOKEnabled()
        {
            // Whitespace-only names count as empty and keep OK disabled.
            return !string.IsNullOrWhiteSpace(Name);
        }

        /// <summary>
        /// Holds the bounds object passed to Init, which UpdateConfiguration later writes back
        /// into.
        /// </summary>
        private WindowBounds StoredConfigData { get; set; }

        /// <summary>
        /// A stored position is applied only when the bounds were initialized before; otherwise
        /// Left and Top keep their default of 0.
        /// </summary>
        public void Init(WindowBounds conf)
        {
            StoredConfigData = conf;
            Initialized = StoredConfigData.Initialized;

            if (Initialized)
            {
                Left = StoredConfigData.Left;
                Top = StoredConfigData.Top;
            }
        }

        /// <summary>
        /// Marks the stored bounds as initialized and saves only Left and Top. It throws a
        /// NullReferenceException if Init has not been called.
        /// </summary>
        public void UpdateConfiguration()
        {
            StoredConfigData.Initialized = true;
            StoredConfigData.Left = Left;
            StoredConfigData.Top = Top;
        }
    }
}

/*
 * Backs a message dialog, holding the title, message text, a name, an image path and whether the
 * OK button is enabled, all as dependency properties. The constructor picks the title, name and
 * icon from the dialog kind, and falls back to a caption from the caller and no image. Changes to
 * Message, Messages or Name all run one static callback that recomputes ButtonOkEnabled through
 * two virtual methods, so a derived class can change the rule without touching the properties.
 */
namespace SolneDor.Controls
{
    using System.Windows;

    using SolneDor.Base;
    using SolneDor.TextResources;

    public class DisplayMessagesViewModel : DependencyObject
    {
        /// <summary>
        /// The default title comes from the text resources. Every constructor branch overwrites it.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DisplayMessagesViewModel), new UIPropertyMetadata(Resource1.Name));

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message",
            typeof(string),
            typeof(DisplayMessagesViewModel),
            new UIPropertyMetadata(string.Empty, OnPropertyChanged));

        public static readonly DependencyProperty MessagesProperty = DependencyProperty.Register(
            "Messages",
            typeof(string),
            typeof(DisplayMessagesViewModel),
            new UIPropertyMetadata(string.Empty, OnPropertyChanged));

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name",
            typeof(string),
            typeof(DisplayMessagesViewModel),
            new UIPropertyMetadata(string.Empty, OnPropertyChanged));

        /// <summary>
        /// Starts as true. It is recalculated only after one of the three watched properties
        /// actually changes value.
        /// </summary>
        public static readonly DependencyProperty ButtonOkEnabledProperty = DependencyProperty.Register("ButtonOkEnabled", typeof(bool), typeof(DisplayMessagesViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// A pack-style path to an image in the image resource assembly. The constructor replaces
        /// it in every branch, with null for unlisted kinds.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(string), typeof(DisplayMessagesViewModel), new UIPropertyMetadata(@"/SolneDor.ImageResources;component/Images/Logo.png"));

        public string Title
        {
            get
            {
                return (string)this.GetValue(TitleProperty);
            }

            set
            {
                this.SetValue(TitleProperty, value);
            }
        }

        public string Message
        {
            get
            {
                return (string)this.GetValue(MessageProperty);
            }

            set
            {
                this.SetValue(MessageProperty, value);
            }
        }

        public string Messages
        {
            get
            {
                return (string)this.GetValue(MessagesProperty);
            }

            set
            {
                this.SetValue(MessagesProperty, value);
            }
        }

        public string Name
        {
            get
            {
                return (string)this.GetValue(NameProperty);
            }

            set
            {
                this.SetValue(NameProperty, value);
            }
        }

        public bool ButtonOkEnabled
        {
            get
            {
                return (bool)this.GetValue(ButtonOkEnabledProperty);
            }

            set
            {
                this.SetValue(ButtonOkEnabledProperty, value);
            }
        }

        public string ImageSource
        {
            get
            {
                return (string)this.GetValue(ImageSourceProperty);
            }

            set
            {
                this.SetValue(ImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Passes an empty caption, so an image kind outside the four handled cases leaves Name and
        /// Title empty.
        /// </summary>
        public DisplayMessagesViewModel(string message, VmsDialogImage image)
            : this(message, string.Empty, image)
        {
        }
        public DisplayMessagesViewModel(string message, string caption, VmsDialogImage image)
        {
            // Assigned first. If message differs from the empty default, this already fires the
            // callback and computes ButtonOkEnabled from the still-empty Name. The Name assignment
            // below recalculates it whenever Name changes.
            this.Message = message;
            switch (image)
            {
                case VmsDialogImage.Error:
                    {
                        // The chained assignment gives Title and then Name the same resource
                        // caption. Under the base rule, Name receiving a non-blank caption is what
                        // enables OK.
                        this.Name = this.Title = Resource1.Common_Caption_Error;
                        this.ImageSource = @"/SolneDor.ImageResources;component/Images/dialog_error.png";
                        return;
                    }

                case VmsDialogImage.Information:
                    {
                        this.Name = this.Title = Resource1.Common_Caption_Info;
                        this.ImageSource = @"/SolneDor.ImageResources;component/Images/dialog_info.png";
                        return;
                    }

                case VmsDialogImage.Question:
                    {
                        this.Name = this.Title = Resource1.Common_Caption_Question;
                        this.ImageSource = @"/SolneDor.ImageResources;component/Images/dialog_question.png";
                        return;
                    }

                case VmsDialogImage.Warning:
                    {
                        this.Name = this.Title = Resource1.Common_Caption_Warn;
                        this.ImageSource = @"/SolneDor.ImageResources;component/Images/dialog_warning.png";
                        return;
                    }

                // Any other kind shows no icon, and the caller's caption becomes both title and
                // name. A blank caption therefore leaves OK disabled once the callback has run.
                default:
                    {
                        this.ImageSource = null;
                        this.Name = this.Title = caption;
                        return;
                    }
            }
        }

        /// <summary>
        /// The shared change callback for Message, Messages and Name. It ignores the changed value
        /// and only asks the instance to recompute.
        /// </summary>
        protected static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = d as DisplayMessagesViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateButtonOkEnabled();
            }
        }

        protected virtual void UpdateButtonOkEnabled()
        {
            this.ButtonOkEnabled = this.CalculateButtonOkEnabled();
        }

        /// <summary>
        /// The base rule looks only at Name: "Report" enables OK, while null, empty or whitespace
        /// such as "  " disables it.
        /// </summary>
        protected virtual bool CalculateButtonOkEnabled()
        {
            return !string.IsNullOrWhiteSpace(this.Name);
        }
    }
}

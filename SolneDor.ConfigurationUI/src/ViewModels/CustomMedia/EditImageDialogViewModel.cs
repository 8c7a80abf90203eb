/*
 * Backs a dialog for editing a custom image's name and file. Dependency properties hold the name
 * and a decoded preview, while NameChanged and ImageChanged record edits made after construction.
 * Choosing a file through NewImageCommand checks its size, then sets Name and Image. The Image
 * setter decodes the file into PreviewImage and rolls back if decoding fails. OkCommand and
 * AbortCommand only record Result, which the caller reads together with the change flags.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Forms;

using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;
using System.IO;
using System.Linq;

namespace SolneDor.ConfigurationUI.ViewModels.CustomMedia
{
    public class EditImageDialogViewModel : DependencyObject
    {
        protected static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EditImageDialogViewModel));

        #region ReadProperties as DependencyProperties

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof (string), typeof (EditImageDialogViewModel),
                new UIPropertyMetadata(null, OnNameChange));

        private string _imageProperty;

        public static readonly DependencyProperty PreviewImageProperty =
            DependencyProperty.Register("PreviewImage", typeof (BitmapFrame), typeof (EditImageDialogViewModel),
                new UIPropertyMetadata(null));

        #endregion
        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// WPF calls this static callback when Name changes. It forwards the old and new strings to
        /// the instance overload and ignores any other DependencyObject type.
        /// </summary>
        private static void OnNameChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var node = source as EditImageDialogViewModel;
            if (node == null)
            {
                return;
            }

            var oldValue = (string) e.OldValue;
            var newValue = (string) e.NewValue;

            node.OnNameChange(oldValue, newValue);
        }

        /// <summary>
        /// Records whether the value differs. The constructor clears the flag after its own
        /// assignment of Name, so only later edits count.
        /// </summary>
        private void OnNameChange(string oldValue, string newValue)
        {
            NameChanged = (oldValue != newValue);
        }

        public BitmapFrame PreviewImage
        {
            get { return (BitmapFrame) GetValue(PreviewImageProperty); }
            set { SetValue(PreviewImageProperty, value); }
        }

        public string Image
        {
            get
            {
                return _imageProperty;
            }
            set
            {
                // The constructor clears ImageChanged after its assignment; any later assignment
                // sets it true, even to the same path. A file that cannot be decoded is not kept.
                var previousImage = _imageProperty;
                var previousChanged = ImageChanged;
                ImageChanged = true;
                _imageProperty = value;

                // A null or whitespace path skips decoding. The path is stored and marked changed,
                // while PreviewImage keeps its previous bitmap.
                if (!string.IsNullOrWhiteSpace(_imageProperty))
                {
                    try
                    {
                        // With OnLoad, the whole image is read into memory during Create, so the
                        // bitmap does not depend on the file afterwards. An unreadable or
                        // unsupported file throws here.
                        this.PreviewImage = BitmapFrame.Create(new Uri(_imageProperty),
                            BitmapCreateOptions.None,
                            BitmapCacheOption.OnLoad);
                    }
                    catch
                    {
                        Log.Warn("Image", "Image format not supported.");
                        // Restoring both the path and the flag leaves the view model as it was
                        // before this assignment. PreviewImage is only set on success, so it also
                        // stays unchanged.
                        _imageProperty = previousImage;
                        ImageChanged = previousChanged;
                    }
                }
            }
        }

        public bool NameChanged { get; private set; } = false;

        public bool ImageChanged { get; private set; } = false;

        public ICommand NewImageCommand { get; private set; }

        public ICommand OkCommand { get; private set; }

        public ICommand AbortCommand { get; private set; }

        public VmsDialogResult Result { get; private set; }

        public EditImageDialogViewModel(string name, string image)
        {
            this.NewImageCommand = new RelayCommand(param => this.NewImage());
            this.OkCommand = new RelayCommand(param => this.OkHandler());
            this.AbortCommand = new RelayCommand(param => this.AbortHandler());
            this.Result = VmsDialogResult.None;
            this.Name = name;
            this.NameChanged = false;
            // Seeding the field first means a failed decode in the setter rolls back to this same
            // path rather than to null.
            this._imageProperty = image;
            this.Image = image;
            this.ImageChanged = false;
        }

        private void NewImage()
        {
            OpenFileDialog dlg = new OpenFileDialog();

            dlg.Filter = Resource1.CustomMedia_AllFiles + " (*.*)|*.*|png (*.png)|*.png|jpg (*.jpg)|*.jpg|gif (*.gif)|*.gif";
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                // in bytes -> 50 KB
                int validationImageSize = 51200;
                if (File.ReadAllBytes(dlg.FileName).Count() > validationImageSize)
                {
                    VmsDialogs.ShowInfo(Resource1.CustomMedia_WarningImageCaption, Resource1.CustomMedia_WarningImageText);
                    return;
                }
                // For example, picking logo.png sets Name to "logo". Name is assigned before
                // Image, so it changes even if decoding then rejects the file.
                this.Name = Path.GetFileNameWithoutExtension(dlg.SafeFileName);
                this.Image = dlg.FileName;
            }
        }

        /// <summary>
        /// OK and Abort only set Result and do not validate anything.
        /// </summary>
        private void OkHandler()
        {
            this.Result = VmsDialogResult.OK;
        }

        private void AbortHandler()
        {
            this.Result = VmsDialogResult.Abort;
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using SolneDor.Base;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Viewmodel for EditImageDialog 
    /// </summary>
    public class EditImageDialogViewModel : DependencyObject
    {
        // Logger
        protected static readonly Logger Log = LoggerFactory.GetLogger(typeof(EditImageDialogViewModel));

        #region DP - Name

        /// <summary>
        /// DependencyProeprty for Name
        /// </summary>
        public static readonly DependencyProperty NameProperty
            = DependencyProperty.Register("Name", typeof(string), typeof(EditImageDialogViewModel),
                                          new UIPropertyMetadata(null, OnNameChange));

        // Name of Image
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        private static void OnNameChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var ctd = source as EditImageDialogViewModel;
            if (ctd == null)
                return;

            var oldValue = (string)e.OldValue;
            var newValue = (string)e.NewValue;
            ctd.OnNameChange(oldValue, newValue);
        }

        /// <summary>
        /// Setting the same name again resets the flag, since only the last change counts.
        /// </summary>
        private void OnNameChange(string oldValue, string newValue)
        {
            NameChanged = (oldValue != newValue);
        }
        #endregion
        #region DP - PreviewImage

        /// <summary>
        /// DependencyProeprty for PreviewImage
        /// </summary>
        public static readonly DependencyProperty PreviewImageProperty
            = DependencyProperty.Register("PreviewImage", typeof(BitmapFrame), typeof(EditImageDialogViewModel),
                                          new UIPropertyMetadata(null));

        //BitmapFrame of Image
        public BitmapFrame PreviewImage
        {
            get
            {
                return (BitmapFrame)GetValue(PreviewImageProperty);
            }
            set
            {
                SetValue(PreviewImageProperty, value);
            }
        }
        #endregion

        #region Properties

        private string ImageProperty;

        // Image file as string 
        public string Image
        {
            get
            {
                return ImageProperty;
            }
            set
            {
                // The constructor clears ImageChanged after its assignment; any later set counts,
                // even with the same path. A file that cannot be decoded is not kept.
                var previousImage = ImageProperty;
                var previousChanged = ImageChanged;
                ImageChanged = true;
                ImageProperty = value;

                // An empty or blank path keeps the previous preview image.
                if (!string.IsNullOrWhiteSpace(ImageProperty))
                {
                    try
                    {
                        // OnLoad reads the file fully, so the chosen file is not left locked.
                        PreviewImage = BitmapFrame.Create(new Uri(ImageProperty),
                                                          BitmapCreateOptions.None,
                                                          BitmapCacheOption.OnLoad);
                    }
                    catch
                    {
                        Log.Warn("Image", "Image format not supported.");
                        ImageProperty = previousImage;
                        ImageChanged = previousChanged;
                    }
                }
            }
        }

        // Name property changed
        public bool NameChanged { get; private set; }

        // Image property changed
        public bool ImageChanged { get; private set; }

        // New Image command
        public ICommand NewImageCommand { get; private set; }

        // Ok Command
        public ICommand OkCommand { get; private set; }

        // Abort Command
        public ICommand AbortCommand { get; private set; }

        // Result of Dialog
        public VmsDialogResult Result { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor initialized with name and image file to edit
        /// </summary>
        /// <param name="name">Name of Image</param>
        /// <param name="image">ImageFile of Image as string</param>
        public EditImageDialogViewModel(string name, string image)
        {
            this.NewImageCommand = new RelayCommand(param => this.NewImage());
            this.OkCommand = new RelayCommand(param => this.OkHandler());
            this.AbortCommand = new RelayCommand(param => this.AbortHandler());

            // Result stays None until Ok or Abort is chosen, which lets the caller tell a closed
            // window apart.
            Result = VmsDialogResult.None;

            // Name is set before Image; the constructor's own assignment of the name does not
            // count as a change.
            Name = name;
            NameChanged = false;
            ImageProperty = image;
            Image = image;
            ImageChanged = false;
        }
        #endregion

        #region Commands

        // New Image Command
        private void NewImage()
        {
            var openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = SolneDor.TextResources.Resource1.CustomMedia_AllFiles +
                                    " (*.*)|*.*|png (*.png)|*.png|jpg (*.jpg)|*.jpg|gif (*.gif)|*.gif";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                //Icon should not be bigger than 50 kb
                int imageSizeInByte = File.ReadAllBytes(openFileDialog.FileName).Count();
                // 51200 bytes is 50 KB; a larger file is rejected and nothing is changed.
                if (imageSizeInByte > 51200)
                {
                    VmsDialogs.ShowInfo(SolneDor.TextResources.Resource1.CustomMedia_WarningImageCaption,
                                        SolneDor.TextResources.Resource1.CustomMedia_WarningImageText);
                    return;
                }
                
                
                // The name is set before the image, so a new file renames the entry first.
                Name = System.IO.Path.GetFileNameWithoutExtension(openFileDialog.SafeFileName);
                Image = openFileDialog.FileName;
              
            }
        }

        // Ok Command
        private void OkHandler()
        {
            Result = VmsDialogResult.Ok;
        }

        // Abort Command
        private void AbortHandler()
        {
            Result = VmsDialogResult.Cancel;
        }
        #endregion
    }
}

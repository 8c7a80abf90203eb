/*
 * Wraps an AccessControlPerson in WPF dependency properties so a view can bind to the person's
 * name, contact data, validity period and photo. The constructor and UpdateViewModel copy values
 * one way, from the person into the properties; nothing in this class writes edits back to the
 * person. During each update the raw image bytes are decoded and re-encoded into a BitmapImage by
 * ImageFromByteArray. IsSelected has no source in the person and is left for the view to set.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace SolneDor.Controls
{
    /// <summary>
    /// Deriving from DependencyObject gives change notification for bindings, but it also ties each
    /// instance to the thread that created it, so construction and UpdateViewModel must run on that
    /// thread.
    /// </summary>
    public class AccessControlPersonViewModel : DependencyObject
    {
        #region Dependencyproperties

        /// <summary>
        /// Each registered name matches a wrapper property below, and the metadata value is what a
        /// bound view shows until UpdateViewModel assigns something.
        /// </summary>
        public static readonly DependencyProperty FirstNameProperty =
            DependencyProperty.Register("FirstName", typeof(string), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(""));


        public static readonly DependencyProperty LastNameProperty =
            DependencyProperty.Register("LastName", typeof(string), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(""));

        public static readonly DependencyProperty AccessGroupProperty =
            DependencyProperty.Register("AccessGroup", typeof(string), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(""));

        public static readonly DependencyProperty WorkgroupProperty =
            DependencyProperty.Register("Workgroup", typeof(string), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(""));

        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(Boolean), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(BitmapImage), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(null));

        /// <summary>
        /// IsSelected has no counterpart in AccessControlPerson; it is view-side state that
        /// UpdateViewModel never touches.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(Boolean), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Both validity bounds default to DateTime.MinValue, which is also what a view sees for a
        /// view model built from a null person.
        /// </summary>
        public static readonly DependencyProperty ValidFromProperty = 
            DependencyProperty.Register("ValidFrom", typeof(DateTime), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(DateTime.MinValue));

        public static readonly DependencyProperty ValidToProperty =
            DependencyProperty.Register("ValidTo", typeof(DateTime), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(DateTime.MinValue));

        public static readonly DependencyProperty PhoneNumberProperty =
            DependencyProperty.Register("PhoneNumber", typeof(string), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(""));

        public static readonly DependencyProperty MobileNumberProperty =
            DependencyProperty.Register("MobileNumber", typeof(string), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(""));

        public static readonly DependencyProperty FaxNumberProperty =
            DependencyProperty.Register("FaxNumber", typeof(string), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(""));

        public static readonly DependencyProperty EmailAddressProperty =
            DependencyProperty.Register("EmailAddress", typeof(string), typeof(AccessControlPersonViewModel), new UIPropertyMetadata(""));

        #endregion

        /// <summary>
        /// Accesscontrol Person
        /// </summary>
        public AccessControlPerson Person;
        /// <summary>
        /// Like every wrapper below, this only forwards to GetValue and SetValue; WPF bindings go
        /// straight to the dependency property, so any logic added here would be skipped by them.
        /// </summary>
        public string FirstName
        {
            get { return (string)GetValue(FirstNameProperty); }
            set { SetValue(FirstNameProperty, value); }
        }
        public string LastName
        {
            get { return (string)GetValue(LastNameProperty); }
            set { SetValue(LastNameProperty, value); }
        }

        public string AccessGroup
        {
            get { return (string)GetValue(AccessGroupProperty); }
            set { SetValue(AccessGroupProperty, value); }
        }
        public string Workgroup
        {
            get { return (string)GetValue(WorkgroupProperty); }
            set { SetValue(WorkgroupProperty, value); }
        }
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }
        /// <summary>
        /// Rebuilt from the person's byte array on every UpdateViewModel call, and null when the
        /// person has no image.
        /// </summary>
        public BitmapImage ImageSource
        {
            get { return (BitmapImage)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty);  }
            set { SetValue(IsSelectedProperty, value); }
        }

        public DateTime ValidFrom
        {
            get { return (DateTime)GetValue(ValidFromProperty); }
            set { SetValue(ValidFromProperty, value); }
        }

        public DateTime ValidTo
        {
            get { return (DateTime)GetValue(ValidToProperty); }
            set { SetValue(ValidToProperty, value); }
        }

        public string PhoneNumber
        {
            get { return (string)GetValue(PhoneNumberProperty); }
            set { SetValue(PhoneNumberProperty, value); }
        }

        public string MobileNumber
        {
            get { return (string)GetValue(MobileNumberProperty); }
            set { SetValue(MobileNumberProperty, value); }
        }

        public string FaxNumber
        {
            get { return (string)GetValue(FaxNumberProperty); }
            set { SetValue(FaxNumberProperty, value); }
        }

        public string EmailAddress
        {
            get { return (string)GetValue(EmailAddressProperty); }
            set { SetValue(EmailAddressProperty, value); }
        }

        /// <summary>
        /// A null person leaves every property at its registered default and Person unset, because
        /// UpdateViewModel ignores null; an image decoding exception propagates out of the
        /// constructor.
        /// </summary>
        public AccessControlPersonViewModel(AccessControlPerson person)
        {
            UpdateViewModel(person);
        }

        /// <summary>
        /// Converts the person image to a displayable image
        /// </summary>
        /// <param name="imageArray">Image bytes</param>
        /// <returns>Image</returns>
        private BitmapImage ImageFromByteArray(byte[] imageArray)
        {
            // No bytes means no picture, so ImageSource becomes null; an empty or undecodable
            // array is not caught here, and Image.FromStream throws.
            if (imageArray == null)
                return null;

            //create an System.IO.Stream from the ObjectDataList
            MemoryStream ms = new MemoryStream();
            ms.Write(imageArray, 0, imageArray.Length);
            // Writing left the position at the end of the data, and Image.FromStream reads from
            // the current position, so the stream is rewound to 0 first.
            ms.Position = 0;

            //Load the stream as image
            Image gdlpicture = Image.FromStream(ms);            

            //Create a XAML BitmapImage and fill it with a copy of the System.Drawing.Image image
            var wcImage = new BitmapImage();
            // BitmapImage properties may only be set between BeginInit and EndInit; the source
            // stream is assigned inside that window and decoding happens at EndInit.
            wcImage.BeginInit();

            //conversion of System.Drawing.Image -> XAML accepted format (System.Windows.Imaging.BitmapImage)
            //in order to display it
            MemoryStream stream = new MemoryStream();
            // Re-encoding as BMP hands WPF a format it can decode, whatever format GDI+ read from
            // the original bytes.
            gdlpicture.Save(stream, ImageFormat.Bmp);
            // Save leaves the position at the end of the written data, so the stream is rewound
            // before WPF reads it.
            stream.Seek(0, SeekOrigin.Begin);

            wcImage.StreamSource = stream;
            wcImage.EndInit();

            return wcImage;
        }

        /// <summary>
        /// This function fills the ViewModel with data from the Person
        /// </summary>
        /// <param name="person">Person</param>
        public void UpdateViewModel(AccessControlPerson person)
        {             
            // A null person is ignored, and the view model keeps its current values.
            if (person != null)
            {
                // Person keeps the most recent non-null person passed in, so other code can reach
                // the underlying model through this view model.
                Person = person;
                FirstName = person.FirstName;
                LastName = person.LastName;                
                IsValid = person.IsValid;                
                ValidFrom = person.ValidFrom;
                ValidTo = person.ValidTo;
                
                // Only the first workgroup's name is shown; with no workgroups, Workgroup is not
                // reset and keeps whatever the previous update or the empty default left in it.
                if (person.Workgroups.Count > 0)
                    Workgroup = person.Workgroups[0].Name;

                PhoneNumber = person.PhoneNumber;
                FaxNumber = person.FaxNumber;
                MobileNumber = person.MobileNumber;
                EmailAddress = person.EmailAddress;

                // The picture is decoded again on every update, even when the bytes are unchanged.
                ImageSource = ImageFromByteArray(person.Image);
            }          
        }
    }
}

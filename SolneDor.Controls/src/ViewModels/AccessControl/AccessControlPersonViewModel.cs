/*
 * Flattens a person into display properties for a list row: names, validity, contact fields, the
 * name of the first group and workgroup, and an image decoded from the stored bytes.
 * UpdateViewModel can be called again to refresh the row from the same person or from another one.
 */
using System;
using GalaSoft.MvvmLight;
using System.IO;
using System.Windows.Media.Imaging;

namespace SolneDor.Controls.ViewModels.AccessControl
{
    public class AccessControlPersonViewModel : ObservableObject
    {
        private string _firstName;
        private string _lastName;
        private string _accessGroup;
        private string _workgroup;
        private bool _isValid;
        private BitmapImage _imageSource;
        private string _phoneNumber;
        private string _mobileNumber;
        private string _pagerNumber;
        private string _emailAddress;
        /// <summary>
        /// Stays DateTime.MinValue only if no person has been passed in.
        /// </summary>
        private DateTime _validFrom = DateTime.MinValue;
        private DateTime _validTo = DateTime.MinValue;
        /// <summary>
        /// Set to the last non-null person passed to UpdateViewModel.
        /// </summary>
        public AccessControlPerson Person;
  
        public string FirstName
        {
            get => _firstName;
            set => Set(ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => Set(ref _lastName, value);
        }

        public string AccessGroup
        {
            get => _accessGroup;
            set => Set(ref _accessGroup, value);
        }

        public string Workgroup
        {
            get => _workgroup;
            set => Set(ref _workgroup, value);
        }

        public bool IsValid
        {
            get => _isValid;
            set => Set(ref _isValid, value);
        }

        public BitmapImage ImageSource
        {
            get => _imageSource;
            set => Set(ref _imageSource, value);
        }

        public DateTime ValidFrom
        {
            get => _validFrom;
            set => Set(ref _validFrom, value);
        }

        public DateTime ValidTo
        {
            get => _validTo;
            set => Set(ref _validTo, value);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => Set(ref _phoneNumber, value);
        }

        public string MobileNumber
        {
            get => _mobileNumber;
            set => Set(ref _mobileNumber, value);
        }

        public string PagerNumber
        {
            get => _pagerNumber;
            set => Set(ref _pagerNumber, value);
        }

        public string EmailAddress
        {
            get => _emailAddress;
            set => Set(ref _emailAddress, value);
        }

        public AccessControlPersonViewModel(AccessControlPerson person)
        {
            UpdateViewModel(person);
        }

        /// <summary>
        /// Returns null when there are no bytes. Otherwise the bytes are decoded with
        /// System.Drawing and re-encoded as BMP into a second stream, which the BitmapImage reads.
        /// Bytes that cannot be decoded make Image.FromStream throw, and nothing in this class
        /// catches it.
        /// </summary>
        private BitmapImage ImageFromByteArray(byte[] imageArray)
        {
            // Convert byte[] to Image
            if (imageArray == null)
                return null;

            var ms = new MemoryStream();
            ms.Write(imageArray, 0, imageArray.Length);
            // Rewinds the stream after writing, so that decoding starts at the first byte.
            ms.Position = 0;
            System.Drawing.Image newImage = System.Drawing.Image.FromStream(ms);
            BitmapImage img = new BitmapImage();

            img.BeginInit();
            MemoryStream stream = new MemoryStream();
            newImage.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            // Rewinds the BMP stream, so that the BitmapImage reads it from the start.
            stream.Seek(0, SeekOrigin.Begin);
            img.StreamSource = stream;
            img.EndInit();

            return img;
        }

        /// <summary>
        /// A null person is ignored.
        /// </summary>
        public void UpdateViewModel(AccessControlPerson person)
        {
            if (person != null)
            {
                Person = person;
                FirstName = person.FirstName;
                LastName = person.LastName;
                IsValid = person.IsValid;
                ValidFrom = person.ValidFrom;
                ValidTo = person.ValidTo;

                // The group and workgroup names are only set when the lists are non-empty, so a
                // refresh from a person without them keeps the old names.
                if (person.Workgroups.Count > 0)
                {
                    Workgroup = person.Workgroups[0].Name;
                }

                if (person.AccessGroups.Count > 0)
                {
                    AccessGroup = person.AccessGroups[0].Name;
                }

                PhoneNumber = person.PhoneNumber;
                PagerNumber = person.PagerNumber;
                MobileNumber = person.MobileNumber;
                EmailAddress = person.EmailAddress;
                ImageSource = ImageFromByteArray(person.Image);
            }
        }
    }
}

/*
 * Plain model types for editing access control. They cover an error result, a named group that can
 * be matched against search text, and a license plate record. A WPF view model stands for one
 * license plate row in an editor. Its remove command passes the row back to the owning
 * AccessControlMasterDataItemViewModel.
 */
using System;
using System.Windows.Input;
using SolneDor.Base;
using System.Windows;
using System.Windows.Controls;
using SolneDor.DataAccess;

namespace SolneDor.Controls
{
    public class AccessControlError
    {
        public bool IsError { get; private set; }
        public string ErrorMsg { get; private set; }

        /// <summary>
        /// Factory for the no-error result: it gives the same values as the parameterless
        /// constructor, IsError false and an empty message.
        /// </summary>
        static public AccessControlError CreateErrorOkay()
        {
            return new AccessControlError();
        }

        public AccessControlError()
        {
            IsError = false;
            ErrorMsg = "";
        }
        public AccessControlError(bool isError, string errorMsg)
        {
            IsError = isError;
            ErrorMsg = errorMsg;
        }

        /// <summary>
        /// Passing only a message always marks the result as an error.
        /// </summary>
        public AccessControlError(string errorMsg)
        {
            IsError = true;
            ErrorMsg = errorMsg;
        }
    }

    public class AccessControlGroup
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// Substring test against the lowercased Name, while text is used as given; for example,
        /// Name "Staff" matches "sta" but not "Sta". A null Name throws NullReferenceException.
        /// Virtual, so subclasses can widen what counts as a match.
        /// </summary>
        public virtual bool MatchesSearchString(string text)
        {
            if (Name.ToLower().Contains(text))
                return true;
            return false;
        }
    }

    public class AccessControlLicensePlate
    {
        public string Text { get; set; }
        public string CarModel { get; set; }
        public string CarColor { get; set; }
    }

    public class AccessControlLicensePlateItemViewModel : DependencyObject
    {
        #region Fields
        /// <summary>
        /// Stored as dependency properties so that WPF bindings on the row see changes to the
        /// command and the plate text.
        /// </summary>
        public static readonly DependencyProperty RemoveCommandProperty = DependencyProperty.Register(
            "RemoveCommand", typeof(ICommand), typeof(AccessControlLicensePlateItemViewModel),
            new UIPropertyMetadata(null));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(AccessControlLicensePlateItemViewModel),
            new UIPropertyMetadata(""));

        /// <summary>
        /// Owning editor view model; the remove command hands this row back to it.
        /// </summary>
        AccessControlMasterDataItemViewModel ItemEditorVm;
        #endregion

        #region Properties
        public ICommand RemoveCommand
        {
            get { return (ICommand)GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region CTORs
        public AccessControlLicensePlateItemViewModel(AccessControlMasterDataItemViewModel itemEditorVm)
        {
            this.ItemEditorVm = itemEditorVm;
            // The command parameter is ignored, so every execution removes this row through
            // RemoveCommandHandler.
            RemoveCommand = new RelayCommand((param) => RemoveCommandHandler());
            Text = "";
        }
        #endregion

        #region Methods
        private void RemoveCommandHandler()
        {
            ItemEditorVm.RemoveLicenseplate(this);
        }
        #endregion
    }
}

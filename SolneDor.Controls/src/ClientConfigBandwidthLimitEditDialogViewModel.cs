/*
 * Backs the bandwidth limit dialog. The constructor turns a ClientConfigBandWidthRestriction into
 * an on/off flag and a limit in units of 1024, and the dependency properties hold the values being
 * edited. OkCommand writes them back into the restriction before it sets DialogResult, while
 * CancelCommand leaves the restriction untouched. DialogResult is a dependency property so that
 * the dialog's code-behind can watch it for changes and close with that value.
 */
namespace SolneDor.Controls
{
    using System.Windows;
    using System.Windows.Input;

    using SolneDor.Base;
    using SolneDor.Controls.ViewModels;

    public class ClientConfigBandwidthLimitEditDialogViewModel : DependencyObject
    {
        /// <summary>
        /// OnPropertyChanged sets this to true whenever UseBandWidthLimitation or BandWithLimit
        /// changes value. CameraManagementName and DialogResult have no callback, so they never set
        /// it. Cancel clears it.
        /// </summary>
        public bool IsModified = false;

        public ClientConfigBandWidthRestriction BandWidthRestriction;

        public static readonly DependencyProperty UseBandWidthLimitationProperty = DependencyProperty.Register(
            "UseBandWidthLimitation",
            typeof(bool),
            typeof(ClientConfigBandwidthLimitEditDialogViewModel),
            new UIPropertyMetadata(false, OnPropertyChanged));

        public static readonly DependencyProperty BandWithLimitProperty = DependencyProperty.Register(
            "BandWithLimit",
            typeof(int),
            typeof(ClientConfigBandwidthLimitEditDialogViewModel),
            new UIPropertyMetadata(0, OnPropertyChanged));

        public static readonly DependencyProperty CameraManagementNameProperty = DependencyProperty.Register(
            "CameraManagementName",
            typeof(string),
            typeof(ClientConfigBandwidthLimitEditDialogViewModel),
            new UIPropertyMetadata(""));

        /// <summary>
        /// This is registered without metadata, so its default is null until one of the commands
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register(
            "DialogResult",
            typeof(bool?),
            typeof(ClientConfigBandwidthLimitEditDialogViewModel));

        public ClientConfigBandwidthLimitEditDialogViewModel(ClientConfigBandWidthRestriction bandWidthRestriction)
        {
            this.BandWidthRestriction = bandWidthRestriction;
            this.CameraManagementName = bandWidthRestriction.CameraManagment;
            // A negative Bandwidth means no limit. Otherwise the limit is shown divided by 1024
            // using integer division, so 5120 shows as 5 and 1500 shows as 1.
            if (bandWidthRestriction.Bandwidth >= 0)
            {
                this.UseBandWidthLimitation = true;
                this.BandWithLimit = bandWidthRestriction.Bandwidth / 1024;
            }
            else
            {
                this.BandWithLimit = 0;
                this.UseBandWidthLimitation = false;
            }

            this.InitCommands();
        }

        private static void OnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            if (source is ClientConfigBandwidthLimitEditDialogViewModel viewModel)
            {
                viewModel.IsModified = true;
            }
        }

        public bool UseBandWidthLimitation
        {
            get => (bool)this.GetValue(UseBandWidthLimitationProperty);
            set => this.SetValue(UseBandWidthLimitationProperty, value);
        }

        public int BandWithLimit
        {
            get => (int)this.GetValue(BandWithLimitProperty);
            set => this.SetValue(BandWithLimitProperty, value);
        }

        public string CameraManagementName
        {
            get => (string)this.GetValue(CameraManagementNameProperty);
            set => this.SetValue(CameraManagementNameProperty, value);
        }

        public bool? DialogResult
        {
            get => (bool?)this.GetValue(DialogResultProperty);
            set => this.SetValue(DialogResultProperty, value);
        }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private void InitCommands()
        {
            this.OkCommand = new RelayCommand(param => this.OkCommandHandler());
            this.CancelCommand = new RelayCommand(param => this.CancelCommandHandler());
        }

        private void OkCommandHandler()
        {
            this.UpdateModel();
            this.DialogResult = true;
        }

        private void CancelCommandHandler()
        {
            // This is cleared so that a caller reading IsModified after Cancel sees no change,
            // even if the user edited the fields.
            this.IsModified = false;
            this.DialogResult = false;
        }

        private void UpdateModel()
        {
            // This reverses the constructor's mapping: an enabled limit of 5 is stored as 5120,
            // and a disabled limit is stored as -1 whatever BandWithLimit holds.
            if (this.UseBandWidthLimitation)
            {
                this.BandWidthRestriction.Bandwidth = this.BandWithLimit * 1024;
            }
            else
            {
                this.BandWidthRestriction.Bandwidth = -1;
            }
        }

    }
}

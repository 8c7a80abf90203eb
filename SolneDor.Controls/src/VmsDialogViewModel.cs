/*
 * Holds the dialog's display state as dependency properties and turns the caller's button set and
 * image kind into captions, visibility flags and an icon path. Every constructor overload ends in
 * one main constructor. That constructor creates the three commands, fills message and
 * description, picks a caption and icon, hides the check box when its caption is empty, and
 * records the button set. Each command handler reads the recorded button set to map a use of the
 * agree, disagree or cancel slot to a VmsDialogResult stored in Result. Because the class derives
 * from DependencyObject, its properties notify bindings and are tied to the thread that created
 * the instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls {
    public class VmsDialogViewModel : DependencyObject {
        /// <summary>
        /// This is the button set given to the constructor. All three handlers compare against it,
        /// so the same slot can give different results: Agree gives OK under OK_CANCEL but YES
        /// under YES_NO.
        /// </summary>
        private VmsDialogButtons _currentButtons;

        #region ICommands

        /// <summary>
        /// These are assigned in the constructor by InitCommands, and the handlers they run only
        /// set Result.
        /// </summary>
        public ICommand AgreeCommand { get; set; }
        public ICommand DisagreeCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        #endregion ICommands

        #region Properties

        #region Registrate

        /// <summary>
        /// Each registration supplies its default through the metadata, and the string properties
        /// start as an empty string.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        /// <summary>
        /// The default icon path stays whenever the constructor gets a non-empty caption, because
        /// only the empty-caption branch replaces it.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(string), typeof(VmsDialogViewModel),
           new UIPropertyMetadata("/SolneDor.ImageResources;component/Images/Logo.png"));

        public static readonly DependencyProperty AgreeCaptionProperty = DependencyProperty.Register("AgreeCaption", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        public static readonly DependencyProperty DisagreeCaptionProperty = DependencyProperty.Register("DisagreeCaption", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        public static readonly DependencyProperty CancelCaptionProperty = DependencyProperty.Register("CancelCaption", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        /// <summary>
        /// The three visibility flags start false, so a slot appears only if
        /// SetButtonCaptionsAndVisibility turns it on for the chosen set.
        /// </summary>
        public static readonly DependencyProperty AgreeCommandVisibleProperty = DependencyProperty.Register("AgreeCommandVisible", typeof(bool), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty DisagreeCommandVisibleProperty = DependencyProperty.Register("DisagreeCommandVisible", typeof(bool), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty CancelCommandVisibleProperty = DependencyProperty.Register("CancelCommandVisible", typeof(bool), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty AgreeCommandCaptionProperty = DependencyProperty.Register("AgreeCommandCaption", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        public static readonly DependencyProperty DisagreeCommandCaptionProperty = DependencyProperty.Register("DisagreeCommandCaption", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        public static readonly DependencyProperty CancelCommandCaptionProperty = DependencyProperty.Register("CancelCommandCaption", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        public static readonly DependencyProperty CheckBoxCheckedProperty = DependencyProperty.Register("CheckBoxChecked", typeof(bool), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(false));

        public static readonly DependencyProperty CheckBoxCaptionProperty = DependencyProperty.Register("CheckBoxCaption", typeof(string), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(""));

        /// <summary>
        /// This starts true, and the constructor sets it false only for an empty check box caption.
        /// </summary>
        public static readonly DependencyProperty CheckBoxVisibleProperty = DependencyProperty.Register("CheckBoxVisible", typeof(bool), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty TopMostProperty = DependencyProperty.Register("TopMost", typeof(bool), typeof(VmsDialogViewModel),
            new UIPropertyMetadata(true));

        #endregion Registrate

        /// <summary>
        /// These CLR properties only wrap GetValue and SetValue. WPF bindings use the registered
        /// properties directly, so logic added to these setters would not run on binding updates.
        /// </summary>
        public string Caption {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
        public string ImageSource {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string AgreeCaption {
            get { return (string)GetValue(AgreeCaptionProperty); }
            set { SetValue(AgreeCaptionProperty, value); }
        }
        public string DisagreeCaption {
            get { return (string)GetValue(DisagreeCaptionProperty); }
            set { SetValue(DisagreeCaptionProperty, value); }
        }
        public string CancelCaption {
            get { return (string)GetValue(CancelCaptionProperty); }
            set { SetValue(CancelCaptionProperty, value); }
        }

        public bool AgreeCommandVisible {
            get { return (bool)GetValue(AgreeCommandVisibleProperty); }
            set { SetValue(AgreeCommandVisibleProperty, value); }
        }
        public bool DisagreeCommandVisible {
            get { return (bool)GetValue(DisagreeCommandVisibleProperty); }
            set { SetValue(DisagreeCommandVisibleProperty, value); }
        }
        public bool CancelCommandVisible {
            get { return (bool)GetValue(CancelCommandVisibleProperty); }
            set { SetValue(CancelCommandVisibleProperty, value); }
        }

        public string AgreeCommandCaption {
            get { return (string)GetValue(AgreeCommandCaptionProperty); }
            set { SetValue(AgreeCommandCaptionProperty, value); }
        }
        public string DisagreeCommandCaption {
            get { return (string)GetValue(DisagreeCommandCaptionProperty); }
            set { SetValue(DisagreeCommandCaptionProperty, value); }
        }
        public string CancelCommandCaption {
            get { return (string)GetValue(CancelCommandCaptionProperty); }
            set { SetValue(CancelCommandCaptionProperty, value); }
        }

        public string Message {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        public string Description {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public bool CheckBoxChecked {
            get { return (bool)GetValue(CheckBoxCheckedProperty); }
            set { SetValue(CheckBoxCheckedProperty, value); }
        }
        public string CheckBoxCaption {
            get { return (string)GetValue(CheckBoxCaptionProperty); }
            set { SetValue(CheckBoxCaptionProperty, value); }
        }
        public bool CheckBoxVisible {
            get { return (bool)GetValue(CheckBoxVisibleProperty); }
            set { SetValue(CheckBoxVisibleProperty, value); }
        }

        public bool TopMost {
            get { return (bool)GetValue(TopMostProperty); }
            set { SetValue(TopMostProperty, value); }
        }

        /// <summary>
        /// Only the command handlers set this. If no command runs, or the slot used has no mapping
        /// for the current set, it keeps its previous value, which on a new instance is the enum's
        /// default.
        /// </summary>
        public VmsDialogResult Result { get; protected set; }

        #endregion Properties

        #region Constructors

        /// <param name="caption">If empty the caption is set to the standard caption of the chosen image</param>
        /// <param name="checkBoxCaption">If Empty the corespondending check box wont be visible</param>
        public VmsDialogViewModel(string caption, string msg, string desc, string checkBoxCaption, VmsDialogButtons buttons, VmsDialogImage image, Error err = null) {
            // Every other overload reaches this main constructor. caption and checkBoxCaption must
            // not be null, since Equals is called on them and would throw a
            // NullReferenceException.
            InitCommands();
            Message = msg;
            Description = desc;


            if (err != null) {
                // The error's string form is appended right after the description with no
                // separator, so "Save failed" becomes "Save failed(Error: ...)". If desc is null,
                // the text starts at "(Error:".
                Description += "(Error: " + err + ")";
            }

            // An empty caption means the caption and icon come from the image kind. For example,
            // WARNING sets Caption to the warning text resource and ImageSource to the warning
            // icon.
            if (caption.Equals(string.Empty) || caption.Equals("")) {
                switch (image) {
                    case VmsDialogImage.ERROR:
                        Caption = Resource1.Common_Caption_Error;
                        ImageSource = "/SolneDor.ImageResources;component/Images/dialog_error.png";
                        break;
                    case VmsDialogImage.INFO:
                        Caption = Resource1.Common_Caption_Info;
                        ImageSource = "/SolneDor.ImageResources;component/Images/dialog_info.png";
                        break;
                    case VmsDialogImage.QUESTION:
                        Caption = Resource1.Common_Caption_Question;
                        ImageSource = "/SolneDor.ImageResources;component/Images/dialog_question.png";
                        break;
                    case VmsDialogImage.WARNING:
                        Caption = Resource1.Common_Caption_Warn;
                        ImageSource = "/SolneDor.ImageResources;component/Images/dialog_warning.png";
                        break;
                    // An image kind not listed leaves Caption empty and ImageSource at the default
                    // logo.
                    default:
                        caption = "";
                        break;
                }
            } else {
                // With an explicit caption the image argument is not used, so the icon stays the
                // default logo.
                Caption = caption;
            }

            // An empty check box caption hides the box. Otherwise the caption is stored and the
            // box keeps its default visible state.
            if (checkBoxCaption.Equals("") || checkBoxCaption.Equals(string.Empty)) {
                CheckBoxVisible = false;
            } else {
                CheckBoxCaption = checkBoxCaption;
            }

            // The handlers read this later, when a button is used.
            _currentButtons = buttons;

            SetButtonCaptionsAndVisibility(buttons);
        }

        /// <summary>
        /// Standard Caption for the chosen image
        /// </summary>
        public VmsDialogViewModel(string msg, string desc, string checkBoxCaption, VmsDialogButtons buttons, VmsDialogImage image, Error err) : this("", msg, desc, checkBoxCaption, buttons, image, err) {

        }

        /// <summary>
        /// Standard caption, no CheckBox
        /// </summary>
        public VmsDialogViewModel(string msg, string desc, VmsDialogButtons buttons, VmsDialogImage image) : this(msg, desc, "", buttons, image) {

        }

        /// <summary>
        /// This gives the standard caption with no check box and an error appended. It passes an
        /// empty check box caption to the six-argument overload, which passes an empty caption to
        /// the main constructor.
        /// </summary>
        public VmsDialogViewModel(string msg, string desc, VmsDialogButtons buttons, VmsDialogImage image, Error err) : this(msg, desc, "", buttons, image, err) {

        }

        /// <summary>
        /// This forwards null as the error, so nothing is appended to the description. The
        /// four-argument overload without an error also ends here, passing an empty check box
        /// caption.
        /// </summary>
        public VmsDialogViewModel(string msg, string desc, string checkBoxCaption, VmsDialogButtons buttons, VmsDialogImage image) : this(msg, desc, checkBoxCaption, buttons, image, null) {

        }

        #endregion Constructors

        #region private Methods

        /// <summary>
        /// Set Captions and Visibility of every button.
        /// </summary>
        private void SetButtonCaptionsAndVisibility(VmsDialogButtons buttons) {
            // Only the slots a set uses are filled, and the rest keep an empty caption and false
            // visibility. The Agree slot shows OK or Yes, Disagree shows Retry, No or Ignore, and
            // Cancel shows Cancel. A value not listed leaves every slot hidden.
            switch (buttons) {
                case VmsDialogButtons.OK:
                    AgreeCommandCaption = Resource1.ButtonOK;
                    AgreeCommandVisible = true;
                    break;

                case VmsDialogButtons.OK_CANCEL:
                    AgreeCommandCaption = Resource1.ButtonOK;
                    AgreeCommandVisible = true;
                    CancelCommandCaption = Resource1.ButtonCancel;
                    CancelCommandVisible = true;
                    break;

                case VmsDialogButtons.RETRY:
                    DisagreeCommandVisible = true;
                    DisagreeCommandCaption = Resource1.ButtonRetry;
                    break;

                case VmsDialogButtons.OK_RETRY_CANCEL:
                    DisagreeCommandVisible = true;
                    DisagreeCommandCaption = Resource1.ButtonRetry;
                    AgreeCommandCaption = Resource1.ButtonOK;
                    AgreeCommandVisible = true;
                    CancelCommandCaption = Resource1.ButtonCancel;
                    CancelCommandVisible = true;
                    break;

                case VmsDialogButtons.YES_NO:
                    AgreeCommandCaption = Resource1.ButtonYes;
                    AgreeCommandVisible = true;
                    DisagreeCommandCaption = Resource1.ButtonNo;
                    DisagreeCommandVisible = true;
                    break;

                case VmsDialogButtons.YES_NO_CANCEL:
                    AgreeCommandCaption = Resource1.ButtonYes;
                    AgreeCommandVisible = true;
                    DisagreeCommandCaption = Resource1.ButtonNo;
                    DisagreeCommandVisible = true;
                    CancelCommandCaption = Resource1.ButtonCancel;
                    CancelCommandVisible = true;
                    break;

                case VmsDialogButtons.YES_NO_CANCEL_IGNORE: 
                    CancelCommandCaption = Resource1.ButtonCancel;
                    CancelCommandVisible = true;
                    break;

                case VmsDialogButtons.DISAGREE:
                    DisagreeCommandCaption = Resource1.ButtonNo; 
                    DisagreeCommandVisible = true;
                    break;

                case VmsDialogButtons.AGREE:
                    AgreeCommandCaption = Resource1.ButtonYes; 
                    AgreeCommandVisible = true;
                    break;

                case VmsDialogButtons.IGNORE_RETRY_CANCEL:
                    CancelCommandCaption = Resource1.ButtonCancel; 
                    CancelCommandVisible = true;
                    // Here the Disagree slot is captioned Ignore, and DisagreeCommandHandler maps
                    // it to IGNORE instead of NO or RETRY.
                    DisagreeCommandCaption = Resource1.ButtonIgnore; 
                    DisagreeCommandVisible = true;
                    break;
                default: break;
            }
        }

        private void InitCommands() {
            // The lambdas discard the command parameter, so a CommandParameter bound on a button
            // has no effect on Result.
            AgreeCommand = new RelayCommand(param => AgreeCommandHandler());
            DisagreeCommand = new RelayCommand(param => DisagreeCommandHandler());
            CancelCommand = new RelayCommand(param => CancelCommandHandler());
        }

        private void AgreeCommandHandler() {
            // Every set that shows the Agree slot is mapped here. OK-based sets give OK, and
            // AGREE, YES_NO and YES_NO_CANCEL give YES.
            if (_currentButtons == VmsDialogButtons.OK ||
                _currentButtons == VmsDialogButtons.OK_CANCEL ||
                _currentButtons == VmsDialogButtons.OK_RETRY_CANCEL) {
                Result = VmsDialogResult.OK;
            } else if (_currentButtons == VmsDialogButtons.AGREE ||
                       _currentButtons == VmsDialogButtons.YES_NO ||
                       _currentButtons == VmsDialogButtons.YES_NO_CANCEL) {
                Result = VmsDialogResult.YES;
            }
        }

        private void DisagreeCommandHandler() {
            // Every set that shows the Disagree slot is mapped here. The yes/no sets and DISAGREE
            // give NO, the Retry-captioned sets give RETRY, and IGNORE_RETRY_CANCEL gives IGNORE.
            // Other sets leave Result unchanged.
            if (_currentButtons == VmsDialogButtons.DISAGREE ||
                _currentButtons == VmsDialogButtons.YES_NO ||
                _currentButtons == VmsDialogButtons.YES_NO_CANCEL) {
                Result = VmsDialogResult.NO;
            } else if (_currentButtons == VmsDialogButtons.RETRY ||
                       _currentButtons == VmsDialogButtons.OK_RETRY_CANCEL) {
                Result = VmsDialogResult.RETRY;
            } else if (_currentButtons == VmsDialogButtons.IGNORE_RETRY_CANCEL) {
                Result = VmsDialogResult.IGNORE;
            }
        }

        private void CancelCommandHandler() {
            // Every set that turns on the Cancel slot is listed, so a visible Cancel always gives
            // CANCEL. Under any other set, Result stays unchanged.
            if (_currentButtons == VmsDialogButtons.OK_CANCEL ||
                _currentButtons == VmsDialogButtons.OK_RETRY_CANCEL ||
                _currentButtons == VmsDialogButtons.YES_NO_CANCEL ||
                _currentButtons == VmsDialogButtons.YES_NO_CANCEL_IGNORE ||
                _currentButtons == VmsDialogButtons.IGNORE_RETRY_CANCEL) {
                Result = VmsDialogResult.CANCEL;
            }
        }
        #endregion private Methods
    }
}

/*
 * Holds the state shown by the import/export progress window: a title and description for the
 * operation, a maximum, the current value and a "value / maximum" text. Every property notifies
 * bindings through the MvvmLight Set helper, which raises a notification only when the value
 * actually changes.
 */
using System;
using System.Text;
using System.Threading;
using GalaSoft.MvvmLight;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.LPR
{

    public class ProgressBarViewModel : ObservableObject
    {
        private int _maximumProperty;
        private int _valueProperty;
        private string _ratioDoneProperty;

        private string _titleProperty;
        private string _descriptionProperty;

        public Action OnCancelled;

        public int Maximum
        {
            get { return _maximumProperty; }
            set
            {
                Set(ref _maximumProperty, value);
            }
        }

        public int Value
        {
            get { return _valueProperty; }
            private set
            {
                Set(ref _valueProperty, value);
            }
        }

        public string RatioDone
        {
            get { return _ratioDoneProperty; }
            set
            {
                Set(ref _ratioDoneProperty, value);
            }
        }

        public string Title
        {
            get { return _titleProperty; }
            set
            {
                Set(ref _titleProperty, value);
            }
        }

        public string Description
        {
            get { return _descriptionProperty; }
            set
            {
                Set(ref _descriptionProperty, value);
            }
        }

        public ProgressBarViewModel()
        {
            Reset();
        }

        public void Reset()
        {
            // The view model starts from a maximum of 100 with an empty ratio text; callers set
            // Maximum before they start stepping.
            Maximum = 100;
            Value = 0;
            RatioDone = "";
        }
        public void Progress()
        {
            // Value stops at Maximum, but the text is rebuilt on every call. With a Maximum of 2,
            // three calls give values 1, 2, 2 and the text "2 / 2".
            if (Value < Maximum)
            {
                Value++;
            }
            var sb = new StringBuilder();
            sb.AppendFormat("{0} / {1}", Value, Maximum);
            RatioDone = sb.ToString();
            Thread.Sleep(1);

        }

        public void SetExport()
        {
            Title = Resource1.ProgressBar_Titel_LPRExport;
            Description = Resource1.LPR_Export_MasterData_ProgressBar_Description;
        }

        public void SetImport()
        {
            Title = Resource1.ProgressBar_Titel_LPRImport;
            Description = Resource1.LPR_Import_MasterData_ProgressBar_Description;
        }


    }
}

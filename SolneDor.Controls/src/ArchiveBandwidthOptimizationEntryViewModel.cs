/*
 * Wraps one VideoClassificationBandwidthOptimization, or null for the no-optimization choice, as a
 * checkable list entry whose display text is built once in the constructor. Equality, hashing and
 * both operators go only by that text, so two entries that wrap different models but format to the
 * same string compare equal.
 */
using System;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public class ArchiveBandwidthOptimizationEntryViewModel : BaseViewModel, IEquatable<ArchiveBandwidthOptimizationEntryViewModel>
    {
        private bool _isChecked;
        private string _text;

        /// <summary>
        /// Delegates to object.Equals, which returns true for two nulls, false when exactly one is
        /// null, and otherwise calls the Equals(object) override below.
        /// </summary>
        public static bool operator ==(ArchiveBandwidthOptimizationEntryViewModel left, ArchiveBandwidthOptimizationEntryViewModel right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ArchiveBandwidthOptimizationEntryViewModel left, ArchiveBandwidthOptimizationEntryViewModel right)
        {
            return !Equals(left, right);
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value); }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public ICommand ClickCommand { get; set; }
        public VideoClassificationBandwidthOptimization Model { get; }

        /// <summary>
        /// A null model is allowed and yields the fixed source-format text. Text is set here and
        /// nowhere else in this class, so an entry's equality stays fixed unless Text is assigned
        /// from outside.
        /// </summary>
        public ArchiveBandwidthOptimizationEntryViewModel(VideoClassificationBandwidthOptimization model)
        {
            Model = model;
            IsChecked = false;
            UpdateText();
        }

        public bool Equals(ArchiveBandwidthOptimizationEntryViewModel other)
        {
            // The cast to object keeps this comparison out of the overloaded == operator, which
            // would otherwise call back into Equals and recurse.
            if ((object)other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(_text, other._text);
        }

        private void UpdateText()
        {
            if (Model == null)
            {
                Text = Resource1.ArchiveBandwidthOptimizationSourceFormat;
                return;
            }

            string name = Model.Name;
            BandwidthOptimizationResolution videoResolution = Constants.BandwidthOptimization.ResolutionByID(Model.ResolutionID);
            string resolutionName = videoResolution.Name;
            // Integer division drops the remainder: 29970 gives 29 and 500 gives 0.
            int frameRate = Model.FrameRate / 1000;
            Text = string.Format(Resource1.ArchiveBandwidthOptimizationDisplayFormat, name, resolutionName, frameRate);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a base-class instance here.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ArchiveBandwidthOptimizationEntryViewModel)obj);
        }

        public override int GetHashCode()
        {
            return _text == null ? 0 : _text.GetHashCode();
        }

        public override string ToString()
        {
            return GetType().Name + " " + Text;
        }
    }
}

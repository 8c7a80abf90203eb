/*
 * Edits the name and weekly schedule of a WeeklyTimeRange entity on the General page.
 * UpdateViewModel copies the entity's name into Name and hands the entity to TimeRange for
 * loading, and UpdateEntity writes both back. Any TimeRangeChanged from TimeRange raises Modified
 * directly. DataValid checks the name before deferring to the base class.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace SolneDor.ConfigurationUI
{
    public class TimeRangeGeneralConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Changes run through OnPagePropertyChanged, like the other page properties.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name",
            typeof(string),
            typeof(TimeRangeGeneralConfigPageViewModel),
            new UIPropertyMetadata(OnPagePropertyChanged));

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        private TimeRangeViewModel _timeRange;
        public TimeRangeViewModel TimeRange
        {
            get { return _timeRange; }
            set
            {
                // Assigning the same instance again raises no PropertyChanged.
                if (Equals(_timeRange, value))
                {
                    return;
                }

                _timeRange = value;
                RaisePropertyChanged("TimeRange");
            }
        }

        public override ScrollBarVisibility IsResizeable
        {
            get { return ScrollBarVisibility.Visible; }
        }

        public TimeRangeGeneralConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource1.Common_General;

            TimeRange = new TimeRangeViewModel();
            // Schedule edits raise this page's Modified event directly, without passing through
            // IgnoreModified.
            TimeRange.TimeRangeChanged += Modified;

            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The base call runs before IgnoreModified is set, and LayerHeavyweightEntity is read
            // only after it.
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;
            Name = LayerHeavyweightEntity.Name;

            // The cast throws InvalidCastException if the entity is not a WeeklyTimeRange.
            TimeRange.UpdateViewModel((WeeklyTimeRange)LayerHeavyweightEntity);

            IgnoreModified = false;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            LayerHeavyweightEntity.Name = Name;
            TimeRange.UpdateModel((WeeklyTimeRange)LayerHeavyweightEntity);
        }

        public override DataValidResult DataValid()
        {
            var nameValid = NameValid(Name);
            if (!nameValid.IsValid)
            {
                // If NameValid gives an empty message, the time-range "not unique" text formatted
                // with Name is used instead.
                var defaultMsgNotSet = String.IsNullOrEmpty(nameValid.Message);
                var defaultNotValidMsg = string.Format(Resource1.AddEntityNameNotUniqueTimerange, Name);
                var realMsg = defaultMsgNotSet ? defaultNotValidMsg : nameValid.Message;
                return new DataValidResult(false, realMsg);
            }

            return base.DataValid();
        }
    }
}

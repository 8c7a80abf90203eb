/*
 * Holds one report template's settings in editable form and converts them to and from
 * ReportModeTemplate. CreateViewModel and UpdateViewModel copy a model in, and CreateModel copies
 * it back out. A shared static instance built from null serves as the empty not-selected entry.
 * CreateModel returns null for it, so it is never saved. The lists are copied in both directions,
 * so edits on one side leave the other side's lists unchanged.
 */
namespace SolneDor.Controls
{
    using System.Collections.Generic;
    using System.Windows;

    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.Controls.ViewModels;
    using SolneDor.TextResources;

    public class TemplateViewModel : AbstractViewModel
    {
        /// <summary>
        /// Built through the null branch of UpdateViewModel, so it carries ID -1 and the
        /// not-selected title, with every other field at its default.
        /// </summary>
        public static readonly TemplateViewModel EmptyTemplateViewModel = TemplateViewModel.CreateViewModel(null);

        public long ID;

        public long RelativeToTime;

        public int ReportType;

        public long FromTime;

        public long TillTime;

        public long FromDate;

        public long TillDate;

        private bool _isTimestampRelative;

        public List<long> EventTypes = new List<long>();
        public List<long> SourceIDs = new List<long>();

        public static TemplateViewModel CreateViewModel(ReportModeTemplate model)
        {
            var viewModel = new TemplateViewModel();
            viewModel.UpdateViewModel(model);
            return viewModel;
        }

        public bool IsTimestampRelative
        {
            get
            {
                return this._isTimestampRelative;
            }
            set
            {
                // OnChange runs only when Set reports a change. UpdateViewModel assigns this
                // property, so loading a model can trigger it too.
                if (this.Set(ref this._isTimestampRelative, value, "IsTimestampRelative"))
                {
                    this.OnChange();
                }
            }
        }

        public void UpdateViewModel(ReportModeTemplate model)
        {
            // A null model sets only ID and Text; every other field keeps its current value.
            if (model == null)
            {
                this.ID = -1;
                this.Text = Resource1.ReportMode_TemplateNotSelectedTitle;

                return;
            }

            this.ID = model.ID;
            this.Text = model.Name;

            this.RelativeToTime = model.RelativeToTime;
            this.IsTimestampRelative = model.IsTimestampRelative;
            this.FromDate = model.FromDate;
            this.FromTime = model.FromTime;
            this.TillDate = model.TillDate;
            this.TillTime = model.TillTime;
            this.ReportType = model.ReportType;
            this.EventTypes = new List<long>(model.EventTypes);
            this.SourceIDs = new List<long>(model.SourceIDs); 
        }

        public ReportModeTemplate CreateModel()
        {
            if (this.Equals(TemplateViewModel.EmptyTemplateViewModel))
                return null; // don't save an empty template

            return new ReportModeTemplate
            {
                ID = ID,
                Name = this.Text,
                RelativeToTime = this.RelativeToTime,
                IsTimestampRelative = this.IsTimestampRelative,
                FromTime = this.FromTime,
                FromDate = this.FromDate,
                TillTime = this.TillTime,
                TillDate = this.TillDate,
                ReportType = this.ReportType,
                SourceIDs = new List<long>(this.SourceIDs),
                EventTypes = new List<long>(this.EventTypes)
            };
        }
    }
}

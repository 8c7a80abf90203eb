/*
 * Checks an export's time range and returns the message for the first rule that fails, or an empty
 * string when all pass.
 */
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.Export
{
    public class ExportMainViewModelValidator
    {
        private readonly ITimeService _timeService;

        public ExportMainViewModelValidator(ITimeService timeService)
        {
            _timeService = timeService;
        }

        /// <summary>
        /// Order matters: a start after the end is reported as such even when the start is also in
        /// the future. A scheduled export skips the check against now but must start before its
        /// scheduled time; an unscheduled one skips that check.
        /// </summary>
        public string ValidateTime(ExportMainViewModel exportViewModel)
        {
            if (!IsStartBeforeEnd(exportViewModel))
            {
                return Resource1.Export_Validation_StartEndInvalid;
            }
            if (!IsStartBeforeNow(exportViewModel))
            {
                return Resource1.Export_Validation_StartInFuture;
            }
            if (!IsStartBeforeScheduled(exportViewModel))
            {
                return Resource1.Export_Validation_StartInFutureScheduled;
            }
            return "";
        }

        private bool IsStartBeforeEnd(ExportMainViewModel exportViewModel)
        {
            // Strict comparison, so equal start and end fail.
            return exportViewModel.ExportMediaTime.From.Value < exportViewModel.ExportMediaTime.Till.Value;
        }

        private bool IsStartBeforeNow(ExportMainViewModel exportViewModel)
        {
            return exportViewModel.Schedule || (exportViewModel.ExportMediaTime.From.Value < _timeService.Now);
        }

        private bool IsStartBeforeScheduled(ExportMainViewModel exportViewModel)
        {
            return !exportViewModel.Schedule || (exportViewModel.ExportMediaTime.From.Value <
                                                 exportViewModel.ExportStartTime.Value);
        }
    }
}

/*
 * Links a result list view model to a details view model. After Init, each selection change in the
 * result list is passed to the details model's Update, and archive-time changes from the
 * application's LPRController call the details model's ShowInfo. Dispose detaches both handlers,
 * so it undoes what Init attached.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
	public class LprViewModel
	{
		#region [ Properties ]

		public LprResultViewModel LprResultViewModel { get; protected set; }
		public LprModeResultDetailsViewModel LprDetailsViewModel { get; protected set; }

		#endregion [ Properties ]


		#region [ Public Constructor ]

		public LprViewModel()
		{
            LprResultViewModel = new LprResultViewModel();
			LprDetailsViewModel = new LprModeResultDetailsViewModel();
		}
		#endregion [ Public Constructor ]
        #region [ Public methods ]

        /// <summary>
		/// Resource free
		/// </summary>
        public void Dispose()
        {
            LprResultViewModel.SelectionChanged -= LprResultViewModel_EventSelectionChanged;
            // The controller is checked for null because Init only subscribes when it exists.
            if (ApplicationViewModel.ViewModel.LPRController != null)
            {
                ApplicationViewModel.ViewModel.LPRController.CurrentArchiveTimeChanged -= LprDetailsViewModel.ShowInfo;
            }
        }
        /// <summary>
        /// Init.
        /// </summary>
        /// <param name="installationID">The current installation.</param>
        /// <returns>Error.OK.</returns>
        public Error Init(System.Guid installationID)
		{
            LprResultViewModel.Init(installationID);
            LprDetailsViewModel.Init(installationID);
            // Removing before adding keeps one subscription when Init is called more than once;
            // removing a handler that is not attached does nothing.
            LprResultViewModel.SelectionChanged -= LprResultViewModel_EventSelectionChanged;
            LprResultViewModel.SelectionChanged += LprResultViewModel_EventSelectionChanged;
			if (ApplicationViewModel.ViewModel.LPRController != null)
			{
				// The same remove-then-add order keeps repeated Init calls from making ShowInfo
				// run several times per change.
				ApplicationViewModel.ViewModel.LPRController.CurrentArchiveTimeChanged -= LprDetailsViewModel.ShowInfo;
				ApplicationViewModel.ViewModel.LPRController.CurrentArchiveTimeChanged += LprDetailsViewModel.ShowInfo;
			}

			return Error.OK;
		}
		#endregion [ Public methods ]

		#region [ Event Handling ]

		/// <summary>
		/// Each selection in the result list replaces what the details model shows.
		/// </summary>
		private void LprResultViewModel_EventSelectionChanged(LPREventData eventData)
		{
			LprDetailsViewModel.Update(eventData);
		}
		#endregion [ Event Handling ]
	}
}

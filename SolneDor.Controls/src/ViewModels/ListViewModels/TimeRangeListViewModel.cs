using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels.ListViewModels
{
	/// <summary>
	/// Timerange list view model for expanding any <see cref="SolneDor.BusinessLogic.ILightweightEntity"/> select view with timerange selection
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "parsing of all time ranges")]
	public class TimeRangeListViewModel : EntitySelectionListViewModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TimeRangeListViewModel"/> class.
		/// </summary>
		/// <param name="installationID">Installation id</param>
		/// <param name="branchID">Branch id</param>
		/// <param name="onChange">action called on change</param>
		public TimeRangeListViewModel(Guid installationID, long branchID, Action onChange = null)
			: base(GetTimeRanges(installationID, branchID), false, t => false, t=> true, false, onChange)
		{
		}


		/// <summary>
		/// Gets all timeranges, that can be selected in the specified branch
		/// </summary>
		/// <param name="installationID">Installation id</param>
		/// <param name="branchID">Branch-ID in which the timeranges shall be searched</param>
		/// <returns>Result of search</returns>
		private static List<LightweightEntity> GetTimeRanges(Guid installationID, long branchID)
		{
			// The "always" entry is added first so it stays at index 0 and is never moved by the
			// sort below, whatever the branch.
			List<LightweightEntity> entities = new List<LightweightEntity>();
			LightweightEntity emptyTimeRange = ITimeRange.GetAlwaysAsLightweightEntity(installationID);
			entities.Add(emptyTimeRange);

			// A branch id of -1 returns only the "always" entry, with no lookup in the
			// installation.
			if (branchID == -1L)
			{
				return entities;
			}

			List<LightweightEntity> entitiesWithoutRoot = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.ITimeRange, branchID);

			// Add global entities
			if (branchID != 0)
			{
				// Branch 0 holds the global time ranges; they are merged in for any other branch
				// so both are offered, and skipped for branch 0 itself so they are not listed
				// twice.
				IEnumerable<LightweightEntity> globalEntities = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetLightweightEntitiesByTypeInBranch(EntityType.ITimeRange, 0);
				entitiesWithoutRoot.AddRange(globalEntities);
			}

			// Sort entities
			entitiesWithoutRoot.Sort((entry1, entry2) => EntityComparer.Compare(entry1, entry2, -1, true));

			// Only the branch and global entries are sorted; the "always" entry keeps its first
			// place.
			entities.AddRange(entitiesWithoutRoot);

			return entities;
		}
	}
}

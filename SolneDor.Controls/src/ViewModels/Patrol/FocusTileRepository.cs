/*
 * Collects the focus tiles of every window from the window repository into one list. Each grid
 * element is paired with the grid layer view model that holds it.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels.Patrol
{
	public class FocusTileRepository : IFocusTileRepository
	{
		private readonly IWindowViewModelRepository _windowViewModelRepository;

		public FocusTileRepository(IWindowViewModelRepository windowViewModelRepository)
		{
			_windowViewModelRepository = windowViewModelRepository;
		}

		public IEnumerable<Tuple<IGridLayerViewModel, GridElement>> GetVisibleFocusTiles()
		{
			// The list is filled at call time, so the windows are queried once when this method
			// runs and not later when the caller enumerates.
			var focusTiles = new List<Tuple<IGridLayerViewModel, GridElement>>();
			foreach (VmsWindowViewModel window in _windowViewModelRepository.AllWindows)
			{
				focusTiles.AddRange(window.GetGridElementsWithFocusTiles());
			}
			return focusTiles;
		}
	}
}

using System;
using System.Drawing;
using System.Windows;
using SolneDor.AdvancedMapBase;

namespace SolneDor.Media.GridObjects
{
	/// <summary>
	/// Adapter for <see cref="IAdvancedMap"/>, presenting data for usage in a <see cref="IScreenMap"/>.
	/// </summary>
	public class AdvancedScreenMapAdapter : IAdvancedScreenMap
	{
		private readonly IAdvancedMap _advancedMap;

		/// Field of View max scale dependend on : MapObjectImpl , Monitorwall
		private const double MAX_SCALE_FOR_FIELD_OF_VIEW_DISPLAYING = 3000;


		public AdvancedScreenMapAdapter(IAdvancedMap advancedMap)
		{
			_advancedMap = advancedMap;
		}

		public System.Windows.Point LocationToScreen(System.Windows.Point position)
		{
			return _advancedMap.LocationToScreen(position);
		}

		public Rectangle VisibleScreenRectangle
		{
			get
			{
				// The origin is always 0,0. Actual sizes are truncated, so a width of 799.6
				// becomes 799.
				return new Rectangle(
					0, 0,
					(int)_advancedMap.MapControl.ActualWidth,
					(int)_advancedMap.MapControl.ActualHeight);
			}
		}

		public Boolean IsFieldOfViewVisibleDependingOnScale
		{
			get
			{
				// The limit is inclusive: at scale 3000 the field of view is shown, at 3000.1 it
				// is hidden.
				return _advancedMap.Scale <= MAX_SCALE_FOR_FIELD_OF_VIEW_DISPLAYING;
			}
		}
	}
}

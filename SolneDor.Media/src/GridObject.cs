using System;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic;

namespace SolneDor.Media
{
    /// <summary>
    ///  This Interface contains all properties and methods to control the layout part
    /// </summary>
    public interface GridObject : IDisposable
    {

		#region PropertyChangedEvent
		/// <summary>
		/// Passes the sender along, so one handler can serve several tiles.
		/// </summary>
		event Action<GridObject,bool> IsSelectedChangedEvent;
        event Action<bool> AlarmModeChangedEvent;
        event Action<bool> IsEnabledChangedEvent;

        event Action<bool> IsFocusTileChangedEvent;

        event Action<bool> VisibilityChangedEvent;
        event Action AuthGrantedChangedEvent;
		#endregion

        /// <summary>
        /// Get the Linked Entity (Player, Camera). Is can be HeavyWeighted or Lightweighted. 
		/// HeavyWeighted is there after check server and alarm mode
        /// </summary>
        HeavyweightEntity Entity { get; }
        
        /// <summary>
        /// Get the Linked Entity (Player, Camera). Is can be HeavyWeighted or Lightweighted. 
		/// LightWeighted is always there
        /// </summary>
        LightweightEntity LightEntity { get; }

        /// <summary>
        /// Position of the Grid Object
        /// </summary>
        GridPosition GridPosition { get; set; }

        bool IsSelected { get; set; }
        bool IsEnabled { get; set; }
        bool IsFocusTile { get; set; }
        bool Visibility { get; set; }

        /// <summary>
        /// Is True when Media should be displayed.
        /// </summary>
        bool AuthGranted { get; }

		/// <summary>
		/// is true when video is displayed in Alarm colors
		/// </summary>
		bool AlarmMode { get; set; }


		/// <summary>
		/// Determines if the GridObject is affected by an event.
		/// </summary>
		/// <param name="ev"></param>
		/// <returns></returns>
		bool IsAffected( HeavyweightEvent ev);

		#region Alarm

		/// <summary>
		/// Ends an alarm for a grid tile.
		/// </summary>
		void EndAlarm();

		/// <summary>
		/// Sets an alarm for a grid tile.
		/// </summary>
		void SetAlarm(Guid installationID, System.Collections.Generic.IEnumerable<long> alarmCameraIDs);

		#endregion


		#region Status 
		/// <summary>
		/// begins a check of the configuration.
		/// </summary>
		/// <param name="ev"></param>
		void BeginUpdate(EventType ev);
		
        /// <summary>
        /// Executes a check of the configuration.
        /// </summary>
        /// <param name="ev"></param>
        void Update( EventType ev);

		#endregion

	}
}

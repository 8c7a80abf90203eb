using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public interface IMapObject : IDisposable
    {
        /// <summary>
        /// Settable callback, so assigning it replaces any previous handler.
        /// </summary>
        Action<MapObject> VisibilityChanged { get; set; }

        MapElement MapElement { get; }

        bool AlarmState { get; }

        /// <summary>
        /// Rotation of the whole object in degrees; IconRotationAngle rotates only the icon.
        /// </summary>
        float RotationAngle { get; set; }

        bool IsEnabled { get; set; }

        float IconRotationAngle { get; set; }

        bool ShowLabelAlways { get; set; }

        bool ShowFieldOfView { get; set; }

        /// <summary>
        /// The color of the field of view display.
        /// </summary>
        Color FieldOfViewColor { get; set; }

        /// <summary>
        /// The length of the field of view inside radius.
        /// </summary>
        float FieldOfViewInnerRadius { get; set; }

        /// <summary>
        /// The length of the field of view outside radius.
        /// </summary>
        float FieldOfViewOuterRadius { get; set; }

        /// <summary>
        /// The transparency of the field of view area.
        /// </summary>
        int FieldOfViewTransparency { get; set; }


        /// <summary>
        /// When false, PolygonPoints, PolygonColor and PolygonTransparency are not expected to be
        /// used.
        /// </summary>
        bool SupportsPolygon { get; }

        List<Point> PolygonPoints { get; set; }

        int PolygonTransparency { get; set; }

        Color PolygonColor { get; set; }

        double Size { get; set; }

        string EntityName { get; }

        /// <summary>Gets or sets the camera view angle. (depends on the zoom level of the camera)</summary>
        /// <value>The field of view angle in degree (360) format.</value>
        float FieldOfViewAngle { get; set; }

        event Action<bool> AlarmStateChanged;

        event Action EntityChanged;

        HeavyweightEntity Entity { get; }

        LightweightEntity LightweightEntity { get; }

        bool IsCamera { get; }

        bool IsAlarmScenario { get; }

        bool Visibility { get; set; }

        bool IsConfigMode { get; set; }

        bool IsArchiveMode { get; set; }

        bool IsLicensed { get; }

        bool LabelVisibility { get; set; }

        bool LockRotationAngles { get; set; }

        /// <summary>
        /// set the alarm state of this map object
        /// </summary>
        /// <param name="installationID">id of the camera installation</param>
        /// <param name="alarmCameraIds">the related alarm camera ID(s). (!)This is not a video source ID but a cam ID</param>
        /// <param name="b">true if it should be shown as alarm cam</param>
        void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIds, bool b);

        void SetVisibility();

        void UpdateEntity();
        
    }
}

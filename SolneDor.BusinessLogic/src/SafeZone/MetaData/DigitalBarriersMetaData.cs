using System.Collections.Generic;

namespace SolneDor.BusinessLogic.SafeZone.MetaData
{
    /// <summary>
    /// One metadata message of an analytics channel: its header, the tracked actors, the raised alerts and the alert zones.
    /// </summary>
    public class DigitalBarriersMetaData
    {
        public string Version;
        public string Name;
        public string Site;
        public int OsdSizeX;
        public int OsdSizeY;
        public int Referential;
        public long Timestamp;
        public int FrameNumber;
        public DigitalBarriersChannelStatus Status;
        public List<Actor> ActorList = new List<Actor>();
        public List<SingleAlert> AlertList = new List<SingleAlert>();
        public List<AlertZone> AlertZoneList = new List<AlertZone>();
    }

    /// <summary>
    /// An object that the analytics tracks in the picture.
    /// </summary>
    public class Actor
    {
        public int Id;
        public ActorTypeEnum Type;
        public long Timestamp;
        public bool IsMaintained;
        public BoundingBox Bbox;

        /// <summary>The rectangles (relative 0..1) the actor was seen in, oldest first.</summary>
        public List<System.Windows.Rect> Trajectory { get; } = new List<System.Windows.Rect>();

        /// <summary>The centres of the trajectory's rectangles, the path drawn behind the actor.</summary>
        public List<System.Windows.Point> GraphicalTrajectory { get; } = new List<System.Windows.Point>();

        /// <summary>The latest rectangle of the actor (empty before the first).</summary>
        public System.Windows.Rect BoundingBoxToDisplay => Trajectory.Count > 0 ? Trajectory[Trajectory.Count - 1] : System.Windows.Rect.Empty;

        public void AddToTrajectory(System.Windows.Rect rectangle)
        {
            Trajectory.Add(rectangle);
            GraphicalTrajectory.Add(new System.Windows.Point(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2));
        }
    }

    /// <summary>
    /// The rectangle around an actor, in the coordinates of the message's referential.
    /// </summary>
    public class BoundingBox
    {
        public int Xmin;
        public int Xmax;
        public int Ymin;
        public int Ymax;
    }
}

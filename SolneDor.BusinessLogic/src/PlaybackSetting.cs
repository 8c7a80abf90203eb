using System;

using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// This class represents a playback item which makes it fully capable of being played back.
    /// </summary>
    public class PlaybackSetting : IEquatable<PlaybackSetting>
    {
        /// <summary>
        /// The camera id
        /// </summary>
        public readonly long CameraID;

        /// <summary>
        /// An optional entity, which is used instead to query the <see cref="CameraID">CameraID </see> .
        /// </summary>
        private HeavyweightEntity _entity;

        /// <summary>
        /// Gets or sets an optional entity, which is used instead to query the <see cref="CameraID">CameraID </see> .
        /// </summary>
        /// <value>The entity.</value>
        /// <exception cref="System.ArgumentException">ID does not match</exception>
        /// <exception cref="System.ArgumentNullException">Entity</exception>
        public HeavyweightEntity Entity
        {
            // Null unless set; when present its ID always equals CameraID.
            get { return _entity; }
            set
            {
                // Rejects null and any entity whose ID differs from CameraID, so the two can never
                // disagree.
                if (value == null)
                    throw new ArgumentNullException("Entity");

                if (CameraID != value.ID)
                    throw new ArgumentException("ID does not match");

                _entity = value;
            }
        }

        /// <summary>
        /// Gets or sets the speed.
        /// </summary>
        /// <value>The speed.</value>
        public float Speed { get; set; }

        /// <summary>
        /// Gets or sets the start timestamp.
        /// </summary>
        /// <value>The start timestamp.</value>
        public long StartTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the end timestamp.
        /// </summary>
        /// <value>The end timestamp.</value>
        public long EndTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the stream mode.
        /// </summary>
        /// <value>The stream mode.</value>
        public StreamMode StreamMode { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackSetting"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="streamMode">The stream mode.</param>
        /// <param name="speed">The speed.</param>
        /// <param name="startTimestamp">The start timestamp.</param>
        /// <param name="endTimestamp">The end timestamp.</param>
        public PlaybackSetting(HeavyweightEntity entity, StreamMode streamMode = StreamMode.IFrame, float speed = 0, long startTimestamp = 0, long endTimestamp = 0)
        {
            // CameraID must be assigned before Entity, since the setter checks the entity's ID
            // against it. A null entity throws a NullReferenceException here.
            this.CameraID = entity.ID;
            this.Entity = entity;
            this.StreamMode = streamMode;
            this.Speed = speed;
            this.StartTimestamp = startTimestamp;
            this.EndTimestamp = endTimestamp;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackSetting"/> class.
        /// </summary>
        /// <param name="cameraID">The camera ID.</param>
        /// <param name="streamMode">The stream mode.</param>
        /// <param name="speed">The speed.</param>
        /// <param name="startTimestamp">The start timestamp.</param>
        /// <param name="endTimestamp">The end timestamp.</param>
        public PlaybackSetting(long cameraID, StreamMode streamMode = StreamMode.IFrame, float speed = 0, long startTimestamp = 0, long endTimestamp = 0)
        {
            // Leaves Entity null; it can be attached later only if its ID matches cameraID.
            this.CameraID = cameraID;
            this.StreamMode = streamMode;
            this.Speed = speed;
            this.StartTimestamp = startTimestamp;
            this.EndTimestamp = endTimestamp;
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(PlaybackSetting other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // All fields take part; Entity is compared with object.Equals, so two settings for the
            // same camera differ when only one has an entity attached.
            return CameraID == other.CameraID &&
                   Equals(Entity, other.Entity) &&
                   Speed.Equals(other.Speed) &&
                   StartTimestamp == other.StartTimestamp &&
                   EndTimestamp == other.EndTimestamp &&
                   StreamMode == other.StreamMode;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Any object that is not a PlaybackSetting yields false through the typed overload.
            return Equals(obj as PlaybackSetting);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes only CameraID. Equal settings always share a camera, so this agrees with
            // Equals, and settings for the same camera fall into the same bucket.
            return CameraID.GetHashCode();
        }
    }
}

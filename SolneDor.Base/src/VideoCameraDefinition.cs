using System.Xml.Serialization;

namespace SolneDor.Base
{
	/// <summary>
	/// Describes a video camera with its manufacturer, its default media and its PTZ features.
	/// </summary>
	[System.Serializable]
	public class VideoCameraDefinition
	{
        /// <summary>
        /// Excluded from XML; the persisted value travels through the EntityType property as a long
        /// instead.
        /// </summary>
        [XmlIgnore]
        public EntityType Type;

        /// <summary>
		/// Gets and sets the name of the camera manufacturer.
		/// </summary>
		public string Manufacturer;

        /// <summary>
        /// Gets and sets the Comment.
        /// </summary>
        public string Comment;

        /// <summary>
		/// Gets and sets the Media to display when the camera is not own to the VMS.
		/// </summary>
        public long DefaultMediaID;

        /// <summary>
		/// Gets and sets a value that indicates whether the camera has the indicated capabilities.
		/// </summary>
		public VsFeatures Features;
        /// <summary>
        /// Stored with the camera definition and compared in Equals, so changing it makes two
        /// definitions unequal.
        /// </summary>
        public bool PreferAbsolutePTZ = false;

        #region Constructors

        /// <summary>
		/// Initialises a new instance.
		/// </summary>
        public VideoCameraDefinition()
		{
            // Strings start empty rather than null so the != comparisons in Equals and ToString
            // have a value to work with.
            Manufacturer = @"";
            Name = @"";
            // Features is never null after this constructor unless a caller assigns null; Equals
            // and Copy dereference it.
            Features = new VsFeatures();
            Comment = @"";
        }

        /// <summary>
		/// Initialises a new instance with the given field members.
		/// </summary>
        public VideoCameraDefinition(
            EntityType type,
            long defaultMediaID,
            string name,
            VsFeatures features,
            bool preferAbsolutePTZ): this()
		{
            // Chains to the parameterless constructor first, so Manufacturer and Comment keep
            // their empty defaults here.
            Type = type;
            DefaultMediaID = defaultMediaID;
            Name = name;
            Features = features;
            PreferAbsolutePTZ = preferAbsolutePTZ;
        }

        #endregion

        #region Static Methods

        /// <summary>
		/// Tests if properties of the first passed videoCameraDefinition are equal to the
		/// properties of the second passed videoCameraDefinition.
		/// </summary>
		/// <param name="videoCameraDefinition1">First passed videoCameraDefinition.</param>
		/// <param name="videoCameraDefinition2">Second passed videoCameraDefinition.</param>
		/// <returns>True if the properties of the first passed videoCameraDefinition are equal to the
		/// properties of the second passed videoCameraDefinition, otherwise false.</returns>
		public static bool Equals(VideoCameraDefinition videoCameraDefinition1, VideoCameraDefinition videoCameraDefinition2)
		{
			// Both arguments are dereferenced without a null check, so passing null throws.
			if (videoCameraDefinition1.DefaultMediaID != videoCameraDefinition2.DefaultMediaID)
			{
				return false;
			}

            // Compares the long view of Type; the check at the Type comparison below tests the
            // same value again.
            if (videoCameraDefinition1.EntityType != videoCameraDefinition2.EntityType)
            {
                return false;
            }
            
            if (videoCameraDefinition1.Manufacturer != videoCameraDefinition2.Manufacturer)
			{
				return false;
			}

			if (videoCameraDefinition1.Name != videoCameraDefinition2.Name)
			{
				return false;
			}

            if (videoCameraDefinition1.PreferAbsolutePTZ != videoCameraDefinition2.PreferAbsolutePTZ)
            {
                return false;
            }

			if (videoCameraDefinition1.Type != videoCameraDefinition2.Type)
			{
				return false;
			}

			// Comment is not part of equality, so definitions differing only in Comment compare
			// equal.
			if (!VsFeatures.Equals(videoCameraDefinition1.Features, videoCameraDefinition2.Features))
			{
				return false;
			}

			return true;
		}

		#endregion

		#region Other Methods

		/// <summary>
        /// Copies the current videoCameraDefinition.
		/// </summary>
        /// <returns>Copy of original videoCameraDefinition.</returns>
        public VideoCameraDefinition Copy()
		{
            // Features is deep-copied so edits to the copy's capabilities do not reach the
            // original; Comment is not carried over and stays empty.
            return new VideoCameraDefinition
                         {
                             Type = Type,
                             Name = Name,
                             Manufacturer = Manufacturer,
                             DefaultMediaID = DefaultMediaID,
                             PreferAbsolutePTZ = PreferAbsolutePTZ,
                             Features = Features.Copy()
                         };
		}

        #endregion

        #region Properties

        /// <summary>
        /// Long mirror of Type used for XML serialization, since Type itself carries XmlIgnore.
        /// </summary>
        public long EntityType
        {
            get
            {
                return (long)Type;
            }
            set
            {
                Type = (EntityType) value;
            }
        }
        /// <summary>
        /// Gets and sets the Media to display when the camera is not own to the VMS.
        /// </summary>
        [XmlIgnore]
        public BlobID DefaultMediaBlob
        {
            get
            {
                // DefaultMediaID is the single stored value; this property only reinterprets it as
                // a BlobID.
                return (BlobID)DefaultMediaID;
            }
            set
            {
                DefaultMediaID = (long)value;
            }
        }

        /// <summary>
		/// Gets and sets the camera name.
		/// </summary>
		public string Name { get; set; }

        #endregion

        /// <summary>
        /// Converts the object directly to a string.
        /// </summary>
        public override string ToString()
        {
            // Can return null when a null name was passed to the constructor or set afterwards.
            return Name;
        }

    }
}

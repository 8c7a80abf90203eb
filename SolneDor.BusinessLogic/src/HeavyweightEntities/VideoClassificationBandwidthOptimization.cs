/*
 * Bandwidth optimization preset for a video classification, holding a resolution ID, frame rate
 * and quality. Instances compare by value, and the shared NoClassification instance with ID -1
 * marks that no classification is chosen.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class VideoClassificationBandwidthOptimization
    {
        public int ID;
        public String Name;
        public int ResolutionID;
        public int FrameRate;
        public int Quality;
        public String Description;

        /// <summary>
        /// Built through the private constructor, so only this class can create an instance that
        /// has nothing but an ID.
        /// </summary>
        public static VideoClassificationBandwidthOptimization NoClassification = new VideoClassificationBandwidthOptimization(-1);

        private VideoClassificationBandwidthOptimization(int id)
        {
            ID = id;
        }

        public VideoClassificationBandwidthOptimization()
        {
        }

        /// <summary>
        /// Description is left out of equality: two presets with the same ID, name, resolution,
        /// frame rate and quality are equal even when their descriptions differ.
        /// </summary>
        public override Boolean Equals(object obj)
        {
            VideoClassificationBandwidthOptimization other = obj as VideoClassificationBandwidthOptimization;
            if (other == null)
                return false;

            return ((Name == other.Name) && (ResolutionID == other.ResolutionID) && (FrameRate == other.FrameRate) && (Quality == other.Quality) && (ID == other.ID));
        }

        /// <summary>
        /// Hashing by ID alone stays consistent with Equals, because equal instances always share
        /// an ID.
        /// </summary>
        public override int GetHashCode()
        {
            return ID;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The copy takes every field, Description included, from this instance.
        /// </summary>
        public VideoClassificationBandwidthOptimization GetCopy()
        {
            return new VideoClassificationBandwidthOptimization()
            {
                ID = ID,
                Name = Name,
                ResolutionID = ResolutionID,
                FrameRate = FrameRate,
                Quality = Quality,
                Description = Description
            };
        }
    }
}

/*
 * Names an image by installation, media ID and wanted size, and is the value that
 * ImageIdentifierToImageSourceConverter turns into an ImageSource.
 */
using System;

namespace SolneDor.ImageResources
{
    public class ImageIdentifier
    {
        public static ImageIdentifier Empty
        {
            // Each read builds a new instance, so changing one returned object does not affect
            // later reads.
            get
            {
                return new ImageIdentifier
                {
                    InstallationID = System.Guid.Empty,
                    MediaID= -1,
                    Size= 16
                };
            }
        }

        public Guid InstallationID { get; set; }
        public string ImageName { get; set; }
        public long MediaID { get; set; }
        public int Size { get; set; }
        public override string ToString()
        {
            return $"{GetType().Name} {MediaID}";
        }

        public ImageIdentifier()
        {
        }

        public ImageIdentifier(Guid installationID, long mediaID, string imageName, int size)
        {
            InstallationID = installationID;
            MediaID = mediaID;
            Size = size;
            ImageName = imageName;
        }

        /// <summary>
        /// Size defaults to Empty.Size, which is 16.
        /// </summary>
        public ImageIdentifier(Guid installationID, long mediaID, string imageName)
            : this(installationID, mediaID, imageName, Empty.Size)
        {
        }

        /// <summary>
        /// ImageName stays null with this constructor.
        /// </summary>
        public ImageIdentifier(Guid installationID, long mediaID, int size)
        {
            this.InstallationID = installationID;
            this.MediaID = mediaID;
            this.Size = size;
        }

        public override bool Equals(object obj)
        {
            var objImageIdentifier = obj as ImageIdentifier;
            if (objImageIdentifier == null)
            {
                return false;
            }

            // Only InstallationID and MediaID count, so two identifiers that differ only in Size
            // or ImageName are equal.
            return this.InstallationID.Equals(objImageIdentifier.InstallationID) && this.MediaID == objImageIdentifier.MediaID;
        }
        public override int GetHashCode()
        {
            // Uses only MediaID truncated to int, which stays consistent with Equals because equal
            // identifiers share a MediaID.
            return (int) this.MediaID;
        }
    }
}

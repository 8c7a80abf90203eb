/*
 * Detects changes to a camera's reference image. On every call it fetches the camera's first
 * reference-image relation entry and compares its blob id and creation date with the values from
 * the previous comparison. Both stored values start at -1, meaning nothing has been seen yet, so
 * the first successful comparison only records the entry and reports no change.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.Media.ServerBasedMotionDetection
{
    public class ReferenceImageCheck : IReferenceImageCheck
    {
        private readonly LightweightEntity _cameraEntity;
        private readonly IBlobEntityRelationManager _blobEntityRelationManager;
        private long _storedBlobId = -1;
        private long _storedBlobCreationTimestamp = -1;

        public ReferenceImageCheck(LightweightEntity cameraEntity, IBlobEntityRelationManager blobEntityRelationManager)
        {
            _cameraEntity = cameraEntity;
            _blobEntityRelationManager = blobEntityRelationManager;
        }

        public bool ReferenceImageChanged(FilterImage referenceImage, SolneDor.Base.MediaFrame mediaFrame)
        {
            // A missing, invalid or differently sized image counts as changed. This path returns
            // before the stored id and date are updated.
            if (referenceImage == null || !(referenceImage.IsValid()) ||
                referenceImage.Width != mediaFrame.Width || referenceImage.Height != mediaFrame.Height)
            {
                return true;
            }

            var changed = false;
            // entry may be null, as in HasReferenceImage.
            BlobEntityRelationEntry entry = GetEntry();
            // A missing entry also counts as changed and leaves the stored values as they are.
            if (entry == null)
            {
                return true;
            }
            if (_storedBlobId >= 0 && _storedBlobId != entry.BlobID)
            {
                changed = true;
            }

            if (_storedBlobCreationTimestamp >= 0 && _storedBlobCreationTimestamp != entry.CreationDate)
            {
                changed = true;
            }

            // Both values are stored on every path that reaches here. A stored id of 7 and an
            // entry id of 8 report true once, and the next call with id 8 reports false.
            _storedBlobId = entry.BlobID;
            _storedBlobCreationTimestamp = entry.CreationDate;
            return changed;
        }

        public bool HasReferenceImage()
        {
            BlobEntityRelationEntry entry = GetEntry();
            if (entry == null)
                return false;
            // A negative BlobID means no image is attached.
            return !(entry.BlobID < 0);
        }

        private BlobEntityRelationEntry GetEntry()
        {
            return _blobEntityRelationManager.GetFirstBlobEntityRelationEntry(_cameraEntity.InstallationID,
                _cameraEntity.ID, BlobEntityRelationType.ReferenceImage);
        }
    }
}

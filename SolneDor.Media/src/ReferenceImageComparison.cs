using System;
using System.Reflection;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using FrameType = SolneDor.Base.FrameType;

namespace SolneDor.Media
{
    /// <summary>
    /// represents an image comparison
    /// </summary>
    public class ReferenceImageComparison : IDisposable
    {
        #region Constants
        /// <summary>
        /// Largest per-pixel grey difference still counted as equal in CompareImages.
        /// </summary>
        private const long MAX_DIFFERENCE_VALUE = 20;
        #endregion

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties
        /// <summary>
        /// of the camera
        /// </summary>
        private readonly LightweightEntity _cameraLightweightEntity;

        private FilterImage _greyReferenceImage;

        private long _currentBlobId;
        #endregion

        /// <summary>
        /// the threshold for image comparison
        /// </summary>
        public int ThresholdMilliPercent { get; set; }

        /// <summary>
        /// the difference percent value after the last comparison
        /// </summary>
        public int DifferenceMilliPercent { get; private set; }

        /// <summary>
        /// the difference count value after the last comparison
        /// </summary>
        public int DiffCountAbsolute { get; private set; }


        private bool[] _mask;

        /// <summary>
        /// the mask, that indicates, if a pixel in the comparison is white(=true)
        /// or black(=false)
        /// </summary>
        public bool[] Mask
        {
            get => _mask;
            private set => _mask = value;
        }

        /// <summary>
        /// represents the current BlobId of the reference image
        /// </summary>
        public long BlobId => _cameraLightweightEntity == null ? -1 : BlobEntityRelationManager.GetFirstBlobID(_cameraLightweightEntity.InstallationID, _cameraLightweightEntity.ID, BlobEntityRelationType.ReferenceImage);

        /// <summary>
        /// constructor
        /// </summary>
        public ReferenceImageComparison()
        {
            ThresholdMilliPercent = 0;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="cameraEntity">the camera for real time comparison</param>
        public ReferenceImageComparison(LightweightEntity cameraEntity)
        {
            ThresholdMilliPercent = 0;
            _cameraLightweightEntity = cameraEntity;
        }

        /// <summary>
        /// initialize with an existing reference image
        /// </summary>
        /// <param name="referenceImage">the reference image</param>
        public void Init(FilterImage referenceImage)
        {
            FilterImage normalImage = referenceImage.Copy();
            ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(normalImage.ImageData, normalImage.Width,
                normalImage.Height);

            _greyReferenceImage = normalImage;
            _currentBlobId = -1;
        }

        #region IDisposable
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            _greyReferenceImage = null;
        }
        #endregion

        /// <summary>
        /// analyses whether a given image is similar to a reference image
        /// </summary>
        /// <param name="mediaFrame">the given media frame to be analyzed</param>
        /// <returns>true, if the images differ,
        /// false, if no reference image exists or the images are equal</returns>
        public bool AnalyzeEqual(MediaFrame mediaFrame)
        {
            // An unusable frame never counts as a difference.
            if (mediaFrame.DataArray == null || mediaFrame.DataLength < 1 || mediaFrame.Width < 1 || mediaFrame.Height < 1)
            {
                Log.Warn("AnalyzeEqual", "Unable to compare images. Invalid MediaFrame!");
                return false;
            }

            if (!HasReferenceImage())
            {
                Log.Warn("AnalyzeEqual", "Unable to compare images. There is no reference image!");
                // With no reference image stored, no frame is reported as different.
                return false;
            }

            // The reference is reloaded whenever it is missing, invalid, sized differently from
            // the frame, or its blob id has changed.
            if (ReferenceImageChanged(_greyReferenceImage, mediaFrame))
            {
                bool successGetGreyReferenceImage = GetGreyReferenceImage(mediaFrame.Width, mediaFrame.Height);
                if (!successGetGreyReferenceImage)
                {
                    Log.Warn("AnalyzeEqual", "Unable to compare images. Invalid reference image!");
                    return false;
                }
            }

            if (mediaFrame.FrameType == FrameType.MediaFrameBGR)
            {
                // Converts the caller's frame buffer in place, so the frame holds grey data after
                // this call.
                ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(mediaFrame.DataArray, mediaFrame.Width, mediaFrame.Height);
            }
            else if (mediaFrame.FrameType != FrameType.MediaFrameGreyScale3xYChannel)
            {
                Log.Info("AnalyzeEqual", "Unsupported FrameType: " + mediaFrame.FrameType);
                return false;
            }

            DiffCountAbsolute = ImageProcessing.CompareImages(mediaFrame.DataArray, _greyReferenceImage.ImageData, MAX_DIFFERENCE_VALUE, true, out _mask);
            // Difference as thousandths of a percent of all pixels: 3072 differing pixels of
            // 640x480 gives 1000, which is 1 %.
            DifferenceMilliPercent = (int)(DiffCountAbsolute * 100d / mediaFrame.Width / mediaFrame.Height * 1000d);

            // With the default threshold of 0, every valid comparison returns true.
            return DifferenceMilliPercent >= ThresholdMilliPercent;
        }

        private bool GetGreyReferenceImage(int videoWidth, int videoHeight)
        {
            MethodResult<Tuple<System.Drawing.Image, long>> loadReferenceImageResult = LoadReferenceImage();
            if (loadReferenceImageResult.Result != Error.OK)
            {
                Log.Info("GetGreyReferenceImage", "Cannot get reference image: " + loadReferenceImageResult.Result);
                return false;
            }

            System.Drawing.Image greyReferenceImage = loadReferenceImageResult.ReturnValue.Item1;
            if (greyReferenceImage == null)
            {
                Log.Warn("GetGreyReferenceImage", "unable to get the reference image");
                return false;
            }

            byte[] referenceByteArray = ImageProcessing.ConvertImageToBgrByteArray(greyReferenceImage);

            // The stored image is scaled to the frame size so the two buffers can be compared
            // pixel by pixel with 3 bytes each.
            if (videoWidth != greyReferenceImage.Size.Width || videoHeight != greyReferenceImage.Size.Height)
            {
                referenceByteArray = ImageProcessing.ResizeByteArray(referenceByteArray, greyReferenceImage.Size.Width,
                    greyReferenceImage.Size.Height, videoWidth, videoHeight, 3);
            }

            ImageProcessing.ConvertArrayFromBgrToGreyScale3xYChannel(referenceByteArray, videoWidth, videoHeight);

            _greyReferenceImage = new FilterImage(referenceByteArray, videoWidth,
                videoHeight, 3);
            return true;
        }

        /// <summary>
        /// reads the referenza image from the database
        /// </summary>
        /// <returns>the reference image</returns>
        public virtual MethodResult<Tuple<System.Drawing.Image, long>> LoadReferenceImage()
        {
            if (_cameraLightweightEntity == null)
            {
                // With no camera there is nothing to load, so Error.Unknown is returned.
                return new MethodResult<Tuple<System.Drawing.Image, long>>(Error.Unknown);
            }

            if (!BlobEntityRelationManager.HasReference(_cameraLightweightEntity.InstallationID, _cameraLightweightEntity.ID, BlobEntityRelationType.ReferenceImage))
            {
                Log.Warn("LoadReferenceImage", "Camera " + _cameraLightweightEntity.Name + " has no reference image.");
                return new MethodResult<Tuple<System.Drawing.Image, long>>(Error.Unknown);
            }

            return BlobEntityRelationManager.GetFirstImage(_cameraLightweightEntity.InstallationID, _cameraLightweightEntity.ID, BlobEntityRelationType.ReferenceImage);
        }
        #region Reference Image Management
        /// <summary>
        /// determines, whether a reference image exists
        /// </summary>
        /// <returns>true, if a reference image exists</returns>
        internal virtual bool HasReferenceImage()
        {
            // Without a camera, BlobId is -1 and only a reference given by Init counts.
            return (_cameraLightweightEntity == null && _greyReferenceImage != null) || BlobId > -1;
        }

        internal virtual bool ReferenceImageChanged(FilterImage referenceImage, MediaFrame mediaFrame)
        {
            if (referenceImage == null ||
                !referenceImage.IsValid() ||
                referenceImage.Width != mediaFrame.Width ||
                referenceImage.Height != mediaFrame.Height)
            {
                // The blob id is recorded here as well, so the next frame of the same size sees no
                // change.
                _currentBlobId = BlobId;
                return true;
            }

            if (_currentBlobId == BlobId)
            {
                return false;
            }

            _currentBlobId = BlobId;
            return true;
        }
        #endregion
    }
}

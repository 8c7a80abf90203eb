namespace SolneDor.Base
{
    using System;

    /// <summary>
    /// Describes the virtual camera capabilities of a camera.
    /// </summary>
    [Serializable]
    public class VirtualCameraDefinition : ICloneable
    {
        /// <summary>
        /// No of virtual Cameras.
        /// </summary>
        public int NoOfVirtualCameras = 0;

        /// <summary>
        /// Indicates whether the camera is able to create virtual cameras.
        /// </summary>
        public bool CanVirtualCamera = false;

        /// <summary>
        /// Indicates whether the camera is able to crop virtual cameras.
        /// </summary>
        public bool CanVirtualCameraCropping = false;


        #region Constructors

        /// <summary>
        /// Initialises a new instance.
        /// </summary>
        public VirtualCameraDefinition()
        {
        }

        /// <summary>
        /// Initialises a new instance with the given field members.
        /// </summary>
        public VirtualCameraDefinition(int numberOfVirtualCameras, bool canVirtualCameraCropping)
        {
            // The count is stored as given; zero or negative values leave CanVirtualCamera false.
            NoOfVirtualCameras = numberOfVirtualCameras;
            if (NoOfVirtualCameras > 0)
            {
                // CanVirtualCamera is derived only here; the parameterless constructor and field
                // setters do not keep it in step with the count.
                CanVirtualCamera = true;
            }

            CanVirtualCameraCropping = canVirtualCameraCropping;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Tests if properties of the first passed virtualCameraDefinition are equal to the
        /// properties of the second passed virtualCameraDefinition.
        /// </summary>
        /// <param name="virtualCameraDefinition1">First passed virtualCameraDefinition.</param>
        /// <param name="virtualCameraDefinition2">Second passed virtualCameraDefinition.</param>
        /// <returns>True if the properties of the first passed virtualCameraDefinition are equal to the
        /// properties of the second passed virtualCameraDefinition, otherwise false.</returns>
        public static bool Equals(VirtualCameraDefinition virtualCameraDefinition1,
            VirtualCameraDefinition virtualCameraDefinition2)
        {
            // Both arguments are dereferenced without a null check.
            if (virtualCameraDefinition1.CanVirtualCamera != virtualCameraDefinition2.CanVirtualCamera)
            {
                return false;
            }

            if (virtualCameraDefinition1.CanVirtualCameraCropping != virtualCameraDefinition2.CanVirtualCameraCropping)
            {
                return false;
            }

            if (virtualCameraDefinition1.NoOfVirtualCameras != virtualCameraDefinition2.NoOfVirtualCameras)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Copies the current virtualCameraDefinition.
        /// </summary>
        /// <returns>Copy of original virtualCameraDefinition.</returns>
        public VirtualCameraDefinition Copy()
        {
            // All fields are value types, so this member-wise copy is fully independent of the
            // original.
            return new VirtualCameraDefinition
                       {
                           CanVirtualCamera = CanVirtualCamera,
                           CanVirtualCameraCropping = CanVirtualCameraCropping,
                           NoOfVirtualCameras = NoOfVirtualCameras
                       };
        }

        /// <summary>
        /// IClonable implementation.
        /// </summary>
        public object Clone()
        {
            // Clone and Copy return equal objects; Clone only exposes the result as object for
            // ICloneable.
            return this.Copy();
        }

        #endregion
    }
}

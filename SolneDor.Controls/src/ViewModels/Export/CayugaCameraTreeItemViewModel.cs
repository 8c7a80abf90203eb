/*
 * Camera tree node whose Id is read from the SolneDorCayugaVideoSourceProperties it is given, and
 * whose display string is its Name. Any other properties type makes construction fail.
 */
using System;
using VMS.Contract.Controller;
using SolneDor.BusinessLogic;
using Lanratra.Export.Advanced.UI.ViewModels;

namespace SolneDor.Controls.ViewModels.Export
{
    /// <summary>
    /// Tree item that requires SolneDorCayugaVideoSourceProperties so its Id comes from that type.
    /// </summary>
    public class CayugaCameraTreeItemViewModel : CameraTreeItemViewModel
    {
        private readonly SolneDorCayugaVideoSourceProperties _solneDorCayugaVideoSourceProperties;
        public CayugaCameraTreeItemViewModel(bool isCamera, IVideoSourceProperties videoSourceProperties,
            long parentId = -1L)
            : base(isCamera, videoSourceProperties, parentId)
        {
            // The as-cast yields null for a null argument or any other type, and both throw; the
            // base constructor has already run by then.
            _solneDorCayugaVideoSourceProperties = videoSourceProperties as SolneDorCayugaVideoSourceProperties ??
                throw new Exception("Exception in CayugaCameraTreeItemViewModel.Ctor! VideoSourceProperties must be a CayugaVideoSourceProperties instance!");
        }

        /// <summary>
        /// Replaces the base Id with the one from the cast properties.
        /// </summary>
        public override long? Id => _solneDorCayugaVideoSourceProperties.Id;

        /// <summary>
        /// Returning Name lets controls that show the object as text display the camera name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}

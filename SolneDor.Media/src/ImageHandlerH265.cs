#region Using

using System.Diagnostics.CodeAnalysis;
using DirectShowLib;
using SolneDor.Base;

#endregion

namespace SolneDor.Media
{
    /// <summary>
    /// Image handler for H265.
    /// </summary>
    public class ImageHandlerH265 : ImageHandler
    {
        #region Constructor

        /// <summary>
        /// initializes a new instance of the <see cref="ImageHandlerH265" /> class.
        /// </summary>
        /// <param name="videoGraphSetupData">The video graph setup data.</param>
        public ImageHandlerH265(VideoGraphSetupData videoGraphSetupData) : base(videoGraphSetupData)
        {
        }

        #endregion
    }
}

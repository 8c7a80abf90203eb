using Lanratra.Media.Contract;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media;

namespace CayugaAdapter
{
    /// <summary>
    /// Where an overlay is placed on the frame; the text overlay alone handles Moving, and the
    /// image overlay gets no box for it.
    /// </summary>
    public enum ImageProcessorPosition
    {

        /// <summary>
        /// Position equivalent to TopLeft.
        /// </summary>
        TopLeft,

        /// <summary>
        /// Position equivalent to Top.
        /// </summary>
        TopMiddle,

        /// <summary>
        /// Position equivalent to TopRight.
        /// </summary>

        TopRight,

        /// <summary>
        /// Position equivalent to Left.
        /// </summary>
        MiddleLeft,

        /// <summary>
        /// Position equivalent to Center.
        /// </summary>

        Middle,

        /// <summary>
        /// Position equivalent to Right.
        /// </summary>
        MiddleRight,

        /// <summary>
        /// Position equivalent to BottomLeft.
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Position equivalent to Bottom.
        /// </summary>
        BottomMiddle,

        /// <summary>
        /// Position equivalent to BottomRight.
        /// </summary>
        BottomRight,

        /// <summary>
        /// Position moving roughly every second.
        /// </summary>
        Moving
    }

}

/*
 * Declares the dewarper contract, which turns a MediaFrame into a view at a requested width and
 * height and steers that view by zoom, relative PTZ and mouse gestures. It also declares enums for
 * OnSsi view layouts and mounting orientations and for the supported Bosch fisheye lenses.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.Media.ComInterop;
using SolneDor.Media.Dewarpers;
using SolneDor.BusinessLogic.HeavyweightEntities;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media.DirectShowRenderer;

namespace SolneDor.Media.Dewarpers
{
    #region Interface
    public interface IDewarper : IDisposable
    {
        Error DewarpingError { get; }
        MediaFrame Dewarp(MediaFrame newMediaFrame, int targetWidth, int targetHeight);
        void Zoom(int zoomSpeed);
        void HandleAbsolutePosition();
        void DewarpingRelativeMouseMove(bool mouseButton, int width, int height);
        DewarpingPosition GetDewarpingPosition();
        void DewarpingMouseDown(int width, int height);
        void DewarpingMouseUp(int width, int height);
        void DewarpRelativePTZ(int panSpeed, int tiltSpeed, int zoomSpeed);
    }

    #endregion

    #region Onssi
    /// <summary>
    /// Apart from NONE, the values are distinct powers of two (1, 2, 4, 8, 16), unlike the plain 0
    /// to 2 run used by OnSsiOrientation.
    /// </summary>
    public enum OnSsiDewarpingType
    {
        NONE = -1,
        ONSSI_DL_1x1 = 1,
        ONSSI_DL_2x2 = 2,
        ONSSI_DL_VCAM = 4,
        ONSSI_DL_PANORAMANARROW = 8,
        ONSSI_DL_PANORAMAWIDE = 16
    }

    public enum OnSsiOrientation
    {
        /// <summary>
        /// NONE is -1, which keeps it outside the 0 to 2 range of the real orientations.
        /// </summary>
        NONE = -1,
        ONSSI_DO_WALL = 0,
        ONSSI_DO_CEIL = 1,
        ONSSI_DO_TABLE = 2
    }
    #endregion

    public enum BoschLenses
    {
        Fisheye_5000,
        Fisheye_7000_180,
        Fisheye_7000_360
    }
}

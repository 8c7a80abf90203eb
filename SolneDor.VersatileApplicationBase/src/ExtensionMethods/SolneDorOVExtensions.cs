/*
 * Extension methods that translate values between the SolneDor VCA types and the OV_ types. Most
 * map from SolneDor to OV; the view-state method maps from OV back to SolneDor. Boolean flags
 * become the integers 1 or 0. Rectangle coordinates are narrowed from double to float. Enum values
 * with no listed counterpart map to an Unknown member.
 */
using System;
using System.Linq;
using GarneRia;
using SolneDor.Base;
using System.Windows;

namespace ExtensionMethods
{
    public static class SolneDorOVExtensions
    {
        #region SolneDor Enums Extensions
        /// <summary>
        /// Convert from SolneDor VcaTargetType to OV_TARGET_CLASSIFICATION
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static OV_TARGET_CLASSIFICATION Convert(this VcaTargetType c)
        {
            // Only Human has a counterpart here. Every other VcaTargetType value reaches the
            // default branch and becomes Unknown.
            switch (c)
            {
                case VcaTargetType.Human:
                    return OV_TARGET_CLASSIFICATION.Human;

                default:
                    return OV_TARGET_CLASSIFICATION.Unknown;
            }
        }

        public static OV_MinMaxFilter Convert(this VcaMinMaxFilter f)
        {
            // Both rectangles go through the Rect overload below, so every coordinate of the
            // filter is narrowed to float.
            return new OV_MinMaxFilter()
            {
                useFilter = f.UseFilter ? 1 : 0,
                farRectangle = Convert(f.FarRectangle),
                nearRectangle = Convert(f.NearRectangle)
            };
        }

        public static OV_RectangleF Convert(this Rect r)
        {
            // Each double is cast to float, so precision beyond float is dropped. A value outside
            // float range becomes infinity.
            return new OV_RectangleF()
            {
                height = (float)r.Height,
                width = (float)r.Width,
                x = (float)r.X,
                y = (float)r.Y
            };
        }

        public static OV_MaximumSizeChangeFilter Convert(this VcaMaximumSizeChangeFilter f)
        {
            // MaxSizeRatio is copied unchanged, and only the flag is turned into 1 or 0.
            return new OV_MaximumSizeChangeFilter()
            {
                maxSizeRatio = f.MaxSizeRatio,
                useFilter = f.UseFilter ? 1 : 0,
            };
        }

        public static OV_CAMERA_VIEW_TYPE Convert(this VCACameraViewType v)
        {
            // The five listed names match one to one. The default branch catches any value outside
            // them and returns Unknown.
            switch (v)
            {
                case VCACameraViewType.Unknown: return OV_CAMERA_VIEW_TYPE.Unknown;
                case VCACameraViewType.Top_Wide: return OV_CAMERA_VIEW_TYPE.Top_Wide;
                case VCACameraViewType.Top_Regular: return OV_CAMERA_VIEW_TYPE.Top_Regular;
                case VCACameraViewType.Front: return OV_CAMERA_VIEW_TYPE.Front;
                case VCACameraViewType.Other: return OV_CAMERA_VIEW_TYPE.Other;
                default: return OV_CAMERA_VIEW_TYPE.Unknown;
            }
        }

        public static VcaViewState Convert(this OV_VIEW_STATE theOvViewState)
        {
            // OV_VIEW_STATE_Undefined maps to VcaViewState.Undefined. Any unlisted OV state maps
            // to VcaViewState.Unknown, so the two results stay distinct.
            switch (theOvViewState)
            {
                case OV_VIEW_STATE.OV_VIEW_STATE_Undefined:
                    return VcaViewState.Undefined;
                case OV_VIEW_STATE.OV_VIEW_STATE_LANDMARK_SETUP:
                    return VcaViewState.LandmarkSetup;
                case OV_VIEW_STATE.OV_VIEW_STATE_NORMAL:
                    return VcaViewState.Normal;
                case OV_VIEW_STATE.OV_VIEW_STATE_SUPRESSED:
                    return VcaViewState.Suppressed;
                case OV_VIEW_STATE.OV_VIEW_STATE_TEST_OSD_TIMER:
                    return VcaViewState.TestOsdTime;
                default:
                    return VcaViewState.Unknown;
            }
        }

        #endregion
    }
}

/*
 * Wraps a DewarpingType value in a struct whose Name maps vendor-specific dewarping modes onto
 * shared localized labels read from TextResources. The modes are grouped by view layout rather
 * than by vendor. ToString returns that label, so the element can be shown wherever text is
 * expected.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public struct DewarpingTypeElement
    {
        public DewarpingType DewarpingType;

        public DewarpingTypeElement(DewarpingType dewarpingType)
        {
            DewarpingType = dewarpingType;
        }

        public string Name
        {
            get
            {
                // Any type the switch does not list keeps this empty string, so it shows as a
                // blank label.
                var result = "";

                switch (DewarpingType)
                {
                    // Single rectangular or fisheye views from each vendor count as a virtual PTZ
                    // view; for example Axis_1x1 and Bosch_vPTZ show the same text.
                    case DewarpingType.ImmerVisionPTZ:
                    case DewarpingType.GrandEyeVCam:
                    case DewarpingType.Vivotek_Rectlinear:
                    case DewarpingType.DLink_Fisheye:
                    case DewarpingType.Axis_1x1:
                    case DewarpingType.SamsungViewSingleRectangle:
                    case DewarpingType.Sentry360_Fisheye:
                    case DewarpingType.Bosch_vPTZ:
                        result = TextResources.Resource1.VideoSource_Dewarping_VirtualPTZ;
                        break;

                    // Single panoramic views; the two-panorama modes further down get a separate
                    // dual-view label.
                    case DewarpingType.GrandEyePanorama:
                    case DewarpingType.Vivotek_FullviewPanorama:
                    case DewarpingType.DLink_Fullview:
                    case DewarpingType.Sentry360_Panorama:
                    case DewarpingType.SamsungViewSinglePanorama:
                    case DewarpingType.Bosch_panoramic:
                        result = TextResources.Resource1.VideoSource_Dewarping_Panorama;
                        break;

                    case DewarpingType.Vivotek_DualviewPanorama:
                    case DewarpingType.DLink_DualviewPanorama:
                    case DewarpingType.SamsungViewDoublePanorama:
                    case DewarpingType.Bosch_doublePanoramic:
                        result = TextResources.Resource1.VideoSource_Dewarping_DualViewPanorama;
                        break;

                    // Four-view layouts from DLink, Samsung and Bosch share the quad view label.
                    case DewarpingType.DLink_Quadview:
                    case DewarpingType.SamsungViewQuad:
                    case DewarpingType.Bosch_quad:
                        result = TextResources.Resource1.VideoSource_Dewarping_Quadview;
                        break;

                    // The remaining three Samsung modes each have a label of their own, as no
                    // other vendor's type maps to them.
                    case DewarpingType.SamsungView360Plus3:
                        result = TextResources.Resource1.VideoSource_Dewarping_360Plus3;
                        break;

                    case DewarpingType.SamsungViewPanoramaPlus2:
                        result = TextResources.Resource1.VideoSource_Dewarping_PanoramaPlus2;
                        break;

                    case DewarpingType.SamsungView360:
                        result = TextResources.Resource1.VideoSource_Dewarping_360View;
                        break;                        
                }
                return result;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

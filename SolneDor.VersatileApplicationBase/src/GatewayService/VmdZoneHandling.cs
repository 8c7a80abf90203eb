/*
 * Draws a camera's motion-detection zones as red polygons onto an image. The camera is looked up
 * through the injected repository, and drawing happens only when the camera has a motion-detection
 * channel child, has an enabled video-analysis child, and the channel's heavyweight entity loads
 * with Error.OK. A channel without regions is drawn as its full-frame outline; otherwise each
 * region is drawn as its own polygon. Region points are scaled to the drawing surface before being
 * drawn.
 */
using System;
using System.Linq;
using System.Drawing;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.GatewayService
{
    internal class VmdZoneHandling
    {
        /// <summary>
        /// Entity type of the motion detection channel.
        /// </summary>
        private const long VideoAnalysisMotionDetectionChannelType = 270700;

        /// <summary>
        /// Entity type of the video analysis.
        /// </summary>
        private const long VideoAnalysisType = 9814;

        private readonly IEntityRepository _entityRepository;

        internal VmdZoneHandling(IEntityRepository entityRepository)
        {
            _entityRepository = entityRepository;
        }

        internal void ShowVmdZones(long cameraEntityID, bool showVmdZones, Image baseImage)
        {
            // With the flag off, the camera is not even looked up, so the image is left untouched.
            if (showVmdZones)
            {
                var cameraEntity = _entityRepository.GetLightweightEntity(cameraEntityID);
                ShowVmdZones(cameraEntity, baseImage);
            }
        }

        internal void ShowVmdZones(ILightweightEntity videoSourceEntity, Image baseImage)
        {
            // Only the first child of the motion-detection channel type is used; a camera without
            // one gets nothing drawn.
            var vmdEntity = videoSourceEntity.GetLogicalChildrenInterfaces().
                                              FirstOrDefault((e) => (long)e.Type == VideoAnalysisMotionDetectionChannelType);

            if (vmdEntity == null)
            {
                return;
            }

            // The enabled check is made on a separate video-analysis child of the camera, not on
            // the motion-detection channel itself.
            if (IsVmdEnabled(videoSourceEntity))
            {
                MethodResult<VideoAnalysisMotionDetectionChannel> result;
                result = _entityRepository.GetHeavyweightEntityByID<VideoAnalysisMotionDetectionChannel>(vmdEntity.ID);

                if (result.Result == Error.OK)
                {
                    var vmdChannel = result.ReturnValue;
                    // The image is modified in place; the graphics and the pen are disposed as
                    // soon as drawing finishes.
                    using (var graphics = Graphics.FromImage(baseImage))
                    using (var pen = new Pen(Color.Red))
                    {
                        DragRegions(graphics, pen, vmdChannel);
                    }
                }
            }
        }

        internal bool IsFullFrameEnabled(VideoAnalysisMotionDetectionChannel vmdEntity)
        {
            // An empty region list means the whole frame is the detection zone.
            return !vmdEntity.Regions.Any();
        }

        internal bool IsVmdEnabled(ILightweightEntity videoSourceEntity)
        {
            return videoSourceEntity.GetLogicalChildrenInterfaces().
                                     Any((e) => (long)e.Type == VideoAnalysisType && e.Enabled);
        }

        internal void DragRegions(Graphics graphics, Pen pen, VideoAnalysisMotionDetectionChannel vmdEntity)
        {
            if (IsFullFrameEnabled(vmdEntity))
            {
                DrawFullFrame(graphics, pen, vmdEntity);
            }
            else
            {
                DragAllRegions(graphics, pen, vmdEntity);
            }
        }

        internal void DrawFullFrame(Graphics graphics, Pen pen, VideoAnalysisMotionDetectionChannel vmdEntity)
        {
            DrawSingleRegion(graphics, pen, vmdEntity.FullFrame.Points);
        }

        internal void DragAllRegions(Graphics graphics, Pen pen, VideoAnalysisMotionDetectionChannel vmdEntity)
        {
            foreach (var region in vmdEntity.Regions)
            {
                DrawSingleRegion(graphics, pen, region.Points);
            }
        }

        internal void DrawSingleRegion(Graphics graphics, Pen pen, System.Collections.Generic.IEnumerable<PointF> relativePoints)
        {
            // Bounds come from VisibleClipBounds, so scaling follows the visible drawing area of
            // this graphics object.
            var absolutePoints = ConvertRelativePoints(graphics.VisibleClipBounds, relativePoints).ToArray();
            graphics.DrawPolygon(pen, absolutePoints);
        }

        internal System.Collections.Generic.IEnumerable<Point> ConvertRelativePoints(RectangleF bounds, System.Collections.Generic.IEnumerable<PointF> source)
        {
            return source.Select((p) => ConvertRelativePoint(bounds, p));
        }

        internal Point ConvertRelativePoint(RectangleF bounds, PointF source)
        {
            // Multiplying by size minus one keeps a coordinate of 1.0 on the last pixel; for
            // example, on a 640x480 image, (0.5, 1.0) becomes (319, 479), since 319.5 is truncated
            // toward zero.
            return new Point((int) (source.X * (bounds.Width - 1)), (int) (source.Y * (bounds.Height-1)));
        }
    }
}

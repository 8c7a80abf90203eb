/*
 * Presents the alarm-export settings and the tampering and video-loss detection flags of several
 * video sources as single MultiConfigEx values, so one editor can show and change them together.
 * Each getter seeds its result from the first source, then walks every source and, at the first
 * disagreement, marks the result undefined and puts a fallback in its value. Each setter acts only
 * on an available, defined value: with ChangeOnMultiConfig it writes the value to every source,
 * and without it it copies each source's setting back from OriginalVideoSources by position. The
 * resolution and duration properties write the video export and the image-sequence export
 * together, and the duration and image-framerate getters read their sibling flag properties first.
 */
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using System;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public partial class MultiVideoSourceConfigurationImpl : MultiDeviceConfigurationBase, MultiVideoSourceConfiguration
    {
        /// <summary>
        /// Combined export resolution. The getter reads only AlarmExportVideo, while the setter
        /// writes AlarmExportVideo and AlarmExportImageSequece alike, so both exports end up with
        /// the same size after a multi-config change.
        /// </summary>
        public MultiConfigEx<CameraResolution> AVExportVideoResolution
        {
            get
            {
                string strOriginal = Resource1.Configuration_OriginalResolution;
                // Every getter here needs at least one video source, because it indexes
                // VideoSources[0] before its loop.
                CameraResolution actual = new CameraResolution(VideoSources[0].AlarmExportVideo.Width, VideoSources[0].AlarmExportVideo.Height);
                // Built with -1 for both size arguments; a source whose stored width and height
                // equal this entry's is shown as this labelled entry instead of a bare resolution,
                // so it matches the last item of SupportedValues.
                CameraResolution original = new CameraResolution(strOriginal, strOriginal, -1, -1, 25);
                if (actual.Width == original.Width && actual.Height == original.Height)
                    actual = original;

                // The second argument is true here, whereas the detection flags further down pass
                // a device capability in the same position.
                var resolution = new MultiConfigEx<CameraResolution>(IsMultiConfig, true, actual);
                resolution.SupportedValues = new List<CameraResolution>();
                resolution.SupportedValues.Add(new CameraResolution(1600, 1200));
                resolution.SupportedValues.Add(new CameraResolution(1024, 768));
                resolution.SupportedValues.Add(new CameraResolution(800, 600));
                resolution.SupportedValues.Add(new CameraResolution(640, 480));
                resolution.SupportedValues.Add(new CameraResolution(400, 300));
                resolution.SupportedValues.Add(new CameraResolution(320, 240));
                // The last choice is the labelled original entry, the same kind of object the
                // getter substitutes for a source stored at that size.
                resolution.SupportedValues.Add(new CameraResolution(strOriginal, strOriginal, -1, -1, 25));

                // The loop starts with the first source again, which matches itself; the first
                // later source whose size differs, as judged by CameraResolution.Equals, ends the
                // walk.
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    actual = new CameraResolution(videoSource.AlarmExportVideo.Width, videoSource.AlarmExportVideo.Height);
                    if (actual.Width == original.Width && actual.Height == original.Height)
                    {
                        actual = original;
                    }
                    if (!actual.Equals(resolution.Value))
                    {
                        // With mixed sizes no single resolution fits, so the value is cleared to
                        // null rather than set to a fallback resolution.
                        resolution.Value = null;
                        resolution.IsUndefined = true;
                        return resolution;
                    }
                }
                return resolution;
            }
            set
            {
                // Sizes come from the chosen CameraResolution cast to int. For example, choosing
                // 800 x 600 sets width 800 and height 600 on both the video and the image-sequence
                // export of every source.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportVideo.Width = (int)value.Value.Width;
                        videoSource.AlarmExportVideo.Height = (int)value.Value.Height;
                        videoSource.AlarmExportImageSequece.Width = (int)value.Value.Width;
                        videoSource.AlarmExportImageSequece.Height = (int)value.Value.Height;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportVideo.Width = OriginalVideoSources[nbrOfVideoSource].AlarmExportVideo.Width;
                        videoSource.AlarmExportVideo.Height = OriginalVideoSources[nbrOfVideoSource].AlarmExportVideo.Height;
                        videoSource.AlarmExportImageSequece.Width = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.Width;
                        videoSource.AlarmExportImageSequece.Height = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.Height;
                        nbrOfVideoSource++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> AVExportVideoReduceResolution
        {
            get
            {
                // Reduction counts as on only when neither width nor height is -1; a source with
                // just one dimension at -1 counts as off.
                bool t = VideoSources[0].AlarmExportVideo.Width != -1 && VideoSources[0].AlarmExportVideo.Height != -1;
                MultiConfigEx<bool> reduceResolution = new MultiConfigEx<bool>(IsMultiConfig, true, t);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // The same test as the seed, written with a negated OR, so the first source
                    // compares equal to itself.
                    t = !(videoSource.AlarmExportVideo.Width == -1 || videoSource.AlarmExportVideo.Height == -1);
                    if (t != reduceResolution.Value)
                    {
                        // Mixed sources read as false and undefined.
                        reduceResolution.Value = false;
                        reduceResolution.IsUndefined = true;
                        return reduceResolution;
                    }
                }
                return reduceResolution;
            }
            set
            {
                // Turning reduction off writes -1 to all four dimensions, which the getter then
                // reads as false. Turning it on changes nothing here; the sizes stay as they are
                // until AVExportVideoResolution's setter writes a concrete size.
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        if (!value.Value)
                        {
                            videoSource.AlarmExportVideo.Width = -1;
                            videoSource.AlarmExportVideo.Height = -1;
                            videoSource.AlarmExportImageSequece.Width = -1;
                            videoSource.AlarmExportImageSequece.Height = -1;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Both exports are restored, matching the four dimensions the true branch
                    // would touch.
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportVideo.Width = OriginalVideoSources[nbrOfVideoSource].AlarmExportVideo.Width;
                        videoSource.AlarmExportVideo.Height = OriginalVideoSources[nbrOfVideoSource].AlarmExportVideo.Height;
                        videoSource.AlarmExportImageSequece.Width = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.Width;
                        videoSource.AlarmExportImageSequece.Height = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.Height;
                        nbrOfVideoSource++;
                    }
                }
            }
        }

        public MultiConfigEx<long> AVExportVideoMaximumDuration
        {
            get
            {
                // The limit flag is read first, and its value becomes the second constructor
                // argument, the slot the other getters fill with true or a device capability.
                MultiConfigEx<bool> limited = AVExportVideoLimitDuration;
                long t = VideoSources[0].AlarmExportVideo.MaximumDuration;
                var duration = new MultiConfigEx<long>(IsMultiConfig, limited.Value, t);
                // The result carries bounds of 1000 to 300000 for the editor.
                duration.MaxValue = 300000;
                duration.MinValue = 1000;
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    t = videoSource.AlarmExportVideo.MaximumDuration;
                    // Mixed durations return 1000 marked undefined, before the clamp and the
                    // CheckBounds call below are reached.
                    if (t != duration.Value)
                    {
                        duration.Value = duration.MinValue;
                        duration.IsUndefined = true;
                        return duration;
                    }
                }
                // An unlimited source stores -1, which is below the minimum, so it is shown as
                // 1000. For example, all sources at -1 give a defined value of 1000, not an
                // undefined one.
                if (duration.Value < duration.MinValue)
                {
                    duration.Value = duration.MinValue;
                }
                // CheckBounds receives the property name and the finished result; only a duration
                // shared by all sources reaches it.
                CheckBounds(nameof(AVExportVideoMaximumDuration), duration);
                return duration;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // The same number goes to the video and the image-sequence export of every
                        // source, unchanged.
                        videoSource.AlarmExportVideo.MaximumDuration = value.Value;
                        videoSource.AlarmExportImageSequece.MaximumDuration = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restores both exports' durations by position from OriginalVideoSources.
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportVideo.MaximumDuration = OriginalVideoSources[nbrOfVideoSource].AlarmExportVideo.MaximumDuration;
                        videoSource.AlarmExportImageSequece.MaximumDuration = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.MaximumDuration;
                        nbrOfVideoSource++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> AVExportVideoLimitDuration
        {
            get
            {
                // -1 in the video export's MaximumDuration counts as not limited; any other number
                // counts as limited, even one below the 1000 minimum the duration getter applies.
                bool t = VideoSources[0].AlarmExportVideo.MaximumDuration != -1;
                MultiConfigEx<bool> limited = new MultiConfigEx<bool>(IsMultiConfig, true, t);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    t = videoSource.AlarmExportVideo.MaximumDuration != -1;
                    if (t != limited.Value)
                    {
                        // Mixed sources read as false and undefined; AVExportVideoMaximumDuration
                        // passes this false on as its second constructor argument.
                        limited.Value = false;
                        limited.IsUndefined = true;
                        return limited;
                    }
                }
                return limited;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Turning the limit off stores -1 in both exports of every source, which
                        // the getter then reads back as false.
                        if (!value.Value)
                        {
                            videoSource.AlarmExportVideo.MaximumDuration = -1;
                            videoSource.AlarmExportImageSequece.MaximumDuration = -1;
                        }
                        else if (videoSource.AlarmExportVideo.MaximumDuration == -1)
                        {
                            // Only unlimited cameras are given a duration; limited ones keep their
                            // own. The getter runs again on every pass and sees cameras already
                            // updated in earlier passes. With unlimited or mixed durations it yields
                            // its 1000 minimum. For example, cameras at 5000 and -1 keep 5000 and
                            // get 1000.
                            videoSource.AlarmExportVideo.MaximumDuration = AVExportVideoMaximumDuration.Value;
                            videoSource.AlarmExportImageSequece.MaximumDuration = AVExportVideoMaximumDuration.Value;
                        }
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    // Restores the durations of both exports from OriginalVideoSources by
                    // position, undoing any -1 or minimum written above.
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportVideo.MaximumDuration = OriginalVideoSources[nbrOfVideoSource].AlarmExportVideo.MaximumDuration;
                        videoSource.AlarmExportImageSequece.MaximumDuration = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.MaximumDuration;
                        nbrOfVideoSource++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> AVExportVideoReduceFramerate
        {
            get
            {
                // The video export and the image-sequence export each keep their own
                // reduce-framerate flag; this property reads and writes only the video export's.
                MultiConfigEx<bool> reduceResolution = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].AlarmExportVideo.UseReducedFramerate);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmExportVideo.UseReducedFramerate != reduceResolution.Value)
                    {
                        // Mixed flags read as false and undefined.
                        reduceResolution.Value = false;
                        reduceResolution.IsUndefined = true;
                        return reduceResolution;
                    }
                }
                return reduceResolution;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportVideo.UseReducedFramerate = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Only the video export's flag is restored; the image-sequence flag
                        // belongs to AVExportImagesReduceFramerate.
                        videoSource.AlarmExportVideo.UseReducedFramerate = OriginalVideoSources[nbrOfVideoSource].AlarmExportVideo.UseReducedFramerate;
                        nbrOfVideoSource++;
                    }
                }
            }
        }


        public MultiConfigEx<bool> AVExportImagesCreateZIPFile
        {
            get
            {
                // Zip creation is a setting of the image-sequence export alone; mixed flags across
                // sources read as false and undefined.
                MultiConfigEx<bool> reduceResolution = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].AlarmExportImageSequece.CreateZipFile);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmExportImageSequece.CreateZipFile != reduceResolution.Value)
                    {
                        reduceResolution.Value = false;
                        reduceResolution.IsUndefined = true;
                        return reduceResolution;
                    }
                }
                return reduceResolution;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Every source gets the chosen flag; nothing on the video export changes.
                        videoSource.AlarmExportImageSequece.CreateZipFile = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportImageSequece.CreateZipFile = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.CreateZipFile;
                        nbrOfVideoSource++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> AVExportImagesReduceFramerate
        {
            get
            {
                // This flag's value becomes the second constructor argument of
                // AVExportImagesFramerate, the same way the duration limit feeds the duration.
                MultiConfigEx<bool> reduceResolution = new MultiConfigEx<bool>(IsMultiConfig, true, VideoSources[0].AlarmExportImageSequece.UseReducedFramerate);
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.AlarmExportImageSequece.UseReducedFramerate != reduceResolution.Value)
                    {
                        reduceResolution.Value = false;
                        reduceResolution.IsUndefined = true;
                        return reduceResolution;
                    }
                }
                return reduceResolution;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Only the image-sequence flag is written; Framerate keeps whatever number
                        // it held.
                        videoSource.AlarmExportImageSequece.UseReducedFramerate = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.AlarmExportImageSequece.UseReducedFramerate = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.UseReducedFramerate;
                        nbrOfVideoSource++;
                    }
                }
            }
        }


        public MultiConfigEx<int> AVExportImagesFramerate
        {
            get
            {
                // The reduce flag is read first, so a mismatch among sources gives false here and
                // passes false on to the framerate result.
                MultiConfigEx<bool> reduceFps = AVExportImagesReduceFramerate;
                var fps = new MultiConfigEx<int>(IsMultiConfig, reduceFps.Value, VideoSources[0].AlarmExportImageSequece.Framerate);
                // A stored -1 is shown as 2000, one of the supported values.
                if (fps.Value == -1)
                {
                    fps.Value = 2000;
                }
                fps.SupportedValues = new List<int> { 250, 500, 1000, 2000, 5000, 10000 };

                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    // Sources are compared after the same -1 to 2000 mapping. For example, -1 and
                    // 2000 give a defined 2000, while 500 and 2000 give 2000 marked undefined.
                    int t = videoSource.AlarmExportImageSequece.Framerate;
                    if (t == -1)
                    {
                        t = 2000;
                    }
                    if (t != fps.Value)
                    {
                        fps.Value = 2000;
                        fps.IsUndefined = true;
                        return fps;
                    }
                }
                return fps;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // The chosen number is written as is, so a source that stored -1 holds
                        // 2000 afterwards if 2000 is set, and both read the same in the getter.
                        videoSource.AlarmExportImageSequece.Framerate = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Restores the stored number, including a -1, from OriginalVideoSources by
                        // position.
                        videoSource.AlarmExportImageSequece.Framerate = OriginalVideoSources[nbrOfVideoSource].AlarmExportImageSequece.Framerate;
                        nbrOfVideoSource++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> EnableTampering
        {
            get
            {
                // The first device's tampering capability is the second constructor argument, and
                // the first source's stored flag is the value.
                var check = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectTampering, VideoSources[0].EnableTampering);
                foreach (DeviceDefinition dd in DeviceDefinitions)
                {
                    // If devices disagree on the capability, the result is marked unavailable with
                    // value false and the source flags are not compared; since the setter requires
                    // IsAvailable, writing such a value back changes nothing.
                    if (dd.MiscVideoServerCapabilities.CanDetectTampering != DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectTampering)
                    {
                        check.Value = false;
                        check.IsAvailable = false;
                        return check;
                    }
                }
                // All devices agree on the capability at this point, so the source flags are
                // compared as in the other getters; DeviceDefinitions and VideoSources are walked
                // separately, not in pairs.
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EnableTampering != check.Value)
                    {
                        check.Value = false;
                        check.IsUndefined = true;
                        return check;
                    }
                }
                return check;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Each source gets the same flag; the device capability is not checked
                        // again here.
                        videoSource.EnableTampering = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EnableTampering = OriginalVideoSources[nbrOfVideoSource].EnableTampering;
                        nbrOfVideoSource++;
                    }
                }
            }
        }

        public MultiConfigEx<bool> EnableVideoloss
        {
            get
            {
                // Same scheme as EnableTampering, with the video-loss capability and the
                // video-loss flag of each source.
                var check = new MultiConfigEx<bool>(IsMultiConfig, DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectVideoloss, VideoSources[0].EnableVideoloss);
                foreach (DeviceDefinition dd in DeviceDefinitions)
                {
                    // A capability mismatch between devices makes the result unavailable with
                    // value false, before any source flag is read.
                    if (dd.MiscVideoServerCapabilities.CanDetectVideoloss != DeviceDefinitions[0].MiscVideoServerCapabilities.CanDetectVideoloss)
                    {
                        check.Value = false;
                        check.IsAvailable = false;
                        return check;
                    }
                }
                foreach (VideoSourceEntity videoSource in VideoSources)
                {
                    if (videoSource.EnableVideoloss != check.Value)
                    {
                        // All capabilities agree but the stored flags differ, so the result is
                        // false and undefined.
                        check.Value = false;
                        check.IsUndefined = true;
                        return check;
                    }
                }
                return check;
            }
            set
            {
                if (value.IsAvailable && !value.IsUndefined && value.ChangeOnMultiConfig)
                {
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        videoSource.EnableVideoloss = value.Value;
                    }
                }
                else if (value.IsAvailable && !value.IsUndefined && !value.ChangeOnMultiConfig)
                {
                    int nbrOfVideoSource = 0;
                    foreach (VideoSourceEntity videoSource in VideoSources)
                    {
                        // Restores each source's video-loss flag from OriginalVideoSources by
                        // position.
                        videoSource.EnableVideoloss = OriginalVideoSources[nbrOfVideoSource].EnableVideoloss;
                        nbrOfVideoSource++;
                    }
                }
            }
        }
    }
}

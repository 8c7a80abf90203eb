/*
 * Defines the fifty columns of a per-camera statistics grid and keeps an ordered list of column
 * ids, supplied by the caller, in step with which columns are shown and in what order. The
 * constructor builds the column table and fills the list with every id if it arrives empty. It can
 * then swap an all-visible list for a smaller default set, drops ids that have no column, and
 * marks the listed visible columns as visible. After that, GetVisibleColumns reads the list in
 * order, MoveColumn reorders it from positions among visible columns, and ChangeColumnVisibility
 * turns one column on or off and reports this through ColumnsVisibilityChanged. Visibility is held
 * twice, on each list entry and on each column definition, and the methods that change it update
 * both.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SolneDor.Base;
using SolneDor.Controls.Converters;
using SolneDor.Controls.Helpers;
using SolneDor.TextResources;
using static SolneDor.Controls.ValueConverters;

#endregion

namespace SolneDor.Controls
{
    /// <summary>
    /// Implements IColumnCollection over a fixed table of column definitions that is built fresh
    /// for each instance, so every instance has its own GridViewColumnInfo objects and visibility
    /// flags. IsRangeDependant is set on the packet loss, frame count, dropped-frame count, actual
    /// time range, framerate and bitrate columns. It is not set on their maximum or expected
    /// counterparts or on the other columns.
    /// </summary>
    public class StatisticsInfoColumnCollection : IColumnCollection
    {
        /// <summary>
        /// Column definitions keyed by id, where each key equals the id passed to its
        /// GridViewColumnInfo constructor. The caller's list refers to columns only by these
        /// numbers, so renumbering an entry changes which column a stored id selects. Ids that are
        /// not keys here are removed from the list by CleanupInvalidIds.
        /// </summary>
        private readonly Dictionary<int, GridViewColumnInfo> _columnCollection;

        /// <summary>
        /// idList is stored as the same object rather than copied, so every reordering and
        /// visibility change made here or later is made to the caller's list. When
        /// updateDefaultVisibility is true, a list in which every entry is visible gets the default
        /// visibility set. A list with any hidden entry keeps its flags.
        /// </summary>
        public StatisticsInfoColumnCollection(List<ShowableObject> idList,
                                              bool updateDefaultVisibility)
        {
            // Ids 1–9 describe the camera, 10–28 the standard recording, 29–47 the alarm recording
            // and 48–50 the pre-alarm recording. Track headers have two lines: the recording kind,
            // then the metric. Plain columns use a OneTime Binding, which is read once when the
            // row is bound. Coloured columns use CreateCellTemplate, where the text is OneTime but
            // the background binds a status property OneWay, so the colour follows status changes.
            // SortBehaviourBinding gives the path to sort on where the cell shows converted or
            // templated text. Codec columns show Resource1.Unknown through FallbackValue when
            // their path cannot be resolved.
            _columnCollection = new Dictionary<int, GridViewColumnInfo>
            {
                {
                    1, new GridViewColumnInfo(1)
                    {
                        Header = Resource1.DeviceManagementInformation_CameraID,
                        Binding =
                            new Binding("Content.CameraSourceID") { Mode = BindingMode.OneTime }
                    }
                },

                {
                    2, new GridViewColumnInfo(2)
                    {
                        Header = Resource1.DeviceManagementInformation_Camera,
                        Binding = new Binding("Camera") { Mode = BindingMode.OneTime }
                    }
                },

                {
                    3, new GridViewColumnInfo(3)
                    {
                        Header = Resource1.DeviceManagementInformation_CameraManufacturer,
                        Binding =
                            new Binding("Content.CameraManufacturer")
                            { Mode = BindingMode.OneTime }
                    }
                },

                {
                    4, new GridViewColumnInfo(4)
                    {
                        Header = Resource1.DeviceManagementInformation_CameraModel,
                        Binding =
                            new Binding("Content.CameraModelName")
                            { Mode = BindingMode.OneTime }
                    }
                },

                {
                    5, new GridViewColumnInfo(5)
                    {
                        Header = Resource1.DeviceManagementInformation_CameraFirmware,
                        Binding =
                            new Binding("Content.CameraFirmware")
                            { Mode = BindingMode.OneTime }
                    }
                },

                {
                    6, new GridViewColumnInfo(6)
                    {
                        Header = Resource1.DeviceManagementInformation_CameraIP,
                        Binding =
                            new Binding("Content.CameraIP")
                            { Mode = BindingMode.OneTime }
                    }
                },


                {
                    7, new GridViewColumnInfo(7)
                    {
                        Header = Resource1.DeviceManagementInformation_PacketLossRatio,
                        CellTemplate =
                            CreateCellTemplate(new Binding
                                               {
                                                   Path = new PropertyPath("Content.PacketLossRatio"),
                                                   Mode = BindingMode.OneTime,
                                                   Converter = new ScalerConverter(),
                                                   ConverterParameter = 1000
                                               },
                                               new Binding
                                               {
                                                   Path = new PropertyPath("StatusOfPacketLoss"),
                                                   Mode = BindingMode.OneWay,
                                                   Converter = DefaultRecordingStatusToBrushConverter
                                               }),
                        SortBehaviourBinding = "Content.PacketLossRatio",
                        IsRangeDependant = true
                    }
                },
                {
                    8, new GridViewColumnInfo(8)
                    {
                        Header = Resource1.DeviceManagementInformation_StatusOfRecording,
                        CellTemplate =
                            CreateCellTemplate(new Binding
                                               {
                                                   Path = new PropertyPath("StatusOfCamera"),
                                                   Mode = BindingMode.OneWay,
                                                   Converter =
                                                       DefaultRecordingStatusToTextConverter
                                               },
                                               new Binding
                                               {
                                                   Path = new PropertyPath("StatusOfCamera"),
                                                   Mode = BindingMode.OneWay,
                                                   Converter = DefaultRecordingStatusToBrushConverter
                                               }),
                        SortBehaviourBinding = "StatusOfCamera"
                    }
                },

                {
                    9, new GridViewColumnInfo(9)
                    {
                        Header = Resource1.DeviceManagementInformation_Sequences,
                        Binding =
                            new Binding("Content.AmountOfSequences") { Mode = BindingMode.OneTime }
                    }
                },

                {
                    10, new GridViewColumnInfo(10)
                    {
                        Header = $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_AmountOfFrames}",
                        Binding = new Binding("StandardTrack.Track.AmountOfFrames")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        },
                        IsRangeDependant = true
                    }
                },
                {
                    11, new GridViewColumnInfo(11)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_AmountOfDroppedFrames}",
                        CellTemplate =
                            CreateCellTemplate(new Binding
                                               {
                                                   Path = new PropertyPath(
                                                       "StandardTrack.Track.AmountOfDroppedFrames"),
                                                   Mode = BindingMode.OneTime,
                                                   Converter = new Minus1ToUnknownConverter()
                                               },
                                               new Binding
                                               {
                                                   Path = new PropertyPath(
                                                       "StatusOfStandardRecordingDroppedFrames"),
                                                   Mode = BindingMode.OneWay,
                                                   Converter = DefaultRecordingStatusToBrushConverter
                                               }),
                        SortBehaviourBinding = "StandardTrack.Track.AmountOfDroppedFrames",
                        IsRangeDependant = true

                    }
                },

                {
                    12, new GridViewColumnInfo(12)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_MaximumTimeRange}",
                        Binding =
                            new Binding("StandardTrack.MaximumTimeRangeAsString")
                            { Mode = BindingMode.OneTime }
                    }
                },
                {
                    13, new GridViewColumnInfo(13)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_ActualTimeRange}",
                        Binding =
                            new Binding("StandardTrack.ActualTimeRangeAsString")
                            { Mode = BindingMode.OneTime },
                        IsRangeDependant = true
                    }
                },

                {
                    14, new GridViewColumnInfo(14)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_FirstImage}",
                        Binding =
                            new Binding("StandardTrack.FirstImageAsDateTime")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new DateTimeDisplayConverter()
                            }
                    }
                },
                {
                    15, new GridViewColumnInfo(15)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_LastImage}",
                        Binding =
                            new Binding("StandardTrack.LastImageAsDateTime")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new DateTimeDisplayConverter()
                            }
                    }
                },
                {
                    16, new GridViewColumnInfo(16)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_AgeOfOldestTimeStamp}",
                        Binding =
                            new Binding("StandardTrack.AgeOfOldestTimestampInTimeRange")
                            { Mode = BindingMode.OneTime },
                        SortBehaviourBinding = "StandardTrack.Track.AgeOfOldestTimestampInTimeRange"
                    }
                },
                {
                    17, new GridViewColumnInfo(17)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_PercentageOfTimeUsed}",
                        Binding =
                            new Binding("StandardTrack.PercentageOfTimeUsedInTimeRange")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new LongToPercentConverter()
                            }
                    }
                },
                {
                    18, new GridViewColumnInfo(18)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_SizeInGigabyte}",
                        Binding =
                            new Binding("StandardTrack.SizeInGB") { Mode = BindingMode.OneTime }
                    }
                },

                {
                    19, new GridViewColumnInfo(19)
                    {
                        Header = $"{Resource1.Common_StandardRecording}\n{Resource1.Common_Width}",
                        Binding = new Binding("StandardTrack.Track.Width")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        }
                    }
                },
                {
                    20, new GridViewColumnInfo(20)
                    {
                        Header = $"{Resource1.Common_StandardRecording}\n{Resource1.Common_Height}",
                        Binding = new Binding("StandardTrack.Track.Height")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        }
                    }
                },
                {
                    21, new GridViewColumnInfo(21)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_ExpectedWidth}",
                        Binding = new Binding("StandardTrack.Track.ExpectedWidth")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        }
                    }
                },
                {
                    22, new GridViewColumnInfo(22)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_ExpectedHeight}",
                        Binding = new Binding("StandardTrack.Track.ExpectedHeight")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        }
                    }
                },

                {
                    23, new GridViewColumnInfo(23)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_Codec}",
                        Binding =
                            new Binding("StandardTrack.VideoCodec")
                            {
                                Mode = BindingMode.OneTime, FallbackValue = Resource1.Unknown
                            },
                        SortBehaviourBinding = "StandardTrack.VideoCodec.Value"
                    }
                },
                {
                    24, new GridViewColumnInfo(24)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_ExpectedCodec}",
                        Binding =
                            new Binding("StandardTrack.ExpectedVideoCodec")
                            {
                                Mode = BindingMode.OneTime, FallbackValue = Resource1.Unknown
                            },
                        SortBehaviourBinding = "StandardTrack.ExpectedVideoCodec.Value"
                    }
                },
                {
                    25, new GridViewColumnInfo(25)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_VideoFramerate}",
                        CellTemplate =
                            CreateCellTemplate(new Binding
                                               {
                                                   Path =
                                                       new PropertyPath(
                                                           "StandardTrack.VideoFramerate"),
                                                   Mode = BindingMode.OneTime,
                                                   Converter = new Minus1ToUnknownConverter()
                                               },
                                               new Binding
                                               {
                                                   Path = new PropertyPath(
                                                       "StatusOfStandardRecordingFps"),
                                                   Mode = BindingMode.OneWay,
                                                   Converter = DefaultRecordingStatusToBrushConverter
                                               }),
                        SortBehaviourBinding = "StandardTrack.VideoFramerate",
                        IsRangeDependant = true

                    }
                },

                {
                    26, new GridViewColumnInfo(26)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_ExpectedVideoFramerate}",
                        Binding =
                            new Binding("StandardTrack.ExpectedVideoFramerate")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new Minus1ToUnknownConverter()
                            }
                    }
                },


                {
                    27, new GridViewColumnInfo(27)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_VideoBitrate}",
                        Binding = new Binding("StandardTrack.Track.VideoBitrate")
                        {
                            Mode = BindingMode.OneTime, Converter = new BitToKilobitConverter()
                        },
                        IsRangeDependant = true

                    }
                },
                {
                    28, new GridViewColumnInfo(28)
                    {
                        Header =
                            $"{Resource1.Common_StandardRecording}\n{Resource1.DeviceManagementInformation_ExpectedVideoBitrate}",
                        Binding = new Binding("StandardTrack.Track.ExpectedVideoBitrate")
                        {
                            Mode = BindingMode.OneTime, Converter = new BitToKilobitConverter()
                        }
                    }
                },

                {
                    29, new GridViewColumnInfo(29)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_AmountOfFrames}",
                        Binding = new Binding("AlarmTrack.Track.AmountOfFrames")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        },
                        IsRangeDependant = true

                    }
                },
                {
                    30, new GridViewColumnInfo(30)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_AmountOfDroppedFrames}",
                        CellTemplate =
                            CreateCellTemplate(new Binding
                                               {
                                                   Path = new PropertyPath(
                                                       "AlarmTrack.Track.AmountOfDroppedFrames"),
                                                   Mode = BindingMode.OneTime,
                                                   Converter = new Minus1ToUnknownConverter()
                                               },
                                               new Binding
                                               {
                                                   Path = new PropertyPath(
                                                       "StatusOfAlarmRecordingDroppedFrames"),
                                                   Mode = BindingMode.OneWay,
                                                   Converter = DefaultRecordingStatusToBrushConverter
                                               }),
                        SortBehaviourBinding = "AlarmTrack.Track.AmountOfDroppedFrames",
                        IsRangeDependant = true
                    }
                },

                {
                    31, new GridViewColumnInfo(31)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_MaximumTimeRange}",
                        Binding =
                            new Binding("AlarmTrack.MaximumTimeRangeAsString")
                            { Mode = BindingMode.OneTime }
                    }
                },
                {
                    32, new GridViewColumnInfo(32)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_ActualTimeRange}",
                        Binding =
                            new Binding("AlarmTrack.ActualTimeRangeAsString")
                            { Mode = BindingMode.OneTime },
                        IsRangeDependant = true
                    }
                },

                {
                    33, new GridViewColumnInfo(33)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_FirstImage}",
                        Binding =
                            new Binding("AlarmTrack.FirstImageAsDateTime")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new DateTimeDisplayConverter()
                            }
                    }
                },
                {
                    34, new GridViewColumnInfo(34)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_LastImage}",
                        Binding =
                            new Binding("AlarmTrack.LastImageAsDateTime")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new DateTimeDisplayConverter()
                            }
                    }
                },
                {
                    35, new GridViewColumnInfo(35)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_AgeOfOldestTimeStamp}",
                        Binding =
                            new Binding("AlarmTrack.AgeOfOldestTimestampInTimeRange")
                            { Mode = BindingMode.OneTime }
                    }
                },
                {
                    36, new GridViewColumnInfo(36)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_PercentageOfTimeUsed}",
                        Binding =
                            new Binding("AlarmTrack.PercentageOfTimeUsedInTimeRange")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new LongToPercentConverter()
                            }
                    }
                },
                {
                    37, new GridViewColumnInfo(37)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_SizeInGigabyte}",
                        Binding =
                            new Binding("AlarmTrack.SizeInGB") { Mode = BindingMode.OneTime }
                    }
                },

                {
                    38, new GridViewColumnInfo(38)
                    {
                        Header = $"{Resource1.Common_AlarmRecording}\n{Resource1.Common_Width}",
                        Binding = new Binding("AlarmTrack.Track.Width")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        }
                    }
                },
                {
                    39, new GridViewColumnInfo(39)
                    {
                        Header = $"{Resource1.Common_AlarmRecording}\n{Resource1.Common_Height}",
                        Binding = new Binding("AlarmTrack.Track.Height")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        }
                    }
                },
                {
                    40, new GridViewColumnInfo(40)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_ExpectedWidth}",
                        Binding = new Binding("AlarmTrack.Track.ExpectedWidth")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        }
                    }
                },
                {
                    41, new GridViewColumnInfo(41)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_ExpectedHeight}",
                        Binding = new Binding("AlarmTrack.Track.ExpectedHeight")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        }
                    }
                },

                {
                    42, new GridViewColumnInfo(42)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_Codec}",
                        Binding =
                            new Binding("AlarmTrack.VideoCodec")
                            {
                                Mode = BindingMode.OneTime, FallbackValue = Resource1.Unknown
                            },
                        SortBehaviourBinding = "AlarmTrack.VideoCodec.Value"
                    }
                },
                {
                    43, new GridViewColumnInfo(43)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_ExpectedCodec}",
                        Binding =
                            new Binding("AlarmTrack.ExpectedVideoCodec")
                            {
                                Mode = BindingMode.OneTime, FallbackValue = Resource1.Unknown
                            },
                        SortBehaviourBinding = "AlarmTrack.ExpectedVideoCodec.Value"
                    }
                },
                {
                    44, new GridViewColumnInfo(44)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_VideoFramerate}",
                        CellTemplate =
                            CreateCellTemplate(new Binding
                                               {
                                                   Path =
                                                       new PropertyPath(
                                                           "AlarmTrack.VideoFramerate"),
                                                   Mode = BindingMode.OneTime,
                                                   Converter = new Minus1ToUnknownConverter()
                                               },
                                               new Binding
                                               {
                                                   Path = new PropertyPath(
                                                       "StatusOfAlarmRecordingFps"),
                                                   Mode = BindingMode.OneWay,
                                                   Converter = DefaultRecordingStatusToBrushConverter
                                               }),
                        SortBehaviourBinding = "AlarmTrack.Track.VideoFramerate",
                        IsRangeDependant = true

                    }
                },

                {
                    45, new GridViewColumnInfo(45)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_ExpectedVideoFramerate}",
                        Binding =
                            new Binding("AlarmTrack.ExpectedVideoFramerate")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new Minus1ToUnknownConverter()
                            }
                    }
                },


                {
                    46, new GridViewColumnInfo(46)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_VideoBitrate}",
                        Binding = new Binding("AlarmTrack.Track.VideoBitrate")
                        {
                            Mode = BindingMode.OneTime, Converter = new BitToKilobitConverter()
                        },
                        IsRangeDependant = true

                    }
                },
                {
                    47, new GridViewColumnInfo(47)
                    {
                        Header =
                            $"{Resource1.Common_AlarmRecording}\n{Resource1.DeviceManagementInformation_ExpectedVideoBitrate}",
                        Binding = new Binding("AlarmTrack.Track.ExpectedVideoBitrate")
                        {
                            Mode = BindingMode.OneTime, Converter = new BitToKilobitConverter()
                        }
                    }
                },

                {
                    48, new GridViewColumnInfo(48)
                    {
                        Header =
                            $"{Resource1.Common_PreAlarmRecording}\n{Resource1.DeviceManagementInformation_VideoFramerate}",
                        Binding =
                            new Binding("PreAlarmTrack.VideoFramerate")
                            {
                                Mode = BindingMode.OneTime,
                                Converter = new Minus1ToUnknownConverter()
                            },
                        SortBehaviourBinding = "PreAlarmTrack.Track.VideoFramerate",
                        IsRangeDependant = true
                    }
                },
                {
                    49, new GridViewColumnInfo(49)
                    {
                        Header =
                            $"{Resource1.Common_PreAlarmRecording}\n{Resource1.DeviceManagementInformation_AmountOfDroppedFrames}",
                        Binding = new Binding("PreAlarmTrack.Track.AmountOfDroppedFrames")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        },
                        SortBehaviourBinding = "PreAlarmTrack.Track.AmountOfDroppedFrames",
                        IsRangeDependant = true
                    }
                },
                {
                    50, new GridViewColumnInfo(50)
                    {
                        Header =
                            $"{Resource1.Common_PreAlarmRecording}\n{Resource1.DeviceManagementInformation_AmountOfFrames}",
                        Binding = new Binding("PreAlarmTrack.Track.AmountOfFrames")
                        {
                            Mode = BindingMode.OneTime, Converter = new Minus1ToUnknownConverter()
                        },
                        SortBehaviourBinding = "PreAlarmTrack.Track.AmountOfFrames",
                        IsRangeDependant = true
                    }
                }
            };

            // Assigned before the helper calls below because each of them reads or changes IdList.
            IdList = idList;
            // Runs before the default check. A freshly filled list is all visible, so with
            // updateDefaultVisibility it is then reduced to the default set.
            InitializeEmptyConfigList();

            // An all-visible list is treated as untouched. A list where every column was
            // deliberately shown is therefore also reset to the default set here.
            if (updateDefaultVisibility)
            {
                UpdateVisibilityIfInDefaultState();
            }

            // Comes after the default step, which only changes flags, and before SetVisibility.
            // Entries for unknown ids are removed here rather than looked up later.
            CleanupInvalidIds();
            // Copies only true flags into the column table. Definitions whose entries are hidden
            // keep the IsVisible value their GridViewColumnInfo already holds.
            SetVisibility();
        }

        /// <summary>
        /// Ordered column entries: position in the list is the display order, and IsVisible says
        /// whether the column is shown. Hidden entries stay in place, so a column shown again
        /// returns to its old position.
        /// </summary>
        private List<ShowableObject> IdList { get; set; }

        /// <summary>
        /// Returns a template whose visual tree is a bare TextBlock; CreateCellTemplate attaches
        /// the bindings to it.
        /// </summary>
        private static DataTemplate CreateBaseCellTemplate()
        {
            var cellTemplate = new DataTemplate();
            // FrameworkElementFactory lets the template be built in code; WPF creates a new
            // TextBlock from it for each cell.
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));

            cellTemplate.VisualTree = textBlockFactory;
            return cellTemplate;
        }

        /// <summary>
        /// Builds a cell whose TextBlock text comes from textBinding and whose background comes
        /// from backgroundBinding. It is used for columns 7, 8, 11, 25, 30 and 44, and each of them
        /// passes a status through DefaultRecordingStatusToBrushConverter for the background.
        /// </summary>
        private static DataTemplate CreateCellTemplate(Binding textBinding,
                                                       Binding backgroundBinding)
        {
            var cellTemplate = CreateBaseCellTemplate();

            // The bindings are set on the factory, not on an element, so each generated TextBlock
            // resolves them against its own row's data context.
            cellTemplate.VisualTree.SetBinding(TextBlock.TextProperty, textBinding);
            cellTemplate.VisualTree.SetBinding(TextBlock.BackgroundProperty, backgroundBinding);

            return cellTemplate;
        }

        /// <summary>
        /// Applies the new default only when the list still looks untouched, so a customised
        /// selection is kept.
        /// </summary>
        private void UpdateVisibilityIfInDefaultState()
        {
            if (IsInDefaultVisibilityState())
            {
                UpdateVisibilityToNewDefault();
            }
        }

        /// <summary>
        /// Sets visibility from ten fixed ids: camera (2), recording status (8), and for both the
        /// standard and alarm tracks the maximum time range, first image, last image and size. The
        /// order of the entries is not changed.
        /// </summary>
        private void UpdateVisibilityToNewDefault()
        {
            // Id-List
            var defaultVisibileIds = new List<int>
            {
                2,
                8,
                12,
                14,
                15,
                18,
                31,
                33,
                34,
                37
            };

            // Only flags change here. Every entry whose id is not in the set is hidden, including
            // any entry for an id with no column.
            IdList.ForEach(obj => obj.IsVisible = defaultVisibileIds.Contains(obj.Id));
        }

        /// <summary>
        /// All returns true for an empty list as well, but the constructor has already filled an
        /// empty list before this runs.
        /// </summary>
        private bool IsInDefaultVisibilityState()
        {
            return IdList.All(obj => obj.IsVisible);
        }

        /// <summary>
        /// Yields definitions in IdList order. An entry counts only if its id is defined and the
        /// definition's own IsVisible is set; the entry's flag is not read here. Example: entries
        /// [8, 2, 99] with definitions 8 and 2 visible give column 8, then column 2, and 99 is
        /// skipped. The query is deferred, so each enumeration reflects the current list and flags.
        /// </summary>
        public IEnumerable<GridViewColumnInfo> GetVisibleColumns()
        {
            return IdList.Where(column => _columnCollection.ContainsKey(column.Id)
                                          && _columnCollection[column.Id].IsVisible)
                         .Select(column => _columnCollection[column.Id]);
        }

        /// <summary>
        /// Returns every definition whatever its visibility, in dictionary enumeration order rather
        /// than list order.
        /// </summary>
        public IEnumerable<GridViewColumnInfo> GetAllDefinedColumns()
        {
            return _columnCollection.Select(columnInfo => columnInfo.Value);
        }

        /// <summary>
        /// Both arguments are positions among visible columns only. They are turned into IdList
        /// positions so that hidden entries are not counted. Example: entries [A shown, B hidden, C
        /// shown] moving visible 0 to visible 1 gives list indexes 0 and 2, and the result is [B,
        /// C, A].
        /// </summary>
        public void MoveColumn(int oldStartingIndex, int newStartingIndex)
        {
            var oldListIndex = GetVisibleColumnListIndex(oldStartingIndex);
            // Both indexes are computed before the removal, so newListIndex refers to the list as
            // it was. In the example, inserting at 2 after removing A from [A, B, C] places A
            // after C.
            var newListIndex = GetVisibleColumnListIndex(newStartingIndex);

            var columnInfo = IdList[oldListIndex];
            // Removing the entry before inserting it means a forward move lands at the target
            // index of the shortened list, which puts the entry after the column that was there.
            IdList.RemoveAt(oldListIndex);
            IdList.Insert(newListIndex, columnInfo);
        }

        /// <summary>
        /// disable true hides the column and false shows it. Nothing changes at all when no handler
        /// is subscribed to ColumnsVisibilityChanged. id must be a key of the column table,
        /// otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        public void ChangeColumnVisibility(int id, bool disable)
        {
            // Reading the event into a local keeps the null check and the call on the same
            // delegate, even if a handler is removed in between.
            var columnsVisibilityChanged = ColumnsVisibilityChanged;

            if (columnsVisibilityChanged == null)
            {
                return;
            }

            // The lookup runs before any flag changes, so the index later passed to the event is
            // computed from the list as it was before this call.
            var showableObjectMetaData = ListVisibleIndexHelper.GetShowableObjectMetaData(IdList, id);

            if (disable)
            {
                // Hiding clears both the entry and the definition. The entry stays in the list, so
                // its position is kept for when it is shown again.
                IdList[showableObjectMetaData.RealIndex].IsVisible = false;
                _columnCollection[id].IsVisible = false;
            }
            else
            {
                // When the id is not in the list, it is appended, so a column shown for the first
                // time appears after all others.
                if (showableObjectMetaData.IsFound)
                {
                    IdList[showableObjectMetaData.RealIndex].IsVisible = true;
                }
                else
                {
                    IdList.Add(new ShowableObject(id)
                        { IsVisible = true });
                }

                // Set whether or not the entry already existed, keeping the table in step with the
                // list.
                _columnCollection[id].IsVisible = true;
            }

            // Handlers run after both copies of the flag are updated. They receive the id, the
            // index from the earlier lookup and the disable flag.
            columnsVisibilityChanged(id, showableObjectMetaData.IndexFromVisible, disable);
        }

        /// <summary>
        /// Raised only by ChangeColumnVisibility, with the column id, the IndexFromVisible value
        /// from the lookup, and true when the column was hidden.
        /// </summary>
        public event System.Action<int, int, bool> ColumnsVisibilityChanged;

        /// <summary>
        /// Finds any defined column, visible or not; returns false for an id that is not in the
        /// table.
        /// </summary>
        public bool TryGetColumnInfo(int id, out GridViewColumnInfo columnInfo)
        {
            return _columnCollection.TryGetValue(id, out columnInfo);
        }

        /// <summary>
        /// Maps the n-th visible entry (zero-based) to its index in IdList. The counter starts at
        /// -1 and rises only at visible entries, so it first equals n at the n-th visible entry
        /// itself. Example: visibility [true, false, true, true] with n = 2 counts 0, 0, 1, 2 and
        /// returns 3.
        /// </summary>
        private int GetVisibleColumnListIndex(int orderOfVisibleColumn)
        {
            var indexOfSearchedVisibleColumn = -1;

            for (var i = 0; i < IdList.Count; i++)
            {
                if (IdList[i].IsVisible)
                {
                    indexOfSearchedVisibleColumn++;
                }

                // Checked after the increment, so a match happens at the entry that made the
                // counter reach n. A hidden entry only carries the count forward.
                if (indexOfSearchedVisibleColumn == orderOfVisibleColumn)
                {
                    return i;
                }
            }

            return indexOfSearchedVisibleColumn;
        }

        /// <summary>
        /// Removes entries whose id has no definition, so later indexer lookups by entry id find a
        /// key. RemoveAll keeps the order of the entries that remain.
        /// </summary>
        private void CleanupInvalidIds()
        {
            IdList.RemoveAll(column => !_columnCollection.ContainsKey(column.Id));
        }

        /// <summary>
        /// Only an empty list is filled. A non-empty list that lacks some ids is left as it is, and
        /// a missing column can be appended later through ChangeColumnVisibility.
        /// </summary>
        private void InitializeEmptyConfigList()
        {
            if (!IdList.Any())
            {
                var allKeys = _columnCollection.Keys.ToList();
                // Sorted because Dictionary enumeration order is not guaranteed, so a new list
                // starts in id order from 1 to 50.
                allKeys.Sort();

                foreach (var key in allKeys)
                {
                    // Every entry starts visible, which is the state IsInDefaultVisibilityState
                    // treats as untouched.
                    IdList.Add(new ShowableObject(key)
                        { IsVisible = true });
                }
            }
        }

        /// <summary>
        /// Only turns definitions on; a hidden entry does not set its definition's IsVisible to
        /// false.
        /// </summary>
        private void SetVisibility()
        {
            foreach (var visibleId in IdList.Where(column => column.IsVisible))
            {
                // In the constructor, CleanupInvalidIds has already removed unknown ids, so this
                // check only matters if that call order changes.
                if (_columnCollection.ContainsKey(visibleId.Id))
                {
                    _columnCollection[visibleId.Id].IsVisible = true;
                }
            }
        }
    }
}

/*
 * Tracks, for one node of a rights tree, the state of 25 rights. Each right is a long value with
 * four companion dependency properties: Checked, Enabled, Available and Color. A value of -1 means
 * not granted, 0 means granted on this node, and a positive value keeps the right checked but not
 * editable. When a value changes, its handler raises OnChangeCallback (unless Loading), refreshes
 * the companions, recomputes All under the shared Lock, and copies the value down to descendant
 * nodes through CheckRightOnChildren. DoUserOrAdminRightsCheck fills every right from stored data,
 * either on the root or by inheriting from the parent, after SetAllMembersForAvailableRights has
 * cached which rights apply and which the current user holds. The remaining overrides adapt the
 * base tree to this view: where user entities are placed, which entities are visible, and how
 * logical children are added and removed.
 */
namespace SolneDor.ConfigurationUI
{
    using SolneDor.BusinessLogic;
    using SolneDor.Controls;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows;
    using SolneDor.Base;

    /// <summary>
    /// Every right follows the same scheme: five dependency properties and two private handlers. A
    /// right also needs its lines in OnAllChange, DoUserOrAdminRightsCheck,
    /// SetAllMembersForAvailableRights, ResetRightsAttributes and IsAllChecked; a right left out of
    /// one of these is simply skipped by that step. GetValue and SetValue are inherited, so the
    /// registrations below are shared by all nodes while each instance stores its own values.
    /// </summary>
    public class UserRightsTreeNodeViewModel : AbstractRightsTreeNodeViewModel
    {
        /// <summary>
        /// Owner type for every registration below. Static field initializers run in text order, so
        /// this field must stay above the registrations. If it were moved below them, it would
        /// still be null when DependencyProperty.Register runs, and registration would fail.
        /// </summary>
        private static readonly Type ThisType = typeof(UserRightsTreeNodeViewModel);

        /// <summary>
        /// Right value, with default -1 so a fresh node starts with the right not granted. A value
        /// of 0 means granted here; a positive value makes OnCameraLiveChange set CameraLiveEnabled
        /// to false. The callback casts the sender to this class, which holds because this class is
        /// the registered owner. WPF runs the callback only when the stored value really changes,
        /// and that is what ends the back-and-forth with CameraLiveChecked.
        /// </summary>
        public static readonly DependencyProperty CameraLiveProperty = DependencyProperty.Register(nameof(CameraLive), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraLiveChange()));

        /// <summary>
        /// Checked mirror of CameraLive. Its default false agrees with the default -1, so a fresh
        /// node is consistent without any callback having run. Any write to it, from outside or
        /// from OnCameraLiveChange, goes through OnCameraLiveCheckedChange, which turns the flag
        /// back into a value.
        /// </summary>
        public static readonly DependencyProperty CameraLiveCheckedProperty = DependencyProperty.Register(nameof(CameraLiveChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraLiveCheckedChange()));

        /// <summary>
        /// Whether the right can be edited on this node; the default is true and there is no
        /// callback. It is written by OnCameraLiveChange, SetAllMembersForAvailableRights,
        /// CheckNodeWithParent and a parent's propagation step. It is read by OnAllChange and
        /// IsAllChecked.
        /// </summary>
        public static readonly DependencyProperty CameraLiveEnabledProperty = DependencyProperty.Register(nameof(CameraLiveEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        /// <summary>
        /// Whether this right applies to this node at all. It is written once by
        /// SetAllMembersForAvailableRights from EntityRightCombinationValid. It is required both
        /// for editing here and for accepting a parent's value during propagation.
        /// </summary>
        public static readonly DependencyProperty CameraLiveAvailableProperty = DependencyProperty.Register(nameof(CameraLiveAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        /// <summary>
        /// Display color, recomputed from the value on every change through GroupIDToColor; Black
        /// only holds until the first change.
        /// </summary>
        public static readonly DependencyProperty CameraLiveColorProperty = DependencyProperty.Register(nameof(CameraLiveColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        /// <summary>
        /// CameraRecorded uses the same five-property scheme as CameraLive.
        /// RightType.VideoRecordedView is the current-user right checked for it, both here and
        /// during propagation.
        /// </summary>
        public static readonly DependencyProperty CameraRecordedProperty = DependencyProperty.Register(nameof(CameraRecorded), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraRecordedChange()));

        public static readonly DependencyProperty CameraRecordedCheckedProperty = DependencyProperty.Register(nameof(CameraRecordedChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraRecordedCheckedChange()));

        public static readonly DependencyProperty CameraRecordedEnabledProperty = DependencyProperty.Register(nameof(CameraRecordedEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraRecordedAvailableProperty = DependencyProperty.Register(nameof(CameraRecordedAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraRecordedColorProperty = DependencyProperty.Register(nameof(CameraRecordedColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty CameraRecordedDeleteProperty = DependencyProperty.Register(nameof(CameraRecordedDelete), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraRecordedDeleteChange()));

        public static readonly DependencyProperty CameraRecordedDeleteCheckedProperty = DependencyProperty.Register(nameof(CameraRecordedDeleteChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraRecordedDeleteCheckedChange()));

        public static readonly DependencyProperty CameraRecordedDeleteEnabledProperty = DependencyProperty.Register(nameof(CameraRecordedDeleteEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraRecordedDeleteAvailableProperty = DependencyProperty.Register(nameof(CameraRecordedDeleteAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraRecordedDeleteColorProperty = DependencyProperty.Register(nameof(CameraRecordedDeleteColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty CameraWriteProtectionProperty = DependencyProperty.Register(nameof(CameraWriteProtection), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraWriteProtectionChange()));

        public static readonly DependencyProperty CameraWriteProtectionCheckedProperty = DependencyProperty.Register(nameof(CameraWriteProtectionChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraWriteProtectionCheckedChange()));

        public static readonly DependencyProperty CameraWriteProtectionEnabledProperty = DependencyProperty.Register(nameof(CameraWriteProtectionEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraWriteProtectionAvailableProperty = DependencyProperty.Register(nameof(CameraWriteProtectionAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraWriteProtectionColorProperty = DependencyProperty.Register(nameof(CameraWriteProtectionColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        /// <summary>
        /// CameraPTZ is coupled to CameraPresetCreate. OnCameraPTZChange clears CameraPresetCreate
        /// whenever CameraPTZ drops below 0. OnCameraPresetCreateChange raises CameraPTZ when
        /// preset creation is granted while CameraPTZ is below 0.
        /// </summary>
        public static readonly DependencyProperty CameraPTZProperty = DependencyProperty.Register(nameof(CameraPTZ), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPTZChange()));

        public static readonly DependencyProperty CameraPTZCheckedProperty = DependencyProperty.Register(nameof(CameraPTZChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPTZCheckedChange()));

        public static readonly DependencyProperty CameraPTZEnabledProperty = DependencyProperty.Register(nameof(CameraPTZEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraPTZAvailableProperty = DependencyProperty.Register(nameof(CameraPTZAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraPTZColorProperty = DependencyProperty.Register(nameof(CameraPTZColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty CameraPTZPriorityProperty = DependencyProperty.Register(nameof(CameraPTZPriority), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPTZPriorityChange()));

        public static readonly DependencyProperty CameraPTZPriorityCheckedProperty = DependencyProperty.Register(nameof(CameraPTZPriorityChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPTZPriorityCheckedChange()));

        public static readonly DependencyProperty CameraPTZPriorityEnabledProperty = DependencyProperty.Register(nameof(CameraPTZPriorityEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraPTZPriorityAvailableProperty = DependencyProperty.Register(nameof(CameraPTZPriorityAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraPTZPriorityColorProperty = DependencyProperty.Register(nameof(CameraPTZPriorityColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty CameraPresetProperty = DependencyProperty.Register(nameof(CameraPreset), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPresetChange()));

        public static readonly DependencyProperty CameraPresetCheckedProperty = DependencyProperty.Register(nameof(CameraPresetChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPresetCheckedChange()));

        public static readonly DependencyProperty CameraPresetEnabledProperty = DependencyProperty.Register(nameof(CameraPresetEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraPresetAvailableProperty = DependencyProperty.Register(nameof(CameraPresetAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraPresetColorProperty = DependencyProperty.Register(nameof(CameraPresetColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        /// <summary>
        /// Second half of the CameraPTZ coupling: a value of 0 or more here can force CameraPTZ to
        /// the same value in OnCameraPresetCreateChange.
        /// </summary>
        public static readonly DependencyProperty CameraPresetCreateProperty = DependencyProperty.Register(nameof(CameraPresetCreate), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPresetCreateChange()));

        public static readonly DependencyProperty CameraPresetCreateCheckedProperty = DependencyProperty.Register(nameof(CameraPresetCreateChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPresetCreateCheckedChange()));

        public static readonly DependencyProperty CameraPresetCreateEnabledProperty = DependencyProperty.Register(nameof(CameraPresetCreateEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraPresetCreateAvailableProperty = DependencyProperty.Register(nameof(CameraPresetCreateAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraPresetCreateColorProperty = DependencyProperty.Register(nameof(CameraPresetCreateColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty CameraExportSolneDorProperty = DependencyProperty.Register(nameof(CameraExportSolneDor), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraExportSolneDorChange()));

        public static readonly DependencyProperty CameraExportSolneDorCheckedProperty = DependencyProperty.Register(nameof(CameraExportSolneDorChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraExportSolneDorCheckedChange()));

        public static readonly DependencyProperty CameraExportSolneDorEnabledProperty = DependencyProperty.Register(nameof(CameraExportSolneDorEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraExportSolneDorAvailableProperty = DependencyProperty.Register(nameof(CameraExportSolneDorAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraExportSolneDorColorProperty = DependencyProperty.Register(nameof(CameraExportSolneDorColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty CameraExportAVIProperty = DependencyProperty.Register(nameof(CameraExportAVI), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraExportAVIChange()));

        public static readonly DependencyProperty CameraExportAVICheckedProperty = DependencyProperty.Register(nameof(CameraExportAVIChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraExportAVICheckedChange()));

        public static readonly DependencyProperty CameraExportAVIEnabledProperty = DependencyProperty.Register(nameof(CameraExportAVIEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraExportAVIAvailableProperty = DependencyProperty.Register(nameof(CameraExportAVIAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CameraExportAVIColorProperty = DependencyProperty.Register(nameof(CameraExportAVIColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty PrivacyZonesProperty = DependencyProperty.Register(nameof(PrivacyZones), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnPrivacyZonesChange()));

        public static readonly DependencyProperty PrivacyZonesCheckedProperty = DependencyProperty.Register(nameof(PrivacyZonesChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnPrivacyZonesCheckedChange()));

        public static readonly DependencyProperty PrivacyZonesEnabledProperty = DependencyProperty.Register(nameof(PrivacyZonesEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty PrivacyZonesAvailableProperty = DependencyProperty.Register(nameof(PrivacyZonesAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty PrivacyZonesColorProperty = DependencyProperty.Register(nameof(PrivacyZonesColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty MpegAudioProperty = DependencyProperty.Register(nameof(MpegAudio), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnMpegAudioChange()));

        public static readonly DependencyProperty MpegAudioCheckedProperty = DependencyProperty.Register(nameof(MpegAudioChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnMpegAudioCheckedChange()));

        public static readonly DependencyProperty MpegAudioEnabledProperty = DependencyProperty.Register(nameof(MpegAudioEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty MpegAudioAvailableProperty = DependencyProperty.Register(nameof(MpegAudioAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty MpegAudioColorProperty = DependencyProperty.Register(nameof(MpegAudioColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty ReferenceImageCreateProperty = DependencyProperty.Register(nameof(ReferenceImageCreate), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnReferenceImageCreateChange()));

        public static readonly DependencyProperty ReferenceImageCreateCheckedProperty = DependencyProperty.Register(nameof(ReferenceImageCreateChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnReferenceImageCreateCheckedChange()));

        public static readonly DependencyProperty ReferenceImageCreateEnabledProperty = DependencyProperty.Register(nameof(ReferenceImageCreateEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ReferenceImageCreateAvailableProperty = DependencyProperty.Register(nameof(ReferenceImageCreateAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ReferenceImageCreateColorProperty = DependencyProperty.Register(nameof(ReferenceImageCreateColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        /// <summary>
        /// AccessControl follows the same scheme, but its handlers end in Changed rather than
        /// Change, as do those of the other two AccessControl rights.
        /// </summary>
        public static readonly DependencyProperty AccessControlProperty = DependencyProperty.Register(nameof(AccessControl), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnAccessControlChanged()));

        public static readonly DependencyProperty AccessControlCheckedProperty = DependencyProperty.Register(nameof(AccessControlChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnAccessControlCheckedChanged()));

        public static readonly DependencyProperty AccessControlEnabledProperty = DependencyProperty.Register(nameof(AccessControlEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty AccessControlAvailableProperty = DependencyProperty.Register(nameof(AccessControlAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty AccessControlColorProperty = DependencyProperty.Register(nameof(AccessControlColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty AccessControlUseDataEditorProperty = DependencyProperty.Register(nameof(AccessControlUseDataEditor), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnAccessControlUseDataEditorChanged()));

        public static readonly DependencyProperty AccessControlUseDataEditorCheckedProperty = DependencyProperty.Register(nameof(AccessControlUseDataEditorChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnAccessControlUseDataEditorCheckedChanged()));

        public static readonly DependencyProperty AccessControlUseDataEditorEnabledProperty = DependencyProperty.Register(nameof(AccessControlUseDataEditorEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty AccessControlUseDataEditorAvailableProperty = DependencyProperty.Register(nameof(AccessControlUseDataEditorAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        /// <summary>
        /// This registration sits among the AccessControlUseDataEditor fields. The order of the
        /// registrations does not matter, because only ThisType has to be set before any of them
        /// runs.
        /// </summary>
        public static readonly DependencyProperty AccessControlTriggerCommandsProperty = DependencyProperty.Register(nameof(AccessControlTriggerCommands), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnAccessControlTriggerCommandsChanged()));

        public static readonly DependencyProperty AccessControlUseDataEditorColorProperty = DependencyProperty.Register(nameof(AccessControlUseDataEditorColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty AccessControlTriggerCommandsCheckedProperty = DependencyProperty.Register(nameof(AccessControlTriggerCommandsChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnAccessControlTriggerCommandsCheckedChanged()));

        public static readonly DependencyProperty AccessControlTriggerCommandsEnabledProperty = DependencyProperty.Register(nameof(AccessControlTriggerCommandsEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty AccessControlTriggerCommandsAvailableProperty = DependencyProperty.Register(nameof(AccessControlTriggerCommandsAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty AccessControlTriggerCommandsColorProperty = DependencyProperty.Register(nameof(AccessControlTriggerCommandsColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty IntrusionDetectionProperty = DependencyProperty.Register(nameof(IntrusionDetection), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnIntrusionDetectionChange()));

        public static readonly DependencyProperty IntrusionDetectionCheckedProperty = DependencyProperty.Register(nameof(IntrusionDetectionChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnIntrusionDetectionCheckedChange()));

        public static readonly DependencyProperty IntrusionDetectionEnabledProperty = DependencyProperty.Register(nameof(IntrusionDetectionEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty IntrusionDetectionAvailableProperty = DependencyProperty.Register(nameof(IntrusionDetectionAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty IntrusionDetectionColorProperty = DependencyProperty.Register(nameof(IntrusionDetectionColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty MapUseProperty = DependencyProperty.Register(nameof(MapUse), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnMapUseChange()));

        public static readonly DependencyProperty MapUseCheckedProperty = DependencyProperty.Register(nameof(MapUseChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnMapUseCheckedChange()));

        public static readonly DependencyProperty MapUseEnabledProperty = DependencyProperty.Register(nameof(MapUseEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty MapUseAvailableProperty = DependencyProperty.Register(nameof(MapUseAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty MapUseColorProperty = DependencyProperty.Register(nameof(MapUseColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty LayerUseProperty = DependencyProperty.Register(nameof(LayerUse), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnLayerUseChange()));

        public static readonly DependencyProperty LayerUseCheckedProperty = DependencyProperty.Register(nameof(LayerUseChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnLayerUseCheckedChange()));

        public static readonly DependencyProperty LayerUseEnabledProperty = DependencyProperty.Register(nameof(LayerUseEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty LayerUseAvailableProperty = DependencyProperty.Register(nameof(LayerUseAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty LayerUseColorProperty = DependencyProperty.Register(nameof(LayerUseColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty ButtonUseProperty = DependencyProperty.Register(nameof(ButtonUse), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnButtonUseChange()));

        public static readonly DependencyProperty ButtonUseCheckedProperty = DependencyProperty.Register(nameof(ButtonUseChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnButtonUseCheckedChange()));

        public static readonly DependencyProperty ButtonUseEnabledProperty = DependencyProperty.Register(nameof(ButtonUseEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ButtonUseAvailableProperty = DependencyProperty.Register(nameof(ButtonUseAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ButtonUseColorProperty = DependencyProperty.Register(nameof(ButtonUseColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty ReportModeProperty = DependencyProperty.Register(nameof(ReportMode), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnReportModeChange()));

        public static readonly DependencyProperty ReportModeCheckedProperty = DependencyProperty.Register(nameof(ReportModeChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnReportModeCheckedChange()));

        public static readonly DependencyProperty ReportModeEnabledProperty = DependencyProperty.Register(nameof(ReportModeEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ReportModeAvailableProperty = DependencyProperty.Register(nameof(ReportModeAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ReportModeColorProperty = DependencyProperty.Register(nameof(ReportModeColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty ReportModeTemplatesProperty = DependencyProperty.Register(nameof(ReportModeTemplates), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnReportModeTemplatesChange()));

        public static readonly DependencyProperty ReportModeTemplatesCheckedProperty = DependencyProperty.Register(nameof(ReportModeTemplatesChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnReportModeTemplatesCheckedChange()));

        public static readonly DependencyProperty ReportModeTemplatesEnabledProperty = DependencyProperty.Register(nameof(ReportModeTemplatesEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ReportModeTemplatesAvailableProperty = DependencyProperty.Register(nameof(ReportModeTemplatesAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty ReportModeTemplatesColorProperty = DependencyProperty.Register(nameof(ReportModeTemplatesColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty CountingDataInterpretationProperty = DependencyProperty.Register(nameof(CountingDataInterpretation), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCountingDataInterpretationChange()));

        public static readonly DependencyProperty CountingDataInterpretationCheckedProperty = DependencyProperty.Register(nameof(CountingDataInterpretationChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnCountingDataInterpretationCheckedChange()));

        public static readonly DependencyProperty CountingDataInterpretationEnabledProperty = DependencyProperty.Register(nameof(CountingDataInterpretationEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CountingDataInterpretationAvailableProperty = DependencyProperty.Register(nameof(CountingDataInterpretationAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty CountingDataInterpretationColorProperty = DependencyProperty.Register(nameof(CountingDataInterpretationColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        public static readonly DependencyProperty LPGroupUseProperty = DependencyProperty.Register(nameof(LPGroupUse), typeof(long), ThisType,
                    new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnLPGroupUseChange()));

        public static readonly DependencyProperty LPGroupUseCheckedProperty = DependencyProperty.Register(nameof(LPGroupUseChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnLPGroupUseCheckedChange()));

        public static readonly DependencyProperty LPGroupUseEnabledProperty = DependencyProperty.Register(nameof(LPGroupUseEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty LPGroupUseAvailableProperty = DependencyProperty.Register(nameof(LPGroupUseAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty LPGroupUseColorProperty = DependencyProperty.Register(nameof(LPGroupUseColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));


        public static readonly DependencyProperty LPGroupChangeProperty = DependencyProperty.Register(nameof(LPGroupChange), typeof(long), ThisType,
            new UIPropertyMetadata(-1L, (s, e) => ((UserRightsTreeNodeViewModel)s).OnLPGroupChangeChange()));

        public static readonly DependencyProperty LPGroupChangeCheckedProperty = DependencyProperty.Register(nameof(LPGroupChangeChecked), typeof(bool), ThisType,
            new UIPropertyMetadata(false, (s, e) => ((UserRightsTreeNodeViewModel)s).OnLPGroupChangeCheckedChange()));

        public static readonly DependencyProperty LPGroupChangeEnabledProperty = DependencyProperty.Register(nameof(LPGroupChangeEnabled), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty LPGroupChangeAvailableProperty = DependencyProperty.Register(nameof(LPGroupChangeAvailable), typeof(bool), ThisType,
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty LPGroupChangeColorProperty = DependencyProperty.Register(nameof(LPGroupChangeColor), typeof(Color), ThisType,
            new UIPropertyMetadata(Color.Black));

        /// <summary>
        /// Plain wrappers over the dependency property store. Data binding and direct SetValue
        /// calls bypass these accessors, so logic that must run on a change belongs in the
        /// registered callbacks, not in these setters.
        /// </summary>
        public long CameraLive
        {
            get { return (long)GetValue(CameraLiveProperty); }
            set { SetValue(CameraLiveProperty, value); }
        }

        public bool CameraLiveChecked
        {
            get { return (bool)GetValue(CameraLiveCheckedProperty); }
            set { SetValue(CameraLiveCheckedProperty, value); }
        }

        public bool CameraLiveEnabled
        {
            get { return (bool)GetValue(CameraLiveEnabledProperty); }
            set { SetValue(CameraLiveEnabledProperty, value); }
        }

        public bool CameraLiveAvailable
        {
            get { return (bool)GetValue(CameraLiveAvailableProperty); }
            set { SetValue(CameraLiveAvailableProperty, value); }
        }

        /// <summary>
        /// Holds the same Color type that the GroupIDToColor function passed to the constructor
        /// returns.
        /// </summary>
        public Color CameraLiveColor
        {
            get { return (Color)GetValue(CameraLiveColorProperty); }
            set { SetValue(CameraLiveColorProperty, value); }
        }


        public long CameraRecorded
        {
            get { return (long)GetValue(CameraRecordedProperty); }
            set { SetValue(CameraRecordedProperty, value); }
        }

        public bool CameraRecordedChecked
        {
            get { return (bool)GetValue(CameraRecordedCheckedProperty); }
            set { SetValue(CameraRecordedCheckedProperty, value); }
        }

        public bool CameraRecordedEnabled
        {
            get { return (bool)GetValue(CameraRecordedEnabledProperty); }
            set { SetValue(CameraRecordedEnabledProperty, value); }
        }

        public bool CameraRecordedAvailable
        {
            get { return (bool)GetValue(CameraRecordedAvailableProperty); }
            set { SetValue(CameraRecordedAvailableProperty, value); }
        }

        public Color CameraRecordedColor
        {
            get { return (Color)GetValue(CameraRecordedColorProperty); }
            set { SetValue(CameraRecordedColorProperty, value); }
        }


        public long CameraRecordedDelete
        {
            get { return (long)GetValue(CameraRecordedDeleteProperty); }
            set { SetValue(CameraRecordedDeleteProperty, value); }
        }

        public bool CameraRecordedDeleteChecked
        {
            get { return (bool)GetValue(CameraRecordedDeleteCheckedProperty); }
            set { SetValue(CameraRecordedDeleteCheckedProperty, value); }
        }

        public bool CameraRecordedDeleteEnabled
        {
            get { return (bool)GetValue(CameraRecordedDeleteEnabledProperty); }
            set { SetValue(CameraRecordedDeleteEnabledProperty, value); }
        }

        public bool CameraRecordedDeleteAvailable
        {
            get { return (bool)GetValue(CameraRecordedDeleteAvailableProperty); }
            set { SetValue(CameraRecordedDeleteAvailableProperty, value); }
        }

        public Color CameraRecordedDeleteColor
        {
            get { return (Color)GetValue(CameraRecordedDeleteColorProperty); }
            set { SetValue(CameraRecordedDeleteColorProperty, value); }
        }

        public long CameraWriteProtection
        {
            get { return (long)GetValue(CameraWriteProtectionProperty); }
            set { SetValue(CameraWriteProtectionProperty, value); }
        }

        public bool CameraWriteProtectionChecked
        {
            get { return (bool)GetValue(CameraWriteProtectionCheckedProperty); }
            set { SetValue(CameraWriteProtectionCheckedProperty, value); }
        }

        public bool CameraWriteProtectionEnabled
        {
            get { return (bool)GetValue(CameraWriteProtectionEnabledProperty); }
            set { SetValue(CameraWriteProtectionEnabledProperty, value); }
        }

        public bool CameraWriteProtectionAvailable
        {
            get { return (bool)GetValue(CameraWriteProtectionAvailableProperty); }
            set { SetValue(CameraWriteProtectionAvailableProperty, value); }
        }
        public Color CameraWriteProtectionColor
        {
            get { return (Color)GetValue(CameraWriteProtectionColorProperty); }
            set { SetValue(CameraWriteProtectionColorProperty, value); }
        }
        public long CameraPTZ
        {
            get { return (long)GetValue(CameraPTZProperty); }
            set { SetValue(CameraPTZProperty, value); }
        }

        public bool CameraPTZChecked
        {
            get { return (bool)GetValue(CameraPTZCheckedProperty); }
            set { SetValue(CameraPTZCheckedProperty, value); }
        }

        public bool CameraPTZEnabled
        {
            get { return (bool)GetValue(CameraPTZEnabledProperty); }
            set { SetValue(CameraPTZEnabledProperty, value); }
        }

        public bool CameraPTZAvailable
        {
            get { return (bool)GetValue(CameraPTZAvailableProperty); }
            set { SetValue(CameraPTZAvailableProperty, value); }
        }

        public Color CameraPTZColor
        {
            get { return (Color)GetValue(CameraPTZColorProperty); }
            set { SetValue(CameraPTZColorProperty, value); }
        }


        public long CameraPTZPriority
        {
            get { return (long)GetValue(CameraPTZPriorityProperty); }
            set { SetValue(CameraPTZPriorityProperty, value); }
        }

        public bool CameraPTZPriorityChecked
        {
            get { return (bool)GetValue(CameraPTZPriorityCheckedProperty); }
            set { SetValue(CameraPTZPriorityCheckedProperty, value); }
        }

        public bool CameraPTZPriorityEnabled
        {
            get { return (bool)GetValue(CameraPTZPriorityEnabledProperty); }
            set { SetValue(CameraPTZPriorityEnabledProperty, value); }
        }

        public bool CameraPTZPriorityAvailable
        {
            get { return (bool)GetValue(CameraPTZPriorityAvailableProperty); }
            set { SetValue(CameraPTZPriorityAvailableProperty, value); }
        }

        public Color CameraPTZPriorityColor
        {
            get { return (Color)GetValue(CameraPTZPriorityColorProperty); }
            set { SetValue(CameraPTZPriorityColorProperty, value); }
        }


        public long CameraPreset
        {
            get { return (long)GetValue(CameraPresetProperty); }
            set { SetValue(CameraPresetProperty, value); }
        }

        public bool CameraPresetChecked
        {
            get { return (bool)GetValue(CameraPresetCheckedProperty); }
            set { SetValue(CameraPresetCheckedProperty, value); }
        }

        public bool CameraPresetEnabled
        {
            get { return (bool)GetValue(CameraPresetEnabledProperty); }
            set { SetValue(CameraPresetEnabledProperty, value); }
        }

        public bool CameraPresetAvailable
        {
            get { return (bool)GetValue(CameraPresetAvailableProperty); }
            set { SetValue(CameraPresetAvailableProperty, value); }
        }

        public Color CameraPresetColor
        {
            get { return (Color)GetValue(CameraPresetColorProperty); }
            set { SetValue(CameraPresetColorProperty, value); }
        }


        public long CameraPresetCreate
        {
            get { return (long)GetValue(CameraPresetCreateProperty); }
            set { SetValue(CameraPresetCreateProperty, value); }
        }

        public bool CameraPresetCreateChecked
        {
            get { return (bool)GetValue(CameraPresetCreateCheckedProperty); }
            set { SetValue(CameraPresetCreateCheckedProperty, value); }
        }

        public bool CameraPresetCreateEnabled
        {
            get { return (bool)GetValue(CameraPresetCreateEnabledProperty); }
            set { SetValue(CameraPresetCreateEnabledProperty, value); }
        }

        public bool CameraPresetCreateAvailable
        {
            get { return (bool)GetValue(CameraPresetCreateAvailableProperty); }
            set { SetValue(CameraPresetCreateAvailableProperty, value); }
        }

        public Color CameraPresetCreateColor
        {
            get { return (Color)GetValue(CameraPresetCreateColorProperty); }
            set { SetValue(CameraPresetCreateColorProperty, value); }
        }

        public long CameraExportSolneDor
        {
            get { return (long)GetValue(CameraExportSolneDorProperty); }
            set { SetValue(CameraExportSolneDorProperty, value); }
        }

        public bool CameraExportSolneDorChecked
        {
            get { return (bool)GetValue(CameraExportSolneDorCheckedProperty); }
            set { SetValue(CameraExportSolneDorCheckedProperty, value); }
        }

        public bool CameraExportSolneDorEnabled
        {
            get { return (bool)GetValue(CameraExportSolneDorEnabledProperty); }
            set { SetValue(CameraExportSolneDorEnabledProperty, value); }
        }

        public bool CameraExportSolneDorAvailable
        {
            get { return (bool)GetValue(CameraExportSolneDorAvailableProperty); }
            set { SetValue(CameraExportSolneDorAvailableProperty, value); }
        }

        public Color CameraExportSolneDorColor
        {
            get { return (Color)GetValue(CameraExportSolneDorColorProperty); }
            set { SetValue(CameraExportSolneDorColorProperty, value); }
        }

        public long CameraExportAVI
        {
            get { return (long)GetValue(CameraExportAVIProperty); }
            set { SetValue(CameraExportAVIProperty, value); }
        }

        public bool CameraExportAVIChecked
        {
            get { return (bool)GetValue(CameraExportAVICheckedProperty); }
            set { SetValue(CameraExportAVICheckedProperty, value); }
        }

        public bool CameraExportAVIEnabled
        {
            get { return (bool)GetValue(CameraExportAVIEnabledProperty); }
            set { SetValue(CameraExportAVIEnabledProperty, value); }
        }

        public bool CameraExportAVIAvailable
        {
            get { return (bool)GetValue(CameraExportAVIAvailableProperty); }
            set { SetValue(CameraExportAVIAvailableProperty, value); }
        }

        public Color CameraExportAVIColor
        {
            get { return (Color)GetValue(CameraExportAVIColorProperty); }
            set { SetValue(CameraExportAVIColorProperty, value); }
        }

        public long PrivacyZones
        {
            get { return (long)GetValue(PrivacyZonesProperty); }
            set { SetValue(PrivacyZonesProperty, value); }
        }

        public bool PrivacyZonesChecked
        {
            get { return (bool)GetValue(PrivacyZonesCheckedProperty); }
            set { SetValue(PrivacyZonesCheckedProperty, value); }
        }

        public bool PrivacyZonesEnabled
        {
            get { return (bool)GetValue(PrivacyZonesEnabledProperty); }
            set { SetValue(PrivacyZonesEnabledProperty, value); }
        }

        public bool PrivacyZonesAvailable
        {
            get { return (bool)GetValue(PrivacyZonesAvailableProperty); }
            set { SetValue(PrivacyZonesAvailableProperty, value); }
        }

        public Color PrivacyZonesColor
        {
            get { return (Color)GetValue(PrivacyZonesColorProperty); }
            set { SetValue(PrivacyZonesColorProperty, value); }
        }
        public long MpegAudio
        {
            get { return (long)GetValue(MpegAudioProperty); }
            set { SetValue(MpegAudioProperty, value); }
        }

        public bool MpegAudioChecked
        {
            get { return (bool)GetValue(MpegAudioCheckedProperty); }
            set { SetValue(MpegAudioCheckedProperty, value); }
        }

        public bool MpegAudioEnabled
        {
            get { return (bool)GetValue(MpegAudioEnabledProperty); }
            set { SetValue(MpegAudioEnabledProperty, value); }
        }

        public bool MpegAudioAvailable
        {
            get { return (bool)GetValue(MpegAudioAvailableProperty); }
            set { SetValue(MpegAudioAvailableProperty, value); }
        }

        public Color MpegAudioColor
        {
            get { return (Color)GetValue(MpegAudioColorProperty); }
            set { SetValue(MpegAudioColorProperty, value); }
        }

        public long ReferenceImageCreate
        {
            get { return (long)GetValue(ReferenceImageCreateProperty); }
            set { SetValue(ReferenceImageCreateProperty, value); }
        }

        public bool ReferenceImageCreateChecked
        {
            get { return (bool)GetValue(ReferenceImageCreateCheckedProperty); }
            set { SetValue(ReferenceImageCreateCheckedProperty, value); }
        }

        public bool ReferenceImageCreateEnabled
        {
            get { return (bool)GetValue(ReferenceImageCreateEnabledProperty); }
            set { SetValue(ReferenceImageCreateEnabledProperty, value); }
        }

        public bool ReferenceImageCreateAvailable
        {
            get { return (bool)GetValue(ReferenceImageCreateAvailableProperty); }
            set { SetValue(ReferenceImageCreateAvailableProperty, value); }
        }

        public Color ReferenceImageCreateColor
        {
            get { return (Color)GetValue(ReferenceImageCreateColorProperty); }
            set { SetValue(ReferenceImageCreateColorProperty, value); }
        }

        public long AccessControl
        {
            get { return (long)GetValue(AccessControlProperty); }
            set { SetValue(AccessControlProperty, value); }
        }

        public bool AccessControlChecked
        {
            get { return (bool)GetValue(AccessControlCheckedProperty); }
            set { SetValue(AccessControlCheckedProperty, value); }
        }

        public bool AccessControlEnabled
        {
            get { return (bool)GetValue(AccessControlEnabledProperty); }
            set { SetValue(AccessControlEnabledProperty, value); }
        }

        public bool AccessControlAvailable
        {
            get { return (bool)GetValue(AccessControlAvailableProperty); }
            set { SetValue(AccessControlAvailableProperty, value); }
        }

        public Color AccessControlColor
        {
            get { return (Color)GetValue(AccessControlColorProperty); }
            set { SetValue(AccessControlColorProperty, value); }
        }

        public long AccessControlUseDataEditor
        {
            get { return (long)GetValue(AccessControlUseDataEditorProperty); }
            set { SetValue(AccessControlUseDataEditorProperty, value); }
        }

        public bool AccessControlUseDataEditorChecked
        {
            get { return (bool)GetValue(AccessControlUseDataEditorCheckedProperty); }
            set { SetValue(AccessControlUseDataEditorCheckedProperty, value); }
        }

        public bool AccessControlUseDataEditorEnabled
        {
            get { return (bool)GetValue(AccessControlUseDataEditorEnabledProperty); }
            set { SetValue(AccessControlUseDataEditorEnabledProperty, value); }
        }

        public bool AccessControlUseDataEditorAvailable
        {
            get { return (bool)GetValue(AccessControlUseDataEditorAvailableProperty); }
            set { SetValue(AccessControlUseDataEditorAvailableProperty, value); }
        }

        public Color AccessControlUseDataEditorColor
        {
            get { return (Color)GetValue(AccessControlUseDataEditorColorProperty); }
            set { SetValue(AccessControlUseDataEditorColorProperty, value); }
        }
        public long AccessControlTriggerCommands
        {
            get { return (long)GetValue(AccessControlTriggerCommandsProperty); }
            set { SetValue(AccessControlTriggerCommandsProperty, value); }
        }

        public bool AccessControlTriggerCommandsChecked
        {
            get { return (bool)GetValue(AccessControlTriggerCommandsCheckedProperty); }
            set { SetValue(AccessControlTriggerCommandsCheckedProperty, value); }
        }

        public bool AccessControlTriggerCommandsEnabled
        {
            get { return (bool)GetValue(AccessControlTriggerCommandsEnabledProperty); }
            set { SetValue(AccessControlTriggerCommandsEnabledProperty, value); }
        }

        public bool AccessControlTriggerCommandsAvailable
        {
            get { return (bool)GetValue(AccessControlTriggerCommandsAvailableProperty); }
            set { SetValue(AccessControlTriggerCommandsAvailableProperty, value); }
        }

        public Color AccessControlTriggerCommandsColor
        {
            get { return (Color)GetValue(AccessControlTriggerCommandsColorProperty); }
            set { SetValue(AccessControlTriggerCommandsColorProperty, value); }
        }

        public long IntrusionDetection
        {
            get { return (long)GetValue(IntrusionDetectionProperty); }
            set { SetValue(IntrusionDetectionProperty, value); }
        }

        public bool IntrusionDetectionChecked
        {
            get { return (bool)GetValue(IntrusionDetectionCheckedProperty); }
            set { SetValue(IntrusionDetectionCheckedProperty, value); }
        }

        public bool IntrusionDetectionEnabled
        {
            get { return (bool)GetValue(IntrusionDetectionEnabledProperty); }
            set { SetValue(IntrusionDetectionEnabledProperty, value); }
        }

        public bool IntrusionDetectionAvailable
        {
            get { return (bool)GetValue(IntrusionDetectionAvailableProperty); }
            set { SetValue(IntrusionDetectionAvailableProperty, value); }
        }

        public Color IntrusionDetectionColor
        {
            get { return (Color)GetValue(IntrusionDetectionColorProperty); }
            set { SetValue(IntrusionDetectionColorProperty, value); }
        }

        public long MapUse
        {
            get { return (long)GetValue(MapUseProperty); }
            set { SetValue(MapUseProperty, value); }
        }

        public bool MapUseChecked
        {
            get { return (bool)GetValue(MapUseCheckedProperty); }
            set { SetValue(MapUseCheckedProperty, value); }
        }

        public bool MapUseEnabled
        {
            get { return (bool)GetValue(MapUseEnabledProperty); }
            set { SetValue(MapUseEnabledProperty, value); }
        }

        public bool MapUseAvailable
        {
            get { return (bool)GetValue(MapUseAvailableProperty); }
            set { SetValue(MapUseAvailableProperty, value); }
        }

        public Color MapUseColor
        {
            get { return (Color)GetValue(MapUseColorProperty); }
            set { SetValue(MapUseColorProperty, value); }
        }

        public long LayerUse
        {
            get { return (long)GetValue(LayerUseProperty); }
            set { SetValue(LayerUseProperty, value); }
        }

        public bool LayerUseChecked
        {
            get { return (bool)GetValue(LayerUseCheckedProperty); }
            set { SetValue(LayerUseCheckedProperty, value); }
        }

        public bool LayerUseEnabled
        {
            get { return (bool)GetValue(LayerUseEnabledProperty); }
            set { SetValue(LayerUseEnabledProperty, value); }
        }

        public bool LayerUseAvailable
        {
            get { return (bool)GetValue(LayerUseAvailableProperty); }
            set { SetValue(LayerUseAvailableProperty, value); }
        }

        public Color LayerUseColor
        {
            get { return (Color)GetValue(LayerUseColorProperty); }
            set { SetValue(LayerUseColorProperty, value); }
        }

        public long ButtonUse
        {
            get { return (long)GetValue(ButtonUseProperty); }
            set { SetValue(ButtonUseProperty, value); }
        }

        public bool ButtonUseChecked
        {
            get { return (bool)GetValue(ButtonUseCheckedProperty); }
            set { SetValue(ButtonUseCheckedProperty, value); }
        }

        public bool ButtonUseEnabled
        {
            get { return (bool)GetValue(ButtonUseEnabledProperty); }
            set { SetValue(ButtonUseEnabledProperty, value); }
        }

        public bool ButtonUseAvailable
        {
            get { return (bool)GetValue(ButtonUseAvailableProperty); }
            set { SetValue(ButtonUseAvailableProperty, value); }
        }

        public Color ButtonUseColor
        {
            get { return (Color)GetValue(ButtonUseColorProperty); }
            set { SetValue(ButtonUseColorProperty, value); }
        }

        public long ReportMode
        {
            get { return (long)GetValue(ReportModeProperty); }
            set { SetValue(ReportModeProperty, value); }
        }

        public bool ReportModeChecked
        {
            get { return (bool)GetValue(ReportModeCheckedProperty); }
            set { SetValue(ReportModeCheckedProperty, value); }
        }

        public bool ReportModeEnabled
        {
            get { return (bool)GetValue(ReportModeEnabledProperty); }
            set { SetValue(ReportModeEnabledProperty, value); }
        }

        public bool ReportModeAvailable
        {
            get { return (bool)GetValue(ReportModeAvailableProperty); }
            set { SetValue(ReportModeAvailableProperty, value); }
        }

        public Color ReportModeColor
        {
            get { return (Color)GetValue(ReportModeColorProperty); }
            set { SetValue(ReportModeColorProperty, value); }
        }

        public long ReportModeTemplates
        {
            get { return (long)GetValue(ReportModeTemplatesProperty); }
            set { SetValue(ReportModeTemplatesProperty, value); }
        }

        public bool ReportModeTemplatesChecked
        {
            get { return (bool)GetValue(ReportModeTemplatesCheckedProperty); }
            set { SetValue(ReportModeTemplatesCheckedProperty, value); }
        }

        public bool ReportModeTemplatesEnabled
        {
            get { return (bool)GetValue(ReportModeTemplatesEnabledProperty); }
            set { SetValue(ReportModeTemplatesEnabledProperty, value); }
        }

        public bool ReportModeTemplatesAvailable
        {
            get { return (bool)GetValue(ReportModeTemplatesAvailableProperty); }
            set { SetValue(ReportModeTemplatesAvailableProperty, value); }
        }

        public Color ReportModeTemplatesColor
        {
            get { return (Color)GetValue(ReportModeTemplatesColorProperty); }
            set { SetValue(ReportModeTemplatesColorProperty, value); }
        }

        public long CountingDataInterpretation
        {
            get { return (long)GetValue(CountingDataInterpretationProperty); }
            set { SetValue(CountingDataInterpretationProperty, value); }
        }

        public bool CountingDataInterpretationChecked
        {
            get { return (bool)GetValue(CountingDataInterpretationCheckedProperty); }
            set { SetValue(CountingDataInterpretationCheckedProperty, value); }
        }

        public bool CountingDataInterpretationEnabled
        {
            get { return (bool)GetValue(CountingDataInterpretationEnabledProperty); }
            set { SetValue(CountingDataInterpretationEnabledProperty, value); }
        }

        public bool CountingDataInterpretationAvailable
        {
            get { return (bool)GetValue(CountingDataInterpretationAvailableProperty); }
            set { SetValue(CountingDataInterpretationAvailableProperty, value); }
        }

        public Color CountingDataInterpretationColor
        {
            get { return (Color)GetValue(CountingDataInterpretationColorProperty); }
            set { SetValue(CountingDataInterpretationColorProperty, value); }
        }

        public long LPGroupUse
        {
            get { return (long)GetValue(LPGroupUseProperty); }
            set { SetValue(LPGroupUseProperty, value); }
        }

        public bool LPGroupUseChecked
        {
            get { return (bool)GetValue(LPGroupUseCheckedProperty); }
            set { SetValue(LPGroupUseCheckedProperty, value); }
        }

        public bool LPGroupUseEnabled
        {
            get { return (bool)GetValue(LPGroupUseEnabledProperty); }
            set { SetValue(LPGroupUseEnabledProperty, value); }
        }

        public bool LPGroupUseAvailable
        {
            get { return (bool)GetValue(LPGroupUseAvailableProperty); }
            set { SetValue(LPGroupUseAvailableProperty, value); }
        }

        public Color LPGroupUseColor
        {
            get { return (Color)GetValue(LPGroupUseColorProperty); }
            set { SetValue(LPGroupUseColorProperty, value); }
        }

        public long LPGroupChange
        {
            get { return (long)GetValue(LPGroupChangeProperty); }
            set { SetValue(LPGroupChangeProperty, value); }
        }

        public bool LPGroupChangeChecked
        {
            get { return (bool)GetValue(LPGroupChangeCheckedProperty); }
            set { SetValue(LPGroupChangeCheckedProperty, value); }
        }

        public bool LPGroupChangeEnabled
        {
            get { return (bool)GetValue(LPGroupChangeEnabledProperty); }
            set { SetValue(LPGroupChangeEnabledProperty, value); }
        }

        public bool LPGroupChangeAvailable
        {
            get { return (bool)GetValue(LPGroupChangeAvailableProperty); }
            set { SetValue(LPGroupChangeAvailableProperty, value); }
        }

        public Color LPGroupChangeColor
        {
            get { return (Color)GetValue(LPGroupChangeColorProperty); }
            set { SetValue(LPGroupChangeColorProperty, value); }
        }

        /// <summary>
        /// Central handler for CameraLive, run by WPF whenever the value really changes. It reports
        /// the change, refreshes the three companion properties, keeps All in step and pushes the
        /// new value down the subtree. Every other right handler below repeats these steps with its
        /// own properties and RightType, so a change to the scheme here has to be repeated in each
        /// of them.
        /// </summary>
        private void OnCameraLiveChange()
        {
            // The callback runs before the companions are refreshed, so it sees the new value
            // alongside the old Checked, Enabled and Color. It is suppressed while Loading.
            // Outside loading it also fires from propagation, so one parent edit can raise it once
            // per descendant that changes.
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            // Checked is true for 0 and any positive value. If this flips Checked,
            // OnCameraLiveCheckedChange recomputes the value, and the result equals the current
            // one (0 stays 0, 7 stays 7, -1 stays -1), so WPF sees no change and the loop stops. A
            // value below -1, such as -4, shows as unchecked; if Checked was true before, the
            // checked handler rewrites it to -1.
            CameraLiveChecked = CameraLive >= 0;
            // Editable only when the value is 0 or less, the right applies to this node, and the
            // current user holds VideoLiveView here. Example: value 0, available, right held gives
            // true; value 12 gives false whatever the other two conditions say, so a positive
            // value stays locked until something else clears it.
            CameraLiveEnabled = CameraLive <= 0 && CameraLiveAvailable && CurrentUserHasRight(RightType.VideoLiveView);
            // Every value, including -1 and 0, goes through GroupIDToColor; which color each value
            // gets is decided by the function given to the constructor.
            CameraLiveColor = GroupIDToColor(CameraLive);

            // Skipped while OnAllChange rewrites the rights, because it holds Lock at
            // RightsAttribute. Refreshing All halfway through that loop would assign All again and
            // could start the rewrite a second time.
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                // AllAttribute makes OnAllChange return at once if this assignment reaches it.
                // That way, refreshing the summary flag does not write 0 or -1 back into every
                // editable right.
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                // Lock goes back to None, not to whatever it held before, so later single-right
                // changes refresh All again.
                Lock = RightsUpdateLock.None;
            }

            // Propagation runs only once the inherited NodesInitialized reports true. Values set
            // before the child nodes exist are not copied down by this handler.
            if (NodesInitialized())
            {
                // Closure over this node's current CameraLive. It runs once for each node visited
                // by CheckRightOnChildren.
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    // Descendants holding a positive value keep it, and descendants where the
                    // right does not apply are skipped. A descendant holding 0 is overwritten, so
                    // granting on a child and later clearing the parent to -1 also clears that
                    // child.
                    if (node.CameraLive <= 0 && node.CameraLiveAvailable)
                    {
                        // While loading, stored data is copied down without checking whether the
                        // current user holds VideoLiveView on the descendant. Afterwards, a
                        // descendant is changed only if the user does. The check runs on the
                        // descendant's instance, so it uses that node's own cache.
                        if (Loading || node.CurrentUserHasRight(RightType.VideoLiveView))
                        {
                            // This assignment runs the descendant's own OnCameraLiveChange, which
                            // recomputes its Enabled and walks its own subtree. Nodes below a
                            // branch group are then visited again by this walk, but they already
                            // hold the value, so the second visit changes nothing.
                            node.CameraLive = CameraLive;
                            // Applied after the descendant's handler, so it has the last word. A
                            // parent value of 0 or more leaves the child not editable; -1 keeps
                            // the child's freshly recomputed Enabled. Example: parent set to 0
                            // while the child was editable at 0 leaves the child at 0 and not
                            // editable.
                            node.CameraLiveEnabled &= CameraLive < 0;
                        }
                    }
                };
                // Starts the walk at this node; CheckRightOnChildren visits the direct children
                // and descends only into branch groups.
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Turns the Checked flag back into a value: checking keeps an existing positive value and
        /// otherwise stores 0, and unchecking stores -1. Examples: value -1 then checked gives 0;
        /// value 7 checked stays 7; value 7 unchecked gives -1, so the positive value is dropped
        /// and not restored by checking again.
        /// </summary>
        private void OnCameraLiveCheckedChange()
        {
            long RightsID = CameraLive > 0 ? CameraLive : 0;
            CameraLive = CameraLiveChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps as OnCameraLiveChange for CameraRecorded, with VideoRecordedView deciding
        /// this node's Enabled and, outside loading, whether a descendant accepts the value.
        /// Example: -1 to 3 makes this node checked, not editable and colored for 3. Each
        /// applicable descendant holding -1 or 0 receives 3 and is disabled, while a descendant
        /// already at 8 keeps 8.
        /// </summary>
        private void OnCameraRecordedChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraRecordedChecked = CameraRecorded >= 0;
            CameraRecordedEnabled = CameraRecorded <= 0 && CameraRecordedAvailable && CurrentUserHasRight(RightType.VideoRecordedView);
            CameraRecordedColor = GroupIDToColor(CameraRecorded);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CameraRecorded <= 0 && node.CameraRecordedAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoRecordedView))
                        {
                            node.CameraRecorded = CameraRecorded;
                            node.CameraRecordedEnabled &= CameraRecorded < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Checking CameraRecorded at -1 stores 0; unchecking stores -1 even from a positive value,
        /// so 3 becomes -1.
        /// </summary>
        private void OnCameraRecordedCheckedChange()
        {
            long RightsID = CameraRecorded > 0 ? CameraRecorded : 0;
            CameraRecorded = CameraRecordedChecked ? RightsID : -1;
        }

        /// <summary>
        /// Handles CameraRecordedDelete like OnCameraLiveChange, with VideoRecordedDelete as the
        /// user right checked. It has no link to CameraRecorded: granting deletion here neither
        /// grants nor needs recorded viewing, and each right runs its own propagation.
        /// </summary>
        private void OnCameraRecordedDeleteChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraRecordedDeleteChecked = CameraRecordedDelete >= 0;
            CameraRecordedDeleteEnabled = CameraRecordedDelete <= 0 && CameraRecordedDeleteAvailable && CurrentUserHasRight(RightType.VideoRecordedDelete);
            CameraRecordedDeleteColor = GroupIDToColor(CameraRecordedDelete);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CameraRecordedDelete <= 0 && node.CameraRecordedDeleteAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoRecordedDelete))
                        {
                            node.CameraRecordedDelete = CameraRecordedDelete;
                            node.CameraRecordedDeleteEnabled &= CameraRecordedDelete < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: CameraRecordedDelete at 0 and unchecked becomes -1.
        /// OnCameraRecordedDeleteChange then pushes -1 to descendants holding 0 or -1.
        /// </summary>
        private void OnCameraRecordedDeleteCheckedChange()
        {
            long RightsID = CameraRecordedDelete > 0 ? CameraRecordedDelete : 0;
            CameraRecordedDelete = CameraRecordedDeleteChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for CameraWriteProtection, gated by VideoRecordedWriteProtection. Trace with
        /// Loading false, value -1 to 0: the callback fires; Checked becomes true, and its handler
        /// writes 0 again with no change; Enabled stays true if the user holds the right; All is
        /// refreshed from IsAllChecked; then descendants at -1 take 0 and become not editable.
        /// </summary>
        private void OnCameraWriteProtectionChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraWriteProtectionChecked = CameraWriteProtection >= 0;
            CameraWriteProtectionEnabled = CameraWriteProtection <= 0 && CameraWriteProtectionAvailable && CurrentUserHasRight(RightType.VideoRecordedWriteProtection);
            CameraWriteProtectionColor = GroupIDToColor(CameraWriteProtection);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CameraWriteProtection <= 0 && node.CameraWriteProtectionAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoRecordedWriteProtection))
                        {
                            node.CameraWriteProtection = CameraWriteProtection;
                            node.CameraWriteProtectionEnabled &= CameraWriteProtection < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }

        /// <summary>
        /// Example: CameraWriteProtection at 4 and checked keeps 4, because a positive value is
        /// never replaced by 0 here.
        /// </summary>
        private void OnCameraWriteProtectionCheckedChange()
        {
            long RightsID = CameraWriteProtection > 0 ? CameraWriteProtection : 0;
            CameraWriteProtection = CameraWriteProtectionChecked ? RightsID : -1;
        }

        /// <summary>
        /// Handler for CameraPTZ, gated by VideoPTZOperation, with the extra coupling to
        /// CameraPresetCreate. The preset-create reset runs before All is refreshed here, so the
        /// summary already sees both rights cleared.
        /// </summary>
        private void OnCameraPTZChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraPTZChecked = CameraPTZ >= 0;
            CameraPTZEnabled = CameraPTZ <= 0 && CameraPTZAvailable && CurrentUserHasRight(RightType.VideoPTZOperation);
            CameraPTZColor = GroupIDToColor(CameraPTZ);
            // Clearing PTZ also clears preset creation, whatever CameraPresetCreate held, so 0 or
            // 6 both become -1. Its handler then does its own notification and propagation;
            // because the new value is below 0, the reverse rule in OnCameraPresetCreateChange
            // does not fire and the pair settles. The same happens on each descendant whose PTZ is
            // cleared by propagation.
            if (CameraPTZ < 0)
            {
                CameraPresetCreate = CameraPTZ;
            }

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CameraPTZ <= 0 && node.CameraPTZAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoPTZOperation))
                        {
                            node.CameraPTZ = CameraPTZ;
                            node.CameraPTZEnabled &= CameraPTZ < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: checking CameraPTZ at -1 stores 0. Unchecking stores -1, which through
        /// OnCameraPTZChange also clears CameraPresetCreate.
        /// </summary>
        private void OnCameraPTZCheckedChange()
        {
            long RightsID = CameraPTZ > 0 ? CameraPTZ : 0;
            CameraPTZ = CameraPTZChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for CameraPTZPriority, gated by VideoPTZPriority. Unlike preset creation, PTZ
        /// priority is not coupled to CameraPTZ: clearing CameraPTZ leaves CameraPTZPriority as it
        /// is, and granting priority does not grant PTZ.
        /// </summary>
        private void OnCameraPTZPriorityChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraPTZPriorityChecked = CameraPTZPriority >= 0;
            CameraPTZPriorityEnabled = CameraPTZPriority <= 0 && CameraPTZPriorityAvailable && CurrentUserHasRight(RightType.VideoPTZPriority);
            CameraPTZPriorityColor = GroupIDToColor(CameraPTZPriority);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CameraPTZPriority <= 0 && node.CameraPTZPriorityAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoPTZPriority))
                        {
                            node.CameraPTZPriority = CameraPTZPriority;
                            node.CameraPTZPriorityEnabled &= CameraPTZPriority < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: unchecking CameraPTZPriority at 0 gives -1, and checking it again gives 0. An
        /// earlier positive value is not brought back.
        /// </summary>
        private void OnCameraPTZPriorityCheckedChange()
        {
            long RightsID = CameraPTZPriority > 0 ? CameraPTZPriority : 0;
            CameraPTZPriority = CameraPTZPriorityChecked ? RightsID : -1;
        }
        /// <summary>
        /// Same steps for CameraPreset, gated by VideoPresetOperation. Preset operation has no
        /// coupling here to CameraPTZ or to CameraPresetCreate; only CameraPresetCreate is tied to
        /// CameraPTZ.
        /// </summary>
        private void OnCameraPresetChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraPresetChecked = CameraPreset >= 0;
            CameraPresetEnabled = CameraPreset <= 0 && CameraPresetAvailable && CurrentUserHasRight(RightType.VideoPresetOperation);
            CameraPresetColor = GroupIDToColor(CameraPreset);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CameraPreset <= 0 && node.CameraPresetAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoPresetOperation))
                        {
                            node.CameraPreset = CameraPreset;
                            node.CameraPresetEnabled &= CameraPreset < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Same conversion for CameraPreset: -1 and checked gives 0, and unchecking always gives
        /// -1.
        /// </summary>
        private void OnCameraPresetCheckedChange()
        {
            long RightsID = CameraPreset > 0 ? CameraPreset : 0;
            CameraPreset = CameraPresetChecked ? RightsID : -1;
        }



        /// <summary>
        /// Handler for CameraPresetCreate, gated by VideoPresetCreate, with one extra step that can
        /// grant CameraPTZ. That step runs before All is refreshed, so the summary already sees PTZ
        /// granted.
        /// </summary>
        private void OnCameraPresetCreateChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraPresetCreateChecked = CameraPresetCreate >= 0;
            CameraPresetCreateEnabled = CameraPresetCreate <= 0 && CameraPresetCreateAvailable && CurrentUserHasRight(RightType.VideoPresetCreate);
            CameraPresetCreateColor = GroupIDToColor(CameraPresetCreate);

            // Granting preset creation while PTZ is below 0 grants PTZ with the same value.
            // Example: PresetCreate 0 with PTZ -1 gives PTZ 0; PresetCreate 5 gives PTZ 5, which
            // then shows as not editable. If PTZ already holds 0 or a positive value, it is left
            // alone. This assignment does not look at CameraPTZEnabled or CameraPTZAvailable.
            if (CameraPresetCreate >= 0 && CameraPTZ < 0)
            {
                CameraPTZ = CameraPresetCreate;
            }

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CameraPresetCreate <= 0 && node.CameraPresetCreateAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoPresetCreate))
                        {
                            node.CameraPresetCreate = CameraPresetCreate;
                            node.CameraPresetCreateEnabled &= CameraPresetCreate < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: checking CameraPresetCreate at -1 stores 0. OnCameraPresetCreateChange then
        /// sets CameraPTZ to 0 if it was below 0.
        /// </summary>
        private void OnCameraPresetCreateCheckedChange()
        {
            long RightsID = CameraPresetCreate > 0 ? CameraPresetCreate : 0;
            CameraPresetCreate = CameraPresetCreateChecked ? RightsID : -1;
        }
        /// <summary>
        /// Same value rules and propagation as OnCameraLiveChange, for the VideoSolneDorVExport
        /// right.
        /// </summary>
        private void OnCameraExportSolneDorChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraExportSolneDorChecked = CameraExportSolneDor >= 0;
            // The edit gate here uses VideoSolneDorVExport, while CameraExportAVI uses
            // VideoExport, so the current user may be able to edit one export right and not the
            // other.
            CameraExportSolneDorEnabled = CameraExportSolneDor <= 0 && CameraExportSolneDorAvailable && CurrentUserHasRight(RightType.VideoSolneDorVExport);
            CameraExportSolneDorColor = GroupIDToColor(CameraExportSolneDor);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    // Example: this node set to 2. A descendant at 0 or -1 where the right applies
                    // takes 2 and becomes not editable; a descendant at 9 keeps 9.
                    if (node.CameraExportSolneDor <= 0 && node.CameraExportSolneDorAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoSolneDorVExport))
                        {
                            node.CameraExportSolneDor = CameraExportSolneDor;
                            node.CameraExportSolneDorEnabled &= CameraExportSolneDor < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Checking CameraExportSolneDor keeps a positive value, so 2 stays 2; unchecking gives -1.
        /// </summary>
        private void OnCameraExportSolneDorCheckedChange()
        {
            long RightsID = CameraExportSolneDor > 0 ? CameraExportSolneDor : 0;
            CameraExportSolneDor = CameraExportSolneDorChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for CameraExportAVI, gated by VideoExport; it shares no state with
        /// CameraExportSolneDor. Example: 0 to -1 on a node whose children hold 0 returns them to
        /// -1. Each child's Enabled is recomputed by its own handler first, and the following
        /// &amp;= with true leaves it unchanged.
        /// </summary>
        private void OnCameraExportAVIChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CameraExportAVIChecked = CameraExportAVI >= 0;
            CameraExportAVIEnabled = CameraExportAVI <= 0 && CameraExportAVIAvailable && CurrentUserHasRight(RightType.VideoExport);
            CameraExportAVIColor = GroupIDToColor(CameraExportAVI);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CameraExportAVI <= 0 && node.CameraExportAVIAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoExport))
                        {
                            node.CameraExportAVI = CameraExportAVI;
                            node.CameraExportAVIEnabled &= CameraExportAVI < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: CameraExportAVI at -1 and checked gives 0; at 0 and unchecked gives -1.
        /// </summary>
        private void OnCameraExportAVICheckedChange()
        {
            long RightsID = CameraExportAVI > 0 ? CameraExportAVI : 0;
            CameraExportAVI = CameraExportAVIChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for PrivacyZones, gated by VideoPrivacyZoneOverrule. Example: with Loading
        /// true, a stored value 5 is copied to descendants at -1 or 0 even if the current user
        /// lacks that right on them, and no callback fires. With Loading false, those same
        /// descendants are skipped.
        /// </summary>
        private void OnPrivacyZonesChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            PrivacyZonesChecked = PrivacyZones >= 0;
            PrivacyZonesEnabled = PrivacyZones <= 0 && PrivacyZonesAvailable && CurrentUserHasRight(RightType.VideoPrivacyZoneOverrule);
            PrivacyZonesColor = GroupIDToColor(PrivacyZones);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.PrivacyZones <= 0 && node.PrivacyZonesAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoPrivacyZoneOverrule))
                        {
                            node.PrivacyZones = PrivacyZones;
                            node.PrivacyZonesEnabled &= PrivacyZones < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: PrivacyZones at 5 and unchecked becomes -1, which then propagates to
        /// descendants holding 0 or -1.
        /// </summary>
        private void OnPrivacyZonesCheckedChange()
        {
            long RightsID = PrivacyZones > 0 ? PrivacyZones : 0;
            PrivacyZones = PrivacyZonesChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for MpegAudio, gated by RightType.VideoConverteToMpegAudio. Example: with
        /// MpegAudioAvailable false, the value -1 gives Checked false and Enabled false. During
        /// propagation, descendants where MpegAudio is not available are skipped entirely, whatever
        /// this node holds.
        /// </summary>
        private void OnMpegAudioChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            MpegAudioChecked = MpegAudio >= 0;
            MpegAudioEnabled = MpegAudio <= 0 && MpegAudioAvailable && CurrentUserHasRight(RightType.VideoConverteToMpegAudio);
            MpegAudioColor = GroupIDToColor(MpegAudio);


            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {

                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.MpegAudio <= 0 && node.MpegAudioAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoConverteToMpegAudio))
                        {
                            node.MpegAudio = MpegAudio;
                            node.MpegAudioEnabled &= MpegAudio < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: MpegAudio at -1 and checked becomes 0; unchecking returns it to -1.
        /// </summary>
        private void OnMpegAudioCheckedChange()
        {
            long RightsID = MpegAudio > 0 ? MpegAudio : 0;
            MpegAudio = MpegAudioChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for ReferenceImageCreate, gated by VideoReferenceImageCreate. Example:
        /// setting 0 while the user lacks that right on this node leaves it checked but not
        /// editable, because Enabled needs the user right as well as a value of 0 or less.
        /// </summary>
        private void OnReferenceImageCreateChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            ReferenceImageCreateChecked = ReferenceImageCreate >= 0;
            ReferenceImageCreateEnabled = ReferenceImageCreate <= 0 && ReferenceImageCreateAvailable && CurrentUserHasRight(RightType.VideoReferenceImageCreate);
            ReferenceImageCreateColor = GroupIDToColor(ReferenceImageCreate);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.ReferenceImageCreate <= 0 && node.ReferenceImageCreateAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoReferenceImageCreate))
                        {
                            node.ReferenceImageCreate = ReferenceImageCreate;
                            node.ReferenceImageCreateEnabled &= ReferenceImageCreate < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: ReferenceImageCreate at 0 and checked stays 0, so WPF sees no change and the
        /// handler does not run again.
        /// </summary>
        private void OnReferenceImageCreateCheckedChange()
        {
            long RightsID = ReferenceImageCreate > 0 ? ReferenceImageCreate : 0;
            ReferenceImageCreate = ReferenceImageCreateChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for IntrusionDetection, gated by VideoIntrusionDetectionClear. Example: when
        /// OnAllChange writes 0 here, Lock is RightsAttribute, so this handler skips the All
        /// refresh but still notifies and copies 0 to descendants.
        /// </summary>
        private void OnIntrusionDetectionChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            IntrusionDetectionChecked = IntrusionDetection >= 0;
            IntrusionDetectionEnabled = IntrusionDetection <= 0 && IntrusionDetectionAvailable && CurrentUserHasRight(RightType.VideoIntrusionDetectionClear);
            IntrusionDetectionColor = GroupIDToColor(IntrusionDetection);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.IntrusionDetection <= 0 && node.IntrusionDetectionAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.VideoIntrusionDetectionClear))
                        {
                            node.IntrusionDetection = IntrusionDetection;
                            node.IntrusionDetectionEnabled &= IntrusionDetection < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: IntrusionDetection at 3 and checked stays 3; unchecked becomes -1.
        /// </summary>
        private void OnIntrusionDetectionCheckedChange()
        {
            long RightsID = IntrusionDetection > 0 ? IntrusionDetection : 0;
            IntrusionDetection = IntrusionDetectionChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for MapUse, gated by MapAccess. Example: 0 to -1 makes Checked false;
        /// OnMapUseCheckedChange then writes -1, which is no change, so the pair settles after one
        /// round.
        /// </summary>
        private void OnMapUseChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            MapUseChecked = MapUse >= 0;
            MapUseEnabled = MapUse <= 0 && MapUseAvailable && CurrentUserHasRight(RightType.MapAccess);
            MapUseColor = GroupIDToColor(MapUse);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.MapUse <= 0 && node.MapUseAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.MapAccess))
                        {
                            node.MapUse = MapUse;
                            node.MapUseEnabled &= MapUse < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: MapUse at -1 and checked becomes 0; at 0 and unchecked becomes -1.
        /// </summary>
        private void OnMapUseCheckedChange()
        {
            long RightsID = MapUse > 0 ? MapUse : 0;
            MapUse = MapUseChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for LayerUse, gated by LayerAccess. It is independent of MapUse: granting
        /// layer use here does not grant map use, and clearing map use leaves it as it is.
        /// </summary>
        private void OnLayerUseChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            LayerUseChecked = LayerUse >= 0;
            LayerUseEnabled = LayerUse <= 0 && LayerUseAvailable && CurrentUserHasRight(RightType.LayerAccess);
            LayerUseColor = GroupIDToColor(LayerUse);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.LayerUse <= 0 && node.LayerUseAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.LayerAccess))
                        {
                            node.LayerUse = LayerUse;
                            node.LayerUseEnabled &= LayerUse < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: LayerUse at 6 and unchecked becomes -1; checking again gives 0, not 6.
        /// </summary>
        private void OnLayerUseCheckedChange()
        {
            long RightsID = LayerUse > 0 ? LayerUse : 0;
            LayerUse = LayerUseChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for ButtonUse, gated by TriggerCommandAccess. This is a different right from
        /// AccessControlTriggerCommands, which uses RightType.AccessControlTriggerCommands, and the
        /// two are not linked.
        /// </summary>
        private void OnButtonUseChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            ButtonUseChecked = ButtonUse >= 0;
            ButtonUseEnabled = ButtonUse <= 0 && ButtonUseAvailable && CurrentUserHasRight(RightType.TriggerCommandAccess);
            ButtonUseColor = GroupIDToColor(ButtonUse);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.ButtonUse <= 0 && node.ButtonUseAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.TriggerCommandAccess))
                        {
                            node.ButtonUse = ButtonUse;
                            node.ButtonUseEnabled &= ButtonUse < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: ButtonUse at -1 and checked becomes 0.
        /// </summary>
        private void OnButtonUseCheckedChange()
        {
            long RightsID = ButtonUse > 0 ? ButtonUse : 0;
            ButtonUse = ButtonUseChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for ReportMode, gated by OpenReportMode. ReportModeTemplates is not tied to
        /// it: clearing ReportMode leaves the templates right as it is.
        /// </summary>
        private void OnReportModeChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            ReportModeChecked = ReportMode >= 0;
            ReportModeEnabled = ReportMode <= 0 && ReportModeAvailable && CurrentUserHasRight(RightType.OpenReportMode);
            ReportModeColor = GroupIDToColor(ReportMode);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.ReportMode <= 0 && node.ReportModeAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.OpenReportMode))
                        {
                            node.ReportMode = ReportMode;
                            node.ReportModeEnabled &= ReportMode < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: ReportMode at 0 and unchecked becomes -1.
        /// </summary>
        private void OnReportModeCheckedChange()
        {
            long RightsID = ReportMode > 0 ? ReportMode : 0;
            ReportMode = ReportModeChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for ReportModeTemplates, gated by ReportExecuteTemplates. Example: value 4
        /// here makes this node not editable, and descendants at -1 or 0 where the right applies
        /// take 4.
        /// </summary>
        private void OnReportModeTemplatesChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            ReportModeTemplatesChecked = ReportModeTemplates >= 0;
            ReportModeTemplatesEnabled = ReportModeTemplates <= 0 && ReportModeTemplatesAvailable && CurrentUserHasRight(RightType.ReportExecuteTemplates);
            ReportModeTemplatesColor = GroupIDToColor(ReportModeTemplates);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.ReportModeTemplates <= 0 && node.ReportModeTemplatesAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.ReportExecuteTemplates))
                        {
                            node.ReportModeTemplates = ReportModeTemplates;
                            node.ReportModeTemplatesEnabled &= ReportModeTemplates < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }

        /// <summary>
        /// Example: ReportModeTemplates at 4 and checked keeps 4; unchecked gives -1.
        /// </summary>
        private void OnReportModeTemplatesCheckedChange()
        {
            long RightsID = ReportModeTemplates > 0 ? ReportModeTemplates : 0;
            ReportModeTemplates = ReportModeTemplatesChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for AccessControl, gated by AccessControlConfiguration.
        /// AccessControlUseDataEditor and AccessControlTriggerCommands each keep their own value;
        /// clearing or granting this one does not touch them.
        /// </summary>
        private void OnAccessControlChanged()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            AccessControlChecked = AccessControl >= 0;
            AccessControlEnabled = AccessControl <= 0 && AccessControlAvailable && CurrentUserHasRight(RightType.AccessControlConfiguration);
            AccessControlColor = GroupIDToColor(AccessControl);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.AccessControl <= 0 && node.AccessControlAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.AccessControlConfiguration))
                        {
                            node.AccessControl = AccessControl;
                            node.AccessControlEnabled &= AccessControl < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: AccessControl at -1 and checked becomes 0.
        /// </summary>
        private void OnAccessControlCheckedChanged()
        {
            long RightsID = AccessControl > 0 ? AccessControl : 0;
            AccessControl = AccessControlChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for AccessControlUseDataEditor, gated by the RightType of the same name. Edge
        /// case: a value of -3 shows unchecked but editable, because Checked needs 0 or more while
        /// Enabled only needs 0 or less. If Checked was true before, its handler turns -3 into -1.
        /// </summary>
        private void OnAccessControlUseDataEditorChanged()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            AccessControlUseDataEditorChecked = AccessControlUseDataEditor >= 0;
            AccessControlUseDataEditorEnabled = AccessControlUseDataEditor <= 0 && AccessControlUseDataEditorAvailable && CurrentUserHasRight(RightType.AccessControlUseDataEditor);
            AccessControlUseDataEditorColor = GroupIDToColor(AccessControlUseDataEditor);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.AccessControlUseDataEditor <= 0 && node.AccessControlUseDataEditorAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.AccessControlUseDataEditor))
                        {
                            node.AccessControlUseDataEditor = AccessControlUseDataEditor;
                            node.AccessControlUseDataEditorEnabled &= AccessControlUseDataEditor < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }

        /// <summary>
        /// Example: AccessControlUseDataEditor at 0 and unchecked becomes -1.
        /// </summary>
        private void OnAccessControlUseDataEditorCheckedChanged()
        {
            long RightsID = AccessControlUseDataEditor > 0 ? AccessControlUseDataEditor : 0;
            AccessControlUseDataEditor = AccessControlUseDataEditorChecked ? RightsID : -1;
        }
        /// <summary>
        /// Same steps for AccessControlTriggerCommands, gated by
        /// RightType.AccessControlTriggerCommands. Example: setting 2 on a branch group hands 2 to
        /// each applicable descendant at -1 or 0 and leaves them not editable.
        /// </summary>
        private void OnAccessControlTriggerCommandsChanged()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            AccessControlTriggerCommandsChecked = AccessControlTriggerCommands >= 0;
            AccessControlTriggerCommandsEnabled = AccessControlTriggerCommands <= 0 && AccessControlTriggerCommandsAvailable && CurrentUserHasRight(RightType.AccessControlTriggerCommands);
            AccessControlTriggerCommandsColor = GroupIDToColor(AccessControlTriggerCommands);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.AccessControlTriggerCommands <= 0 && node.AccessControlTriggerCommandsAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.AccessControlTriggerCommands))
                        {
                            node.AccessControlTriggerCommands = AccessControlTriggerCommands;
                            node.AccessControlTriggerCommandsEnabled &= AccessControlTriggerCommands < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }

        /// <summary>
        /// Example: AccessControlTriggerCommands at 2 and unchecked becomes -1.
        /// </summary>
        private void OnAccessControlTriggerCommandsCheckedChanged()
        {
            long RightsID = AccessControlTriggerCommands > 0 ? AccessControlTriggerCommands : 0;
            AccessControlTriggerCommands = AccessControlTriggerCommandsChecked ? RightsID : -1;
        }

        /// <summary>
        /// Same steps for CountingDataInterpretation, gated by OpenCountingDataInterpretationMode.
        /// Example: 0 to 5 sets Enabled false, because 5 is positive, while Checked stays true, and
        /// the color changes to whatever GroupIDToColor returns for 5.
        /// </summary>
        private void OnCountingDataInterpretationChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            CountingDataInterpretationChecked = CountingDataInterpretation >= 0;
            CountingDataInterpretationEnabled = CountingDataInterpretation <= 0 && CountingDataInterpretationAvailable && CurrentUserHasRight(RightType.OpenCountingDataInterpretationMode);
            CountingDataInterpretationColor = GroupIDToColor(CountingDataInterpretation);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.CountingDataInterpretation <= 0 && node.CountingDataInterpretationAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.OpenCountingDataInterpretationMode))
                        {
                            node.CountingDataInterpretation = CountingDataInterpretation;
                            node.CountingDataInterpretationEnabled &= CountingDataInterpretation < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: CountingDataInterpretation at 5 and unchecked becomes -1.
        /// </summary>
        private void OnCountingDataInterpretationCheckedChange()
        {
            long RightsID = CountingDataInterpretation > 0 ? CountingDataInterpretation : 0;
            CountingDataInterpretation = CountingDataInterpretationChecked ? RightsID : -1;
        }


        /// <summary>
        /// Same steps for LPGroupUse, gated by LPGroupAccess. Example: with NodesInitialized false,
        /// only this node's companions and All are updated, and no descendant is touched.
        /// </summary>
        private void OnLPGroupUseChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            LPGroupUseChecked = LPGroupUse >= 0;
            LPGroupUseEnabled = LPGroupUse <= 0 && LPGroupUseAvailable && CurrentUserHasRight(RightType.LPGroupAccess);
            LPGroupUseColor = GroupIDToColor(LPGroupUse);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.LPGroupUse <= 0 && node.LPGroupUseAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.LPGroupAccess))
                        {
                            node.LPGroupUse = LPGroupUse;
                            node.LPGroupUseEnabled &= LPGroupUse < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: LPGroupUse at -1 and checked becomes 0.
        /// </summary>
        private void OnLPGroupUseCheckedChange()
        {
            long RightsID = LPGroupUse > 0 ? LPGroupUse : 0;
            LPGroupUse = LPGroupUseChecked ? RightsID : -1;
        }


        /// <summary>
        /// Same steps for LPGroupChange, gated by RightType.LPGroupChange. It is independent of
        /// LPGroupUse: granting change here does not grant use.
        /// </summary>
        private void OnLPGroupChangeChange()
        {
            if (!Loading && OnChangeCallback != null)
            {
                OnChangeCallback();
            }

            LPGroupChangeChecked = LPGroupChange >= 0;
            LPGroupChangeEnabled = LPGroupChange <= 0 && LPGroupChangeAvailable && CurrentUserHasRight(RightType.LPGroupChange);
            LPGroupChangeColor = GroupIDToColor(LPGroupChange);

            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }

            if (NodesInitialized())
            {
                Action<UserRightsTreeNodeViewModel> rightCheck = delegate (UserRightsTreeNodeViewModel node)
                {
                    if (node.LPGroupChange <= 0 && node.LPGroupChangeAvailable)
                    {
                        if (Loading || node.CurrentUserHasRight(RightType.LPGroupChange))
                        {
                            node.LPGroupChange = LPGroupChange;
                            node.LPGroupChangeEnabled &= LPGroupChange < 0;
                        }
                    }
                };
                CheckRightOnChildren(this, rightCheck);
            }
        }


        /// <summary>
        /// Example: LPGroupChange at 0 and unchecked becomes -1.
        /// </summary>
        private void OnLPGroupChangeCheckedChange()
        {
            long RightsID = LPGroupChange > 0 ? LPGroupChange : 0;
            LPGroupChange = LPGroupChangeChecked ? RightsID : -1;
        }

        /// <summary>
        /// Applies the All flag to this node. Every right that is currently editable becomes 0 when
        /// All is true, or -1 when it is false. Rights that are not editable, including those
        /// locked by a positive value or a parent grant, are left untouched. Example: All true,
        /// CameraLive editable at -1 and CameraRecorded locked at 5 gives CameraLive 0 and
        /// CameraRecorded still 5.
        /// </summary>
        protected override void OnAllChange()
        {
            // AllAttribute is set by the right handlers while they refresh All from IsAllChecked.
            // Returning here keeps that refresh from rewriting every right.
            if (Lock.Equals(RightsUpdateLock.AllAttribute))
            {
                return;
            }

            // RightsAttribute tells each right handler triggered below to skip its own All
            // refresh, so All is not reassigned in the middle of this loop. The handlers still
            // notify and propagate to descendants for each right that changes.
            Lock = RightsUpdateLock.RightsAttribute;

            // Each Enabled flag is read just before its right is written, after earlier writes
            // have run their handlers, so a flag changed by an earlier step is honored here.
            if (CameraLiveEnabled)
            {
                CameraLive = All ? 0 : -1;
            }
            if (CameraRecordedEnabled)
            {
                CameraRecorded = All ? 0 : -1;
            }
            if (CameraRecordedDeleteEnabled)
            {
                CameraRecordedDelete = All ? 0 : -1;
            }
            if (CameraWriteProtectionEnabled)
            {
                CameraWriteProtection = All ? 0 : -1;
            }
            // CameraPTZ is written before CameraPresetCreate. With All false, clearing PTZ already
            // sets CameraPresetCreate to -1, so the later write makes no change. With All true,
            // PTZ becomes 0 first, and CameraPresetCreate 0 afterwards leaves PTZ alone because it
            // is no longer below 0.
            if (CameraPTZEnabled)
            {
                CameraPTZ = All ? 0 : -1;
            }
            if (CameraPTZPriorityEnabled)
            {
                CameraPTZPriority = All ? 0 : -1;
            }
            if (CameraPresetEnabled)
            {
                CameraPreset = All ? 0 : -1;
            }
            if (CameraPresetCreateEnabled)
            {
                CameraPresetCreate = All ? 0 : -1;
            }
            if (CameraExportSolneDorEnabled)
            {
                CameraExportSolneDor = All ? 0 : -1;
            }
            if (CameraExportAVIEnabled)
            {
                CameraExportAVI = All ? 0 : -1;
            }
            if (PrivacyZonesEnabled)
            {
                PrivacyZones = All ? 0 : -1;
            }
            if (MpegAudioEnabled)
            {
                MpegAudio = All ? 0 : -1;
            }
            if (ReferenceImageCreateEnabled)
            {
                ReferenceImageCreate = All ? 0 : -1;
            }
            if (IntrusionDetectionEnabled)
            {
                IntrusionDetection = All ? 0 : -1;
            }
            if (MapUseEnabled)
            {
                MapUse = All ? 0 : -1;
            }
            if (LayerUseEnabled)
            {
                LayerUse = All ? 0 : -1;
            }
            if (ButtonUseEnabled)
            {
                ButtonUse = All ? 0 : -1;
            }
            if (ReportModeEnabled)
            {
                ReportMode = All ? 0 : -1;
            }
            if (ReportModeTemplatesEnabled)
            {
                ReportModeTemplates = All ? 0 : -1;
            }
            if (CountingDataInterpretationEnabled)
            {
                CountingDataInterpretation = All ? 0 : -1;
            }
            if (LPGroupUseEnabled)
            {
                LPGroupUse = All ? 0 : -1;
            }
            if (LPGroupChangeEnabled)
            {
                LPGroupChange = All ? 0 : -1;
            }
            if (AccessControlEnabled)
            {
                AccessControl = All ? 0 : -1;
            }
            if (AccessControlUseDataEditorEnabled)
            {
                AccessControlUseDataEditor = All ? 0 : -1;
            }
            if (AccessControlTriggerCommandsEnabled)
            {
                AccessControlTriggerCommands = All ? 0 : -1;
            }
            // Lock returns to None so that later single-right changes refresh All again.
            Lock = RightsUpdateLock.None;
        }

        /// <summary>
        /// Depth-first walk over node.Nodes: the action runs on every direct child, and the walk
        /// descends only into children that are branch groups. Grandchildren under a non-group
        /// child are reached only through that child's own handler, when its value changes. Every
        /// entry of Nodes is cast to this class.
        /// </summary>
        private void CheckRightOnChildren(UserRightsTreeNodeViewModel node, Action<UserRightsTreeNodeViewModel> rightCheck)
        {
            foreach (UserRightsTreeNodeViewModel childNode in node.Nodes)
            {
                rightCheck(childNode);
                if (childNode.IsBranchGroup)
                {
                    CheckRightOnChildren(childNode, rightCheck);
                }
            }
        }

        /// <summary>
        /// Per-node cache of EntityRightCombinationValid answers for non-group nodes. It is filled
        /// on the first query for each right and never cleared in this class.
        /// </summary>
        private Dictionary<RightType, bool> EntityRightCombinations = new Dictionary<RightType, bool>();

        /// <summary>
        /// Per-node cache of whether the current user holds each right on this node. The first
        /// answer is kept for the node's lifetime, so an existing node does not see later changes
        /// to that user's rights.
        /// </summary>
        private Dictionary<RightType, bool> UserRights = new Dictionary<RightType, bool>();

        /// <summary>
        /// Tree-level object asked for stored right values in CheckNodeWithoutParent and
        /// CheckNodeWithParent. It is handed on unchanged to every child created by
        /// CreateNewTreeNodeViewModel.
        /// </summary>
        private UserRightsTreeViewModel RootList;

        /// <summary>
        /// The color function and change callback go to the base class. Children receive the same
        /// three arguments, so one callback serves every node created from this one.
        /// </summary>
        public UserRightsTreeNodeViewModel(UserRightsTreeViewModel rootList, Func<long, Color> groupIDToColor, Action onChangeCallback)
            : base(groupIDToColor, onChangeCallback)
        {
            RootList = rootList;
        }

        /// <summary>
        /// Drops the tree-level reference before the base disposal, so DoUserOrAdminRightsCheck
        /// must not run on this node afterwards.
        /// </summary>
        public override void Dispose()
        {
            RootList = null;
            base.Dispose();
        }

        /// <summary>
        /// Root case: a stored value of 0 or more wins; otherwise the current value is kept.
        /// Examples: stored 3 with current -1 gives 3; stored -1 with current 0 gives 0. The caller
        /// assigns the result back, which runs the right's handler in loading mode.
        /// </summary>
        private long CheckNodeWithoutParent(long property, RightType rightType)
        {
            long LoadedRightAttribute = RootList.LoadRightAttribute(this, rightType);
            if (LoadedRightAttribute < 0)
            {
                return property;
            }

            return LoadedRightAttribute;
        }

        /// <summary>
        /// Non-root case, written against the DependencyProperty objects so one method serves all
        /// 25 rights. It stores the chosen value, then narrows editing: the right stays editable
        /// only if it was editable and the parent value is -1 or lower.
        /// </summary>
        private void CheckNodeWithParent(DependencyProperty rightValue, long parentProperty, DependencyProperty enabled, RightType rightType)
        {
            long LoadedRightAttribute = RootList.LoadRightAttribute(this, rightType);
            long val;
            // A stored value of 0 or more always wins over the parent.
            if (LoadedRightAttribute >= 0)
            {
                val = LoadedRightAttribute;
            }
            else
            {
                // Without a stored value, an editable right takes the parent's value and a
                // non-editable one keeps its own. Example: stored -1, Enabled true, parent 0 gives
                // value 0.
                val = (bool)GetValue(enabled) ? parentProperty : (long)GetValue(rightValue);
            }
            SetValue(rightValue, val);

            // Enabled is read again after SetValue, so if the value changed, this is the flag the
            // right's handler just recomputed. Continuing the example: the handler sets Enabled
            // true for value 0, then the parent value 0 is not below 0, so Enabled ends false.
            bool enab = (bool)GetValue(enabled) && parentProperty < 0;
            SetValue(enabled, enab);
        }

        /// <summary>
        /// Loads this node's rights. Availability and user-right caches are filled first; then
        /// every right comes from stored data. The root uses CheckNodeWithoutParent, and other
        /// nodes also inherit from their parent through CheckNodeWithParent.
        /// </summary>
        protected override void DoUserOrAdminRightsCheck()
        {
            // Must come first, because it sets Available and the starting Enabled flags that
            // CheckNodeWithParent reads to choose between the parent's value and the node's own.
            // It does work only on its first call.
            SetAllMembersForAvailableRights();

            // Loading keeps the right handlers from raising OnChangeCallback. It also lets
            // propagation copy values to descendants without the per-descendant user-right check.
            Loading = true;
            // A node without a parent is the root and has nothing to inherit.
            if (Parent == null)
            {
                CameraLive = CheckNodeWithoutParent(CameraLive, RightType.VideoLiveView);
                CameraRecorded = CheckNodeWithoutParent(CameraRecorded, RightType.VideoRecordedView);
                CameraRecordedDelete = CheckNodeWithoutParent(CameraRecordedDelete, RightType.VideoRecordedDelete);
                CameraWriteProtection = CheckNodeWithoutParent(CameraWriteProtection, RightType.VideoRecordedWriteProtection);
                CameraPTZ = CheckNodeWithoutParent(CameraPTZ, RightType.VideoPTZOperation);
                CameraPTZPriority = CheckNodeWithoutParent(CameraPTZPriority, RightType.VideoPTZPriority);
                CameraPreset = CheckNodeWithoutParent(CameraPreset, RightType.VideoPresetOperation);
                CameraPresetCreate = CheckNodeWithoutParent(CameraPresetCreate, RightType.VideoPresetCreate);
                CameraExportSolneDor = CheckNodeWithoutParent(CameraExportSolneDor, RightType.VideoSolneDorVExport);
                CameraExportAVI = CheckNodeWithoutParent(CameraExportAVI, RightType.VideoExport);
                PrivacyZones = CheckNodeWithoutParent(PrivacyZones, RightType.VideoPrivacyZoneOverrule);
                MpegAudio = CheckNodeWithoutParent(MpegAudio, RightType.VideoConverteToMpegAudio);
                ReferenceImageCreate = CheckNodeWithoutParent(ReferenceImageCreate, RightType.VideoReferenceImageCreate);
                IntrusionDetection = CheckNodeWithoutParent(IntrusionDetection, RightType.VideoIntrusionDetectionClear);
                MapUse = CheckNodeWithoutParent(MapUse, RightType.MapAccess);
                LayerUse = CheckNodeWithoutParent(LayerUse, RightType.LayerAccess);
                ButtonUse = CheckNodeWithoutParent(ButtonUse, RightType.TriggerCommandAccess);
                ReportMode = CheckNodeWithoutParent(ReportMode, RightType.OpenReportMode);
                ReportModeTemplates = CheckNodeWithoutParent(ReportModeTemplates, RightType.ReportExecuteTemplates);
                CountingDataInterpretation = CheckNodeWithoutParent(CountingDataInterpretation, RightType.OpenCountingDataInterpretationMode);
                LPGroupUse = CheckNodeWithoutParent(LPGroupUse, RightType.LPGroupAccess);
                LPGroupChange = CheckNodeWithoutParent(LPGroupChange, RightType.LPGroupChange);
                AccessControl = CheckNodeWithoutParent(AccessControl, RightType.AccessControlConfiguration);
                AccessControlUseDataEditor = CheckNodeWithoutParent(AccessControlUseDataEditor, RightType.AccessControlUseDataEditor);
                AccessControlTriggerCommands = CheckNodeWithoutParent(AccessControlTriggerCommands, RightType.AccessControlTriggerCommands);
            }
            else
            {
                // Parent is cast to this class for each right, so the parent must be a node of
                // this class. Its value at this moment is what gets inherited.
                CheckNodeWithParent(CameraLiveProperty, ((UserRightsTreeNodeViewModel)Parent).CameraLive, CameraLiveEnabledProperty, RightType.VideoLiveView);
                CheckNodeWithParent(CameraRecordedProperty, ((UserRightsTreeNodeViewModel)Parent).CameraRecorded, CameraRecordedEnabledProperty, RightType.VideoRecordedView);
                CheckNodeWithParent(CameraRecordedDeleteProperty, ((UserRightsTreeNodeViewModel)Parent).CameraRecordedDelete, CameraRecordedDeleteEnabledProperty, RightType.VideoRecordedDelete);
                CheckNodeWithParent(CameraWriteProtectionProperty, ((UserRightsTreeNodeViewModel)Parent).CameraWriteProtection, CameraWriteProtectionEnabledProperty, RightType.VideoRecordedWriteProtection);
                CheckNodeWithParent(CameraPTZProperty, ((UserRightsTreeNodeViewModel)Parent).CameraPTZ, CameraPTZEnabledProperty, RightType.VideoPTZOperation);
                CheckNodeWithParent(CameraPTZPriorityProperty, ((UserRightsTreeNodeViewModel)Parent).CameraPTZPriority, CameraPTZPriorityEnabledProperty, RightType.VideoPTZPriority);
                CheckNodeWithParent(CameraPresetProperty, ((UserRightsTreeNodeViewModel)Parent).CameraPreset, CameraPresetEnabledProperty, RightType.VideoPresetOperation);
                CheckNodeWithParent(CameraPresetCreateProperty, ((UserRightsTreeNodeViewModel)Parent).CameraPresetCreate, CameraPresetCreateEnabledProperty, RightType.VideoPresetCreate);
                CheckNodeWithParent(CameraExportSolneDorProperty, ((UserRightsTreeNodeViewModel)Parent).CameraExportSolneDor, CameraExportSolneDorEnabledProperty, RightType.VideoSolneDorVExport);
                CheckNodeWithParent(CameraExportAVIProperty, ((UserRightsTreeNodeViewModel)Parent).CameraExportAVI, CameraExportAVIEnabledProperty, RightType.VideoExport);
                CheckNodeWithParent(PrivacyZonesProperty, ((UserRightsTreeNodeViewModel)Parent).PrivacyZones, PrivacyZonesEnabledProperty, RightType.VideoPrivacyZoneOverrule);
                CheckNodeWithParent(MpegAudioProperty, ((UserRightsTreeNodeViewModel)Parent).MpegAudio, MpegAudioEnabledProperty, RightType.VideoConverteToMpegAudio);
                CheckNodeWithParent(ReferenceImageCreateProperty, ((UserRightsTreeNodeViewModel)Parent).ReferenceImageCreate, ReferenceImageCreateEnabledProperty, RightType.VideoReferenceImageCreate);
                CheckNodeWithParent(IntrusionDetectionProperty, ((UserRightsTreeNodeViewModel)Parent).IntrusionDetection, IntrusionDetectionEnabledProperty, RightType.VideoIntrusionDetectionClear);
                CheckNodeWithParent(MapUseProperty, ((UserRightsTreeNodeViewModel)Parent).MapUse, MapUseEnabledProperty, RightType.MapAccess);
                CheckNodeWithParent(LayerUseProperty, ((UserRightsTreeNodeViewModel)Parent).LayerUse, LayerUseEnabledProperty, RightType.LayerAccess);
                CheckNodeWithParent(ButtonUseProperty, ((UserRightsTreeNodeViewModel)Parent).ButtonUse, ButtonUseEnabledProperty, RightType.TriggerCommandAccess);
                CheckNodeWithParent(ReportModeProperty, ((UserRightsTreeNodeViewModel)Parent).ReportMode, ReportModeEnabledProperty, RightType.OpenReportMode);
                CheckNodeWithParent(ReportModeTemplatesProperty, ((UserRightsTreeNodeViewModel)Parent).ReportModeTemplates, ReportModeTemplatesEnabledProperty, RightType.ReportExecuteTemplates);
                CheckNodeWithParent(CountingDataInterpretationProperty, ((UserRightsTreeNodeViewModel)Parent).CountingDataInterpretation, CountingDataInterpretationEnabledProperty, RightType.OpenCountingDataInterpretationMode);
                CheckNodeWithParent(LPGroupUseProperty, ((UserRightsTreeNodeViewModel)Parent).LPGroupUse, LPGroupUseEnabledProperty, RightType.LPGroupAccess);
                CheckNodeWithParent(LPGroupChangeProperty, ((UserRightsTreeNodeViewModel)Parent).LPGroupChange, LPGroupChangeEnabledProperty, RightType.LPGroupChange);
                CheckNodeWithParent(AccessControlProperty, ((UserRightsTreeNodeViewModel)Parent).AccessControl, AccessControlEnabledProperty, RightType.AccessControlConfiguration);
                CheckNodeWithParent(AccessControlUseDataEditorProperty, ((UserRightsTreeNodeViewModel)Parent).AccessControlUseDataEditor, AccessControlUseDataEditorEnabledProperty, RightType.AccessControlUseDataEditor);
                CheckNodeWithParent(AccessControlTriggerCommandsProperty, ((UserRightsTreeNodeViewModel)Parent).AccessControlTriggerCommands, AccessControlTriggerCommandsEnabledProperty, RightType.AccessControlTriggerCommands);
            }
            // Cleared only after all 25 rights are filled, so every handler above ran in loading
            // mode.
            Loading = false;
        }

        /// <summary>
        /// Guard for SetAllMembersForAvailableRights; once true, later calls leave Available and
        /// Enabled as they are.
        /// </summary>
        private bool AllMembersAlreadySet = false;

        /// <summary>
        /// Computes, once per node, which rights apply (Available), whether any applies
        /// (AllAvailable), and the starting Enabled flag for each right.
        /// </summary>
        private void SetAllMembersForAvailableRights()
        {
            if (AllMembersAlreadySet)
            {
                return;
            }
            AllMembersAlreadySet = true;

            // For non-group nodes, RightsCheck is asked once per right and the answer is cached;
            // for branch groups every right counts as available.
            CameraLiveAvailable = EntityRightCombinationValid(RightType.VideoLiveView);
            CameraRecordedAvailable = EntityRightCombinationValid(RightType.VideoRecordedView);
            CameraRecordedDeleteAvailable = EntityRightCombinationValid(RightType.VideoRecordedDelete);
            CameraWriteProtectionAvailable = EntityRightCombinationValid(RightType.VideoRecordedWriteProtection);
            CameraPTZAvailable = EntityRightCombinationValid(RightType.VideoPTZOperation);
            CameraPTZPriorityAvailable = EntityRightCombinationValid(RightType.VideoPTZPriority);
            CameraPresetAvailable = EntityRightCombinationValid(RightType.VideoPresetOperation);
            CameraPresetCreateAvailable = EntityRightCombinationValid(RightType.VideoPresetCreate);
            CameraExportSolneDorAvailable = EntityRightCombinationValid(RightType.VideoSolneDorVExport);
            CameraExportAVIAvailable = EntityRightCombinationValid(RightType.VideoExport);
            PrivacyZonesAvailable = EntityRightCombinationValid(RightType.VideoPrivacyZoneOverrule);
            MpegAudioAvailable = EntityRightCombinationValid(RightType.VideoConverteToMpegAudio);
            ReferenceImageCreateAvailable = EntityRightCombinationValid(RightType.VideoReferenceImageCreate);
            IntrusionDetectionAvailable = EntityRightCombinationValid(RightType.VideoIntrusionDetectionClear);
            MapUseAvailable = EntityRightCombinationValid(RightType.MapAccess);
            LayerUseAvailable = EntityRightCombinationValid(RightType.LayerAccess);
            ButtonUseAvailable = EntityRightCombinationValid(RightType.TriggerCommandAccess);
            ReportModeAvailable = EntityRightCombinationValid(RightType.OpenReportMode);
            ReportModeTemplatesAvailable = EntityRightCombinationValid(RightType.ReportExecuteTemplates);
            CountingDataInterpretationAvailable = EntityRightCombinationValid(RightType.OpenCountingDataInterpretationMode);
            LPGroupUseAvailable = EntityRightCombinationValid(RightType.LPGroupAccess);
            LPGroupChangeAvailable = EntityRightCombinationValid(RightType.LPGroupChange);
            AccessControlAvailable = EntityRightCombinationValid(RightType.AccessControlConfiguration);
            AccessControlUseDataEditorAvailable = EntityRightCombinationValid(RightType.AccessControlUseDataEditor);
            AccessControlTriggerCommandsAvailable = EntityRightCombinationValid(RightType.AccessControlTriggerCommands);

            // Check if any availabe only at this node.
            AllAvailable = 
                CameraLiveAvailable || CameraRecordedAvailable || CameraRecordedDeleteAvailable || CameraWriteProtectionAvailable || CameraPTZAvailable || CameraPTZPriorityAvailable
                || CameraPresetAvailable || CameraPresetCreateAvailable || CameraExportSolneDorAvailable || CameraExportAVIAvailable || PrivacyZonesAvailable || MpegAudioAvailable 
                || ReferenceImageCreateAvailable || IntrusionDetectionAvailable || MapUseAvailable || LayerUseAvailable || ButtonUseAvailable || ReportModeAvailable || ReportModeTemplatesAvailable
                || CountingDataInterpretationAvailable || LPGroupUseAvailable || LPGroupChangeAvailable || AccessControlAvailable || AccessControlUseDataEditorAvailable || AccessControlTriggerCommandsAvailable;

            // The starting Enabled ignores the current value. The right handlers later also
            // require a value of 0 or less, and CheckNodeWithParent also requires the parent to be
            // below 0. Example: MapUse available but MapAccess not held by the user gives
            // MapUseEnabled false.
            CameraLiveEnabled = CameraLiveAvailable && CurrentUserHasRight(RightType.VideoLiveView);
            CameraRecordedEnabled = CameraRecordedAvailable && CurrentUserHasRight(RightType.VideoRecordedView);
            CameraRecordedDeleteEnabled = CameraRecordedDeleteAvailable && CurrentUserHasRight(RightType.VideoRecordedDelete);
            CameraWriteProtectionEnabled = CameraWriteProtectionAvailable && CurrentUserHasRight(RightType.VideoRecordedWriteProtection);
            CameraPTZEnabled = CameraPTZAvailable && CurrentUserHasRight(RightType.VideoPTZOperation);
            CameraPTZPriorityEnabled = CameraPTZPriorityAvailable && CurrentUserHasRight(RightType.VideoPTZPriority);
            CameraPresetEnabled = CameraPresetAvailable && CurrentUserHasRight(RightType.VideoPresetOperation);
            CameraPresetCreateEnabled = CameraPresetCreateAvailable && CurrentUserHasRight(RightType.VideoPresetCreate);
            CameraExportSolneDorEnabled = CameraExportSolneDorAvailable && CurrentUserHasRight(RightType.VideoSolneDorVExport);
            CameraExportAVIEnabled = CameraExportAVIAvailable && CurrentUserHasRight(RightType.VideoExport);
            PrivacyZonesEnabled = PrivacyZonesAvailable && CurrentUserHasRight(RightType.VideoPrivacyZoneOverrule);
            MpegAudioEnabled = MpegAudioAvailable && CurrentUserHasRight(RightType.VideoConverteToMpegAudio);
            ReferenceImageCreateEnabled = ReferenceImageCreateAvailable && CurrentUserHasRight(RightType.VideoReferenceImageCreate);
            IntrusionDetectionEnabled = IntrusionDetectionAvailable && CurrentUserHasRight(RightType.VideoIntrusionDetectionClear);
            MapUseEnabled = MapUseAvailable && CurrentUserHasRight(RightType.MapAccess);
            LayerUseEnabled = LayerUseAvailable && CurrentUserHasRight(RightType.LayerAccess);
            ButtonUseEnabled = ButtonUseAvailable && CurrentUserHasRight(RightType.TriggerCommandAccess);
            ReportModeEnabled = ReportModeAvailable && CurrentUserHasRight(RightType.OpenReportMode);
            ReportModeTemplatesEnabled = ReportModeTemplatesAvailable && CurrentUserHasRight(RightType.ReportExecuteTemplates);
            CountingDataInterpretationEnabled = CountingDataInterpretationAvailable && CurrentUserHasRight(RightType.OpenCountingDataInterpretationMode);
            LPGroupUseEnabled = LPGroupUseAvailable && CurrentUserHasRight(RightType.LPGroupAccess);
            LPGroupChangeEnabled = LPGroupChangeAvailable && CurrentUserHasRight(RightType.LPGroupChange);
            AccessControlEnabled = AccessControlAvailable && CurrentUserHasRight(RightType.AccessControlConfiguration);
            AccessControlUseDataEditorEnabled = AccessControlUseDataEditorAvailable && CurrentUserHasRight(RightType.AccessControlUseDataEditor);
            AccessControlTriggerCommandsEnabled = AccessControlTriggerCommandsAvailable && CurrentUserHasRight(RightType.AccessControlTriggerCommands);
        }

        /// <summary>
        /// Branch groups accept every right and skip the cache. Other nodes ask RightsCheck with
        /// their InstallationID and ID and store the answer in EntityRightCombinations.
        /// </summary>
        private bool EntityRightCombinationValid(RightType rightType)
        {
            bool isValid = false;
            if (!IsBranchGroup)
            {
                // TryGetValue guards the Add below, so a right is never added twice and repeat
                // calls return the cached answer.
                if (!EntityRightCombinations.TryGetValue(rightType, out isValid))
                {
                    isValid = RightsCheck.EntityRightCombinationValid(InstallationID, ID, rightType);
                    EntityRightCombinations.Add(rightType, isValid);
                }
            }
            else
            {
                return true;
            }
            return isValid;
        }

        /// <summary>
        /// Answers whether the current user holds a right for this node. RightsCheck is asked once
        /// per right type, and the result is cached in UserRights, including false answers.
        /// </summary>
        private bool CurrentUserHasRight(RightType rightType)
        {
            bool hasRight = false;
            if (!UserRights.TryGetValue(rightType, out hasRight))
            {
                // Branch groups are checked against
                // ApplicationViewModel.ViewModel.ConfigModeInstallationID and their BranchGroupID,
                // not against the node's own InstallationID and ID used below.
                if (IsBranchGroup)
                {
                    hasRight = RightsCheck.CurrentUserHasRightForBranchGroup(ApplicationViewModel.ViewModel.ConfigModeInstallationID, BranchGroupID, rightType);
                }
                else
                {
                    hasRight = RightsCheck.CurrentUserHasRight(InstallationID, ID, rightType);
                }
                UserRights.Add(rightType, hasRight);
            }
            return hasRight;
        }

        /// <summary>
        /// Children get the same RootList, color function and change callback. This is also what
        /// lets CheckRightOnChildren and DoUserOrAdminRightsCheck cast tree nodes to this class.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new UserRightsTreeNodeViewModel(RootList, GroupIDToColor, OnChangeCallback);
        }

        /// <summary>
        /// A User entity with no physical children is attached one level higher, under the given
        /// parent's own parent. Every other entity goes to the base handling with the parent
        /// unchanged.
        /// </summary>
        protected override void ProcessChildModel(LightweightEntity childModel, EntityTreeNodeViewModel parent)
        {
            // A Count of 0 or less means empty. Example: a user with physical children stays under
            // the given parent; one without moves up to parent.Parent.
            if (childModel.IsEqualOrSubtypeOf(EntityType.User) && childModel.PhysicalChildrenIDs.Count <= 0)
            {
                parent = parent.Parent;
            }
            base.ProcessChildModel(childModel, parent);
        }

        /// <summary>
        /// Extends the base rule with one more case that counts as video grouping: an archive
        /// camera whose physical parent is a User.
        /// </summary>
        protected override bool VideoGrouping(LightweightEntity childEntity)
        {
            return base.VideoGrouping(childEntity) || ArchiveVideoGrouping(childEntity);
        }

        /// <summary>
        /// True only when both hold: the entity is an ArchiveCamera or a subtype of it, and its
        /// physical parent is a User or a subtype of it.
        /// </summary>
        private bool ArchiveVideoGrouping(LightweightEntity childEntity)
        {
            LightweightEntity parent = childEntity.GetPhysicalParent();
            return childEntity.IsEqualOrSubtypeOf(EntityType.ArchiveCamera) && parent.IsEqualOrSubtypeOf(EntityType.User);
        }

        /// <summary>
        /// After the base handling, a newly added User child also gets a node of its own under this
        /// node's parent, as a sibling of this node, kept in the parent's InvisibleNodes.
        /// </summary>
        protected override void OnLogicalChildAdded(long id)
        {
            base.OnLogicalChildAdded(id);
            // Looks the new entity up by ID among this node's logical children.
            LightweightEntity entry = EntityModel.GetLogicalChildren().Find((LightweightEntity entity) => entity.ID == id);

            // Only users get the extra node; other entity types are left to the base handling.
            if (entry.IsEqualOrSubtypeOf(EntityType.User))
            {
                UserRightsTreeNodeViewModel parentVM = (UserRightsTreeNodeViewModel)Parent;
                UserRightsTreeNodeViewModel child = (UserRightsTreeNodeViewModel)parentVM.CreateNewTreeNodeViewModel();
                // The node is placed in the parent's InvisibleNodes before SetModel runs. SetModel
                // receives the parent's loading and visibility logic.
                parentVM.InvisibleNodes.Add(child);
                child.SetModel(entry, parentVM, parentVM.LoadingLogic, parentVM.VisibilityLogic);
            }
        }

        /// <summary>
        /// Removes the node for a removed logical child from this node's parent, the same place
        /// where OnLogicalChildAdded puts such nodes. When there is no parent, only the base
        /// handling runs.
        /// </summary>
        protected override void OnLogicalChildRemoved(long id)
        {
            base.OnLogicalChildRemoved(id);
            UserRightsTreeNodeViewModel parentVM = (UserRightsTreeNodeViewModel)Parent;

            if (parentVM != null)
            {
                // Visible and invisible children are gathered into one list, with the visible ones
                // copied through ToList. The search therefore covers both collections, and the
                // removals below do not alter the list being searched.
                List<UserRightsTreeNodeViewModel> allChilds = new List<UserRightsTreeNodeViewModel>();
                allChilds.AddRange(parentVM.Nodes.ToList().ConvertAll((EntityTreeNodeViewModel n) => (UserRightsTreeNodeViewModel)n));
                allChilds.AddRange(parentVM.InvisibleNodes.ConvertAll((EntityTreeNodeViewModel n) => (UserRightsTreeNodeViewModel)n));
                UserRightsTreeNodeViewModel child = allChilds.Find((UserRightsTreeNodeViewModel n) => n.ID == id);

                // Only the first node with that ID is removed. It is removed from both
                // collections, because it may be held in either one.
                if (child != null)
                {
                    parentVM.Nodes.Remove(child);
                    parentVM.InvisibleNodes.Remove(child);
                }
            }
        }

        /// <summary>
        /// Decides which entities appear in the rights tree. Rules are checked in order and the
        /// first match returns; anything matching no rule is hidden. Order matters: a StateGroup
        /// subtype is hidden even if it is also one of the types listed further down.
        /// </summary>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A missing entity counts as visible.
            if (entity == null)
            {
                return true;
            }

            // Only a root requester shows its own entity, matched on both InstallationID and ID. A
            // root looking at any other entity falls through to the rules below.
            if (requester.Parent == null)//Root
            {
                if (requester.InstallationID.Equals(entity.InstallationID) && requester.ID == entity.ID)//this is the current installation
                {
                    return true;
                }
            }

            // The casts to long make this an exact-type comparison, unlike the IsEqualOrSubtypeOf
            // checks below, so subtypes of SystemSettings are not matched here.
            if ((long)entity.Type == (long)EntityType.SystemSettings)//System setting for errorreport mode rights
            {
                return true;
            }

            // Exact StateGroup only; its subtypes reach the rule two steps further down, which
            // hides them.
            if (entity.Type == EntityType.StateGroup)//StatesGroup like StartUP and Tray
            {
                return true;
            }

            // Exact UserGroup only, again compared as long values.
            if ((long)entity.Type == (long)EntityType.UserGroup)//UserGroup dummy for users
            {
                return true;
            }

            // Reached only by StateGroup subtypes, since the exact type has already returned
            // above.
            if (entity.IsEqualOrSubtypeOf(EntityType.StateGroup))
            {
                return false;//do not display any sub childrens for stategrouptype only
            }

            // MotionDetectionMechanism and its subtypes are shown when the requester has a parent
            // whose entity type is not exactly UserGroup. For a root requester, or one whose
            // parent is a UserGroup, this rule does not apply, and the entity is hidden unless a
            // later rule matches.
            if (requester.Parent != null && entity.IsEqualOrSubtypeOf(EntityType.MotionDetectionMechanism) && (long)requester.Parent.EntityModel.Type != (long)EntityType.UserGroup)// filter MotionDetectionMechanism only child for UserGroup as user
            {
                return true;
            }

            // From here on, each listed type and its subtypes is shown: counter filter nodes,
            // intrusion detection, reportable nodes, the trigger command kinds, map, layer and LP
            // groups and folders, and access control groups.
            if (entity.IsEqualOrSubtypeOf(EntityType.CounterFilterNode))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.IntrusionDetectionMechanism))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.ReportableNode))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.TriggerCommandGroup))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.TriggerCommand))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.RuleTriggerCommandGroup))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.MapGroup))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.LayerGroup))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.LPGroup))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.LPGroupFolder))
            {
                return true;
            }

            if (entity.IsEqualOrSubtypeOf(EntityType.AccessControlGroup))
            {
                return true;
            }

            // Default is hidden, so a new entity type appears in the rights tree only once a rule
            // above admits it.
            return false;
        }

        /// <summary>
        /// Sets every right to -1. Each real change runs the right's handler, which raises
        /// OnChangeCallback unless Loading, refreshes All, and pushes -1 to descendants holding 0
        /// or -1. Descendants with a positive value keep it; rights already at -1 trigger nothing.
        /// </summary>
        public void ResetRightsAttributes()
        {
            CameraLive = -1;
            CameraRecorded = -1;
            CameraRecordedDelete = -1;
            CameraWriteProtection = -1;
            // Clearing CameraPTZ also clears CameraPresetCreate through OnCameraPTZChange, so the
            // later CameraPresetCreate line makes no change.
            CameraPTZ = -1;
            CameraPTZPriority = -1;
            CameraPreset = -1;
            CameraPresetCreate = -1;
            CameraExportSolneDor = -1;
            CameraExportAVI = -1;
            PrivacyZones = -1;
            MpegAudio = -1;
            ReferenceImageCreate = -1;
            IntrusionDetection = -1;
            MapUse = -1;
            LayerUse = -1;
            ButtonUse = -1;
            ReportMode = -1;
            ReportModeTemplates = -1;
            CountingDataInterpretation = -1;
            LPGroupUse = -1;
            LPGroupChange = -1;
            AccessControl = -1;
            AccessControlUseDataEditor = -1;
            AccessControlTriggerCommands = -1;
        }

        /// <summary>
        /// True when every editable right is checked; rights that cannot be edited here count as
        /// satisfied, so with no editable right at all the result is true. Example: only CameraLive
        /// and MapUse editable, CameraLive checked and MapUse not, gives false; checking MapUse
        /// makes it true.
        /// </summary>
        public bool IsAllChecked
        {
            get
            {

                return
                    (CameraLiveChecked || !CameraLiveEnabled) &&
                    (CameraRecordedChecked || !CameraRecordedEnabled) &&
                    (CameraRecordedDeleteChecked || !CameraRecordedDeleteEnabled) &&
                    (CameraWriteProtectionChecked || !CameraWriteProtectionEnabled) &&
                    (CameraPTZChecked || !CameraPTZEnabled) &&
                    (CameraPTZPriorityChecked || !CameraPTZPriorityEnabled) &&
                    (CameraPresetChecked || !CameraPresetEnabled) &&
                    (CameraPresetCreateChecked || !CameraPresetCreateEnabled) &&
                    (CameraExportSolneDorChecked || !CameraExportSolneDorEnabled) &&
                    (CameraExportAVIChecked || !CameraExportAVIEnabled) &&
                    (PrivacyZonesChecked || !PrivacyZonesEnabled) &&
                    (MpegAudioChecked || !MpegAudioEnabled) &&
                    (ReferenceImageCreateChecked || !ReferenceImageCreateEnabled) &&
                    (IntrusionDetectionChecked || !IntrusionDetectionEnabled) &&
                    (MapUseChecked || !MapUseEnabled) &&
                    (LayerUseChecked || !LayerUseEnabled) &&
                    (ButtonUseChecked || !ButtonUseEnabled) &&
                    (ReportModeChecked || !ReportModeEnabled) &&
                    (ReportModeTemplatesChecked || !ReportModeTemplatesEnabled) &&
                    (CountingDataInterpretationChecked || !CountingDataInterpretationEnabled) &&
                    (LPGroupUseChecked || !LPGroupUseEnabled) &&
                    (LPGroupChangeChecked || !LPGroupChangeEnabled) &&
                    (AccessControlChecked || !AccessControlEnabled) &&
                    (AccessControlUseDataEditorChecked || !AccessControlUseDataEditorEnabled) &&
                    (AccessControlTriggerCommandsChecked || !AccessControlTriggerCommandsEnabled);
            }
        }
    }
}

/*
 * Models one node of a user-rights tree as a WPF dependency object holding 25 rights, each a long
 * value with derived Checked, Enabled, Available and Color properties. A value of -1 means not
 * granted, 0 granted on this node, and a positive value shows as checked but locked. Each change
 * updates the derived properties, recomputes All and copies the value into direct children, whose
 * own callbacks carry it further down. DoUserOrAdminRightsCheck loads values through the shared
 * UserRightsTreeViewModel once availability has been fixed from cached RightsCheck queries. The
 * Lock field stops All and the single rights from re-triggering each other, and overrides place
 * entities in the tree and filter which are shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;

namespace SolneDor.ConfigurationUI.ViewModels.TreeViewModels
{
    /// <summary>
    /// Every node of one tree is made through CreateNewTreeNodeViewModel, so all nodes share the
    /// same UserRightsTreeViewModel, colour function and change callback. The casts of Parent and
    /// of sibling nodes to this type elsewhere in the class depend on every node being built that
    /// way.
    /// </summary>
    public class UserRightsTreeNodeViewModel : AbstractRightsTreeNodeViewModel
    {
        #region properties
        // --- CAMERA LIVE ---
        private static readonly Type ThisType = typeof(UserRightsTreeNodeViewModel);

        /// <summary>
        /// Stored value of the live-view right: -1 (the default) means not granted, 0 granted on
        /// this node, and a positive value is shown checked but locked, because Enabled needs a
        /// value &lt;= 0. WPF runs OnCameraLiveChange only when the value really changes, so
        /// writing the same value again has no side effects.
        /// </summary>
        public static readonly DependencyProperty CameraLiveProperty =
            DependencyProperty.Register("CameraLive", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraLiveChange()));

        /// <summary>
        /// Written by loading, reset, OnAllChange, parent propagation and the checkbox callback;
        /// every one of those writes goes through SetValue and therefore through OnCameraLiveChange
        /// when the value differs.
        /// </summary>
        public long CameraLive
        {
            get => (long)GetValue(CameraLiveProperty);
            set => SetValue(CameraLiveProperty, value);
        }

        /// <summary>
        /// Checkbox mirror of CameraLive, kept equal to CameraLive &gt;= 0 by OnCameraLiveChange. A
        /// toggle from the view runs OnCameraLiveCheckedChange, which writes the value back; the
        /// round trip stops because that second write leaves the value unchanged.
        /// </summary>
        public static readonly DependencyProperty CameraLiveCheckedProperty =
            DependencyProperty.Register("CameraLiveChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraLiveCheckedChange()));

        public bool CameraLiveChecked
        {
            get => (bool)GetValue(CameraLiveCheckedProperty);
            set => SetValue(CameraLiveCheckedProperty, value);
        }

        /// <summary>
        /// Whether the checkbox may be edited. It is recomputed on each value change from value
        /// &lt;= 0, availability and the current user holding RightType.CAMERALIVE, and narrowed
        /// further when a parent grants the right. It has no callback of its own; IsAllChecked and
        /// OnAllChange read it.
        /// </summary>
        public static readonly DependencyProperty CameraLiveEnabledProperty =
            DependencyProperty.Register("CameraLiveEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraLiveEnabled
        {
            get => (bool)GetValue(CameraLiveEnabledProperty);
            set => SetValue(CameraLiveEnabledProperty, value);
        }

        /// <summary>
        /// Whether this right applies to the node's entity at all, set once by
        /// SetAllMembersForAvailableRights. When false, Enabled comes out false after every value
        /// change and a parent pushing its value down skips this node.
        /// </summary>
        public static readonly DependencyProperty CameraLiveAvailableProperty =
            DependencyProperty.Register("CameraLiveAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraLiveAvailable
        {
            get => (bool)GetValue(CameraLiveAvailableProperty);
            set => SetValue(CameraLiveAvailableProperty, value);
        }

        /// <summary>
        /// Display colour, set from GroupIDToColor(CameraLive) on every value change, including -1
        /// and 0; it stays Black until the first change.
        /// </summary>
        public static readonly DependencyProperty CameraLiveColorProperty =
            DependencyProperty.Register("CameraLiveColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraLiveColor
        {
            get => (Color)GetValue(CameraLiveColorProperty);
            set => SetValue(CameraLiveColorProperty, value);
        }

        // --- CAMERA RECORDED ---
        public static readonly DependencyProperty CameraRecordedProperty =
            DependencyProperty.Register("CameraRecorded", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraRecordedChange()));

        /// <summary>
        /// Recorded-video right; behaves like CameraLive but its handler checks
        /// RightType.CAMERARECORDED for both this node's Enabled flag and, outside loading, which
        /// children receive the value.
        /// </summary>
        public long CameraRecorded
        {
            get => (long)GetValue(CameraRecordedProperty);
            set => SetValue(CameraRecordedProperty, value);
        }

        /// <summary>
        /// Checkbox mirror of CameraRecorded; its callback maps checked to 0 or keeps an existing
        /// positive value, and maps unchecked to -1.
        /// </summary>
        public static readonly DependencyProperty CameraRecordedCheckedProperty =
            DependencyProperty.Register("CameraRecordedChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraRecordedCheckedChange()));

        public bool CameraRecordedChecked
        {
            get => (bool)GetValue(CameraRecordedCheckedProperty);
            set => SetValue(CameraRecordedCheckedProperty, value);
        }

        /// <summary>
        /// Defaults to true, as does the matching Available flag, so a node that has not yet run
        /// SetAllMembersForAvailableRights reports every right as editable.
        /// </summary>
        public static readonly DependencyProperty CameraRecordedEnabledProperty =
            DependencyProperty.Register("CameraRecordedEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraRecordedEnabled
        {
            get => (bool)GetValue(CameraRecordedEnabledProperty);
            set => SetValue(CameraRecordedEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraRecordedAvailableProperty =
            DependencyProperty.Register("CameraRecordedAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraRecordedAvailable
        {
            get => (bool)GetValue(CameraRecordedAvailableProperty);
            set => SetValue(CameraRecordedAvailableProperty, value);
        }

        /// <summary>
        /// Black by default like every colour property here; OnCameraRecordedChange replaces it
        /// with GroupIDToColor(CameraRecorded) on the first change.
        /// </summary>
        public static readonly DependencyProperty CameraRecordedColorProperty =
            DependencyProperty.Register("CameraRecordedColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraRecordedColor
        {
            get => (Color)GetValue(CameraRecordedColorProperty);
            set => SetValue(CameraRecordedColorProperty, value);
        }

        // --- CAMERA RECORDED DELETE ---
        public static readonly DependencyProperty CameraRecordedDeleteProperty =
            DependencyProperty.Register("CameraRecordedDelete", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraRecordedDeleteChange()));

        /// <summary>
        /// Right to delete recorded video, tied to RightType.CAMERARECORDED_DELETE. It is not
        /// coupled to CameraRecorded, so either can be granted without the other.
        /// </summary>
        public long CameraRecordedDelete
        {
            get => (long)GetValue(CameraRecordedDeleteProperty);
            set => SetValue(CameraRecordedDeleteProperty, value);
        }

        public static readonly DependencyProperty CameraRecordedDeleteCheckedProperty =
            DependencyProperty.Register("CameraRecordedDeleteChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraRecordedDeleteCheckedChange()));

        public bool CameraRecordedDeleteChecked
        {
            get => (bool)GetValue(CameraRecordedDeleteCheckedProperty);
            set => SetValue(CameraRecordedDeleteCheckedProperty, value);
        }

        public static readonly DependencyProperty CameraRecordedDeleteEnabledProperty =
            DependencyProperty.Register("CameraRecordedDeleteEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraRecordedDeleteEnabled
        {
            get => (bool)GetValue(CameraRecordedDeleteEnabledProperty);
            set => SetValue(CameraRecordedDeleteEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraRecordedDeleteAvailableProperty =
            DependencyProperty.Register("CameraRecordedDeleteAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool CameraRecordedDeleteAvailable
        {
            get => (bool)GetValue(CameraRecordedDeleteAvailableProperty);
            set => SetValue(CameraRecordedDeleteAvailableProperty, value);
        }

        public static readonly DependencyProperty CameraRecordedDeleteColorProperty =
            DependencyProperty.Register("CameraRecordedDeleteColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraRecordedDeleteColor
        {
            get => (Color)GetValue(CameraRecordedDeleteColorProperty);
            set => SetValue(CameraRecordedDeleteColorProperty, value);
        }

        // --- CAMERA WRITE PROTECTION ---
        public static readonly DependencyProperty CameraWriteProtectionProperty =
            DependencyProperty.Register("CameraWriteProtection", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraWriteProtectionChange()));

        /// <summary>
        /// Write-protection right, tied to RightType.CAMERA_WRITE_PROTECTION; starts at -1 like
        /// every right, so a fresh node is unchecked until loading or a user edit changes it.
        /// </summary>
        public long CameraWriteProtection
        {
            get => (long)GetValue(CameraWriteProtectionProperty);
            set => SetValue(CameraWriteProtectionProperty, value);
        }

        public static readonly DependencyProperty CameraWriteProtectionCheckedProperty =
            DependencyProperty.Register("CameraWriteProtectionChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraWriteProtectionCheckedChange()));

        public bool CameraWriteProtectionChecked
        {
            get => (bool)GetValue(CameraWriteProtectionCheckedProperty);
            set => SetValue(CameraWriteProtectionCheckedProperty, value);
        }

        public static readonly DependencyProperty CameraWriteProtectionEnabledProperty =
            DependencyProperty.Register("CameraWriteProtectionEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraWriteProtectionEnabled
        {
            get => (bool)GetValue(CameraWriteProtectionEnabledProperty);
            set => SetValue(CameraWriteProtectionEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraWriteProtectionAvailableProperty =
            DependencyProperty.Register("CameraWriteProtectionAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraWriteProtectionAvailable
        {
            get => (bool)GetValue(CameraWriteProtectionAvailableProperty);
            set => SetValue(CameraWriteProtectionAvailableProperty, value);
        }

        public static readonly DependencyProperty CameraWriteProtectionColorProperty =
            DependencyProperty.Register("CameraWriteProtectionColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));
        
        public Color CameraWriteProtectionColor
        {
            get => (Color)GetValue(CameraWriteProtectionColorProperty);
            set => SetValue(CameraWriteProtectionColorProperty, value);
        }

        // --- CAMERA PTZ ---
        public static readonly DependencyProperty CameraPTZProperty =
            DependencyProperty.Register("CameraPTZ", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPTZChange()));

        /// <summary>
        /// PTZ right, tied to RightType.CAMERA_PTZ. Unlike most rights it is coupled to
        /// CameraPresetCreate: clearing PTZ clears preset creation, and granting preset creation
        /// while PTZ is unset grants PTZ.
        /// </summary>
        public long CameraPTZ
        {
            get => (long)GetValue(CameraPTZProperty);
            set => SetValue(CameraPTZProperty, value);
        }

        public static readonly DependencyProperty CameraPTZCheckedProperty =
            DependencyProperty.Register("CameraPTZChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPTZCheckedChange()));

        public bool CameraPTZChecked
        {
            get => (bool)GetValue(CameraPTZCheckedProperty);
            set => SetValue(CameraPTZCheckedProperty, value);
        }

        public static readonly DependencyProperty CameraPTZEnabledProperty =
            DependencyProperty.Register("CameraPTZEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraPTZEnabled
        {
            get => (bool)GetValue(CameraPTZEnabledProperty);
            set => SetValue(CameraPTZEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraPTZAvailableProperty =
            DependencyProperty.Register("CameraPTZAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraPTZAvailable
        {
            get => (bool)GetValue(CameraPTZAvailableProperty);
            set => SetValue(CameraPTZAvailableProperty, value);
        }

        public static readonly DependencyProperty CameraPTZColorProperty =
            DependencyProperty.Register("CameraPTZColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraPTZColor
        {
            get => (Color)GetValue(CameraPTZColorProperty);
            set => SetValue(CameraPTZColorProperty, value);
        }

        // --- CAMERA PTZ PRIORITY ---
        public static readonly DependencyProperty CameraPTZPriorityProperty =
            DependencyProperty.Register("CameraPTZPriority", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPTZPriorityChange()));

        /// <summary>
        /// PTZ priority right, tied to RightType.CAMERA_PTZ_PRIORITY; it has no coupling to
        /// CameraPTZ in this class, so it can be granted while PTZ itself is not.
        /// </summary>
        public long CameraPTZPriority
        {
            get => (long)GetValue(CameraPTZPriorityProperty);
            set => SetValue(CameraPTZPriorityProperty, value);
        }

        public static readonly DependencyProperty CameraPTZPriorityCheckedProperty =
            DependencyProperty.Register("CameraPTZPriorityChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPTZPriorityCheckedChange()));

        public bool CameraPTZPriorityChecked
        {
            get => (bool)GetValue(CameraPTZPriorityCheckedProperty);
            set => SetValue(CameraPTZPriorityCheckedProperty, value);
        }

        public static readonly DependencyProperty CameraPTZPriorityEnabledProperty =
            DependencyProperty.Register("CameraPTZPriorityEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraPTZPriorityEnabled
        {
            get => (bool)GetValue(CameraPTZPriorityEnabledProperty);
            set => SetValue(CameraPTZPriorityEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraPTZPriorityAvailableProperty =
            DependencyProperty.Register("CameraPTZPriorityAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool CameraPTZPriorityAvailable
        {
            get => (bool)GetValue(CameraPTZPriorityAvailableProperty);
            set => SetValue(CameraPTZPriorityAvailableProperty, value);
        }

        public static readonly DependencyProperty CameraPTZPriorityColorProperty =
            DependencyProperty.Register("CameraPTZPriorityColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraPTZPriorityColor
        {
            get => (Color)GetValue(CameraPTZPriorityColorProperty);
            set => SetValue(CameraPTZPriorityColorProperty, value);
        }

        // --- CAMERA PRESET ---
        public static readonly DependencyProperty CameraPresetProperty =
            DependencyProperty.Register("CameraPreset", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPresetChange()));

        /// <summary>
        /// Preset right, tied to RightType.CAMERA_PRESET; independent of both CameraPresetCreate
        /// and CameraPTZ here.
        /// </summary>
        public long CameraPreset
        {
            get => (long)GetValue(CameraPresetProperty);
            set => SetValue(CameraPresetProperty, value);
        }

        public static readonly DependencyProperty CameraPresetCheckedProperty =
            DependencyProperty.Register("CameraPresetChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPresetCheckedChange()));

        public bool CameraPresetChecked
        {
            get => (bool)GetValue(CameraPresetCheckedProperty);
            set => SetValue(CameraPresetCheckedProperty, value);
        }

        public static readonly DependencyProperty CameraPresetEnabledProperty =
            DependencyProperty.Register("CameraPresetEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraPresetEnabled
        {
            get => (bool)GetValue(CameraPresetEnabledProperty);
            set => SetValue(CameraPresetEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraPresetAvailableProperty =
            DependencyProperty.Register("CameraPresetAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool CameraPresetAvailable
        {
            get => (bool)GetValue(CameraPresetAvailableProperty);
            set => SetValue(CameraPresetAvailableProperty, value);
        }

        public static readonly DependencyProperty CameraPresetColorProperty =
            DependencyProperty.Register("CameraPresetColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraPresetColor
        {
            get => (Color)GetValue(CameraPresetColorProperty);
            set => SetValue(CameraPresetColorProperty, value);
        }

        // --- CAMERA PRESET CREATE ---
        public static readonly DependencyProperty CameraPresetCreateProperty =
            DependencyProperty.Register("CameraPresetCreate", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPresetCreateChange()));

        /// <summary>
        /// Preset-creation right, tied to RightType.CAMERA_PRESET_CREATE.
        /// OnCameraPresetCreateChange copies a granted value into CameraPTZ when PTZ is unset, and
        /// OnCameraPTZChange writes -1 here whenever PTZ becomes negative.
        /// </summary>
        public long CameraPresetCreate
        {
            get => (long)GetValue(CameraPresetCreateProperty);
            set => SetValue(CameraPresetCreateProperty, value);
        }

        public static readonly DependencyProperty CameraPresetCreateCheckedProperty =
            DependencyProperty.Register("CameraPresetCreateChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraPresetCreateCheckedChange()));

        public bool CameraPresetCreateChecked
        {
            get => (bool)GetValue(CameraPresetCreateCheckedProperty);
            set => SetValue(CameraPresetCreateCheckedProperty, value);
        }

        public static readonly DependencyProperty CameraPresetCreateEnabledProperty =
            DependencyProperty.Register("CameraPresetCreateEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraPresetCreateEnabled
        {
            get => (bool)GetValue(CameraPresetCreateEnabledProperty);
            set => SetValue(CameraPresetCreateEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraPresetCreateAvailableProperty =
            DependencyProperty.Register("CameraPresetCreateAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraPresetCreateAvailable
        {
            get => (bool)GetValue(CameraPresetCreateAvailableProperty);
            set => SetValue(CameraPresetCreateAvailableProperty, value);
        }

        public static readonly DependencyProperty CameraPresetCreateColorProperty =
            DependencyProperty.Register("CameraPresetCreateColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraPresetCreateColor
        {
            get => (Color)GetValue(CameraPresetCreateColorProperty);
            set => SetValue(CameraPresetCreateColorProperty, value);
        }

        // --- CAMERA EXPORT SOLNEDOR ---
        public static readonly DependencyProperty CameraExportSolneDorProperty =
            DependencyProperty.Register("CameraExportSolneDor", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraExportSolneDorChange()));

        /// <summary>
        /// One of two export rights; its handler checks a different video-export RightType than
        /// CameraExportAVI, so a user can hold one export right without the other.
        /// </summary>
        public long CameraExportSolneDor
        {
            get => (long)GetValue(CameraExportSolneDorProperty);
            set => SetValue(CameraExportSolneDorProperty, value);
        }

        public static readonly DependencyProperty CameraExportSolneDorCheckedProperty =
            DependencyProperty.Register("CameraExportSolneDorChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraExportSolneDorCheckedChange()));

        public bool CameraExportSolneDorChecked
        {
            get => (bool)GetValue(CameraExportSolneDorCheckedProperty);
            set => SetValue(CameraExportSolneDorCheckedProperty, value);
        }

        public static readonly DependencyProperty CameraExportSolneDorEnabledProperty =
            DependencyProperty.Register("CameraExportSolneDorEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraExportSolneDorEnabled
        {
            get => (bool)GetValue(CameraExportSolneDorEnabledProperty);
            set => SetValue(CameraExportSolneDorEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraExportSolneDorAvailableProperty =
            DependencyProperty.Register("CameraExportSolneDorAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraExportSolneDorAvailable
        {
            get => (bool)GetValue(CameraExportSolneDorAvailableProperty);
            set => SetValue(CameraExportSolneDorAvailableProperty, value);
        }

        public static readonly DependencyProperty CameraExportSolneDorColorProperty =
            DependencyProperty.Register("CameraExportSolneDorColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraExportSolneDorColor
        {
            get => (Color)GetValue(CameraExportSolneDorColorProperty);
            set => SetValue(CameraExportSolneDorColorProperty, value);
        }

        // --- CAMERA EXPORT AVI ---
        public static readonly DependencyProperty CameraExportAVIProperty =
            DependencyProperty.Register("CameraExportAVI", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraExportAVIChange()));

        /// <summary>
        /// Export right tied to RightType.CAMERA_VIDEO_EXPORT; granting it does not change the
        /// other export right.
        /// </summary>
        public long CameraExportAVI
        {
            get => (long)GetValue(CameraExportAVIProperty);
            set => SetValue(CameraExportAVIProperty, value);
        }

        public static readonly DependencyProperty CameraExportAVICheckedProperty =
            DependencyProperty.Register("CameraExportAVIChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCameraExportAVICheckedChange()));

        public bool CameraExportAVIChecked
        {
            get => (bool)GetValue(CameraExportAVICheckedProperty);
            set => SetValue(CameraExportAVICheckedProperty, value);
        }

        public static readonly DependencyProperty CameraExportAVIEnabledProperty =
            DependencyProperty.Register("CameraExportAVIEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraExportAVIEnabled
        {
            get => (bool)GetValue(CameraExportAVIEnabledProperty);
            set => SetValue(CameraExportAVIEnabledProperty, value);
        }

        public static readonly DependencyProperty CameraExportAVIAvailableProperty =
            DependencyProperty.Register("CameraExportAVIAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CameraExportAVIAvailable
        {
            get => (bool)GetValue(CameraExportAVIAvailableProperty);
            set => SetValue(CameraExportAVIAvailableProperty, value);
        }

        public static readonly DependencyProperty CameraExportAVIColorProperty =
            DependencyProperty.Register("CameraExportAVIColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CameraExportAVIColor
        {
            get => (Color)GetValue(CameraExportAVIColorProperty);
            set => SetValue(CameraExportAVIColorProperty, value);
        }

        // --- PRIVACY ZONES ---
        public static readonly DependencyProperty PrivacyZonesProperty =
            DependencyProperty.Register("PrivacyZones", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnPrivacyZonesChange()));

        /// <summary>
        /// Privacy-zone right, tied to RightType.PRIVACYZONE_USE; like every right, its Enabled
        /// flag also decides whether OnAllChange may overwrite it.
        /// </summary>
        public long PrivacyZones
        {
            get => (long)GetValue(PrivacyZonesProperty);
            set => SetValue(PrivacyZonesProperty, value);
        }

        public static readonly DependencyProperty PrivacyZonesCheckedProperty =
            DependencyProperty.Register("PrivacyZonesChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnPrivacyZonesCheckedChange()));

        public bool PrivacyZonesChecked
        {
            get => (bool)GetValue(PrivacyZonesCheckedProperty);
            set => SetValue(PrivacyZonesCheckedProperty, value);
        }

        public static readonly DependencyProperty PrivacyZonesEnabledProperty =
            DependencyProperty.Register("PrivacyZonesEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool PrivacyZonesEnabled
        {
            get => (bool)GetValue(PrivacyZonesEnabledProperty);
            set => SetValue(PrivacyZonesEnabledProperty, value);
        }

        public static readonly DependencyProperty PrivacyZonesAvailableProperty =
            DependencyProperty.Register("PrivacyZonesAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool PrivacyZonesAvailable
        {
            get => (bool)GetValue(PrivacyZonesAvailableProperty);
            set => SetValue(PrivacyZonesAvailableProperty, value);
        }

        public static readonly DependencyProperty PrivacyZonesColorProperty =
            DependencyProperty.Register("PrivacyZonesColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color PrivacyZonesColor
        {
            get => (Color)GetValue(PrivacyZonesColorProperty);
            set => SetValue(PrivacyZonesColorProperty, value);
        }

        // --- MPEG-AUDIO ---
        public static readonly DependencyProperty MpegAudioProperty =
            DependencyProperty.Register("MpegAudio", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnMpegAudioChange()));

        /// <summary>
        /// Audio right, tied to RightType.CAMERA_MPEGAUDIO, handled by the same value and checkbox
        /// callback pair as the other rights.
        /// </summary>
        public long MpegAudio
        {
            get => (long)GetValue(MpegAudioProperty);
            set => SetValue(MpegAudioProperty, value);
        }

        public static readonly DependencyProperty MpegAudioCheckedProperty =
            DependencyProperty.Register("MpegAudioChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnMpegAudioCheckedChange()));

        public bool MpegAudioChecked
        {
            get => (bool)GetValue(MpegAudioCheckedProperty);
            set => SetValue(MpegAudioCheckedProperty, value);
        }

        public static readonly DependencyProperty MpegAudioEnabledProperty =
            DependencyProperty.Register("MpegAudioEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool MpegAudioEnabled
        {
            get => (bool)GetValue(MpegAudioEnabledProperty);
            set => SetValue(MpegAudioEnabledProperty, value);
        }

        public static readonly DependencyProperty MpegAudioAvailableProperty =
            DependencyProperty.Register("MpegAudioAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool MpegAudioAvailable
        {
            get => (bool)GetValue(MpegAudioAvailableProperty);
            set => SetValue(MpegAudioAvailableProperty, value);
        }

        public static readonly DependencyProperty MpegAudioColorProperty =
            DependencyProperty.Register("MpegAudioColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));
        
        public Color MpegAudioColor
        {
            get => (Color)GetValue(MpegAudioColorProperty);
            set => SetValue(MpegAudioColorProperty, value);
        }

        // --- REFERENCE IMAGE CREATE ---
        public static readonly DependencyProperty ReferenceImageCreateProperty =
            DependencyProperty.Register("ReferenceImageCreate", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnReferenceImageCreateChange()));

        /// <summary>
        /// Reference-image creation right, tied to RightType.REFERENCE_IMAGE_CREATE.
        /// </summary>
        public long ReferenceImageCreate
        {
            get => (long)GetValue(ReferenceImageCreateProperty);
            set => SetValue(ReferenceImageCreateProperty, value);
        }

        public static readonly DependencyProperty ReferenceImageCreateCheckedProperty =
            DependencyProperty.Register("ReferenceImageCreateChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnReferenceImageCreateCheckedChange()));

        public bool ReferenceImageCreateChecked
        {
            get => (bool)GetValue(ReferenceImageCreateCheckedProperty);
            set => SetValue(ReferenceImageCreateCheckedProperty, value);
        }

        public static readonly DependencyProperty ReferenceImageCreateEnabledProperty =
            DependencyProperty.Register("ReferenceImageCreateEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool ReferenceImageCreateEnabled
        {
            get => (bool)GetValue(ReferenceImageCreateEnabledProperty);
            set => SetValue(ReferenceImageCreateEnabledProperty, value);
        }

        public static readonly DependencyProperty ReferenceImageCreateAvailableProperty =
            DependencyProperty.Register("ReferenceImageCreateAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool ReferenceImageCreateAvailable
        {
            get => (bool)GetValue(ReferenceImageCreateAvailableProperty);
            set => SetValue(ReferenceImageCreateAvailableProperty, value);
        }

        public static readonly DependencyProperty ReferenceImageCreateColorProperty =
            DependencyProperty.Register("ReferenceImageCreateColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color ReferenceImageCreateColor
        {
            get => (Color)GetValue(ReferenceImageCreateColorProperty);
            set => SetValue(ReferenceImageCreateColorProperty, value);
        }

        // --- EVENT INTERFACE ---
        public static readonly DependencyProperty EventInterfaceProperty =
            DependencyProperty.Register("EventInterface", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnEventInterfaceChanged()));

        /// <summary>
        /// Event-interface right, tied to RightType.EVENT_INTERFACE. Setting
        /// EventInterfaceCommandsChecked to true through its wrapper also checks this right, which
        /// in turn sets this value to 0 when it was -1.
        /// </summary>
        public long EventInterface
        {
            get => (long)GetValue(EventInterfaceProperty);
            set => SetValue(EventInterfaceProperty, value);
        }

        public static readonly DependencyProperty EventInterfaceCheckedProperty =
            DependencyProperty.Register("EventInterfaceChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnEventInterfaceCheckedChanged()));

        public bool EventInterfaceChecked
        {
            get => (bool)GetValue(EventInterfaceCheckedProperty);
            set => SetValue(EventInterfaceCheckedProperty, value);
        }

        public static readonly DependencyProperty EventInterfaceEnabledProperty =
            DependencyProperty.Register("EventInterfaceEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool EventInterfaceEnabled
        {
            get => (bool)GetValue(EventInterfaceEnabledProperty);
            set => SetValue(EventInterfaceEnabledProperty, value);
        }

        public static readonly DependencyProperty EventInterfaceAvailableProperty =
            DependencyProperty.Register("EventInterfaceAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool EventInterfaceAvailable
        {
            get => (bool)GetValue(EventInterfaceAvailableProperty);
            set => SetValue(EventInterfaceAvailableProperty, value);
        }

        public static readonly DependencyProperty EventInterfaceColorProperty =
            DependencyProperty.Register("EventInterfaceColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color EventInterfaceColor
        {
            get => (Color)GetValue(EventInterfaceColorProperty);
            set => SetValue(EventInterfaceColorProperty, value);
        }

        // --- ACCESS CONTROL USE DATA EDITOR ---
        public static readonly DependencyProperty AccessControlUseDataEditorProperty =
            DependencyProperty.Register("AccessControlUseDataEditor", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnAccessControlUseDataEditorChanged()));

        /// <summary>
        /// Right for the access-control data editor, tied to
        /// RightType.ACCESS_CONTROL_USE_DATA_EDITOR.
        /// </summary>
        public long AccessControlUseDataEditor
        {
            get => (long)GetValue(AccessControlUseDataEditorProperty);
            set => SetValue(AccessControlUseDataEditorProperty, value);
        }

        public static readonly DependencyProperty AccessControlUseDataEditorCheckedProperty =
            DependencyProperty.Register("AccessControlUseDataEditorChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnAccessControlUseDataEditorCheckedChanged()));

        public bool AccessControlUseDataEditorChecked
        {
            get => (bool)GetValue(AccessControlUseDataEditorCheckedProperty);
            set => SetValue(AccessControlUseDataEditorCheckedProperty, value);
        }

        public static readonly DependencyProperty AccessControlUseDataEditorEnabledProperty =
            DependencyProperty.Register("AccessControlUseDataEditorEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool AccessControlUseDataEditorEnabled
        {
            get => (bool)GetValue(AccessControlUseDataEditorEnabledProperty);
            set => SetValue(AccessControlUseDataEditorEnabledProperty, value);
        }

        public static readonly DependencyProperty AccessControlUseDataEditorAvailableProperty =
            DependencyProperty.Register("AccessControlUseDataEditorAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool AccessControlUseDataEditorAvailable
        {
            get => (bool)GetValue(AccessControlUseDataEditorAvailableProperty);
            set => SetValue(AccessControlUseDataEditorAvailableProperty, value);
        }

        public static readonly DependencyProperty AccessControlUseDataEditorColorProperty =
            DependencyProperty.Register("AccessControlUseDataEditorColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color AccessControlUseDataEditorColor
        {
            get => (Color)GetValue(AccessControlUseDataEditorColorProperty);
            set => SetValue(AccessControlUseDataEditorColorProperty, value);
        }

        // --- EVENT INTERFACE COMMANDS ---
        public static readonly DependencyProperty EventInterfaceCommandsProperty =
            DependencyProperty.Register("EventInterfaceCommands", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnEventInterfaceCommandsChanged()));

        /// <summary>
        /// Event-interface command right, tied to RightType.EVENT_INTERFACE_COMMANDS; unlike the
        /// other rights its Checked wrapper also checks EventInterface.
        /// </summary>
        public long EventInterfaceCommands
        {
            get => (long)GetValue(EventInterfaceCommandsProperty);
            set => SetValue(EventInterfaceCommandsProperty, value);
        }

        public static readonly DependencyProperty EventInterfaceCommandsCheckedProperty =
            DependencyProperty.Register("EventInterfaceCommandsChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnEventInterfaceCommandsCheckedChanged()));

        public bool EventInterfaceCommandsChecked
        {
            get => (bool)GetValue(EventInterfaceCommandsCheckedProperty);
            // The link to EventInterfaceChecked lives only in this wrapper, not in the registered
            // callback, so writes made straight through SetValue skip it.
            // OnEventInterfaceCommandsChanged assigns through the wrapper, so any commands value
            // >= 0, whether set here or pushed from a parent, checks EventInterface as well.
            set
            {
                SetValue(EventInterfaceCommandsCheckedProperty, value);
                // Only a true value is passed on; unchecking commands leaves EventInterface as it
                // is. Example: EventInterface -1, commands checked, then EventInterfaceChecked
                // becomes true and OnEventInterfaceCheckedChanged stores 0 in EventInterface.
                if (value)
                {
                    EventInterfaceChecked = true;
                }
            }
        }

        public static readonly DependencyProperty EventInterfaceCommandsEnabledProperty =
            DependencyProperty.Register("EventInterfaceCommandsEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool EventInterfaceCommandsEnabled
        {
            get => (bool)GetValue(EventInterfaceCommandsEnabledProperty);
            set => SetValue(EventInterfaceCommandsEnabledProperty, value);
        }

        public static readonly DependencyProperty EventInterfaceCommandsAvailableProperty =
            DependencyProperty.Register("EventInterfaceCommandsAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool EventInterfaceCommandsAvailable
        {
            get => (bool)GetValue(EventInterfaceCommandsAvailableProperty);
            set => SetValue(EventInterfaceCommandsAvailableProperty, value);
        }

        public static readonly DependencyProperty EventInterfaceCommandsColorProperty =
            DependencyProperty.Register("EventInterfaceCommandsColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color EventInterfaceCommandsColor
        {
            get => (Color)GetValue(EventInterfaceCommandsColorProperty);
            set => SetValue(EventInterfaceCommandsColorProperty, value);
        }

        // --- INTRUSION DETECTION ---
        public static readonly DependencyProperty IntrusionDetectionProperty =
            DependencyProperty.Register("IntrusionDetection", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnIntrusionDetectionChange()));

        /// <summary>
        /// Intrusion-detection right, tied to RightType.INTRUSIONDETECTION.
        /// </summary>
        public long IntrusionDetection
        {
            get => (long)GetValue(IntrusionDetectionProperty);
            set => SetValue(IntrusionDetectionProperty, value);
        }

        public static readonly DependencyProperty IntrusionDetectionCheckedProperty =
            DependencyProperty.Register("IntrusionDetectionChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnIntrusionDetectionCheckedChange()));

        public bool IntrusionDetectionChecked
        {
            get => (bool)GetValue(IntrusionDetectionCheckedProperty);
            set => SetValue(IntrusionDetectionCheckedProperty, value);
        }

        public static readonly DependencyProperty IntrusionDetectionEnabledProperty =
            DependencyProperty.Register("IntrusionDetectionEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool IntrusionDetectionEnabled
        {
            get => (bool)GetValue(IntrusionDetectionEnabledProperty);
            set => SetValue(IntrusionDetectionEnabledProperty, value);
        }

        public static readonly DependencyProperty IntrusionDetectionAvailableProperty =
            DependencyProperty.Register("IntrusionDetectionAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool IntrusionDetectionAvailable
        {
            get => (bool)GetValue(IntrusionDetectionAvailableProperty);
            set => SetValue(IntrusionDetectionAvailableProperty, value);
        }

        public static readonly DependencyProperty IntrusionDetectionColorProperty =
            DependencyProperty.Register("IntrusionDetectionColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color IntrusionDetectionColor
        {
            get => (Color)GetValue(IntrusionDetectionColorProperty);
            set => SetValue(IntrusionDetectionColorProperty, value);
        }

        // --- MAP USE ---
        public static readonly DependencyProperty MapUseProperty =
            DependencyProperty.Register("MapUse", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnMapUseChange()));

        /// <summary>
        /// Map right, tied to RightType.MAP.
        /// </summary>
        public long MapUse
        {
            get => (long)GetValue(MapUseProperty);
            set => SetValue(MapUseProperty, value);
        }

        public static readonly DependencyProperty MapUseCheckedProperty =
            DependencyProperty.Register("MapUseChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnMapUseCheckedChange()));

        public bool MapUseChecked
        {
            get => (bool)GetValue(MapUseCheckedProperty);
            set => SetValue(MapUseCheckedProperty, value);
        }

        public static readonly DependencyProperty MapUseEnabledProperty =
            DependencyProperty.Register("MapUseEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool MapUseEnabled
        {
            get => (bool)GetValue(MapUseEnabledProperty);
            set => SetValue(MapUseEnabledProperty, value);
        }

        public static readonly DependencyProperty MapUseAvailableProperty =
            DependencyProperty.Register("MapUseAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool MapUseAvailable
        {
            get => (bool)GetValue(MapUseAvailableProperty);
            set => SetValue(MapUseAvailableProperty, value);
        }

        public static readonly DependencyProperty MapUseColorProperty =
            DependencyProperty.Register("MapUseColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color MapUseColor
        {
            get => (Color)GetValue(MapUseColorProperty);
            set => SetValue(MapUseColorProperty, value);
        }

        // --- LAYER USE ---
        public static readonly DependencyProperty LayerUseProperty =
            DependencyProperty.Register("LayerUse", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnLayerUseChange()));

        /// <summary>
        /// Layer right, tied to RightType.LAYER; it is not coupled to MapUse in this class.
        /// </summary>
        public long LayerUse
        {
            get => (long)GetValue(LayerUseProperty);
            set => SetValue(LayerUseProperty, value);
        }

        public static readonly DependencyProperty LayerUseCheckedProperty =
            DependencyProperty.Register("LayerUseChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnLayerUseCheckedChange()));

        public bool LayerUseChecked
        {
            get => (bool)GetValue(LayerUseCheckedProperty);
            set => SetValue(LayerUseCheckedProperty, value);
        }

        public static readonly DependencyProperty LayerUseEnabledProperty =
            DependencyProperty.Register("LayerUseEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool LayerUseEnabled
        {
            get => (bool)GetValue(LayerUseEnabledProperty);
            set => SetValue(LayerUseEnabledProperty, value);
        }

        public static readonly DependencyProperty LayerUseAvailableProperty =
            DependencyProperty.Register("LayerUseAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool LayerUseAvailable
        {
            get => (bool)GetValue(LayerUseAvailableProperty);
            set => SetValue(LayerUseAvailableProperty, value);
        }

        public static readonly DependencyProperty LayerUseColorProperty =
            DependencyProperty.Register("LayerUseColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color LayerUseColor
        {
            get => (Color)GetValue(LayerUseColorProperty);
            set => SetValue(LayerUseColorProperty, value);
        }

        // --- BUTTON USE ---
        public static readonly DependencyProperty ButtonUseProperty =
            DependencyProperty.Register("ButtonUse", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnButtonUseChange()));

        /// <summary>
        /// Button right, tied to RightType.BUTTON.
        /// </summary>
        public long ButtonUse
        {
            get => (long)GetValue(ButtonUseProperty);
            set => SetValue(ButtonUseProperty, value);
        }

        public static readonly DependencyProperty ButtonUseCheckedProperty =
            DependencyProperty.Register("ButtonUseChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnButtonUseCheckedChange()));

        public bool ButtonUseChecked
        {
            get => (bool)GetValue(ButtonUseCheckedProperty);
            set => SetValue(ButtonUseCheckedProperty, value);
        }

        public static readonly DependencyProperty ButtonUseEnabledProperty =
            DependencyProperty.Register("ButtonUseEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool ButtonUseEnabled
        {
            get => (bool)GetValue(ButtonUseEnabledProperty);
            set => SetValue(ButtonUseEnabledProperty, value);
        }

        public static readonly DependencyProperty ButtonUseAvailableProperty =
            DependencyProperty.Register("ButtonUseAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool ButtonUseAvailable
        {
            get => (bool)GetValue(ButtonUseAvailableProperty);
            set => SetValue(ButtonUseAvailableProperty, value);
        }

        public static readonly DependencyProperty ButtonUseColorProperty =
            DependencyProperty.Register("ButtonUseColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color ButtonUseColor
        {
            get => (Color)GetValue(ButtonUseColorProperty);
            set => SetValue(ButtonUseColorProperty, value);
        }

        // --- REPORT MODE ---
        public static readonly DependencyProperty ReportModeProperty =
            DependencyProperty.Register("ReportMode", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnReportModeChange()));

        /// <summary>
        /// Report-mode right, tied to RightType.REPORTMODE; not coupled to ReportModeTemplates.
        /// </summary>
        public long ReportMode
        {
            get => (long)GetValue(ReportModeProperty);
            set => SetValue(ReportModeProperty, value);
        }

        public static readonly DependencyProperty ReportModeCheckedProperty =
            DependencyProperty.Register("ReportModeChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnReportModeCheckedChange()));

        public bool ReportModeChecked
        {
            get => (bool)GetValue(ReportModeCheckedProperty);
            set => SetValue(ReportModeCheckedProperty, value);
        }

        public static readonly DependencyProperty ReportModeEnabledProperty =
            DependencyProperty.Register("ReportModeEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool ReportModeEnabled
        {
            get => (bool)GetValue(ReportModeEnabledProperty);
            set => SetValue(ReportModeEnabledProperty, value);
        }

        public static readonly DependencyProperty ReportModeAvailableProperty =
            DependencyProperty.Register("ReportModeAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool ReportModeAvailable
        {
            get => (bool)GetValue(ReportModeAvailableProperty);
            set => SetValue(ReportModeAvailableProperty, value);
        }

        public static readonly DependencyProperty ReportModeColorProperty =
            DependencyProperty.Register("ReportModeColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color ReportModeColor
        {
            get => (Color)GetValue(ReportModeColorProperty);
            set => SetValue(ReportModeColorProperty, value);
        }

        // --- REPORT MODE TEMPLATES ---
        public static readonly DependencyProperty ReportModeTemplatesProperty =
            DependencyProperty.Register("ReportModeTemplates", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnReportModeTemplatesChange()));

        /// <summary>
        /// Report template right, tied to RightType.REPORTMODE_TEMPLATES; it can be granted whether
        /// or not ReportMode is.
        /// </summary>
        public long ReportModeTemplates
        {
            get => (long)GetValue(ReportModeTemplatesProperty);
            set => SetValue(ReportModeTemplatesProperty, value);
        }

        public static readonly DependencyProperty ReportModeTemplatesCheckedProperty =
            DependencyProperty.Register("ReportModeTemplatesChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnReportModeTemplatesCheckedChange()));

        public bool ReportModeTemplatesChecked
        {
            get => (bool)GetValue(ReportModeTemplatesCheckedProperty);
            set => SetValue(ReportModeTemplatesCheckedProperty, value);
        }

        public static readonly DependencyProperty ReportModeTemplatesEnabledProperty =
            DependencyProperty.Register("ReportModeTemplatesEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool ReportModeTemplatesEnabled
        {
            get => (bool)GetValue(ReportModeTemplatesEnabledProperty);
            set => SetValue(ReportModeTemplatesEnabledProperty, value);
        }

        public static readonly DependencyProperty ReportModeTemplatesAvailableProperty =
            DependencyProperty.Register("ReportModeTemplatesAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool ReportModeTemplatesAvailable
        {
            get => (bool)GetValue(ReportModeTemplatesAvailableProperty);
            set => SetValue(ReportModeTemplatesAvailableProperty, value);
        }

        public static readonly DependencyProperty ReportModeTemplatesColorProperty =
            DependencyProperty.Register("ReportModeTemplatesColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color ReportModeTemplatesColor
        {
            get => (Color)GetValue(ReportModeTemplatesColorProperty);
            set => SetValue(ReportModeTemplatesColorProperty, value);
        }

        // --- COUNTING DATA INTERPRETATION ---
        public static readonly DependencyProperty CountingDataInterpretationProperty =
            DependencyProperty.Register("CountingDataInterpretation", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCountingDataInterpretationChange()));

        /// <summary>
        /// Counting-data right, tied to RightType.COUNTINGDATA_INTERPRETATION.
        /// </summary>
        public long CountingDataInterpretation
        {
            get => (long)GetValue(CountingDataInterpretationProperty);
            set => SetValue(CountingDataInterpretationProperty, value);
        }

        public static readonly DependencyProperty CountingDataInterpretationCheckedProperty =
            DependencyProperty.Register("CountingDataInterpretationChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnCountingDataInterpretationCheckedChange()));

        public bool CountingDataInterpretationChecked
        {
            get => (bool)GetValue(CountingDataInterpretationCheckedProperty);
            set => SetValue(CountingDataInterpretationCheckedProperty, value);
        }

        public static readonly DependencyProperty CountingDataInterpretationEnabledProperty =
            DependencyProperty.Register("CountingDataInterpretationEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CountingDataInterpretationEnabled
        {
            get => (bool)GetValue(CountingDataInterpretationEnabledProperty);
            set => SetValue(CountingDataInterpretationEnabledProperty, value);
        }

        public static readonly DependencyProperty CountingDataInterpretationAvailableProperty =
            DependencyProperty.Register("CountingDataInterpretationAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool CountingDataInterpretationAvailable
        {
            get => (bool)GetValue(CountingDataInterpretationAvailableProperty);
            set => SetValue(CountingDataInterpretationAvailableProperty, value);
        }

        public static readonly DependencyProperty CountingDataInterpretationColorProperty =
            DependencyProperty.Register("CountingDataInterpretationColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color CountingDataInterpretationColor
        {
            get => (Color)GetValue(CountingDataInterpretationColorProperty);
            set => SetValue(CountingDataInterpretationColorProperty, value);
        }

        // --- LP GROUP USE ---
        public static readonly DependencyProperty LPGroupUseProperty =
            DependencyProperty.Register("LPGroupUse", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnLPGroupUseChange()));
        
        /// <summary>
        /// Group-use right whose availability, Enabled and propagation checks all use
        /// RightType.LICENSEPLATE_CHANGE.
        /// </summary>
        public long LPGroupUse
        {
            get => (long)GetValue(LPGroupUseProperty);
            set => SetValue(LPGroupUseProperty, value);
        }

        public static readonly DependencyProperty LPGroupUseCheckedProperty =
            DependencyProperty.Register("LPGroupUseChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnLPGroupUseCheckedChange()));

        public bool LPGroupUseChecked
        {
            get => (bool)GetValue(LPGroupUseCheckedProperty);
            set => SetValue(LPGroupUseCheckedProperty, value);
        }

        public static readonly DependencyProperty LPGroupUseEnabledProperty =
            DependencyProperty.Register("LPGroupUseEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool LPGroupUseEnabled
        {
            get => (bool)GetValue(LPGroupUseEnabledProperty);
            set => SetValue(LPGroupUseEnabledProperty, value);
        }

        public static readonly DependencyProperty LPGroupUseAvailableProperty =
            DependencyProperty.Register("LPGroupUseAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));
        
        public bool LPGroupUseAvailable
        {
            get => (bool)GetValue(LPGroupUseAvailableProperty);
            set => SetValue(LPGroupUseAvailableProperty, value);
        }

        public static readonly DependencyProperty LPGroupUseColorProperty =
            DependencyProperty.Register("LPGroupUseColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));

        public Color LPGroupUseColor
        {
            get => (Color)GetValue(LPGroupUseColorProperty);
            set => SetValue(LPGroupUseColorProperty, value);
        }

        // --- LP GROUP CHANGE ---
        public static readonly DependencyProperty LPGroupChangeProperty =
            DependencyProperty.Register("LPGroupChange", typeof(long),
            ThisType, new UIPropertyMetadata((long)-1,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnLPGroupChangeChange()));

        /// <summary>
        /// Group-change right whose checks use RightType.LICENSEPLATE_TAG; its handler
        /// OnLPGroupChangeChange follows the shared pattern.
        /// </summary>
        public long LPGroupChange
        {
            get => (long)GetValue(LPGroupChangeProperty);
            set => SetValue(LPGroupChangeProperty, value);
        }

        public static readonly DependencyProperty LPGroupChangeCheckedProperty =
            DependencyProperty.Register("LPGroupChangeChecked", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)false,
            (s, e) => ((UserRightsTreeNodeViewModel)s).OnLPGroupChangeCheckedChange()));

        public bool LPGroupChangeChecked
        {
            get => (bool)GetValue(LPGroupChangeCheckedProperty);
            set => SetValue(LPGroupChangeCheckedProperty, value);
        }

        public static readonly DependencyProperty LPGroupChangeEnabledProperty =
            DependencyProperty.Register("LPGroupChangeEnabled", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool LPGroupChangeEnabled
        {
            get => (bool)GetValue(LPGroupChangeEnabledProperty);
            set => SetValue(LPGroupChangeEnabledProperty, value);
        }

        public static readonly DependencyProperty LPGroupChangeAvailableProperty =
            DependencyProperty.Register("LPGroupChangeAvailable", typeof(bool),
            ThisType, new UIPropertyMetadata((bool)true));

        public bool LPGroupChangeAvailable
        {
            get => (bool)GetValue(LPGroupChangeAvailableProperty);
            set => SetValue(LPGroupChangeAvailableProperty, value);
        }

        public static readonly DependencyProperty LPGroupChangeColorProperty =
            DependencyProperty.Register("LPGroupChangeColor", typeof(Color),
            ThisType, new UIPropertyMetadata(global::System.Drawing.Color.Black));
            
        public Color LPGroupChangeColor
        {
            get => (Color)GetValue(LPGroupChangeColorProperty);
            set => SetValue(LPGroupChangeColorProperty, value);
        }

        #endregion

        #region attributes

        /// <summary>
        /// Shared tree model that loads stored right attributes in the CheckNode methods and is
        /// handed to every child; Dispose sets it to null, so loading must not run afterwards.
        /// </summary>
        private UserRightsTreeViewModel _rootList;
        /// <summary>
        /// Guard so SetAllMembersForAvailableRights does its work once per node; later
        /// DoUserOrAdminRightsCheck calls go straight to loading values.
        /// </summary>
        private bool _allMembersAlreadySet;

        #endregion

        #region events

        /// <summary>
        /// Runs after CameraLive changes and is the template for every other value handler in this
        /// class: notify, refresh the derived properties, refresh All, then push the value into
        /// child nodes.
        /// </summary>
        private void OnCameraLiveChange()
        {
            // The change callback fires before any derived property is updated, so it still sees
            // the old Checked, Enabled and Color. It is suppressed while Loading, so loading a
            // node does not report edits.
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            // Writing Checked runs OnCameraLiveCheckedChange, which writes back the same value and
            // so stops. Example: CameraLive 4 gives Checked true, then tmp 4, and CameraLive stays
            // 4 with no further callback.
            CameraLiveChecked = CameraLive >= 0;
            // A positive value, a right not available on this entity, or a current user without
            // RightType.CAMERALIVE each lock the checkbox. Example: value 0 with the other two
            // true leaves it editable; value 3 locks it.
            CameraLiveEnabled = CameraLive <= 0 && CameraLiveAvailable && CurrentUserHasRight(RightType.CAMERALIVE);
            CameraLiveColor = GroupIDToColor(CameraLive);
            // Inside OnAllChange the Lock is RightsAttribute, so the 25 writes made there skip
            // this step and All keeps the value the user chose.
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                // AllAttribute makes OnAllChange return at once, so writing All here does not push
                // values back into every right.
                Lock = RightsUpdateLock.AllAttribute;
                // All becomes true only when each right is checked or not editable, as
                // IsAllChecked defines it.
                All = IsAllChecked;
                // Lock returns to None so the next user change of All is handled by OnAllChange
                // again.
                Lock = RightsUpdateLock.None;
            }
            // Children are left untouched until NodesInitialized() reports true, so changes made
            // earlier stay on this node only.
            if (!NodesInitialized()) return;
            // The lambda captures this node, so CameraLive and Loading inside it are the parent's
            // values, not the child's.
            Action<UserRightsTreeNodeViewModel> rightCheck = 
                node =>
                {
                    // A child holding a positive value, or one where the right is unavailable,
                    // keeps its own value. Example: this node set to -1 leaves a child at 5 at 5.
                    if (node.CameraLive > 0 || !node.CameraLiveAvailable) return;
                    // Outside loading, children where the current user lacks the right are
                    // skipped; during loading every available child without a positive value takes
                    // the value.
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERALIVE)) return;
                    // Assigning the child runs its own OnCameraLiveChange, which recomputes its
                    // Enabled and then pushes to its own children, so the value travels down the
                    // whole subtree.
                    node.CameraLive = CameraLive;
                    // Applied after the child's callback, so a parent value >= 0 locks the child.
                    // Example: parent 0, child goes -1 to 0, its callback sets Enabled true, then
                    // this line sets it false; parent back to -1 re-enables it through the child's
                    // callback.
                    node.CameraLiveEnabled = node.CameraLiveEnabled && CameraLive < 0;
                };
            // Only direct children are visited here; deeper levels are reached through the
            // children's own change callbacks.
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Maps a checkbox toggle back onto the value. Checking keeps a positive value and
        /// otherwise stores 0; unchecking always stores -1.
        /// </summary>
        private void OnCameraLiveCheckedChange()
        {
            // Example: CameraLive 7 and checked gives 7 (no change, no callback); CameraLive -1
            // and checked gives 0; unchecked gives -1 whatever the old value.
            long tmp = CameraLive > 0 ? CameraLive : 0;
            CameraLive = CameraLiveChecked ? tmp : -1;
        }

        /// <summary>
        /// Same flow as OnCameraLiveChange for recorded video, with RightType.CAMERARECORDED
        /// deciding both this node's Enabled and, outside loading, which children receive the
        /// value.
        /// </summary>
        private void OnCameraRecordedChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraRecordedChecked = CameraRecorded >= 0;
            CameraRecordedEnabled = CameraRecorded <= 0 && CameraRecordedAvailable && CurrentUserHasRight(RightType.CAMERARECORDED);
            CameraRecordedColor = GroupIDToColor(CameraRecorded);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.CameraRecorded > 0 || !node.CameraRecordedAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERARECORDED)) return;
                    node.CameraRecorded = CameraRecorded;
                    // Example: parent CameraRecorded -1 and child at 0: the child becomes -1, its
                    // callback re-enables it if available and permitted, and -1 < 0 keeps it
                    // enabled.
                    node.CameraRecordedEnabled = node.CameraRecordedEnabled && CameraRecorded < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of CameraRecorded: checked keeps a positive value or stores 0, unchecked
        /// stores -1.
        /// </summary>
        private void OnCameraRecordedCheckedChange()
        {
            long tmp = CameraRecorded > 0 ? CameraRecorded : 0;
            CameraRecorded = CameraRecordedChecked ? tmp : -1;
        }

        /// <summary>
        /// Change handler for the delete right, following the OnCameraLiveChange pattern with
        /// RightType.CAMERARECORDED_DELETE. It does not read CameraRecorded, so deleting can be
        /// granted without recorded access.
        /// </summary>
        private void OnCameraRecordedDeleteChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraRecordedDeleteChecked = CameraRecordedDelete >= 0;
            CameraRecordedDeleteEnabled = CameraRecordedDelete <= 0 && CameraRecordedDeleteAvailable && CurrentUserHasRight(RightType.CAMERARECORDED_DELETE);
            CameraRecordedDeleteColor = GroupIDToColor(CameraRecordedDelete);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    // Example: a child with CameraRecordedDelete 2 keeps 2 when this node changes,
                    // since positive values are not overwritten by this step.
                    if (node.CameraRecordedDelete > 0 || !node.CameraRecordedDeleteAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERARECORDED_DELETE)) return;
                    node.CameraRecordedDelete = CameraRecordedDelete;
                    node.CameraRecordedDeleteEnabled = node.CameraRecordedDeleteEnabled && CameraRecordedDelete < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checked true stores 0 for a value of -1 or 0 and keeps 9 as 9; checked false stores -1.
        /// </summary>
        private void OnCameraRecordedDeleteCheckedChange()
        {
            long tmp = CameraRecordedDelete > 0 ? CameraRecordedDelete : 0;
            CameraRecordedDelete = CameraRecordedDeleteChecked ? tmp : -1;
        }

        /// <summary>
        /// Write-protection handler using RightType.CAMERA_WRITE_PROTECTION; the OnChangeCallback
        /// call is skipped while this node is Loading.
        /// </summary>
        private void OnCameraWriteProtectionChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraWriteProtectionChecked = CameraWriteProtection >= 0;
            CameraWriteProtectionEnabled = CameraWriteProtection <= 0 && CameraWriteProtectionAvailable && CurrentUserHasRight(RightType.CAMERA_WRITE_PROTECTION);
            CameraWriteProtectionColor = GroupIDToColor(CameraWriteProtection);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.CameraWriteProtection > 0 || !node.CameraWriteProtectionAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERA_WRITE_PROTECTION)) return;
                    // The child's handler runs next and checks the child's own Loading flag, not
                    // this node's, before calling the shared OnChangeCallback.
                    node.CameraWriteProtection = CameraWriteProtection;
                    node.CameraWriteProtectionEnabled = node.CameraWriteProtectionEnabled && CameraWriteProtection < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of CameraWriteProtection, with the same mapping as
        /// OnCameraLiveCheckedChange.
        /// </summary>
        private void OnCameraWriteProtectionCheckedChange()
        {
            long tmp = CameraWriteProtection > 0 ? CameraWriteProtection : 0;
            CameraWriteProtection = CameraWriteProtectionChecked ? tmp : -1;
        }

        /// <summary>
        /// PTZ handler: the OnCameraLiveChange pattern with RightType.CAMERA_PTZ, plus a coupling
        /// that clears CameraPresetCreate.
        /// </summary>
        private void OnCameraPTZChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraPTZChecked = CameraPTZ >= 0;
            CameraPTZEnabled = CameraPTZ <= 0 && CameraPTZAvailable && CurrentUserHasRight(RightType.CAMERA_PTZ);
            CameraPTZColor = GroupIDToColor(CameraPTZ);
            // Clearing PTZ clears preset creation too, before All is recomputed, so IsAllChecked
            // already sees both. Example: PTZ 0 to -1 sets CameraPresetCreate to -1, whose handler
            // runs its own notify, All and child steps. A positive CameraPresetCreate is
            // overwritten here as well.
            if (CameraPTZ < 0) CameraPresetCreate = CameraPTZ;
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.CameraPTZ > 0 || !node.CameraPTZAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERA_PTZ)) return;
                    node.CameraPTZ = CameraPTZ;
                    node.CameraPTZEnabled = node.CameraPTZEnabled && CameraPTZ < 0;
                };
            // Children receive the PTZ value; their own handlers then apply the same coupling to
            // their CameraPresetCreate.
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of CameraPTZ; unchecking stores -1 and so, through OnCameraPTZChange, also
        /// clears CameraPresetCreate.
        /// </summary>
        private void OnCameraPTZCheckedChange()
        {
            long tmp = CameraPTZ > 0 ? CameraPTZ : 0;
            CameraPTZ = CameraPTZChecked ? tmp : -1;
        }

        /// <summary>
        /// Priority handler using RightType.CAMERA_PTZ_PRIORITY; it changes nothing outside its own
        /// properties, All and its children.
        /// </summary>
        private void OnCameraPTZPriorityChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraPTZPriorityChecked = CameraPTZPriority >= 0;
            CameraPTZPriorityEnabled = CameraPTZPriority <= 0 && CameraPTZPriorityAvailable && CurrentUserHasRight(RightType.CAMERA_PTZ_PRIORITY);
            CameraPTZPriorityColor = GroupIDToColor(CameraPTZPriority);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.CameraPTZPriority > 0 || !node.CameraPTZPriorityAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERA_PTZ_PRIORITY)) return;
                    node.CameraPTZPriority = CameraPTZPriority;
                    node.CameraPTZPriorityEnabled = node.CameraPTZPriorityEnabled && CameraPTZPriority < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Example: CameraPTZPriority 0 unchecked gives -1; checked again gives 0.
        /// </summary>
        private void OnCameraPTZPriorityCheckedChange()
        {
            long tmp = CameraPTZPriority > 0 ? CameraPTZPriority : 0;
            CameraPTZPriority = CameraPTZPriorityChecked ? tmp : -1;
        }

        /// <summary>
        /// Preset handler using RightType.CAMERA_PRESET, with the same steps as OnCameraLiveChange
        /// and no coupling to the PTZ rights.
        /// </summary>
        private void OnCameraPresetChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraPresetChecked = CameraPreset >= 0;
            CameraPresetEnabled = CameraPreset <= 0 && CameraPresetAvailable && CurrentUserHasRight(RightType.CAMERA_PRESET);
            CameraPresetColor = GroupIDToColor(CameraPreset);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    // The skip test reads the child's own Available flag, so a child whose entity
                    // does not support presets is passed over even when this node grants them.
                    if (node.CameraPreset > 0 || !node.CameraPresetAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERA_PRESET)) return;
                    node.CameraPreset = CameraPreset;
                    node.CameraPresetEnabled = node.CameraPresetEnabled && CameraPreset < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of CameraPreset; checked with a value of 4 keeps 4.
        /// </summary>
        private void OnCameraPresetCheckedChange()
        {
            long tmp = CameraPreset > 0 ? CameraPreset : 0;
            CameraPreset = CameraPresetChecked ? tmp : -1;
        }

        /// <summary>
        /// Preset-creation handler using RightType.CAMERA_PRESET_CREATE, with the reverse coupling
        /// to CameraPTZ.
        /// </summary>
        private void OnCameraPresetCreateChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraPresetCreateChecked = CameraPresetCreate >= 0;
            CameraPresetCreateEnabled = CameraPresetCreate <= 0 && CameraPresetCreateAvailable && CurrentUserHasRight(RightType.CAMERA_PRESET_CREATE);
            CameraPresetCreateColor = GroupIDToColor(CameraPresetCreate);
            // Granting preset creation while PTZ is unset grants PTZ with the same value. Example:
            // PTZ -1, PresetCreate becomes 0, so PTZ becomes 0; with PTZ already 0 or 4 nothing
            // changes. The PTZ handler does not loop back, since it only writes PresetCreate when
            // PTZ < 0.
            if (CameraPresetCreate >= 0 && CameraPTZ < 0) CameraPTZ = CameraPresetCreate;
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.CameraPresetCreate > 0 || !node.CameraPresetCreateAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERA_PRESET_CREATE)) return;
                    node.CameraPresetCreate = CameraPresetCreate;
                    node.CameraPresetCreateEnabled = node.CameraPresetCreateEnabled && CameraPresetCreate < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checking preset creation stores 0 or keeps a positive value, which through
        /// OnCameraPresetCreateChange can also grant CameraPTZ.
        /// </summary>
        private void OnCameraPresetCreateCheckedChange()
        {
            long tmp = CameraPresetCreate > 0 ? CameraPresetCreate : 0;
            CameraPresetCreate = CameraPresetCreateChecked ? tmp : -1;
        }

        /// <summary>
        /// Handler for the first export right; same pattern, with its own video-export RightType
        /// deciding Enabled and which children are updated.
        /// </summary>
        private void OnCameraExportSolneDorChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraExportSolneDorChecked = CameraExportSolneDor >= 0;
            CameraExportSolneDorEnabled = CameraExportSolneDor <= 0 && CameraExportSolneDorAvailable && CurrentUserHasRight(RightType.SOLNEDOR_VIDEO_EXPORT);
            CameraExportSolneDorColor = GroupIDToColor(CameraExportSolneDor);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.CameraExportSolneDor > 0 || !node.CameraExportSolneDorAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.SOLNEDOR_VIDEO_EXPORT)) return;
                    node.CameraExportSolneDor = CameraExportSolneDor;
                    node.CameraExportSolneDorEnabled = node.CameraExportSolneDorEnabled && CameraExportSolneDor < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of the first export right; unchecking stores -1 and leaves CameraExportAVI
        /// alone.
        /// </summary>
        private void OnCameraExportSolneDorCheckedChange()
        {
            long tmp = CameraExportSolneDor > 0 ? CameraExportSolneDor : 0;
            CameraExportSolneDor = CameraExportSolneDorChecked ? tmp : -1;
        }

        /// <summary>
        /// AVI export handler using RightType.CAMERA_VIDEO_EXPORT.
        /// </summary>
        private void OnCameraExportAVIChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CameraExportAVIChecked = CameraExportAVI >= 0;
            CameraExportAVIEnabled = CameraExportAVI <= 0 && CameraExportAVIAvailable && CurrentUserHasRight(RightType.CAMERA_VIDEO_EXPORT);
            CameraExportAVIColor = GroupIDToColor(CameraExportAVI);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.CameraExportAVI > 0 || !node.CameraExportAVIAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERA_VIDEO_EXPORT)) return;
                    // Example: this node at 0 and a child at -1 with the right available: the
                    // child becomes 0 and is locked; a child at 3 is left at 3.
                    node.CameraExportAVI = CameraExportAVI;
                    node.CameraExportAVIEnabled = node.CameraExportAVIEnabled && CameraExportAVI < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of CameraExportAVI.
        /// </summary>
        private void OnCameraExportAVICheckedChange()
        {
            long tmp = CameraExportAVI > 0 ? CameraExportAVI : 0;
            CameraExportAVI = CameraExportAVIChecked ? tmp : -1;
        }

        /// <summary>
        /// Privacy-zone handler using RightType.PRIVACYZONE_USE; same steps as OnCameraLiveChange.
        /// </summary>
        private void OnPrivacyZonesChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            PrivacyZonesChecked = PrivacyZones >= 0;
            PrivacyZonesEnabled = PrivacyZones <= 0 && PrivacyZonesAvailable && CurrentUserHasRight(RightType.PRIVACYZONE_USE);
            PrivacyZonesColor = GroupIDToColor(PrivacyZones);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.PrivacyZones > 0 || !node.PrivacyZonesAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.PRIVACYZONE_USE)) return;
                    node.PrivacyZones = PrivacyZones;
                    // A parent at -1 leaves the child's freshly recomputed Enabled as it is; a
                    // parent at 0 or above forces it to false.
                    node.PrivacyZonesEnabled = node.PrivacyZonesEnabled && PrivacyZones < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of PrivacyZones; a value of 0 checked stays 0.
        /// </summary>
        private void OnPrivacyZonesCheckedChange()
        {
            long tmp = PrivacyZones > 0 ? PrivacyZones : 0;
            PrivacyZones = PrivacyZonesChecked ? tmp : -1;
        }

        /// <summary>
        /// Audio handler using RightType.CAMERA_MPEGAUDIO; same steps as OnCameraLiveChange.
        /// </summary>
        private void OnMpegAudioChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            MpegAudioChecked = MpegAudio >= 0;
            MpegAudioEnabled = MpegAudio <= 0 && MpegAudioAvailable && CurrentUserHasRight(RightType.CAMERA_MPEGAUDIO);
            MpegAudioColor = GroupIDToColor(MpegAudio);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.MpegAudio > 0 || !node.MpegAudioAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.CAMERA_MPEGAUDIO)) return;
                    node.MpegAudio = MpegAudio;
                    node.MpegAudioEnabled = node.MpegAudioEnabled && MpegAudio < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of MpegAudio; unchecking from 2 stores -1, and checking again stores 0,
        /// not 2.
        /// </summary>
        private void OnMpegAudioCheckedChange()
        {
            long tmp = MpegAudio > 0 ? MpegAudio : 0;
            MpegAudio = MpegAudioChecked ? tmp : -1;
        }

        /// <summary>
        /// Reference-image handler using RightType.REFERENCE_IMAGE_CREATE.
        /// </summary>
        private void OnReferenceImageCreateChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            ReferenceImageCreateChecked = ReferenceImageCreate >= 0;
            ReferenceImageCreateEnabled = ReferenceImageCreate <= 0 && ReferenceImageCreateAvailable && CurrentUserHasRight(RightType.REFERENCE_IMAGE_CREATE);
            ReferenceImageCreateColor = GroupIDToColor(ReferenceImageCreate);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.ReferenceImageCreate > 0 || !node.ReferenceImageCreateAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.REFERENCE_IMAGE_CREATE)) return;
                    node.ReferenceImageCreate = ReferenceImageCreate;
                    node.ReferenceImageCreateEnabled = node.ReferenceImageCreateEnabled && ReferenceImageCreate < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of ReferenceImageCreate.
        /// </summary>
        private void OnReferenceImageCreateCheckedChange()
        {
            long tmp = ReferenceImageCreate > 0 ? ReferenceImageCreate : 0;
            ReferenceImageCreate = ReferenceImageCreateChecked ? tmp : -1;
        }

        /// <summary>
        /// Intrusion-detection handler using RightType.INTRUSIONDETECTION.
        /// </summary>
        private void OnIntrusionDetectionChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            IntrusionDetectionChecked = IntrusionDetection >= 0;
            IntrusionDetectionEnabled = IntrusionDetection <= 0 && IntrusionDetectionAvailable && CurrentUserHasRight(RightType.INTRUSIONDETECTION);
            IntrusionDetectionColor = GroupIDToColor(IntrusionDetection);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.IntrusionDetection > 0 || !node.IntrusionDetectionAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.INTRUSIONDETECTION)) return;
                    node.IntrusionDetection = IntrusionDetection;
                    node.IntrusionDetectionEnabled = node.IntrusionDetectionEnabled && IntrusionDetection < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of IntrusionDetection.
        /// </summary>
        private void OnIntrusionDetectionCheckedChange()
        {
            long tmp = IntrusionDetection > 0 ? IntrusionDetection : 0;
            IntrusionDetection = IntrusionDetectionChecked ? tmp : -1;
        }

        /// <summary>
        /// Map handler using RightType.MAP; it does not touch LayerUse or ButtonUse.
        /// </summary>
        private void OnMapUseChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            MapUseChecked = MapUse >= 0;
            MapUseEnabled = MapUse <= 0 && MapUseAvailable && CurrentUserHasRight(RightType.MAP);
            MapUseColor = GroupIDToColor(MapUse);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.MapUse > 0 || !node.MapUseAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.MAP)) return;
                    node.MapUse = MapUse;
                    node.MapUseEnabled = node.MapUseEnabled && MapUse < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of MapUse.
        /// </summary>
        private void OnMapUseCheckedChange()
        {
            long tmp = MapUse > 0 ? MapUse : 0;
            MapUse = MapUseChecked ? tmp : -1;
        }

        /// <summary>
        /// Layer handler using RightType.LAYER.
        /// </summary>
        private void OnLayerUseChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            LayerUseChecked = LayerUse >= 0;
            LayerUseEnabled = LayerUse <= 0 && LayerUseAvailable && CurrentUserHasRight(RightType.LAYER);
            LayerUseColor = GroupIDToColor(LayerUse);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.LayerUse > 0 || !node.LayerUseAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.LAYER)) return;
                    node.LayerUse = LayerUse;
                    node.LayerUseEnabled = node.LayerUseEnabled && LayerUse < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of LayerUse.
        /// </summary>
        private void OnLayerUseCheckedChange()
        {
            long tmp = LayerUse > 0 ? LayerUse : 0;
            LayerUse = LayerUseChecked ? tmp : -1;
        }

        /// <summary>
        /// Button handler using RightType.BUTTON.
        /// </summary>
        private void OnButtonUseChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            ButtonUseChecked = ButtonUse >= 0;
            ButtonUseEnabled = ButtonUse <= 0 && ButtonUseAvailable && CurrentUserHasRight(RightType.BUTTON);
            ButtonUseColor = GroupIDToColor(ButtonUse);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.ButtonUse > 0 || !node.ButtonUseAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.BUTTON)) return;
                    node.ButtonUse = ButtonUse;
                    node.ButtonUseEnabled = node.ButtonUseEnabled && ButtonUse < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of ButtonUse.
        /// </summary>
        private void OnButtonUseCheckedChange()
        {
            long tmp = ButtonUse > 0 ? ButtonUse : 0;
            ButtonUse = ButtonUseChecked ? tmp : -1;
        }

        /// <summary>
        /// Report-mode handler using RightType.REPORTMODE; ReportModeTemplates is left unchanged.
        /// </summary>
        private void OnReportModeChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            ReportModeChecked = ReportMode >= 0;
            ReportModeEnabled = ReportMode <= 0 && ReportModeAvailable && CurrentUserHasRight(RightType.REPORTMODE);
            ReportModeColor = GroupIDToColor(ReportMode);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.ReportMode > 0 || !node.ReportModeAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.REPORTMODE)) return;
                    node.ReportMode = ReportMode;
                    node.ReportModeEnabled = node.ReportModeEnabled && ReportMode < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of ReportMode.
        /// </summary>
        private void OnReportModeCheckedChange()
        {
            long tmp = ReportMode > 0 ? ReportMode : 0;
            ReportMode = ReportModeChecked ? tmp : -1;
        }

        /// <summary>
        /// Report template handler using RightType.REPORTMODE_TEMPLATES.
        /// </summary>
        private void OnReportModeTemplatesChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            ReportModeTemplatesChecked = ReportModeTemplates >= 0;
            ReportModeTemplatesEnabled = ReportModeTemplates <= 0 && ReportModeTemplatesAvailable && CurrentUserHasRight(RightType.REPORTMODE_TEMPLATES);
            ReportModeTemplatesColor = GroupIDToColor(ReportModeTemplates);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.ReportModeTemplates > 0 || !node.ReportModeTemplatesAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.REPORTMODE_TEMPLATES)) return;
                    node.ReportModeTemplates = ReportModeTemplates;
                    node.ReportModeTemplatesEnabled = node.ReportModeTemplatesEnabled && ReportModeTemplates < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of ReportModeTemplates.
        /// </summary>
        private void OnReportModeTemplatesCheckedChange()
        {
            long tmp = ReportModeTemplates > 0 ? ReportModeTemplates : 0;
            ReportModeTemplates = ReportModeTemplatesChecked ? tmp : -1;
        }

        /// <summary>
        /// Event-interface handler using RightType.EVENT_INTERFACE; it has no step that touches
        /// EventInterfaceCommands.
        /// </summary>
        private void OnEventInterfaceChanged()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            EventInterfaceChecked = EventInterface >= 0;
            EventInterfaceEnabled = EventInterface <= 0 && EventInterfaceAvailable && CurrentUserHasRight(RightType.EVENT_INTERFACE);
            EventInterfaceColor = GroupIDToColor(EventInterface);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.EventInterface > 0 || !node.EventInterfaceAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.EVENT_INTERFACE)) return;
                    node.EventInterface = EventInterface;
                    node.EventInterfaceEnabled = node.EventInterfaceEnabled && EventInterface < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Also runs when EventInterfaceCommandsChecked is set true through its wrapper; a value of
        /// -1 then becomes 0.
        /// </summary>
        private void OnEventInterfaceCheckedChanged()
        {
            long tmp = EventInterface > 0 ? EventInterface : 0;
            EventInterface = EventInterfaceChecked ? tmp : -1;
        }

        /// <summary>
        /// Access-control editor handler using RightType.ACCESS_CONTROL_USE_DATA_EDITOR.
        /// </summary>
        private void OnAccessControlUseDataEditorChanged()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            AccessControlUseDataEditorChecked = AccessControlUseDataEditor >= 0;
            AccessControlUseDataEditorEnabled = AccessControlUseDataEditor <= 0 && AccessControlUseDataEditorAvailable && CurrentUserHasRight(RightType.ACCESS_CONTROL_USE_DATA_EDITOR);
            AccessControlUseDataEditorColor = GroupIDToColor(AccessControlUseDataEditor);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.AccessControlUseDataEditor > 0 || !node.AccessControlUseDataEditorAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.ACCESS_CONTROL_USE_DATA_EDITOR)) return;
                    node.AccessControlUseDataEditor = AccessControlUseDataEditor;
                    node.AccessControlUseDataEditorEnabled = node.AccessControlUseDataEditorEnabled && AccessControlUseDataEditor < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of AccessControlUseDataEditor.
        /// </summary>
        private void OnAccessControlUseDataEditorCheckedChanged()
        {
            long tmp = AccessControlUseDataEditor > 0 ? AccessControlUseDataEditor : 0;
            AccessControlUseDataEditor = AccessControlUseDataEditorChecked ? tmp : -1;
        }

        /// <summary>
        /// Command handler using RightType.EVENT_INTERFACE_COMMANDS; it differs from the others
        /// only through the Checked wrapper.
        /// </summary>
        private void OnEventInterfaceCommandsChanged()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            // Goes through the wrapper, so a value >= 0, including one pushed from a parent, also
            // checks EventInterface on this node.
            EventInterfaceCommandsChecked = EventInterfaceCommands >= 0;
            EventInterfaceCommandsEnabled = EventInterfaceCommands <= 0 && EventInterfaceCommandsAvailable && CurrentUserHasRight(RightType.EVENT_INTERFACE_COMMANDS);
            EventInterfaceCommandsColor = GroupIDToColor(EventInterfaceCommands);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.EventInterfaceCommands > 0 || !node.EventInterfaceCommandsAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.EVENT_INTERFACE_COMMANDS)) return;
                    node.EventInterfaceCommands = EventInterfaceCommands;
                    node.EventInterfaceCommandsEnabled = node.EventInterfaceCommandsEnabled && EventInterfaceCommands < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Unchecking commands stores -1 here but leaves EventInterface granted.
        /// </summary>
        private void OnEventInterfaceCommandsCheckedChanged()
        {
            long tmp = EventInterfaceCommands > 0 ? EventInterfaceCommands : 0;
            EventInterfaceCommands = EventInterfaceCommandsChecked ? tmp : -1;
        }

        /// <summary>
        /// Counting-data handler using RightType.COUNTINGDATA_INTERPRETATION.
        /// </summary>
        private void OnCountingDataInterpretationChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            CountingDataInterpretationChecked = CountingDataInterpretation >= 0;
            CountingDataInterpretationEnabled = CountingDataInterpretation <= 0 && CountingDataInterpretationAvailable && CurrentUserHasRight(RightType.COUNTINGDATA_INTERPRETATION);
            CountingDataInterpretationColor = GroupIDToColor(CountingDataInterpretation);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.CountingDataInterpretation > 0 || !node.CountingDataInterpretationAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.COUNTINGDATA_INTERPRETATION)) return;
                    node.CountingDataInterpretation = CountingDataInterpretation;
                    node.CountingDataInterpretationEnabled = node.CountingDataInterpretationEnabled && CountingDataInterpretation < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of CountingDataInterpretation.
        /// </summary>
        private void OnCountingDataInterpretationCheckedChange()
        {
            long tmp = CountingDataInterpretation > 0 ? CountingDataInterpretation : 0;
            CountingDataInterpretation = CountingDataInterpretationChecked ? tmp : -1;
        }

        /// <summary>
        /// Group-use handler; all its checks use RightType.LICENSEPLATE_CHANGE.
        /// </summary>
        private void OnLPGroupUseChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            LPGroupUseChecked = LPGroupUse >= 0;
            LPGroupUseEnabled = LPGroupUse <= 0 && LPGroupUseAvailable && CurrentUserHasRight(RightType.LICENSEPLATE_CHANGE);
            LPGroupUseColor = GroupIDToColor(LPGroupUse);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.LPGroupUse > 0 || !node.LPGroupUseAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.LICENSEPLATE_CHANGE)) return;
                    node.LPGroupUse = LPGroupUse;
                    node.LPGroupUseEnabled = node.LPGroupUseEnabled && LPGroupUse < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of LPGroupUse.
        /// </summary>
        private void OnLPGroupUseCheckedChange()
        {
            long tmp = LPGroupUse > 0 ? LPGroupUse : 0;
            LPGroupUse = LPGroupUseChecked ? tmp : -1;
        }

        /// <summary>
        /// Group-change handler; all its checks use RightType.LICENSEPLATE_TAG.
        /// </summary>
        private void OnLPGroupChangeChange()
        {
            if (!Loading && OnChangeCallback != null) OnChangeCallback();
            LPGroupChangeChecked = LPGroupChange >= 0;
            LPGroupChangeEnabled = LPGroupChange <= 0 && LPGroupChangeAvailable && CurrentUserHasRight(RightType.LICENSEPLATE_TAG);
            LPGroupChangeColor = GroupIDToColor(LPGroupChange);
            if (!Lock.Equals(RightsUpdateLock.RightsAttribute))
            {
                Lock = RightsUpdateLock.AllAttribute;
                All = IsAllChecked;
                Lock = RightsUpdateLock.None;
            }
            if (!NodesInitialized()) return;
            Action<UserRightsTreeNodeViewModel> rightCheck =
                node =>
                {
                    if (node.LPGroupChange > 0 || !node.LPGroupChangeAvailable) return;
                    if (!Loading && !node.CurrentUserHasRight(RightType.LICENSEPLATE_TAG)) return;
                    node.LPGroupChange = LPGroupChange;
                    node.LPGroupChangeEnabled = node.LPGroupChangeEnabled && LPGroupChange < 0;
                };
            CheckRightOnChildren(this, rightCheck);
        }

        /// <summary>
        /// Checkbox side of LPGroupChange.
        /// </summary>
        private void OnLPGroupChangeCheckedChange()
        {
            long tmp = LPGroupChange > 0 ? LPGroupChange : 0;
            LPGroupChange = LPGroupChangeChecked ? tmp : -1;
        }

        /// <summary>
        /// Applies the All checkbox to every editable right: checked stores 0, unchecked stores -1.
        /// Rights whose Enabled is false, such as locked, positive or unavailable ones, keep their
        /// values.
        /// </summary>
        protected override void OnAllChange()
        {
            // Set by the right handlers while they recompute All; returning here keeps that
            // recomputation from writing back into the rights.
            if (Lock.Equals(RightsUpdateLock.AllAttribute)) return;
            // RightsAttribute makes each right handler skip its own All recomputation, so the 25
            // writes below do not flip All half way; each write still notifies and pushes into
            // children.
            Lock = RightsUpdateLock.RightsAttribute;
            if (CameraLiveEnabled) CameraLive = All ? 0 : -1;
            if (CameraRecordedEnabled) CameraRecorded = All ? 0 : -1;
            if (CameraRecordedDeleteEnabled) CameraRecordedDelete = All ? 0 : -1;
            if (CameraWriteProtectionEnabled) CameraWriteProtection = All ? 0 : -1;
            // PTZ is written before preset creation. With All false, PTZ -1 already clears
            // CameraPresetCreate through the coupling; with All true, both become 0 and the
            // coupling does nothing.
            if (CameraPTZEnabled) CameraPTZ = All ? 0 : -1;
            if (CameraPTZPriorityEnabled) CameraPTZPriority = All ? 0 : -1;
            if (CameraPresetEnabled) CameraPreset = All ? 0 : -1;
            if (CameraPresetCreateEnabled) CameraPresetCreate = All ? 0 : -1;
            if (CameraExportSolneDorEnabled) CameraExportSolneDor = All ? 0 : -1;
            if (CameraExportAVIEnabled) CameraExportAVI = All ? 0 : -1;
            if (PrivacyZonesEnabled) PrivacyZones = All ? 0 : -1;
            if (MpegAudioEnabled) MpegAudio = All ? 0 : -1;
            if (ReferenceImageCreateEnabled) ReferenceImageCreate = All ? 0 : -1;
            if (IntrusionDetectionEnabled) IntrusionDetection = All ? 0 : -1;
            if (MapUseEnabled) MapUse = All ? 0 : -1;
            if (LayerUseEnabled) LayerUse = All ? 0 : -1;
            if (ButtonUseEnabled) ButtonUse = All ? 0 : -1;
            if (ReportModeEnabled) ReportMode = All ? 0 : -1;
            if (ReportModeTemplatesEnabled) ReportModeTemplates = All ? 0 : -1;
            if (CountingDataInterpretationEnabled) CountingDataInterpretation = All ? 0 : -1;
            if (LPGroupUseEnabled) LPGroupUse = All ? 0 : -1;
            if (LPGroupChangeEnabled) LPGroupChange = All ? 0 : -1;
            // EventInterface is written before its commands, and the commands wrapper only acts on
            // true, so All true leaves both at 0 and All false leaves both at -1.
            if (EventInterfaceEnabled) EventInterface = All ? 0 : -1;
            if (AccessControlUseDataEditorEnabled) AccessControlUseDataEditor = All ? 0 : -1;
            if (EventInterfaceCommandsEnabled) EventInterfaceCommands = All ? 0 : -1;
            // All is not recomputed here, so it keeps the user's choice; disabled rights left
            // unchanged do not matter, since IsAllChecked ignores them.
            Lock = RightsUpdateLock.None;
        }

        #endregion

        #region method

        /// <summary>
        /// Applies rightCheck to each direct child in node.Nodes that is a
        /// UserRightsTreeNodeViewModel; other node types are skipped and InvisibleNodes are not
        /// visited.
        /// </summary>
        private void CheckRightOnChildren(UserRightsTreeNodeViewModel node, Action<UserRightsTreeNodeViewModel> rightCheck)
        {
            foreach (EntityTreeNodeViewModel n in node.Nodes)
            {
                // The type test lets other node types pass without a cast exception.
                if (n is UserRightsTreeNodeViewModel unode)
                {
                    rightCheck(unode);
                }
            }
        }

        /// <summary>
        /// Per-node cache of RightsCheck.EntityRightCombinationValid results by RightType, filled
        /// on first query and not cleared in this class, so each answer stays fixed for the node's
        /// lifetime.
        /// </summary>
        private Dictionary<RightType, bool> _entityRightCombinations = new Dictionary<RightType, bool>();
        /// <summary>
        /// Same kind of cache for RightsCheck.CurrentUserHasRight; the change handlers ask on every
        /// value change, so the cache keeps that to one query per RightType.
        /// </summary>
        private Dictionary<RightType, bool> _userRights = new Dictionary<RightType, bool>();

        /// <summary>
        /// The root list is kept for loading attributes and for building children; groupIDToColor
        /// and onChangeCallback go to the base class, and CreateNewTreeNodeViewModel passes
        /// GroupIDToColor and OnChangeCallback on to children.
        /// </summary>
        public UserRightsTreeNodeViewModel(UserRightsTreeViewModel rootList,
            Func<long, Color> groupIDToColor, Action onChangeCallback) : base(groupIDToColor, onChangeCallback)
        {
            _rootList = rootList;
        }

        /// <summary>
        /// Drops the reference to the shared root list before base cleanup; the loading methods
        /// dereference _rootList, so they must not run on a disposed node.
        /// </summary>
        public override void Dispose()
        {
            _rootList = null;
            base.Dispose();
        }

        /// <summary>
        /// Root-node load step: returns the stored attribute when it is &gt;= 0, otherwise the
        /// current value. Example: stored 3 gives 3; stored -1 with current 0 keeps 0, so this step
        /// does not clear a value already set.
        /// </summary>
        private long CheckNodeWithoutParent(long property, RightType rightType)
        {
            long dbattribute = _rootList.LoadRightAttribute(this, rightType);
            return dbattribute >= 0 ? dbattribute : property;
        }

        /// <summary>
        /// Child-node load step for one right, addressed through its DependencyProperty pair so one
        /// method serves all 25 rights. A stored attribute &gt;= 0 wins; otherwise an editable
        /// child takes the parent's value and a locked one keeps its own.
        /// </summary>
        private void CheckNodeWithParent(DependencyProperty rightValue, long parentProperty,
            DependencyProperty enabled, RightType rightType)
        {
            long dbattribute = _rootList.LoadRightAttribute(this, rightType);
            // Enabled is read before the write below, so this choice uses the state from before
            // this load.
            long value = dbattribute >= 0
                ? dbattribute
                : (bool)GetValue(enabled) ? parentProperty : (long)GetValue(rightValue);
            // SetValue runs the right's change handler when the value differs, which recomputes
            // Enabled from the new value; the next line reads that recomputed flag.
            SetValue(rightValue, value);
            // A parent value >= 0 locks the child. Example: parent 0, stored -1, child editable:
            // the value becomes 0, the handler enables it (0 <= 0), then 0 < 0 fails and it is
            // locked. With stored 6 instead, the handler disables it and it stays locked.
            bool isEnabled = (bool)GetValue(enabled) && parentProperty < 0;
            SetValue(enabled, isEnabled);
        }

        /// <summary>
        /// Loads all 25 rights for this node: availability first, then stored attributes, taken
        /// alone for a node without Parent and combined with the parent's values otherwise.
        /// </summary>
        protected override void DoUserOrAdminRightsCheck()
        {
            // Must come before the loads, because the change handlers and CheckNodeWithParent read
            // the Available and Enabled flags it sets.
            SetAllMembersForAvailableRights();
            // Loading suppresses OnChangeCallback on this node and, in the propagation lambdas,
            // the current-user check on children.
            Loading = true;
            // A node without Parent has nothing to inherit and only takes stored attributes.
            if (Parent == null)
            {
                CameraLive = CheckNodeWithoutParent(CameraLive, RightType.CAMERALIVE);
                CameraRecorded = CheckNodeWithoutParent(CameraRecorded, RightType.CAMERARECORDED);
                CameraRecordedDelete = CheckNodeWithoutParent(CameraRecordedDelete, RightType.CAMERARECORDED_DELETE);
                CameraWriteProtection = CheckNodeWithoutParent(CameraWriteProtection, RightType.CAMERA_WRITE_PROTECTION);
                // PTZ is loaded before preset creation: an unset PTZ first clears
                // CameraPresetCreate, and a stored preset-creation value loaded next can still
                // raise PTZ through OnCameraPresetCreateChange.
                CameraPTZ = CheckNodeWithoutParent(CameraPTZ, RightType.CAMERA_PTZ);
                CameraPTZPriority = CheckNodeWithoutParent(CameraPTZPriority, RightType.CAMERA_PTZ_PRIORITY);
                CameraPreset = CheckNodeWithoutParent(CameraPreset, RightType.CAMERA_PRESET);
                CameraPresetCreate = CheckNodeWithoutParent(CameraPresetCreate, RightType.CAMERA_PRESET_CREATE);
                CameraExportSolneDor = CheckNodeWithoutParent(CameraExportSolneDor, RightType.SOLNEDOR_VIDEO_EXPORT);
                CameraExportAVI = CheckNodeWithoutParent(CameraExportAVI, RightType.CAMERA_VIDEO_EXPORT);
                PrivacyZones = CheckNodeWithoutParent(PrivacyZones, RightType.PRIVACYZONE_USE);
                MpegAudio = CheckNodeWithoutParent(MpegAudio, RightType.CAMERA_MPEGAUDIO);
                ReferenceImageCreate = CheckNodeWithoutParent(ReferenceImageCreate, RightType.REFERENCE_IMAGE_CREATE);
                IntrusionDetection = CheckNodeWithoutParent(IntrusionDetection, RightType.INTRUSIONDETECTION);
                MapUse = CheckNodeWithoutParent(MapUse, RightType.MAP);
                LayerUse = CheckNodeWithoutParent(LayerUse, RightType.LAYER);
                ButtonUse = CheckNodeWithoutParent(ButtonUse, RightType.BUTTON);
                ReportMode = CheckNodeWithoutParent(ReportMode, RightType.REPORTMODE);
                ReportModeTemplates = CheckNodeWithoutParent(ReportModeTemplates, RightType.REPORTMODE_TEMPLATES);
                CountingDataInterpretation = CheckNodeWithoutParent(CountingDataInterpretation, RightType.COUNTINGDATA_INTERPRETATION);
                LPGroupUse = CheckNodeWithoutParent(LPGroupUse, RightType.LICENSEPLATE_CHANGE);
                LPGroupChange = CheckNodeWithoutParent(LPGroupChange, RightType.LICENSEPLATE_TAG);
                EventInterface = CheckNodeWithoutParent(EventInterface, RightType.EVENT_INTERFACE);
                AccessControlUseDataEditor = CheckNodeWithoutParent(AccessControlUseDataEditor, RightType.ACCESS_CONTROL_USE_DATA_EDITOR);
                EventInterfaceCommands = CheckNodeWithoutParent(EventInterfaceCommands, RightType.EVENT_INTERFACE_COMMANDS);
            }
            else
            {
                // Parent is cast to this type, so the parent node must be a
                // UserRightsTreeNodeViewModel; its values are read at this moment, so the result
                // depends on what the parent holds when this runs.
                CheckNodeWithParent(CameraLiveProperty, ((UserRightsTreeNodeViewModel)Parent).CameraLive, CameraLiveEnabledProperty, RightType.CAMERALIVE);
                CheckNodeWithParent(CameraRecordedProperty, ((UserRightsTreeNodeViewModel)Parent).CameraRecorded, CameraRecordedEnabledProperty, RightType.CAMERARECORDED);
                CheckNodeWithParent(CameraRecordedDeleteProperty, ((UserRightsTreeNodeViewModel)Parent).CameraRecordedDelete, CameraRecordedDeleteEnabledProperty, RightType.CAMERARECORDED_DELETE);
                CheckNodeWithParent(CameraWriteProtectionProperty, ((UserRightsTreeNodeViewModel)Parent).CameraWriteProtection, CameraWriteProtectionEnabledProperty, RightType.CAMERA_WRITE_PROTECTION);
                CheckNodeWithParent(CameraPTZProperty, ((UserRightsTreeNodeViewModel)Parent).CameraPTZ, CameraPTZEnabledProperty, RightType.CAMERA_PTZ);
                CheckNodeWithParent(CameraPTZPriorityProperty, ((UserRightsTreeNodeViewModel)Parent).CameraPTZPriority, CameraPTZPriorityEnabledProperty, RightType.CAMERA_PTZ_PRIORITY);
                CheckNodeWithParent(CameraPresetProperty, ((UserRightsTreeNodeViewModel)Parent).CameraPreset, CameraPresetEnabledProperty, RightType.CAMERA_PRESET);
                CheckNodeWithParent(CameraPresetCreateProperty, ((UserRightsTreeNodeViewModel)Parent).CameraPresetCreate, CameraPresetCreateEnabledProperty, RightType.CAMERA_PRESET_CREATE);
                CheckNodeWithParent(CameraExportSolneDorProperty, ((UserRightsTreeNodeViewModel)Parent).CameraExportSolneDor, CameraExportSolneDorEnabledProperty, RightType.SOLNEDOR_VIDEO_EXPORT);
                CheckNodeWithParent(CameraExportAVIProperty, ((UserRightsTreeNodeViewModel)Parent).CameraExportAVI, CameraExportAVIEnabledProperty, RightType.CAMERA_VIDEO_EXPORT);
                CheckNodeWithParent(PrivacyZonesProperty, ((UserRightsTreeNodeViewModel)Parent).PrivacyZones, PrivacyZonesEnabledProperty, RightType.PRIVACYZONE_USE);
                CheckNodeWithParent(MpegAudioProperty, ((UserRightsTreeNodeViewModel)Parent).MpegAudio, MpegAudioEnabledProperty, RightType.CAMERA_MPEGAUDIO);
                CheckNodeWithParent(ReferenceImageCreateProperty, ((UserRightsTreeNodeViewModel)Parent).ReferenceImageCreate, ReferenceImageCreateEnabledProperty, RightType.REFERENCE_IMAGE_CREATE);
                CheckNodeWithParent(IntrusionDetectionProperty, ((UserRightsTreeNodeViewModel)Parent).IntrusionDetection, IntrusionDetectionEnabledProperty, RightType.INTRUSIONDETECTION);
                CheckNodeWithParent(MapUseProperty, ((UserRightsTreeNodeViewModel)Parent).MapUse, MapUseEnabledProperty, RightType.MAP);
                CheckNodeWithParent(LayerUseProperty, ((UserRightsTreeNodeViewModel)Parent).LayerUse, LayerUseEnabledProperty, RightType.LAYER);
                CheckNodeWithParent(ButtonUseProperty, ((UserRightsTreeNodeViewModel)Parent).ButtonUse, ButtonUseEnabledProperty, RightType.BUTTON);
                CheckNodeWithParent(ReportModeProperty, ((UserRightsTreeNodeViewModel)Parent).ReportMode, ReportModeEnabledProperty, RightType.REPORTMODE);
                CheckNodeWithParent(ReportModeTemplatesProperty, ((UserRightsTreeNodeViewModel)Parent).ReportModeTemplates, ReportModeTemplatesEnabledProperty, RightType.REPORTMODE_TEMPLATES);
                CheckNodeWithParent(CountingDataInterpretationProperty, ((UserRightsTreeNodeViewModel)Parent).CountingDataInterpretation, CountingDataInterpretationEnabledProperty, RightType.COUNTINGDATA_INTERPRETATION);
                CheckNodeWithParent(LPGroupUseProperty, ((UserRightsTreeNodeViewModel)Parent).LPGroupUse, LPGroupUseEnabledProperty, RightType.LICENSEPLATE_CHANGE);
                CheckNodeWithParent(LPGroupChangeProperty, ((UserRightsTreeNodeViewModel)Parent).LPGroupChange, LPGroupChangeEnabledProperty, RightType.LICENSEPLATE_TAG);
                CheckNodeWithParent(EventInterfaceProperty, ((UserRightsTreeNodeViewModel)Parent).EventInterface, EventInterfaceEnabledProperty, RightType.EVENT_INTERFACE);
                CheckNodeWithParent(AccessControlUseDataEditorProperty, ((UserRightsTreeNodeViewModel)Parent).AccessControlUseDataEditor, AccessControlUseDataEditorEnabledProperty, RightType.ACCESS_CONTROL_USE_DATA_EDITOR);
                CheckNodeWithParent(EventInterfaceCommandsProperty, ((UserRightsTreeNodeViewModel) Parent).EventInterfaceCommands, EventInterfaceCommandsEnabledProperty, RightType.EVENT_INTERFACE_COMMANDS);
            }
            // Cleared after all 25 rights, so later edits report through OnChangeCallback again.
            Loading = false;
        }

        /// <summary>
        /// Fixes, once per node, which rights apply to the entity and the first Enabled flags, then
        /// derives AllAvailable from them.
        /// </summary>
        private void SetAllMembersForAvailableRights()
        {
            if (_allMembersAlreadySet) return;
            _allMembersAlreadySet = true;
            // Each query goes through the per-node cache, so this block costs at most one
            // RightsCheck call per RightType.
            CameraLiveAvailable = EntityRightCombinationValid(RightType.CAMERALIVE);
            CameraRecordedAvailable = EntityRightCombinationValid(RightType.CAMERARECORDED);
            CameraRecordedDeleteAvailable = EntityRightCombinationValid(RightType.CAMERARECORDED_DELETE);
            CameraWriteProtectionAvailable = EntityRightCombinationValid(RightType.CAMERA_WRITE_PROTECTION);
            CameraPTZAvailable = EntityRightCombinationValid(RightType.CAMERA_PTZ);
            CameraPTZPriorityAvailable = EntityRightCombinationValid(RightType.CAMERA_PTZ_PRIORITY);
            CameraPresetAvailable = EntityRightCombinationValid(RightType.CAMERA_PRESET);
            CameraPresetCreateAvailable = EntityRightCombinationValid(RightType.CAMERA_PRESET_CREATE);
            CameraExportSolneDorAvailable = EntityRightCombinationValid(RightType.SOLNEDOR_VIDEO_EXPORT);
            CameraExportAVIAvailable = EntityRightCombinationValid(RightType.CAMERA_VIDEO_EXPORT);
            PrivacyZonesAvailable = EntityRightCombinationValid(RightType.PRIVACYZONE_USE);
            MpegAudioAvailable = EntityRightCombinationValid(RightType.CAMERA_MPEGAUDIO);
            ReferenceImageCreateAvailable = EntityRightCombinationValid(RightType.REFERENCE_IMAGE_CREATE);
            IntrusionDetectionAvailable = EntityRightCombinationValid(RightType.INTRUSIONDETECTION);
            MapUseAvailable = EntityRightCombinationValid(RightType.MAP);
            LayerUseAvailable = EntityRightCombinationValid(RightType.LAYER);
            ButtonUseAvailable = EntityRightCombinationValid(RightType.BUTTON);
            ReportModeAvailable = EntityRightCombinationValid(RightType.REPORTMODE);
            ReportModeTemplatesAvailable = EntityRightCombinationValid(RightType.REPORTMODE_TEMPLATES);
            CountingDataInterpretationAvailable = EntityRightCombinationValid(RightType.COUNTINGDATA_INTERPRETATION);
            LPGroupUseAvailable = EntityRightCombinationValid(RightType.LICENSEPLATE_CHANGE);
            LPGroupChangeAvailable = EntityRightCombinationValid(RightType.LICENSEPLATE_TAG);
            EventInterfaceAvailable = EntityRightCombinationValid(RightType.EVENT_INTERFACE);
            AccessControlUseDataEditorAvailable = EntityRightCombinationValid(RightType.ACCESS_CONTROL_USE_DATA_EDITOR);
            EventInterfaceCommandsAvailable = EntityRightCombinationValid(RightType.EVENT_INTERFACE_COMMANDS);
            // AllAvailable is true when any single right applies; a node supporting only MapUse
            // still gets AllAvailable true.
            AllAvailable = CameraLiveAvailable || CameraRecordedAvailable || CameraRecordedDeleteAvailable ||
                CameraWriteProtectionAvailable || CameraPTZAvailable || CameraPTZPriorityAvailable ||
                CameraPresetAvailable || CameraPresetCreateAvailable || CameraExportSolneDorAvailable ||
                CameraExportAVIAvailable || PrivacyZonesAvailable || MpegAudioAvailable ||
                ReferenceImageCreateAvailable || IntrusionDetectionAvailable || MapUseAvailable ||
                LayerUseAvailable || ButtonUseAvailable || ReportModeAvailable || ReportModeTemplatesAvailable ||
                CountingDataInterpretationAvailable || LPGroupUseAvailable ||
                LPGroupChangeAvailable || EventInterfaceAvailable || AccessControlUseDataEditorAvailable ||
                EventInterfaceCommandsAvailable;
            // These first Enabled flags ignore the current value; the change handlers fold the
            // value back in once it changes.
            CameraLiveEnabled = CameraLiveAvailable && CurrentUserHasRight(RightType.CAMERALIVE);
            CameraRecordedEnabled = CameraRecordedAvailable && CurrentUserHasRight(RightType.CAMERARECORDED);
            CameraRecordedDeleteEnabled = CameraRecordedDeleteAvailable && CurrentUserHasRight(RightType.CAMERARECORDED_DELETE);
            CameraWriteProtectionEnabled = CameraWriteProtectionAvailable && CurrentUserHasRight(RightType.CAMERA_WRITE_PROTECTION);
            CameraPTZEnabled = CameraPTZAvailable && CurrentUserHasRight(RightType.CAMERA_PTZ);
            CameraPTZPriorityEnabled = CameraPTZPriorityAvailable && CurrentUserHasRight(RightType.CAMERA_PTZ_PRIORITY);
            CameraPresetEnabled = CameraPresetAvailable && CurrentUserHasRight(RightType.CAMERA_PRESET);
            CameraPresetCreateEnabled = CameraPresetCreateAvailable && CurrentUserHasRight(RightType.CAMERA_PRESET_CREATE);
            CameraExportSolneDorEnabled = CameraExportSolneDorAvailable && CurrentUserHasRight(RightType.SOLNEDOR_VIDEO_EXPORT);
            CameraExportAVIEnabled = CameraExportAVIAvailable && CurrentUserHasRight(RightType.CAMERA_VIDEO_EXPORT);
            PrivacyZonesEnabled = PrivacyZonesAvailable && CurrentUserHasRight(RightType.PRIVACYZONE_USE);
            MpegAudioEnabled = MpegAudioAvailable && CurrentUserHasRight(RightType.CAMERA_MPEGAUDIO);
            ReferenceImageCreateEnabled = ReferenceImageCreateAvailable && CurrentUserHasRight(RightType.REFERENCE_IMAGE_CREATE);
            IntrusionDetectionEnabled = IntrusionDetectionAvailable && CurrentUserHasRight(RightType.INTRUSIONDETECTION);
            MapUseEnabled = MapUseAvailable && CurrentUserHasRight(RightType.MAP);
            LayerUseEnabled = LayerUseAvailable && CurrentUserHasRight(RightType.LAYER);
            ButtonUseEnabled = ButtonUseAvailable && CurrentUserHasRight(RightType.BUTTON);
            ReportModeEnabled = ReportModeAvailable && CurrentUserHasRight(RightType.REPORTMODE);
            ReportModeTemplatesEnabled = ReportModeTemplatesAvailable && CurrentUserHasRight(RightType.REPORTMODE_TEMPLATES);
            CountingDataInterpretationEnabled = CountingDataInterpretationAvailable && CurrentUserHasRight(RightType.COUNTINGDATA_INTERPRETATION);
            LPGroupUseEnabled = LPGroupUseAvailable && CurrentUserHasRight(RightType.LICENSEPLATE_CHANGE);
            LPGroupChangeEnabled = LPGroupChangeAvailable && CurrentUserHasRight(RightType.LICENSEPLATE_TAG);
            EventInterfaceEnabled = EventInterfaceAvailable && CurrentUserHasRight(RightType.EVENT_INTERFACE);
            AccessControlUseDataEditorEnabled = AccessControlUseDataEditorAvailable && CurrentUserHasRight(RightType.ACCESS_CONTROL_USE_DATA_EDITOR);
            EventInterfaceCommandsEnabled = EventInterfaceCommandsAvailable && CurrentUserHasRight(RightType.EVENT_INTERFACE_COMMANDS);
        }

        /// <summary>
        /// Cached lookup: the first call per RightType asks RightsCheck with this node's
        /// InstallationID and ID, and later calls return the stored answer.
        /// </summary>
        private bool EntityRightCombinationValid(RightType rightType)
        {
            if (!_entityRightCombinations.TryGetValue(rightType, out var entityRightCombinationValid))
            {
                // A false answer is stored the same way as true, so it is not asked again either.
                entityRightCombinationValid = RightsCheck.EntityRightCombinationValid(InstallationID, ID, rightType);
                _entityRightCombinations.Add(rightType, entityRightCombinationValid);
            }
            return entityRightCombinationValid;
        }

        /// <summary>
        /// Same caching as EntityRightCombinationValid, for whether the current user holds the
        /// right on this entity.
        /// </summary>
        private bool CurrentUserHasRight(RightType rightType)
        {
            if (!_userRights.TryGetValue(rightType, out var curUserHasRight))
            {
                curUserHasRight = RightsCheck.CurrentUserHasRight(InstallationID, ID, rightType);
                _userRights.Add(rightType, curUserHasRight);
            }
            return curUserHasRight;
        }

        /// <summary>
        /// Children built here share this node's root list, colour function and change callback,
        /// which every cast to this type in the tree relies on.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new UserRightsTreeNodeViewModel(_rootList, GroupIDToColor, OnChangeCallback);
        }

        /// <summary>
        /// Re-homes one entity type while the tree is built: a VISCUBE-type child with no physical
        /// children is attached to the parent's parent instead of to the parent.
        /// </summary>
        protected override void ProcessChildModel(LightweightEntity childModel, EntityTreeNodeViewModel parent)
        {
            if (childModel.IsEqualOrSubtypeOf(EntityType.VISCUBE) && childModel.PhysicalChildrenIDs.Count <= 0)
            {
                // The parent is cast to this type to reach its Parent. Example: for parent P under
                // G, the childless entity ends up beside P under G.
                parent = ((UserRightsTreeNodeViewModel)parent).Parent;
            }
            // All other children go to the base class with their original parent.
            base.ProcessChildModel(childModel, parent);
        }

        /// <summary>
        /// Adds one case to the base grouping rule: archive video inputs whose physical parent is
        /// of VISCUBE type count as grouped as well.
        /// </summary>
        protected override bool VideoGrouping(LightweightEntity childEntity)
        {
            return base.VideoGrouping(childEntity) || ArchiveVideoGrouping(childEntity);
        }

        private bool ArchiveVideoGrouping(LightweightEntity childEntity)
        {
            // The physical parent is read before the type test, so the lookup runs even when the
            // child is not an archive input.
            LightweightEntity parent = childEntity.GetPhysicalParent();
            return childEntity.IsEqualOrSubtypeOf(EntityType.ARCHIVEVIDEOINPUT) &&
                   parent.IsEqualOrSubtypeOf(EntityType.VISCUBE);
        }

        /// <summary>
        /// After the base handling, a newly added logical child of VISCUBE type also gets a view
        /// model under this node's parent, kept in the parent's InvisibleNodes rather than in its
        /// visible Nodes.
        /// </summary>
        protected override void OnLogicalChildAdded(long id)
        {
            base.OnLogicalChildAdded(id);
            // The new entity is looked up by ID among the model's logical children.
            var newChild = EntityModel.GetLogicalChildren().Find(entity => entity.ID == id);
            if (newChild.IsEqualOrSubtypeOf(EntityType.VISCUBE))
            {
                var p = (UserRightsTreeNodeViewModel)Parent;
                // Created through the parent so it shares the parent's root list, colour function
                // and change callback.
                var childVm = (UserRightsTreeNodeViewModel)p.CreateNewTreeNodeViewModel();
                // Added to the hidden list before SetModel; OnLogicalChildRemoved searches this
                // list too, so the node can be removed again later.
                p.InvisibleNodes.Add(childVm);
                // Parented to p and given p's loading and visibility logic, matching its siblings.
                childVm.SetModel(newChild, p, p.LoadingLogic, p.VisibilityLogic);
            }
        }

        /// <summary>
        /// After the base handling, removes the matching view model from both the visible and
        /// hidden child lists of this node's parent.
        /// </summary>
        protected override void OnLogicalChildRemoved(long id)
        {
            base.OnLogicalChildRemoved(id);
            // Casting a null Parent yields null without an exception, so a root node reaches the
            // check below and returns.
            var p = (UserRightsTreeNodeViewModel)Parent;
            if (Parent == null) return;
            var lst = new List<UserRightsTreeNodeViewModel>();
            // Every sibling in both lists is cast to this type, so both lists must hold only
            // UserRightsTreeNodeViewModel nodes.
            lst.AddRange(p.Nodes.ToList().ConvertAll(n => (UserRightsTreeNodeViewModel)n));
            lst.AddRange(p.InvisibleNodes.ConvertAll(n => (UserRightsTreeNodeViewModel)n));
            // The first node with the removed ID is taken, so one view model is removed per call.
            var removeNode = lst.Find(n => n.ID == id);
            if (removeNode == null) return;
            // Removal is tried on both lists, since the node sits in only one of them; the other
            // list is left as it is.
            p.Nodes.Remove(removeNode);
            p.InvisibleNodes.Remove(removeNode);
        }

        /// <summary>
        /// Decides whether an entity gets a node: a null entity and a root requester's own entity
        /// are shown, four exact types are shown, subtypes of RECORDIROSYSTEM are hidden, and
        /// otherwise a fixed list of types is shown with everything else hidden.
        /// </summary>
        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity == null) return true;
            if (requester.Parent == null)
            {
                // Both InstallationID and ID must match; a root requester asked about a different
                // entity falls through to the type rules.
                if (requester.InstallationID.Equals(entity.InstallationID) && requester.ID == entity.ID) return true;
            }
            // The switch compares the exact Type; subtype tests follow in the default branch.
            switch (entity.Type)
            {
                case EntityType.RECORDIROMODULE:
                case EntityType.RECORDIROSYSTEM:
                case EntityType.IRORECORDSTORE:
                case EntityType.IROCISSTORE:
                    return true;
                default:
                    // Reached only for types other than the four above, so this hides subtypes of
                    // RECORDIROSYSTEM while the exact type stays visible. It runs before the
                    // positive tests, so such a subtype is hidden even if it matches one of them.
                    if (entity.IsEqualOrSubtypeOf(EntityType.RECORDIROSYSTEM)) return false;
                    // AXSUBSYSTEM-type entities are shown here only when the requester has a
                    // parent whose entity is not a RECORDIROMODULE; otherwise they fall through to
                    // the remaining tests.
                    if (requester.Parent != null && entity.IsEqualOrSubtypeOf(EntityType.AXSUBSYSTEM) &&
                        requester.Parent.EntityModel.Type != EntityType.RECORDIROMODULE) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.VISCUBESYSTEM)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.AXLICENSEPLATES)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.CONFIGURATIONCLIENT)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.VIEWINGCLIENT)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.CONTROLCENTER)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.VISCUBECLIENT)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.REMOTECLIENT)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.AXCLIENT)) return true;  
                    if (entity.IsEqualOrSubtypeOf(EntityType.COOPERATIONSERVER)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.RECORDIROCOOPCONTACT)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.AXWILLERHAUS)) return true;
                    if (entity.IsEqualOrSubtypeOf(EntityType.PRIMARYNODE)) return true;
                    // Any type not matched above is hidden.
                    return false;
            }
        }

        /// <summary>
        /// Clears all 25 rights to -1. Each changed value runs its handler, so OnChangeCallback
        /// fires unless Loading, All is recomputed, and -1 is pushed into children that hold no
        /// positive value.
        /// </summary>
        public void ResetRightsAttributes()
        {
            CameraLive = -1;
            CameraRecorded = -1;
            CameraRecordedDelete = -1;
            CameraWriteProtection = -1;
            // Clearing PTZ already clears CameraPresetCreate through the coupling, so the write to
            // it below finds -1 and does nothing.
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
            // EventInterface is cleared before its commands; clearing commands does not touch
            // EventInterface, so both end at -1.
            EventInterface = -1;
            AccessControlUseDataEditor = -1;
            EventInterfaceCommands = -1;
        }

        /// <summary>
        /// True when every right is either checked or not editable, so locked or unavailable rights
        /// do not hold All back. Example: MapUse unchecked but disabled with all others checked
        /// gives true; one editable unchecked right gives false.
        /// </summary>
        public bool IsAllChecked =>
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
            (MapUseChecked || !MapUseEnabled) && (LayerUseChecked || !LayerUseEnabled) &&
            (ButtonUseChecked || !ButtonUseEnabled) && (ReportModeChecked || !ReportModeEnabled) &&
            (ReportModeTemplatesChecked || !ReportModeTemplatesEnabled) &&
            (CountingDataInterpretationChecked || !CountingDataInterpretationEnabled) &&
            (LPGroupUseChecked || !LPGroupUseEnabled) && (LPGroupChangeChecked || !LPGroupChangeEnabled) &&
            (EventInterfaceChecked || !EventInterfaceEnabled) && (AccessControlUseDataEditorChecked || !AccessControlUseDataEditorEnabled) &&
            (EventInterfaceCommandsChecked || !EventInterfaceCommandsEnabled);

        #endregion
    }
}

namespace DashboardNameSpace
{
    /// <summary>
    /// What a dashboard control asks of the selected tile: playback, PTZ, audio, door relay and
    /// input arming.
    /// </summary>
    public enum DashBoardOperation
    {
        None,
        Live,
        Playback,
        Play,
        Pause,
        Rewind,
        FastForward,
        JumpBackward,
        JumpFoward,
        Goto,
        Snapshot,
        PTZ_Up,
        PTZ_Down,
        PTZ_Left,
        PTZ_Right,
        PTZ_UpLeft,
        PTZ_UpRight,
        PTZ_DownLeft,
        PTZ_DownRight,
        PTZ_ZoomIn,
        PTZ_ZoomOut,
        PTZ_Preset1,
        GotoPreset,
        Mute,
        UnMute,
        VolumeChanged,
        OpenRelay,
        CloseRelay,
        RelayNormalMode,
        Arm,
        ArmTemp,
        ArmNormal,
        DisArm,
        DisarmTemp,
        DisarmNormal
    }
}

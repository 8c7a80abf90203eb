using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Each button is its own bit, so sets combine with bitwise OR and are tested with HasFlag; a
    /// new button needs an unused bit. Values start at 0x2, so no member is 0 and an empty set is
    /// default(VmsDialogButtons).
    /// </summary>
    [Flags]
    public enum VmsDialogButtons
    {
        /// <summary>OK</summary>
        OK = 0x00000002,

        /// <summary>仅限取消按钮</summary>
        Cancel = 0x00000004,

        /// <summary>Ja-Knopf</summary>
        Yes = 0x00000008,

        /// <summary>仅限 No-Button</summary>
        No = 0x00000010,

        /// <summary>Wiederholen-Button（再试）</summary>
        Retry = 0x00000020,

        /// <summary>忽略按钮</summary>
        Ignore = 0x00000040,

        /// <summary>Ja- und Nein-Button</summary>
        YesNo = Yes | No,

        /// <summary>OK- 和 Cancel-Button</summary>
        OkCancel = OK | Cancel,

        /// <summary>Ja-, Nein-, and Cancel-Button</summary>
        YesNoCancel = Yes | No | Cancel,

        /// <summary>OK-, Cancel-, and Retry 按钮</summary>
        OkCancelRetry = OK | Cancel | Retry,

        /// <summary>Cancel- and Ignore-Button</summary>
        CancelIgnore = Cancel | Ignore,
        // Names that callers use beside the ones above, each pointing at the set it stands for: the error, warning and
        // info boxes' OkOnly is OK, and RetryOnly is Retry; the dialog view model shows AGREE as a lone Yes, DISAGREE as a
        // lone No and OK_RETRY_CANCEL as OK, Retry and Cancel; IGNORE_RETRY_CANCEL is the Ignore | Retry that the error box
        // with ignore passes, whose Ignore and Cancel its callers test. YES_NO_CANCEL_IGNORE, which nothing passes and
        // whose case shows a lone Cancel, takes a value that no member had.
        AGREE = Yes,
        DISAGREE = No,
        IGNORE_RETRY_CANCEL = Ignore | Retry,
        OK_CANCEL = OkCancel,
        OK_RETRY_CANCEL = OkCancelRetry,
        OkOnly = OK,
        RETRY = Retry,
        RetryOnly = Retry,
        YES_NO = YesNo,
        YES_NO_CANCEL = YesNoCancel,
        YES_NO_CANCEL_IGNORE = 4096,
    }

    /// <summary>
    /// Not a flags type: Warning (0x30) equals Error | Question, so test for a member with
    /// equality, never with HasFlag.
    /// </summary>
    public enum VmsDialogImage
    {
        None = 0x00000000,
        Error = 0x00000010,
        Question = 0x00000020,
        Warning = 0x00000030,
        Information = 0x00000040,
        // Names that callers use beside the ones above, each pointing at the image it stands for: another spelling, the
        // warning that the generic event trigger list and the device check show (Exclamation, WarningImage).
        ERROR = Error,
        Exclamation = Warning,
        INFO = Information,
        QUESTION = Question,
        WARNING = Warning,
        WarningImage = Warning,
    }

    /// <summary>
    /// Values run 0 to 8 with None as the default, so an uninitialised result reads as None, not
    /// OK; Unknown covers any other outcome.
    /// </summary>
    public enum VmsDialogResult
    {
        /// <summary>Kein Rückgabewert</summary>
        None = 0,

        /// <summary>OK</summary>
        OK = 1,

        /// <summary>Cancel</summary>
        Cancel = 2,

        /// <summary>Abort</summary>
        Abort = 3,

        /// <summary>Retry</summary>
        Retry = 4,

        /// <summary>忽略</summary>
        Ignore = 5,

        /// <summary>Ja（是）</summary>
        Yes = 6,

        /// <summary>No</summary>
        No = 7,

        /// <summary>Unbekanntes Ergebnis</summary>
        Unknown = 8,
        // Names that callers use beside the ones above: another spelling points at that member; SaveScenario, which the
        // counting window tests and no dialog returns, takes a value that no member had.
        CANCEL = Cancel,
        IGNORE = Ignore,
        NO = No,
        Ok = OK,
        RETRY = Retry,
        SaveScenario = 9,
        YES = Yes,
    }

    /// <summary>
    /// The view mode switches between stripped and complete functionality.
    /// </summary>
    public enum VmsViewMode
    {
        /// <summary>
        /// Some controls disabled; e.g. Replay, Print, Export
        /// </summary>
        Reduced = 0,

        /// <summary>
        /// Full look and functionality
        /// </summary>
        Full = 1,
        // Names that callers use beside the ones above: the site map tree's Regular, the view that is not Full, is Reduced.
        Regular = Reduced,
    }

    /// <summary>
    /// Stored as a 16-bit signed value, so every member must fit in a short; Eperimental is -1 for
    /// that reason and takes no positive code.
    /// </summary>
    public enum WaveFormatTag : short
    {
        /// <summary>
        /// unspecified
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// PCM (Pulse Code Modulation)
        /// </summary>
        Pcm = 1,

        /// <summary>
        /// Microsoft ADPCM
        /// </summary>
        MsAdpcm = 2,

        /// <summary>
        /// a-LAW (used mainly in Europe)
        /// </summary>
        aLaw = 6,

        /// <summary>
        /// µ-LAW (used mainly in America and Japan)
        /// </summary>
        uLaw = 7,

        /// <summary>
        /// IMA ADPCM
        /// </summary>
        ImaAdpcm = 17,

        /// <summary>
        /// G.723
        /// </summary>
        G_723 = 20,

        /// <summary>
        /// GSM 6.10
        /// </summary>
        Gsm6_10 = 49,

        /// <summary>
        /// G.721
        /// </summary>
        G_721 = 64,

        /// <summary>
        /// Mpeg
        /// </summary>
        Mpeg = 80,

        /// <summary>
        /// Experimental
        /// </summary>
        Eperimental = -1,
    }
}

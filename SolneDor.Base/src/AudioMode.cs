namespace SolneDor.Base
{
	public enum AudioMode
    {
		None,
		Mixed,
        Pure,
		// Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
		AllPlaying = 3,
		ELEMENTARY_CLIP = 4,
		LiveAudio = 5,
		Off = 6,
		On = 7,
		StreamTrigger = 8,
    }
}

namespace VMS.Contract.Controller
{
    /// <summary>
    /// A playback command; its speed is 0 for stop and negative when playing backward.
    /// </summary>
    public class VideoCommand
    {
        private VideoCommand(float speed)
        {
            Speed = speed;
        }

        public float Speed { get; }

        public static VideoCommand Stop() => new VideoCommand(0);

        public static VideoCommand PlayForward(float speed) => new VideoCommand(speed);

        public static VideoCommand PlayBackward(float speed) => new VideoCommand(-speed);
    }
}

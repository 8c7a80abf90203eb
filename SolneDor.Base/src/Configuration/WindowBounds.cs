/*
 * Window position and size, defaulting to the top-left corner at 320 by 240 with Initialized
 * false.
 */
namespace SolneDor.Base.Configuration
{
	[System.Serializable]
    public class WindowBounds
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
		
		public bool Initialized { get; set; }

		public WindowBounds()
		{
			Initialized = false;
			Left = 0;
			Top = 0;
			Width = 320;
			Height = 240;
		}
    }
}

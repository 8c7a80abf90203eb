namespace SolneDor.Controls
{
    /// <summary>
    /// The edge or corner a borderless window is resized from: added to SC_SIZE (0xF000) in a WM_SYSCOMMAND, as Windows
    /// numbers them. The upper-case names are the spelling the side window uses.
    /// </summary>
    public enum ResizeDirection
    {
        Left = 1,
        Right = 2,
        Top = 3,
        TopLeft = 4,
        TopRight = 5,
        Bottom = 6,
        BottomLeft = 7,
        BottomRight = 8,
        LEFT = Left,
        RIGHT = Right,
        TOP = Top,
        TOPLEFT = TopLeft,
        TOPRIGHT = TopRight,
        BOTTOM = Bottom,
        BOTTOMLEFT = BottomLeft,
        BOTTOMRIGHT = BottomRight
    }
}

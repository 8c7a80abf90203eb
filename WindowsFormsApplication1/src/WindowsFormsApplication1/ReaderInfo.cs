namespace WindowsFormsApplication1
{
    /// <summary>
    /// A door: its door contact input (1) and its relay output (2), as one I/O string gives them.
    /// </summary>
    public enum DoorState
    {
        DoorContactOff = 0,
        DoorContactOn = 1,
        DoorRelayOn = 2,
        DoorContactOnRelayOn = 3
    }

    /// <summary>
    /// A reader's door: where its door contact and relay sit in its controller's I/O string, and
    /// the door state last read from it.
    /// </summary>
    public class ReaderInfo
    {
        public string ReaderName;
        public int ControllerID;
        public int inputNum;
        public int outputNum;
        public DoorState DoorState;

        public ReaderInfo(string readerName, int controllerID, int inputNum, int outputNum)
        {
            ReaderName = readerName;
            ControllerID = controllerID;
            this.inputNum = inputNum;
            this.outputNum = outputNum;
        }
    }

    /// <summary>
    /// Where an event shown on a tile came from: the grid, a drag onto the tile, or the tile's own
    /// context menu.
    /// </summary>
    public enum EventSourceType
    {
        Gird,
        Drag,
        TileRightClick
    }
}

namespace SolneDor.Media.GridObjects
{
    /// <summary>Event types of the advanced map that EventType does not name: elements were added to or removed from a map.</summary>
    internal enum EEventType : long
    {
        MapElementAddedOrRemoved = 100300
    }
}

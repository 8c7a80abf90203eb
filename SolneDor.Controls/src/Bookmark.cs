using System;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// A mark on a camera's timeline that archive mode shows and the bookmark overview lists.
    /// </summary>
    public interface Bookmark
    {
        long EventID { get; }
        string Name { get; }
        BookmarkType Type { get; }
        DateTime Timestamp { get; }
        string Text { get; }
        LightweightEntity Entity { get; set; }

        Bookmark DeepCopy();
    }

    public enum BookmarkType
    {
        UserComment
    }
}

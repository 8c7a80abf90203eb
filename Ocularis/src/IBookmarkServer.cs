using System.Collections.Generic;

namespace Ocularis
{
    /// <summary>
    /// DeleteBookmark has two overloads: by object, or by the integer from IBookmark.Id.
    /// </summary>
    public interface IBookmarkServer
    {
        /// <summary>
        /// Returns a new bookmark suitable for adding to this server.
        /// </summary>
        /// <returns>New bookmark</returns>
        IBookmark NewBookmark();

        /// <summary>
        /// Add a bookmark to this server.
        /// </summary>
        /// <param name="bookmark">The bookmark</param>
        void AddBookmark(IBookmark bookmark);

        /// <summary>
        /// Return all bookmarks.
        /// </summary>
        /// <returns>All bookmarks supported by this bookmark server</returns>
        IBookmarkList GetBookmarks();

        /// <summary>
        /// Delete given bookmark.
        /// </summary>
        void DeleteBookmark(IBookmark bookmark);

        /// <summary>
        /// Delete given bookmark.
        /// </summary>
        void DeleteBookmark(int bookmarkId);

        /// <summary>
        /// Returns a list of tags. Tags may or may not be supported, and data between servers will not be cross-compatible.
        /// </summary>
        /// <returns>List of user-defined tags for categorizing events</returns>
        IList<string> GetTags();

        /// <summary>
        /// Returns a list of cases. Cases may or may not be supported, and data between servers will not be cross-compatible.
        /// (Currently the case list is populated from the bookmarking database, but these will be user-defined in the future, and mapped to camera security levels.)
        /// </summary>
        /// <returns>List of user-defined cases for categorizing events</returns>
        IList<BookmarkCaseInfo> GetCases();

        /// <summary>
        /// Classification names as plain strings, like GetTags;
        /// IBookmarkServer2.GetClassificationList adds numeric ids.
        /// </summary>
        IList<string> GetClassifications();

        /// <summary>
        /// Read-only flag describing whether this server has bookmarking turned on.
        /// </summary>
        bool IsBookmarkingEnabled { get; }
    }
}

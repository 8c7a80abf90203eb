using System.Collections;
using System.Collections.Generic;

namespace Ocularis
{
	/// <summary>
	/// This class describes list of bookmarks. It also allows us to use some more advanced search functions.
	/// </summary>
    public interface IBookmarkList : IList<IBookmark>
    {
        /// <summary>
        /// Serializes the list to an XML string; the schema is up to each implementation.
        /// </summary>
        string ToXML();
    }
}

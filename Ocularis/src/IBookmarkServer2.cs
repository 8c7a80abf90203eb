/*
 * Extends the bookmark server with typed classification and tag lists, and adds that return new
 * IDs.
 */
using System.Collections.Generic;

namespace Ocularis
{
    public interface IBookmarkServer2 : IBookmarkServer
    {
        IList<IClassification> GetClassificationList();
        IList<ITag> GetTagList();
        int AddCaseReturnId(string name, string comment);
        int AddTagReturnId(string name);
    }
}

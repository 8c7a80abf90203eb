namespace Ocularis
{
	/// <summary>
	/// Case structure for folder/category association of bookmarks
	/// </summary>
	public class BookmarkCaseInfo
	{
        public int CaseID;
        public string Label;
        public string Comment;
        /// <summary>
        /// List controls display Label; returns null while Label is unset.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }
	}
}

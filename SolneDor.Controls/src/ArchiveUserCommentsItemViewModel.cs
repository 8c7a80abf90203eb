/*
 * Plain data holder for one archive user-comment row, whose time is kept as an already formatted
 * string; the parameterless constructor leaves all four values null.
 */
namespace SolneDor.Controls
{
    public class ArchiveUserCommentsItemViewModel
    {
        public string UserName { get; set; }
        public string Time { get; set; }
        public string Action { get; set; }
        public string Comment { get; set; }

        public ArchiveUserCommentsItemViewModel(string userName, string time, string action, string comment)
        {
            UserName = userName;
            Time = time;
            Action = action;
            Comment = comment;
        }

        public ArchiveUserCommentsItemViewModel()
        {
        }
    }
}

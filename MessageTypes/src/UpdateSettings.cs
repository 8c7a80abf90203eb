/*
 * Message carrying only a user id and password.
 */
namespace MessageTypes
{
    public class UpdateSettings
    {
        public int UserId { get; set; }
        public string Password { get; set; }
    }
}

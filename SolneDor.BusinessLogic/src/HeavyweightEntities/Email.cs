using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Holds the properties of an email notification.
    /// </summary>
    public class Email : ActionEntity
    {
        public string Recipients;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Email() : this(-1, "unnamed")
        {
        }

        /// <summary>
        /// Normal constructor.
        /// </summary>
        /// <param name="id">The entity ID (not -1).</param>
        /// <param name="name">Description of the action.</param>
        public Email(long id, string name) : this(id, name, 3003)
        {
        }

        /// <summary>
        /// Constructor allowing to specify the resource ID.
        /// </summary>
        /// <param name="id">The entity ID (not -1).</param>
        /// <param name="name">Description of the action.</param>
        /// <param name="mediaID">The short cut ID.</param>
        public Email(long id, string name, long mediaID) : base(id, name, EntityType.Email, mediaID)
        {
            // The name passed in becomes the initial recipient string, so the default constructor
            // gives "unnamed".
            Recipients = name;
        }
    }
}

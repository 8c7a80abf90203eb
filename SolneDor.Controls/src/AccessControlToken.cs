using System;
using System.Linq;
using System.Runtime.Remoting;

namespace SolneDor.Controls
{
    /// <summary>
    /// A credential held by a person, listed in AccessTokens. The validity fields and IsActive are
    /// plain data; nothing here compares them with the current time.
    /// </summary>
    public class AccessControlToken
    {
        /// <summary>
        /// Name of the Token
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Type of the token
        /// </summary>
        public String Type { get; set; }

        /// <summary>
        /// Id of the token
        /// </summary>
        public String ID { get; set; }

        /// <summary>
        /// PIn of the user
        /// </summary>
        public String Password { get; set; }

        /// <summary>
        /// ValidFrom date of the token
        /// </summary>
        public DateTime ValidFrom { get; set; }

        /// <summary>
        /// ValidTo if the token
        /// </summary>
        public DateTime ValidTo { get; set; }

        /// <summary>
        /// Is token activ
        /// </summary>
        public Boolean IsActive { get; set; }

        /// <summary>
        /// is only valid in valid from and valid to range
        /// </summary>
        public Boolean AlwaysValid { get; set; }

        public AccessControlTokenProfile Profile { get; set; }
        
    }

}

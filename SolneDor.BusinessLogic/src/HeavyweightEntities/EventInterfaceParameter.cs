using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Definition an event interface parameter.
    /// </summary>
    [Serializable]
    public class EventInterfaceParameter
    {
        /// <summary>
        /// The name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// The value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        /// Whether the value is a password.
        /// </summary>
        /// <value>
        /// The IsPassword.
        /// </value>
        public bool IsPassword { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality compares Name, Value and IsPassword; a null or different type gives false.
            EventInterfaceParameter param = obj as EventInterfaceParameter;
            if (param == null)
            {
                return false;
            }

            return string.Equals(Name, param.Name) && string.Equals(Value, param.Value) && IsPassword == param.IsPassword;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash combines only Name and Value, so parameters that differ just in IsPassword
            // share a hash, which stays consistent with Equals. A null Name or Value becomes an
            // empty string in the concatenation.
            return (Name + Value).GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Password values are masked as "***" so they do not reach logs.
            return string.Format("{0} {1}:{2} (IsPassword: {3})", nameof(EventInterfaceParameter), Name, IsPassword ? "***" : Value, IsPassword);
        }
    }
}

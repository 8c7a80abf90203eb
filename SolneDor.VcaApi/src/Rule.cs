using System.Collections.Generic;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// A rule of a channel: a list of simple RulePrimitives, its type, name and identifiers.
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// The simple building blocks of the rule.
        /// </summary>
        public List<RulePrimitive> Primitives = new List<RulePrimitive>();

        public RuleType Type;

        /// <summary>
        /// A unique label that is displayed to the user.
        /// </summary>
        public string Name = "";

        /// <summary>
        /// The ID the VCA software layer gave the rule; -1 until it was given one.
        /// </summary>
        public long ID = -1;

        /// <summary>
        /// The plugin's own identifier of the rule.
        /// </summary>
        public string ThirdPartyID = "";

        /// <summary>
        /// Only enabled rules raise alerts.
        /// </summary>
        public bool Enabled;

        public Rule()
        {
        }

        public Rule(string name)
        {
            Name = name;
        }
    }
}

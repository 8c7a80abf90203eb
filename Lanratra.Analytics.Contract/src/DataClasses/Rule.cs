using Lanratra.Analytics.Contract.Enums;
using System.Collections.Generic;
using System.Windows;

namespace Lanratra.Analytics.Contract.DataClasses
{
    /// <summary>A rule is a list of simple <c>RulePrimitives</c> that may be extended with more complex elements.</summary>
    public class Rule
    {
        /// <summary>The list of simple building blocks for a rule.</summary>
        public List<RulePrimitive> Primitives { get; set; } = new List<RulePrimitive>();

        /// <summary>
        /// When <c>Channel</c> is configuring this rule in the back-end,
        /// the type must be specified in order to decide what back-end side function is used to create the rule.
        /// </summary>
        public RuleType Type { get; set; }

        /// <summary>A unique label that will be displayed to the customer at some point. Can not contain invalid XML
        /// characters.</summary>
        public string Name { get; set; } = "";

        /// <summary>The description that is displayed to the customer at some point. Can not contain
        /// invalid XML characters.</summary>
        public string Description { get; set; } = "";

        /// <summary>
        /// Most back-ends will assign ids to Rules that they create, which will trigger <c>Alert</c>s
        /// to include their Rule's id. In order for Lanratra STUDIO to understand to which rule the other party refers,
        /// this id must be communicated to <c>Channel</c>
        /// directly after the rule has been added, using
        /// <c>Channel.SetLanratraRuleId</c>.
        /// </summary>
        public long Id { get; set; } = -1;

        /// <summary>If this Rule has ever been added to a <c>Channel</c>, this will
        /// be the identifier you chose. Otherwise, Id==-1 and ThirdPartyId==empty.</summary>
        public string ThirdPartyId { get; set; } = "";

        /// <summary>Only triggered events for enabled rules will be sent to Lanratra, of course.</summary>
        public bool Enabled { get; set; } = false;

        /// <summary>
        /// A new rule keeps Id at -1 until SetLanratraRuleId finds it by ThirdPartyId. If several
        /// rules share a ThirdPartyId, only the first one in GetRules receives the id.
        /// </summary>
        public Rule() { }

        /// <param name="name">A unique label that will be displayed to the customer at some point. Can not contain invalid XML
        /// characters.</param>
        public Rule(string name)
        {
            // The name is stored exactly as given. Callers must keep it unique and free of invalid
            // XML characters, because nothing here checks either rule.
            Name = name;
        }
    }

    /// <summary>This class contains rule elements with only few parameters,
    /// e.g. simple PolyLines in a fixed color.
    /// In contrast, a <c>Rule</c> may consist of many styled and
    /// configurable elements.</summary>
    public class RulePrimitive
    {
        /// <summary>A list of connected points, each <c>Point</c> with normalized coordinates
        /// in the 0..1 range.</summary>
        public List<Point> PolyPoints { get; set; } = new List<Point>();
    }
}

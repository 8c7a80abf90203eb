using SolneDor.Base;
using System.Xml.Serialization;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Helperclass for displaying rule type lists
    /// </summary>
    public struct VcaRuleTypeItem
    {
        private string _nameProperty;
        private VcaRuleBaseType _ruleTypeProperty;

        /// <summary>
        /// Get the name of the item
        /// </summary>
        /// <returns>Name</returns>
        public string Name
        {
            get
            {
                return _nameProperty;
            }
        }

        /// <summary>
        /// Get the rule type of the item
        /// </summary>
        /// <returns>RuleType</returns>
        public VcaRuleBaseType RuleType
        {
            get
            {
                return _ruleTypeProperty;
            }
        }

        #region Construction

        /// <summary>
        /// Create an instance of this class
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="type">rule type</param>
        public VcaRuleTypeItem(string name, VcaRuleBaseType type)
        {
            _nameProperty = name;
            _ruleTypeProperty = type;
        }

        #endregion Construction
    }
}

/*
 * Pairs a display name with a rule type, as a read-only value.
 */
using SolneDor.Base;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// The fields are only set in the constructor, so each item is immutable. A default instance
    /// has a null Name and the default RuleType.
    /// </summary>
    public struct VcaRuleTypeItem
    {
        public VcaRuleTypeItem(string name, VcaRuleBaseType type)
        {
            this._nameProperty = name;
            this._ruleTypeProperty = type;
        }

        private string _nameProperty;

        public string Name
        {
            get { return _nameProperty; }
        }

        private VcaRuleBaseType _ruleTypeProperty;

        public VcaRuleBaseType RuleType
        {
            get { return _ruleTypeProperty; }
        }

    }
}

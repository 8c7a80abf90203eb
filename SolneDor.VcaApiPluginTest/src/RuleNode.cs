/*
 * Wraps a Rule in a WinForms tree node whose label and lookup key are the rule's name.
 */
using SolneDor.VcaApi;
using System.Windows.Forms;

namespace SolneDor.VcaApiPluginTest
{
    public class RuleNode : TreeNode
    {
        public readonly Rule MyRule;

        public RuleNode(Rule rule)
        {
            MyRule = rule;
            Text = rule.Name;
            Name = rule.Name;
        }
    }
}

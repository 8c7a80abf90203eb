/*
 * Builds VaRule objects from the enabled counting templates supplied by the RecognitionAgent. Each
 * rule gets a root TreeObject whose children come from the templates' CombSign strings. The
 * constructor loads the initial rules and subscribes to heavyweight events. A RECOUNTING_TRIGGER
 * event rescans the templates. The rescan disposes rules whose template is disabled, passes
 * changed templates to existing rules, and sends unknown ones through the same AddRules path.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using System;

namespace SolneDor.VersatileApplicationBase
{
    #region Enums
    public enum VaRuleTypes
    {
        DEAULT,
        ENTITY_TYPE,
        IOBOX
    }

    /// <summary>
    /// GetMathSign sets these from the symbols "+", "-", "*" and "&amp;". Any other text gives
    /// NONE.
    /// </summary>
    public enum MathSigns
    {
        NONE,
        PLUS,
        MINUS,
        MULTIPLICATION,
        AND
    }
    #endregion
    /// <summary>
    /// One node of a rule's combination tree. It names a channel and rule and carries the sign that
    /// joins it to the others.
    /// </summary>
    public class TreeObject
    {
        public long ChannelID = -1;
        public long RuleID = -1;
        public Collection<TreeObject> Children = new Collection<TreeObject>();
        public TreeObject Parent;
        public MathSigns MathSign = MathSigns.NONE;

        public TreeObject()
        {
        }
    }

    public class ExtensionDeviceAlarmManagerExtension : ExtensionDevice
    {
        #region Properties
        /// <summary>
        /// The agent is looked up through InstallationManager on every access, using
        /// MyInstallationGuid.
        /// </summary>
        public EventAgent EventAgent
        {
            get
            {
                return InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EventAgent;
            }
        }

        public RecognitionAgent RecAgent
        {
            get
            {
                return InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).RecognitionAgent;
            }
        }
        #endregion

        private Collection<VaRule> VaRuleList = new Collection<VaRule>();

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionDeviceAlarmManagerExtension"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        public ExtensionDeviceAlarmManagerExtension(long id)
            : base(id, true, new Guid())

        {
            List<CountingTemplates> ruleList = new List<CountingTemplates>();
            // Only enabled templates with a positive IsReportingOrCounting value become rules.
            foreach (CountingTemplates templateData in this.RecAgent.GetAllTemplateData())
            {
                if (templateData.IsEnabled && templateData.IsReportingOrCounting > 0)
                {
                    ruleList.Add(templateData);
                }
            }
            this.AddRules(ruleList);
            // The subscription follows AddRules, so the initial rules exist before any recount
            // event is handled.
            this.EventAgent.HeavyweightEventReceived += new Action<HeavyweightEvent>(this.EventAgent_HeavyweightEventReceived);
        }

        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            if (obj.Type == EventType.RECOUNTING_TRIGGER)
            {
                List<CountingTemplates> addedRules = new List<CountingTemplates>();

                VaRule selectedVaRule = null;
                foreach (CountingTemplates templateData in this.RecAgent.GetAllTemplateData())
                {
                    bool contains = false;
                    foreach (VaRule vaRule in this.VaRuleList)
                    {
                        // Templates are matched to rules by Name only.
                        if (vaRule.Name == templateData.Name)
                        {
                            if (!templateData.IsEnabled)
                            {
                                vaRule.Dispose();
                                // The foreach stops right after Remove, so the modified collection
                                // is not enumerated again.
                                this.VaRuleList.Remove(vaRule);
                                break;
                            }
                            else
                            {
                                contains = true;
                                selectedVaRule = vaRule;
                            }
                        }
                    }
                    // A disabled template that matched a rule leaves contains false, but the
                    // enabled test keeps it from being re-added.
                    if (!contains)
                    {
                        if (templateData.IsEnabled && templateData.IsReportingOrCounting > 0 && !addedRules.Contains(templateData))
                        {
                            addedRules.Add(templateData);
                        }
                    }
                    else if (templateData.Alarm != -1)
                    {
                        // Only matched templates whose Alarm is not -1 are passed to the existing
                        // rule. selectedVaRule is then reset for the next template.
                        selectedVaRule.CheckChanges(templateData);
                        selectedVaRule = null;
                    }
                }
                this.AddRules(addedRules);
            }
        }

        private void AddRules(List<CountingTemplates> ruleList)
        {
            // The templates are expected to be grouped by rule Name and to carry CombSign as
            // "sign.index". signIndex tracks the index of the previous template and starts at 1.
            int signIndex = 1;
            Collection<TreeObject> children = new Collection<TreeObject>();
            string name = string.Empty;
            foreach (CountingTemplates templateData in ruleList)
            {
                // A CombSign without a '.' makes sign[1] throw, and a non-numeric index makes
                // Convert.ToInt32 throw.
                string[] sign = templateData.CombSign.Split('.');

                // A new VaRule is created only when the Name changes and the leading sign is one
                // of the four known symbols.
                if (name == string.Empty || name != templateData.Name)
                {
                    if (this.GetMathSign(sign[0]) != SolneDor.VersatileApplicationBase.MathSigns.NONE)
                    {
                        name = templateData.Name;
                        this.VaRuleList.Add(new VaRule(templateData.Name, MyInstallationGuid, templateData.AlarmValue, templateData.AlarmCondition, templateData.Alarm,this.ID,templateData.ResetInterval,templateData.ResetTime));
                    }
                }

                // While the index repeats, templates are collected as children. For example,
                // "+.1", "+.1", "-.2" gives two children, and the third template becomes the root.
                if (signIndex == Convert.ToInt32(sign[1]))
                {

                    TreeObject regularChild = new TreeObject();
                    regularChild.ChannelID = templateData.ChannelID;
                    regularChild.RuleID = templateData.RuleID;
                    regularChild.MathSign = this.GetMathSign(templateData.CombSign);

                    children.Add(regularChild);
                }
                else
                {
                    TreeObject root = new TreeObject();
                    root.ChannelID = templateData.ChannelID;
                    root.RuleID = templateData.RuleID;
                    root.MathSign = this.GetMathSign(templateData.CombSign);
                    // The children are copied before Clear, so the root keeps its own list while
                    // the shared buffer is reused for the next group.
                    root.Children = this.CopyChildren(children);

                    children.Clear();
                    // The root is attached to the most recently added VaRule. If no rule has been
                    // added yet, Last() throws.
                    this.VaRuleList.Last().Root = root;
                }
                // The next template is compared against this template's index, not against 1.
                signIndex = Convert.ToInt32(sign[1]);
            }
        }

        /// <summary>
        /// Only the collection is new; the TreeObject nodes themselves are shared with the source
        /// list.
        /// </summary>
        private Collection<TreeObject> CopyChildren(Collection<TreeObject> children)
        {
            Collection<TreeObject> copyOfChildren = new Collection<TreeObject>();
            foreach (TreeObject tmpChild in children)
            {
                copyOfChildren.Add(tmpChild);
            }
            return copyOfChildren;
        }

        private MathSigns GetMathSign(string mathSign)
        {
            MathSigns treeObjectMathSign = MathSigns.NONE;

            // Only the part before the first '.' is read, so a whole CombSign such as "-.2" can be
            // passed in.
            string sign = mathSign.Split('.')[0];
            switch (sign)
            {
                case "+":
                    treeObjectMathSign = MathSigns.PLUS;
                    break;
                case "-":
                    treeObjectMathSign = MathSigns.MINUS;
                    break;
                case "*":
                    treeObjectMathSign = MathSigns.MULTIPLICATION;
                    break;
                case "&":
                    treeObjectMathSign = MathSigns.AND;
                    break;
            }
            return treeObjectMathSign;
        }
        #endregion
    }
}

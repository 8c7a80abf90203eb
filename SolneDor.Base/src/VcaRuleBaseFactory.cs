/*
 * Turns a trigger type into a new rule object of the matching subclass, through one static method
 * that every caller goes through.
 */
namespace SolneDor.Base
{
    /// <summary>
    /// Holds no state, so calls are independent and each one returns a new instance that the caller
    /// owns.
    /// </summary>
    public class VcaRuleBaseFactory
    {
        /// <summary>
        /// Maps each trigger type to its rule subclass. A type without a case, including enum
        /// values added later, gets a plain VcaRuleBase instead of an exception.
        /// </summary>
        public static VcaRuleBase CreateRuleBase(VcaTriggerType type)
        {
            // Every case returns at once, so no case falls through and no break statements are
            // needed.
            switch (type)
            {
                case VcaTriggerType.APPEARS:
                    {
                        return new VcaRuleBaseAppears();
                    }
                case VcaTriggerType.DISAPPEARS:
                    {
                        return new VcaRuleBaseDisappears();
                    }
                case VcaTriggerType.ENTERS:
                    {
                        return new VcaRuleBaseEnters();
                    }
                case VcaTriggerType.EXITS:
                    {
                        return new VcaRuleBaseExits();
                    }
                case VcaTriggerType.INSIDE:
                    {
                        return new VcaRuleBaseInside();
                    }
                case VcaTriggerType.LEFT_BEHIND:
                    {
                        return new VcaRuleBaseLeftBehind();
                    }
                case VcaTriggerType.LOITERING:
                    {
                        return new VcaRuleBaseLoitering();
                    }
                case VcaTriggerType.TAKEN_AWAY:
                    {
                        return new VcaRuleBaseTakenAway();
                    }
                // Class names do not always echo the enum value; OCCUPANCY yields
                // VcaRuleBaseOccupies and DWELLTIME yields VcaRuleBaseDwells.
                case VcaTriggerType.OCCUPANCY:
                    {
                        return new VcaRuleBaseOccupies();
                    }
                case VcaTriggerType.DWELLTIME:
                    {
                        return new VcaRuleBaseDwells();
                    }
            }

            // This line is reached only when the switch matched no case, because every listed case
            // has already returned.
            return new VcaRuleBase();
        }
    }
}

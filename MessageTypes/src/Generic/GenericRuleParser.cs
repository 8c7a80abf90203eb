/*
 * Serializable record of a match mode and the pattern string it applies to.
 */
using System;

namespace MessageTypes.Generic
{
    [Serializable]
    public class GenericRuleParser
    {
        public enum PARSER_OPTION { EQUALS, STARTS_WITH, ENDS_WITH, CONTAINS, ADVANCED };

        public PARSER_OPTION _parserOption;
        public string _parserPattern;
    }
}

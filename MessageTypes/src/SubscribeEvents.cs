/*
 * Carries a subscription request whose optional filter is a tree of FilterNode objects, and
 * converts that tree to and from text. Parse reads either XML (text starting with '<') or Base64
 * of binary-serialized data, the latter limited by FilterNodeBinder to types from this assembly,
 * and returns null instead of throwing on bad input. ToString always writes the Base64 binary
 * form, so its output goes back through Parse's binary branch. GetEventRuleIds walks a parsed tree
 * and collects the rule ids it can read off equality tests joined by Or.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace MessageTypes
{
    /// <summary>
    /// Signals that all events should be sent to the sender of this message.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(FilterCombination))]
    [XmlInclude(typeof(FilterValueNode<int>))]
    [XmlInclude(typeof(FilterVariable<int>))]
    [XmlInclude(typeof(FilterNegation))]
    [XmlInclude(typeof(FilterComparison<int, int>))]
    [XmlInclude(typeof(FilterConstant<int>))]
    public class SubscribeEvents
    {
        /// <summary>
        /// Bit flags that callers may OR together; All is 0x1F, i.e. 0x1|0x2|0x4|0x8|0x10 = 31,
        /// every defined detail bit, while EventOnly (0) sets none.
        /// </summary>
        [Flags]
        public enum SubscriptionDetails
        {
            EventOnly = 0x0,    /// No extra details with each event
            EventSource = 0x1,  /// Standard camera information
            EventSensor = 0x2,	/// Information about sensor (Which sensor of the Source - can be 0 or more)
            EventRule = 0x4,    /// Rule information (What triggered the event).
            MappedSourcesRoot = 0x8,    /// Root display for each event, also includes the mapped sources of all other users
            ClosedUserRoot = 0x10,   /// Filter only events closed by the requesting user.
            All = 0x1F
        }

        public int UserId { get; set; }
        public string Password { get; set; }

        public string QueuePath { get; set; }

        public SubscriptionDetails SubscriptionDetail { get; set; }

        public bool SendOldOpenEvents { get; set; }

        /// <summary>
        /// May be null; GetEventRuleIds returns an empty list for a null tree.
        /// </summary>
        public FilterNode FilterExpression { get; set; }

        public TimeZone ClientTimeZone { get; set; }

        /// <summary>
        /// These XmlInclude entries let the XmlSerializer that Parse builds for the abstract
        /// FilterNode recognise and create each listed derived type; all listed generic forms use
        /// int type arguments.
        /// </summary>
        [Serializable]
        [XmlInclude(typeof(FilterCombination))]
        [XmlInclude(typeof(FilterConstant<int>))]
        [XmlInclude(typeof(FilterNegation))]
        [XmlInclude(typeof(FilterVariable<int>))]
        [XmlInclude(typeof(FilterComparison<int, int>))]
        [XmlInclude(typeof(FilterValueNode<int>))]
        public abstract class FilterNode
        {
            /// <summary>
            /// Only lets types of this assembly be created while reading a filter expression.
            /// </summary>
            private sealed class FilterNodeBinder : SerializationBinder
            {
                /// <summary>
                /// Resolves the assembly-qualified name without throwing (false) and accepts it
                /// only when it exists and lives in FilterNode's own assembly; anything else throws
                /// SerializationException, which Parse catches and turns into null.
                /// </summary>
                public override Type BindToType(string assemblyName, string typeName)
                {
                    var type = Type.GetType(typeName + ", " + assemblyName, false);
                    if (type == null || type.Assembly != typeof(FilterNode).Assembly)
                    {
                        throw new SerializationException("Unexpected type in filter expression: " + typeName);
                    }

                    return type;
                }
            }

            public static FilterNode Parse(string serializedText)
            {
                // Null or empty input gives null, not an exception.
                if (string.IsNullOrEmpty(serializedText))
                    return null;

                // Check format: first character is '<' we assume XML
                if (serializedText[0] == '<')
                {
                    // The text is written through a StreamWriter (UTF-8 by default) into a memory
                    // stream, flushed so the bytes are there, and rewound to 0; without the Flush
                    // or Seek the reader would start at the end and find nothing. Any failure
                    // while reading yields null.
                    try
                    {
                        var serializer = new XmlSerializer(typeof(FilterNode));
                        using (var memoryStream = new MemoryStream())
                        using (StreamWriter writer = new StreamWriter(memoryStream))
                        {
                            writer.Write(serializedText);
                            writer.Flush();
                            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                            return serializer.Deserialize(memoryStream) as FilterNode;
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
                else
                {
                    // Any other first character is taken as Base64 of a binary-serialized tree,
                    // with the binder checking each type as it is created. Bad Base64, a rejected
                    // type or a result that is not a FilterNode all end as null.
                    try
                    {
                        var serializer = new BinaryFormatter();
                        serializer.Binder = new FilterNodeBinder();
                        using (var memoryStream = new MemoryStream())
                        {
                            byte[] contentAsBytes = Convert.FromBase64String(serializedText);
                            memoryStream.Write(contentAsBytes, 0, contentAsBytes.Length);
                            memoryStream.Flush();
                            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                            return serializer.Deserialize(memoryStream) as FilterNode;
                        }
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }

            /// <summary>
            /// Always emits Base64 of the binary form, never XML; Base64 has no '&lt;', so
            /// Parse(node.ToString()) takes the binary branch and rebuilds the tree.
            /// </summary>
            public override string ToString()
            {
                using (var memoryStream = new MemoryStream())
                {
                    var serializer = new BinaryFormatter();
                    serializer.Serialize(memoryStream, this);
                    memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }

            /// <summary>
            /// Unreadable or empty text parses to null, so this yields an empty sequence rather
            /// than throwing.
            /// </summary>
            public static IEnumerable<int> ParseStandardToEventRuleIds(string serializedText)
            {
                var filterNode = Parse(serializedText);

                return GetEventRuleIds(filterNode);
            }

            /// <summary>
            /// Collects an id from a single equality leaf, or recursively from both sides of an Or,
            /// left before right; And, Xor, negations and other leaves add nothing, and duplicates
            /// are kept. Example: (rule == 5) Or ((rule == 7) Or (type == 3)) gives [5, 7], while
            /// (rule == 5) And (rule == 7) gives [].
            /// </summary>
            public static IEnumerable<int> GetEventRuleIds(FilterNode filterNode)
            {
                var ruleIds = new List<int>();

                if (filterNode == null)
                {
                    return ruleIds;
                }

                var filterComparison = filterNode as FilterComparison<int, int>;
                if (filterComparison != null)
                {
                    var filterRuleId = GetEventRuleId(filterComparison);
                    if (filterRuleId != null)
                    {
                        ruleIds.Add(filterRuleId.Value);
                    }
                }

                var filterCombination = filterNode as FilterCombination;
                if (filterCombination != null)
                {
                    if (filterCombination.Combination == FilterCombination.CombinationTypes.Or)
                    {
                        ruleIds.AddRange(GetEventRuleIds(filterCombination.Child1));
                        ruleIds.AddRange(GetEventRuleIds(filterCombination.Child2));
                    }
                }

                return ruleIds;
            }

            /// <summary>
            /// Reads an id only from the exact shape EventRuleId_Int32 variable == constant,
            /// variable as ChildValue1 and constant as ChildValue2; the reversed order (5 == rule),
            /// any other comparison or variable kind, or a missing child gives null.
            /// </summary>
            private static int? GetEventRuleId(FilterComparison<int, int> filterComparison)
            {
                if (filterComparison == null || filterComparison.ComparisonType != FilterComparison<int, int>.ComparisonTypes.Equal)
                {
                    return null;
                }

                var filterVariable = filterComparison.ChildValue1 as FilterVariable<int>;
                var filterConstant = filterComparison.ChildValue2 as FilterConstant<int>;

                if (filterVariable == null || filterVariable.ValueType != FilterVariable<int>.ValueTypes.EventRuleId_Int32 ||
                    filterConstant == null)
                {
                    return null;
                }

                return filterConstant.ConstantValue;
            }
        }

        /// <summary>
        /// Joins two subtrees; a parameterless instance has Combination And (0) and both children
        /// null.
        /// </summary>
        [Serializable]
        public class FilterCombination : FilterNode
        {
            public enum CombinationTypes
            {
                And = 0,
                Or,
                Xor
            };

            public FilterNode Child1 { get; set; }
            public FilterNode Child2 { get; set; }

            public CombinationTypes Combination { get; set; }

            /// <summary>
            /// XmlSerializer needs a public parameterless constructor to create each node type
            /// while reading.
            /// </summary>
            public FilterCombination()
            {
            }

            public FilterCombination(FilterNode child1, CombinationTypes combinartion, FilterNode child2)
            {
                this.Child1 = child1;
                this.Combination = combinartion;
                this.Child2 = child2;
            }
        }

        /// <summary>
        /// Compares two typed value nodes; only the int,int form is registered for XML and
        /// recognised by GetEventRuleIds. ComparisonType defaults to Equal (0).
        /// </summary>
        [Serializable]
        public class FilterComparison<T1, T2> : FilterNode
        {
            public enum ComparisonTypes
            {
                Equal,
                NotEqual,
                GreaterThan,
                LessThan,
                GreaterThanOrEqual,
                LessThanOrEqual
            };

            public FilterValueNode<T1> ChildValue1 { get; set; }
            public FilterValueNode<T2> ChildValue2 { get; set; }

            public ComparisonTypes ComparisonType { get; set; }

            public FilterComparison()
            {
            }

            public FilterComparison(FilterValueNode<T1> childValue1, ComparisonTypes comparisonType, FilterValueNode<T2> childValue2)
            {
                this.ChildValue1 = childValue1;
                this.ComparisonType = comparisonType;
                this.ChildValue2 = childValue2;
            }
        }

        [Serializable]
        public abstract class FilterValueNode<T> : FilterNode
        {
        }

        [Serializable]
        public class FilterConstant<T> : FilterValueNode<T>
        {
            public T ConstantValue { get; set; }

            public FilterConstant()
            {
            }

            public FilterConstant(T constantValue)
            {
                this.ConstantValue = constantValue;
            }
        }
        /// <summary>
        /// Wraps one subtree; GetEventRuleIds never looks inside it, so ids under a negation are
        /// not collected.
        /// </summary>
        [Serializable]
        public class FilterNegation : FilterNode
        {
            public FilterNode Child { get; set; }

            public FilterNegation()
            {
            }

            public FilterNegation(FilterNode child)
            {
                this.Child = child;
            }
        }
        /// <summary>
        /// Names an event field to compare against; ValueType defaults to Undefined, which
        /// GetEventRuleId rejects like every kind other than EventRuleId_Int32.
        /// </summary>
        [Serializable]
        public class FilterVariable<T> : FilterValueNode<T>
        {
            public enum ValueTypes
            {
                Undefined,
                TypeId_Int32,
                SourceId_Int32,
                PriorityId_Int32,
                EventRuleId_Int32
            };

            public ValueTypes ValueType { get; set; }

            public FilterVariable()
            {
            }

            public FilterVariable(ValueTypes valueType)
            {
                this.ValueType = valueType;
            }
        }
    }
}

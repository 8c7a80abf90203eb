using System;
using System.ComponentModel;
using System.Reflection;

namespace SolneDor.Base
{
    /// <summary>
    /// Reads the [Description] of enum members, and finds a member by its description.
    /// </summary>
    public static class EnumerationWithDescriptionExtensions
    {
        /// <summary>The member's [Description], else its name.</summary>
        public static string ToDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>The member whose description (else name) is the given text; default(T) when none is.</summary>
        public static T GetEnumFromDescription<T>(string description) where T : struct, Enum
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = field.GetCustomAttribute<DescriptionAttribute>();
                if ((attribute?.Description ?? field.Name) == description)
                {
                    return (T)field.GetValue(null);
                }
            }
            return default(T);
        }
    }
}

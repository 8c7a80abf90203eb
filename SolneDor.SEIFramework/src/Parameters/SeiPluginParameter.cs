/*
 * Attribute marking a property as a plugin parameter, with its lookup name, parse type, default
 * text and required and password flags; SeiPluginParameterManager reads it by reflection to list
 * and fill parameters.
 */
using System;

namespace SolneDor.SEIFramework.Parameters
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SeiPluginParameter : Attribute
    {
        public string Name { get; }
        public SeiPluginParameterType ParameterType { get; }
        public Type Type { get; }
        public string DefaultValue { get; }

        public bool IsRequired { get; }

        public bool IsPassword { get; }

        /// <summary>
        /// The default value is used only for optional parameters whose supplied value is missing
        /// or blank.
        /// </summary>
        public SeiPluginParameter(string name, SeiPluginParameterType parameterType, string defaultValue = "", bool isRequired = false, bool isPassword = false)
        {
            Name = name;
            ParameterType = parameterType;
            DefaultValue = defaultValue;
            IsRequired = isRequired;
            IsPassword = isPassword;
        }

    }
}

/*
 * Field-only attribute that holds one string, fixed by its constructor and read through
 * StringValue.
 */
using System;
namespace SolneDor.UpdateServer.Enums
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FeatureName : Attribute
    {
        public string StringValue { get; }

        public FeatureName(string value)
        {
            StringValue = value;
        }

    }
}

/*
 * Attribute for fields only that keeps a single string, set at construction and exposed read-only.
 */
using System;
namespace SolneDor.UpdateServer.Enums
{
    [AttributeUsage(AttributeTargets.Field)]
    public class KeyFileName : Attribute
    {
        public string StringValue { get; }

        public KeyFileName(string value)
        {
            StringValue = value;
        }
    }
}

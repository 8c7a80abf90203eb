/*
 * Attaches one string to a field; the constructor sets it and StringValue returns it unchanged
 * afterwards.
 */
using System;
namespace SolneDor.UpdateServer.Enums
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ProductName : Attribute
    {
        public string StringValue { get; }

        public ProductName(string value)
        {
            StringValue = value;
        }

    }
}

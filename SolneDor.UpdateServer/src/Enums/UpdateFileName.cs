/*
 * Field-only attribute carrying one string, stored by its constructor and afterwards readable, but
 * not writable, through StringValue.
 */
using System;

namespace SolneDor.UpdateServer.Enums
{
    [AttributeUsage(AttributeTargets.Field)]
    public class UpdateFileName : Attribute
    {
        public string StringValue { get; }

        public UpdateFileName(string value)
        {
            StringValue = value;
        }
    }
}

/*
 * A class attribute that holds one type name string; a class can carry only one.
 */
using System;

namespace SolneDor.LenelOnGuard.Connector.Response
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class LnlName : Attribute
    {
        public string Name;

        public LnlName(string name)
        {
            Name = name;
        }
    }
}

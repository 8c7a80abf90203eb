/*
 * Major and minor numbers with setters, so XML serialization can round-trip them.
 */
using System;


namespace Lanratra.Export.Contract.Entities
{
    public struct Version
    {
        public int Major { get; set; }
        public int Minor { get; set; }
    }
}

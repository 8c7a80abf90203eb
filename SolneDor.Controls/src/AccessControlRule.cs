///<summary>
///This class represents a right of a person, like accessing some door or seeing some parking slot. It contains the point, as well as validation periods.
/// </summary> 
using System;

namespace SolneDor.Controls
{
    /// <summary>
    /// One right of a person: a point plus its validity period. Name, ID and Type are stored apart
    /// from Point and can be set without it.
    /// </summary>
    public class AccessControlRule
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string Type { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public bool AlwaysValid { get; set; }

        public AccessControlPoint Point { get; set; }
        
    }
}

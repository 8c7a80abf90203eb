/// <summary>
/// This class represents a point which can be used in forms and rules for accesscontrol
/// </summary>
using System;

namespace SolneDor.Controls
{
    /// <summary>
    /// A target a right can point at. Type groups points for the type filter in the rights view
    /// model.
    /// </summary>
    public class AccessControlPoint
    {

        public string Name { get; set; }
        public string ID { get; set; }
        public string Type { get; set; }   
    }
}

using System;

namespace Ocularis
{
    /// <summary>
    /// This structure represents Rules and Event Sources. It is used to present them in the GUI
    /// </summary>
    public class EventNode
    {
        /// <summary>
        /// Node Types
        /// </summary>
        public enum enumNodeType
        {
            /// <summary>
            /// Event Source
            /// </summary>
            EVENT_SOURCE,

            /// <summary>
            /// Event Sensor
            /// </summary>
            EVENT_SENSOR,

            /// <summary>
            /// Event Rule
            /// </summary>
            EVENT_RULE
        };

        /// <summary>
        /// Type of the Node, Event Source, Rule, Sensor
        /// </summary>
        public enumNodeType NodeType;

        /// <summary>
        /// The GUID of the Item / Guid as a string
        /// </summary>
        public string Guid;

        /// <summary>
        /// Name of the Item / Event Source or other node
        /// </summary>
        public string Name;

        /// <summary>
        /// Array of Child Nodes
        /// </summary>
        public EventNode[] ChildNodes;

        /// <summary>
        /// Tree and list controls show the node by Name; a null Name yields null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

}

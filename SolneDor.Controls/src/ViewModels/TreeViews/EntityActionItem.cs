using System;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// One of the ways a configuration tree offers to create an entity: the key the create command is given, the name
    /// the menu shows, whether it may be chosen, and what it does.
    /// </summary>
    public class EntityActionItem
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        public Action Action { get; set; }
    }
}

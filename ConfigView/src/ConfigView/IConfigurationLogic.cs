using System;
using System.Drawing;
using Telerik.WinControls.UI;

namespace ConfigView
{
    /// <summary>
    /// What ConfigViewControl asks of the logic behind its tree and field editor.
    /// </summary>
    public interface IConfigurationLogic
    {
        /// <summary>Raised when the user starts editing the fields.</summary>
        event EventHandler EditMode;
        bool FillTree(RadTreeView tree);
        bool UpdateTree(RadTreeView tree);
        bool CanCreateNode(short pid, short EntityType);
        Image GetEntityImage(short entityType);
        void AddEntity(RadTreeNode node);
        void Exited();
        bool Insert(short pid);
        bool Update(short id, short pid);
        bool Cancel(short id);
        bool Display(short id);
        bool Display(short id, RadTreeNode node);
        bool Delete(short id);
    }
}

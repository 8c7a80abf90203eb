using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ConfigView.LogicalViewControls
{
    /// <summary>
    /// The cameras of a monitoring tab and the tile each one is shown on (0: none). The list is
    /// kept as a data set, NewDataSet/Table1 rows of EntityID, TileIndex and Name, which is what a
    /// layout saves and the tab searches.
    /// </summary>
    public class EntitiesControl : UserControl
    {
        public event EventHandler EntitiesUpdated;
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
        private DataSet entities;

        public EntitiesControl()
        {
            Controls.Add(grid);
            grid.CellEndEdit += delegate { if (EntitiesUpdated != null) EntitiesUpdated(this, EventArgs.Empty); };
        }

        /// <summary>
        /// Loads the list a layout saved (the NewDataSet under entityList, if any) and adds every
        /// camera of the provider that it lacks, on no tile.
        /// </summary>
        public void LoadGrid(XElement entityList, Dictionary<string, Dictionary<string, string>> cameraNames)
        {
            entities = new DataSet("NewDataSet");
            XElement saved = entityList == null ? null : entityList.Element("NewDataSet");
            if (saved != null)
                entities.ReadXml(new StringReader(saved.ToString()), XmlReadMode.InferSchema);
            if (entities.Tables.Count == 0)
                entities.Tables.Add("Table1");
            DataTable table = entities.Tables[0];
            foreach (string column in new[] { "EntityID", "TileIndex", "Name" })
                if (!table.Columns.Contains(column)) table.Columns.Add(column);
            foreach (Dictionary<string, string> cameras in cameraNames.Values)
                foreach (KeyValuePair<string, string> camera in cameras)
                    if (table.Select("EntityID = '" + camera.Key.Replace("'", "''") + "'").Length == 0)
                        table.Rows.Add(camera.Key, "0", camera.Value);
            grid.DataSource = table;
            grid.Columns["EntityID"].Visible = false;
            grid.Columns["Name"].ReadOnly = true;
        }

        public string GetEntityList()
        {
            return entities.GetXml();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Database;
using Telerik.WinControls.UI;
using EntityType = ConfigView.LogicalViewLogic.EntityType;

namespace ConfigView
{
    /// <summary>
    /// Field editor of one logical-view node: name, entity type, the entity it stands for (a
    /// provider camera or a reader, input or controller of the database), description and SOC.
    /// </summary>
    public class LogicalViewFields : UserControl
    {
        public event EventHandler EditMode;
        /// <summary>The tree node being edited; its text follows the name field.</summary>
        public RadTreeNode newnode;

        private readonly DB connection;
        private readonly Dictionary<string, Dictionary<string, string>> cameraNames;
        private readonly Dictionary<string, string> camerasNVR;
        private readonly TextBox txtName = new TextBox { Name = "txtName" };
        private readonly ComboBox cmbType = new ComboBox { Name = "cmbType" };
        private readonly ComboBox cmbEntity = new ComboBox { Name = "cmbEntity" };
        private readonly TextBox txtDescription = new TextBox { Name = "txtDescription" };
        private readonly ComboBox cmbSOC = new ComboBox { Name = "cmbSOC" };
        /// <summary>EntityID shown before editing; Update hands it on so the old link is re-derived.</summary>
        private string previousEntityId = "";
        private bool filling;

        public LogicalViewFields(DB DBConnection, Dictionary<string, Dictionary<string, string>> cameraNames, Dictionary<string, string> camerasNVR)
        {
            connection = DBConnection;
            this.cameraNames = cameraNames ?? new Dictionary<string, Dictionary<string, string>>();
            this.camerasNVR = camerasNVR ?? new Dictionary<string, string>();
            Size = new Size(420, 200);
            AddRow(0, "lblName", "Name", txtName);
            AddRow(1, "lblType", "Type", cmbType);
            AddRow(2, "lblEntity", "Entity", cmbEntity);
            AddRow(3, "lblDescription", "Description", txtDescription);
            AddRow(4, "lblSOC", "SOC", cmbSOC);
            cmbType.DropDownStyle = cmbEntity.DropDownStyle = cmbSOC.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (EntityType type in new[] { EntityType.Area, EntityType.Reader, EntityType.Camera, EntityType.Input, EntityType.Controller })
                cmbType.Items.Add(type);
            txtName.TextChanged += delegate { if (newnode != null && !filling) newnode.Text = txtName.Text; Edited(); };
            cmbType.SelectedIndexChanged += delegate { FillEntities(); Edited(); };
            cmbEntity.SelectedIndexChanged += delegate { Edited(); };
            txtDescription.TextChanged += delegate { Edited(); };
            cmbSOC.SelectedIndexChanged += delegate { Edited(); };
            if (ConfigViewControl.myTranslator != null)
                ConfigViewControl.myTranslator.TranslateForm(this);
        }

        private void AddRow(int row, string labelName, string caption, Control field)
        {
            Controls.Add(new Label { Name = labelName, Text = caption, Location = new Point(4, 8 + row * 30), Width = 90 });
            field.Location = new Point(100, 4 + row * 30);
            field.Width = 300;
            Controls.Add(field);
        }

        private void Edited()
        {
            if (!filling && EditMode != null)
                EditMode(this, EventArgs.Empty);
        }

        /// <summary>Fills a list with (ID, name) rows; a one-column query gives the ID as its name.</summary>
        private void FillItems(ComboBox box, string sql)
        {
            box.Items.Clear();
            DBDataReader reader = connection.CreateCommand(sql).ExecuteReader();
            if (reader == null)
                return;
            while (reader.Read())
            {
                string id = Convert.ToString(reader.GetInt32(0));
                box.Items.Add(new KeyValuePair<string, string>(id, sql.Contains("Name") ? reader.GetString(1) : id));
            }
            reader.Close();
            box.DisplayMember = "Value";
        }

        private void FillEntities()
        {
            cmbEntity.Items.Clear();
            switch (cmbType.SelectedItem == null ? EntityType.Unknown : (EntityType)cmbType.SelectedItem)
            {
                case EntityType.Camera:
                    foreach (KeyValuePair<string, Dictionary<string, string>> nvr in cameraNames)
                        foreach (KeyValuePair<string, string> camera in nvr.Value)
                            cmbEntity.Items.Add(new KeyValuePair<string, string>(camera.Key,
                                camera.Value + (camerasNVR.ContainsKey(camera.Key) ? " (" + camerasNVR[camera.Key] + ")" : "")));
                    cmbEntity.DisplayMember = "Value";
                    break;
                case EntityType.Reader:
                    FillItems(cmbEntity, "select ID, Name from Reader");
                    break;
                case EntityType.Input:
                    FillItems(cmbEntity, "select ID, Name from [Input]");
                    break;
                case EntityType.Controller:
                    FillItems(cmbEntity, "select ID, Name from Controller");
                    break;
            }
        }

        private static void Select(ComboBox box, string key)
        {
            box.SelectedIndex = -1;
            for (int i = 0; i < box.Items.Count; i++)
                if (((KeyValuePair<string, string>)box.Items[i]).Key == key)
                    box.SelectedIndex = i;
        }

        public void NewNode(RadTreeNode node)
        {
            newnode = node;
        }

        public void Exited()
        {
            newnode = null;
        }

        public void Clear()
        {
            UpdateFields("", EntityType.Unknown, "", "", 0, newnode);
        }

        public void UpdateFields(string name, EntityType entityType, string entityId, string description, int soc, RadTreeNode node)
        {
            filling = true;
            if (cmbSOC.Items.Count == 0)
                FillItems(cmbSOC, ConfigViewControl.GetUserSOC());
            newnode = node;
            txtName.Text = name;
            cmbType.SelectedItem = entityType;
            if (!cmbType.Items.Contains(entityType))
                cmbType.SelectedIndex = -1;
            FillEntities();
            Select(cmbEntity, entityId);
            txtDescription.Text = description;
            Select(cmbSOC, soc.ToString());
            previousEntityId = entityId;
            filling = false;
        }

        /// <summary>False when no name or no type is given.</summary>
        public bool GetValues(ref string name, ref EntityType entityType, ref string entityId, ref string description, ref string additionalDescription, ref int soc)
        {
            if (txtName.Text.Trim() == "" || cmbType.SelectedItem == null)
                return false;
            name = txtName.Text;
            entityType = (EntityType)cmbType.SelectedItem;
            entityId = cmbEntity.SelectedItem == null ? "" : ((KeyValuePair<string, string>)cmbEntity.SelectedItem).Key;
            description = txtDescription.Text;
            additionalDescription = previousEntityId;
            soc = cmbSOC.SelectedItem == null ? 0 : Convert.ToInt32(((KeyValuePair<string, string>)cmbSOC.SelectedItem).Key);
            return true;
        }

        public Image GetEntityImage(EntityType entityType)
        {
            switch (entityType)
            {
                case EntityType.Root: return Properties.Resources.root_tiny;
                case EntityType.Area: return Properties.Resources.area_tiny;
                case EntityType.Reader: return Properties.Resources.reader_tiny;
                case EntityType.Camera: return Properties.Resources.camera_tiny;
                case EntityType.Input: return Properties.Resources.Input_tiny;
            }
            return null;
        }
    }
}

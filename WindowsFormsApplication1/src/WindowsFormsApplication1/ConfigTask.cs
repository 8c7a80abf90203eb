/*
 * Hosts a configuration view in a docked document window. The constructor stores the task type,
 * global parameters, camera maps and both connection strings, then builds a ConfigViewControl from
 * them that fills the window. Callers run Init afterwards to let the control load, and later pass
 * tree refreshes and database switch notices through to it. Logical-view changes from the control
 * are raised again from this window, so listeners subscribe here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ConfigView;
using VideoPlusInterface;
using Telerik.WinControls.UI.Docking;
using Database;
using Telerik.WinControls.UI;

namespace WindowsFormsApplication1
{
    class ConfigTask : DocumentWindow
    {
        private ConfigViewControl configViewControl1;
        private Dictionary<string, string> _params = null;
        private Dictionary<string, Dictionary<string, string>> myCameraNames;
        private Dictionary<string, string> myCameraNVR;
        private string myConnectionString;
        private ConfigViewControl.ConfigurationTaskType _TaskType = ConfigViewControl.ConfigurationTaskType.Configuration;
        private string mySecondaryConnectionString;
        
        public ConfigTask(ConfigViewControl.ConfigurationTaskType TaskType, Dictionary<string, string> globalParams,
            Dictionary<string, Dictionary<string, string>> cameraNames, Dictionary<string, string> camerasNVR, string connectionString, string secondaryConnectionString)
        {
            _TaskType = TaskType;
            
            this._params = globalParams;
            this.myCameraNames = cameraNames;
            this.myConnectionString = connectionString;
            this.myCameraNVR = camerasNVR;
            this.mySecondaryConnectionString = secondaryConnectionString;
            // InitializeComponent reads these fields to build the inner control, so every
            // assignment above must come first, or the control would get default values.
            this.InitializeComponent();           
        }

        public event EventHandler LogicalViewChanged;

        private void InitializeComponent()
        {
            this.configViewControl1 = new ConfigViewControl(_TaskType, this._params, myCameraNames, myCameraNVR, myConnectionString, mySecondaryConnectionString);
            this.SuspendLayout();
            // 
            // configViewControl1
            // 
            this.configViewControl1.Location = new System.Drawing.Point(0, 0);
            this.configViewControl1.Name = "configViewControl1";
            this.configViewControl1.Size = new System.Drawing.Size(634, 501);
            this.configViewControl1.Dock = DockStyle.Fill;
            this.configViewControl1.TabIndex = 0;
            this.configViewControl1.LogicalViewChanged += new EventHandler(configViewControl1_LogicalViewChanged);
            
            // 
            // ConfigTask
            // 
            this.Controls.Add(this.configViewControl1);
            this.ResumeLayout(false);

        }
        public bool Init()
        {
            return configViewControl1.init();
        }
        void configViewControl1_LogicalViewChanged(object sender, EventArgs e)
        {
            if (this.LogicalViewChanged != null)
            {
                // Raised with this window as sender, so handlers see the ConfigTask rather than
                // the inner control.
                this.LogicalViewChanged(this, new EventArgs());
            }
         }

        public void RefreshLogicalView()
        {
            configViewControl1.RefreshTree();
        }


        public void DatabaseStatusChanged(DBConnectionManager.DatabaseSwitchType status)
        {
            // Convert.ToInt16 yields the enum's numeric value, which the control accepts as an
            // int.
            int dbSwitch = Convert.ToInt16(status);
            configViewControl1.DatabaseStatusChanged(dbSwitch);           
        }

        private void radSplitContainer1_Click(object sender, EventArgs e)
        {

        }
       
    }

    

}

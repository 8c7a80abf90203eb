/*
 * Backs a configuration page for a gateway service entity. UpdateViewModel copies the entity's
 * name, enabled flag and network settings into bindable properties, the page edits them, and
 * UpdateEntity writes them back before handing over to the base page. The SOAP, RTSP, NodeJS,
 * single-port and display-agent values are exchanged only when the layered entity is a
 * RuntimeGatewayService; otherwise only the name and enabled state move. DataValid checks the name
 * before any base validation, DataReasonable reports nothing, and BeforeSave shows an info dialog
 * when the single-port option is being switched on.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using System;
using System.Collections.Generic;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class GatewayServiceConfigPageViewModel : HostInfoConfigPageViewModel
    {

        /*=================== PROPERTIES ====================*/
        #region Properties
        private string _entityName;
        /// <summary>
        /// Der Entityname
        /// </summary>
        public string EntityName
        {
            get { return this._entityName; }
            // Every setter in this region stores the value and then raises OnPropertyChanged with
            // false and the property's name, so the name string must match the property exactly
            // for the change to reach bindings.
            set
            {
                this._entityName = value;
                this.OnPropertyChanged(false, "EntityName");
            }
        }
  

        private string _soapIP;
        /// <summary>
        /// Die IP-Adresse auf der der SOAP-Server auf eingehende Requests lauscht.
        /// </summary>
        public string SoapIP
        {
            get { return this._soapIP; }
            set
            {
                this._soapIP = value;
                this.OnPropertyChanged(false, "SoapIP");
            }
        }


        private int _soapPort;
        /// <summary>
        /// Der TCP-Port auf dem der SOAP-Server eingehende Requests entgegen nimmt.
        /// </summary>
        public int SoapPort
        {
            get { return this._soapPort; }
            set
            {
                this._soapPort = value;
                this.OnPropertyChanged(false, "SoapPort");
            }
        }


        private int _rtspPort;

        public int RtspPort
        {
            get { return this._rtspPort; }
            set
            {
                this._rtspPort = value;
                this.OnPropertyChanged(false, "RtspPort");
            }
        }

        private int _nodeJSPort;

        public int NodeJSPort
        {
            get { return this._nodeJSPort; }
            set
            {
                this._nodeJSPort = value;
                this.OnPropertyChanged(false, "NodeJSPort");
            }
        }

        private int _displayAgentTcpPort;

        public int DisplayAgentTcpPort
        {
            get { return this._displayAgentTcpPort; }
            set
            {
                this._displayAgentTcpPort = value;
                this.OnPropertyChanged(false, "DisplayAgentTcpPort");
            }
        }

        private bool _useDisplayAgentTcp;

        public bool UseDisplayAgentTcp
        {
            get { return this._useDisplayAgentTcp; }
            set
            {
                this._useDisplayAgentTcp = value;
                this.OnPropertyChanged(false, "UseDisplayAgentTcp");
            }
        }

        private bool _useOnePort;

        public bool UseOnePort
        {
            get { return this._useOnePort; }
            set
            {
                this._useOnePort = value;
                this.OnPropertyChanged(false, "UseOnePort");
            }
        }

        private bool _entityEnabled;
        public bool EntityEnabled
        {
            get { return this._entityEnabled; }
            set
            {
                this._entityEnabled = value;
                this.OnPropertyChanged(false, "EntityEnabled");
            }
        }
        #endregion

        /*=================== METHODS ====================*/
        #region Constructor
        public GatewayServiceConfigPageViewModel()
            : base()
        {
            // The caption is assigned while IgnoreModified is true and the flag is dropped right
            // after, the same pattern UpdateViewModel uses when loading values.
            this.IgnoreModified = true;
            this.PageCaption = Resource1.Common_General;
            this.IgnoreModified = false;
        }

        #endregion

        #region Updates

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // IgnoreModified is raised before the base load and cleared only after the last copy,
            // so every value pulled from the entity is assigned under that flag.
            this.IgnoreModified = true;
            // The base call runs first, and the reads below use LayerHeavyweightEntity only after
            // it has run.
            base.UpdateViewModel(entityAgent, ignoreModified);

            this.EntityName = this.LayerHeavyweightEntity.Name;
            EntityEnabled = LayerHeavyweightEntity.Enabled;

            // For any other entity type the as-cast yields null, and the network properties keep
            // whatever they held before, for example zero ports right after construction.
            RuntimeGatewayService runTimeHW = this.LayerHeavyweightEntity as RuntimeGatewayService;

            if (runTimeHW != null)
            {
                this.SoapPort = runTimeHW.SoapPort;
                this.SoapIP = runTimeHW.SoapIP;

                this.RtspPort = runTimeHW.RtspPort;
                this.NodeJSPort = runTimeHW.NodeJSPort;

                this.UseOnePort = runTimeHW.UseOnePort;
                this.UseDisplayAgentTcp = runTimeHW.UseDisplayAgentTcp;
                this.DisplayAgentTcpPort = runTimeHW.DisplayAgentTcpPort;
            }
            this.IgnoreModified = false;
            
        }

        public override DataValidResult DataValid()
        {
            // An invalid name returns at once, so base.DataValid is reached only when the name
            // check passes.
            DataValidResult dataResult = NameValid(this.EntityName);
            if (!(dataResult.IsValid))
            {
                // Example: if NameValid fails with a null or empty Message, the result carries
                // AddEntityNameNotUniqueDefault formatted with the current EntityName; if it fails
                // with its own text, that text is kept.
                bool noMessage = (dataResult.Message == null || dataResult.Message.Equals(string.Empty));
                string buildMessage = string.Format(Resource1.AddEntityNameNotUniqueDefault , this.EntityName);
                string congregatedMessage = noMessage ? buildMessage : dataResult.Message;
                return new DataValidResult(false, congregatedMessage);
            }
            return base.DataValid();
        }

        public override List<DataValidResult> DataReasonable()
        {
            // Returns a new empty list without calling the base, so this page contributes no
            // reasonableness findings.
            List<DataValidResult> dataReasonable = new List<DataValidResult>();

            return dataReasonable;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // The writes mirror UpdateViewModel and are made before base.UpdateEntity, so the new
            // name and settings are already on the entity when the base runs.
            this.LayerHeavyweightEntity.Enabled = EntityEnabled;
            this.LayerHeavyweightEntity.Name = this.EntityName;           
            RuntimeGatewayService runTimeHW = this.LayerHeavyweightEntity as RuntimeGatewayService;

            if (runTimeHW != null)
            {
                runTimeHW.SoapPort = this.SoapPort;
                runTimeHW.SoapIP = this.SoapIP;

                runTimeHW.RtspPort = this.RtspPort;
                runTimeHW.NodeJSPort = this.NodeJSPort;

                runTimeHW.UseOnePort = this.UseOnePort;
                runTimeHW.DisplayAgentTcpPort = this.DisplayAgentTcpPort;
                runTimeHW.UseDisplayAgentTcp = this.UseDisplayAgentTcp;
            }

            base.UpdateEntity(entityAgent);
        }

        public override void BeforeSave()
        {
            // Compares the page value with the value still stored on the entity, so the info
            // appears only when the option goes from off to on. The direct cast requires the
            // entity to be a RuntimeGatewayService, and the info is shown before base.BeforeSave
            // runs.
            if (this.UseOnePort && (!((RuntimeGatewayService)LayerHeavyweightEntity).UseOnePort))
            {
                ShowInfo(Resource1.Common_Caption_Info, Resource1.UseOnePortForWebclientWarning);
            }
            base.BeforeSave();
        }
        #endregion
    }
}

using System;
using System.Collections;
using System.ServiceProcess;
using System.ComponentModel;

using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace SolneDor.UpdateServerImpl
{
    public class UpdateServer : ServiceBase
    {
        private UpdateServerControl CtrlServer;
        private IContainer components;

        public UpdateServer()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            CtrlServer = new UpdateServerControl(this);          
            if (!CtrlServer.LoadConfiguration())
            {
                Stop();
            }

            long port = CtrlServer.Port;


            BinaryServerFormatterSinkProvider binProv = new BinaryServerFormatterSinkProvider();
            binProv.TypeFilterLevel = TypeFilterLevel.Full;

            IDictionary TcpPort = new Hashtable();
            TcpPort["port"] = port;
            TcpPort["secure"] = false;

            TcpServerChannel channel = new TcpServerChannel(TcpPort, binProv);
            ChannelServices.RegisterChannel(channel, false);

            RemotingServices.Marshal(CtrlServer, "server", Type.GetType("UpdateServer.UpdateServerControl"));
            
            base.OnStart(args);
        }

        protected override void OnStop()
        {
            try
            {
                if (CtrlServer != null)
                {
                    CtrlServer.ShutdownUploadManager();
                    CtrlServer.WriteGroupInformation();
                    CtrlServer.WriteSettings();
                }
            }
            catch (Exception)
            {
            }
            base.OnStop();
        }

        #region Designer Stuff

        // This method is required for support of the Windows.Forms Designer.
        // Do not use the code editor to modify the contents of this method.
        private void InitializeComponent()
        {
            this.components = new Container();
            this.ServiceName = "Service1";
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

    }
}

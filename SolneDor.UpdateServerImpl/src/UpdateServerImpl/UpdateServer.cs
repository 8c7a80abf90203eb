using System;
using System.Collections;
using System.IO.Abstractions;
using System.Reflection;
using System.ServiceModel.Web;
using System.ServiceProcess;
using System.ComponentModel;

using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using SolneDor.UpdateServer.Enums;
using SolneDor.UpdateServerImpl.Helper;

namespace SolneDor.UpdateServerImpl
{
    public class UpdateServer : ServiceBase
    {
        private UpdateServerControl CtrlServer;
        private WebServiceHost _uploadHost;
        private IContainer components;

        public UpdateServer()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // The product is the one this service was built for; the upload manager's endpoint is
            // configured in the program's configuration file.
            Oem product = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product.GetProduct() ?? Oem.UNSPECIFIC;
            SolneDor.UpdateServer.UploadManager uploadManager = UploadManagerFactory.Create();
            CtrlServer = new UpdateServerControl(product, null, uploadManager, new FileSystem());
            _uploadHost = new WebServiceHost(uploadManager);
            _uploadHost.Open();
            if (!CtrlServer.LoadConfiguration())
            {
                Stop();
                return;
            }

            long port = CtrlServer.Port;


            BinaryServerFormatterSinkProvider binProv = new BinaryServerFormatterSinkProvider();
            binProv.TypeFilterLevel = TypeFilterLevel.Low;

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
                    CtrlServer.Shutdown();
                    _uploadHost?.Close();
                }
            }
            catch (Exception)
            {
            }
            base.OnStop();
        }

        /// <summary>
        ///     Runs the service in this console until Enter is pressed (or the input ends).
        /// </summary>
        internal void RunInConsole(string[] args)
        {
            OnStart(args);
            Console.WriteLine("Update server started on port " + CtrlServer.Port + ", press Enter to stop.");
            Console.ReadLine();
            OnStop();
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

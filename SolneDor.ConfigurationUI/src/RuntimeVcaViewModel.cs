using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using SolneDor.Base;
using System.Windows.Controls.Primitives;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Read-only description of a running analytics service; values are set only by the constructor
    /// or a subclass.
    /// </summary>
    public class RuntimeVcaViewModel
    {
        /// <summary>
        /// Gets a the IP of the running vca. Needed so wen can show extended status information of the underlying sensor.
        /// </summary>
        public string IP { get; protected set; }

        /// <summary>
        /// Gets the vca's ID.
        /// </summary>
        public long ID { get; protected set; }

        /// <summary>
        /// Gets the vca manufacturer.
        /// </summary>
        public string Manufacturer { get; protected set; }

        /// <summary>
        /// Gets Versionstring
        /// </summary>
        public string Version { get; protected set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        public string Type { get; protected set; }

        /// <summary>
        /// Gets the installation-id.
        /// </summary>
        public Guid InstallationID { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeVcaViewModel"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="installationID">The installation ID of the runtime.</param>
        /// <param name="id">The ID.</param>
        /// <param name="ip">The ip.</param>
        /// <param name="manufacturer">The manufacturer.</param>
        /// <param name="version">The version.</param>
        /// <param name="type">The type.</param>
        public RuntimeVcaViewModel(string name, Guid installationID, long id, string ip, string manufacturer, string version, string type)
        {
            ID = id;
            IP = ip;
            Manufacturer = manufacturer;
            Version = version;
            InstallationID = installationID;
            Name = name;
            Type = type;
        }

        /// <summary>
        /// Gets the <see cref="System.String"/> representation of this instance.
        /// </summary>
        /// <returns><see cref="System.String"/> representation of this instance.</returns>
        public override string ToString()
        {
            return Name + " (" + IP + ")";
        }
    }
}

/*
 * Bundles a VA module type with two factory delegates: one that builds a
 * VersatileApplicationConfig from an IFileSystem and one that builds a Runtime from an int and an
 * IConfigFactory. All three values are set once in the constructor and are exposed only through
 * read-only properties.
 */
using System;
using System.IO.Abstractions;
using SolneDor.VersatileApplicationBase;
using SolneDor.VersatileApplicationBase.AVExport;
using SolneDor.VersatileApplicationBase.AnalyticsPipeline;
using SolneDor.VersatileApplicationBase.Transcoding;
using SolneDor.VersatileApplicationBase.DigitalBarriers;
using SolneDor.VersatileApplicationBase.EventInterface;
using SolneDor.VersatileApplicationBase.GenericAccessControl;
using SolneDor.VersatileApplicationBase.GenericAnalytics;

namespace BrateRio
{
    using VaModuleType = SolneDor.VersatileApplicationBase.VaModuleType;

    /// <summary>
    /// Used for RuntimeFactory. Contains information to create a runtime which is need for this version of braterio.exe. 
    /// </summary>
    public class RuntimeCreateInfo
    {
        /// <summary>
        /// No argument is checked, so a null delegate is stored as given and fails only when
        /// something invokes it.
        /// </summary>
        public RuntimeCreateInfo(VaModuleType type, Func<IFileSystem, VersatileApplicationConfig> configCreator, Func<int, IConfigFactory, Runtime> runTimeCreator)
        {
            Type = type;
            ConfigCreator = configCreator;
            RunTimeCreator = runTimeCreator;
        }

        public VaModuleType Type { get; }
        public Func<int, IConfigFactory, Runtime> RunTimeCreator { get; }
        public Func<IFileSystem, VersatileApplicationConfig> ConfigCreator { get; }
    }
}

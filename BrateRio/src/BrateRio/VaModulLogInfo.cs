/*
 * Immutable record that pairs a VA module type with its display name, log file base name and
 * logging configuration file name, all set once in the constructor.
 */
using System;
using SolneDor.VersatileApplicationBase;

namespace BrateRio
{
    internal class VaModulLogInfo
    {
        public VaModulLogInfo(VaModuleType type, String name, String logFile, String loggingConfigFile)
        {
            Type = type;
            Name = name;
            LogFile = logFile;
            LoggingConfigFile = loggingConfigFile;
        }


        public VaModuleType Type { get; }
        public String Name { get; }
        public String LogFile { get; }
        public String LoggingConfigFile { get; }
    }
}

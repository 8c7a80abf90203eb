/*
 * Build metadata constants for this assembly, covering version strings, name, configuration,
 * source commit and release flags.
 */
using System;

static class ThisAssembly
{
    internal const string AssemblyVersion = "3.0.0.0";
    internal const string AssemblyFileVersion = "3.0.748.0";
    internal const string AssemblyInformationalVersion = "3.0.748-beta+5586c5eea2";
    internal const string AssemblyName = "Lanratra.Export.Advanced.Contract";
    internal const string AssemblyConfiguration = "Debug";
    internal const string GitCommitId = "5586c5eea2a864baacabca8e40dcb04178b02a5a";
    internal const bool IsPublicRelease = false;
    internal const bool IsPrerelease = true;
    internal const string RootNamespace = "Lanratra.Export.Advanced.Contract";
    /// <summary>
    /// Built from a UTC tick count; it is static readonly rather than const because C# does not
    /// allow DateTime constants.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(637695559150000000L, DateTimeKind.Utc);
}

using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

/// <summary>
/// Provides access to the compile-time Git commit ID and build metadata for the containing assembly.
/// </summary>
/// <remarks>
/// An instance of this class is emitted into the project during each (non-empty) compilation.
/// </remarks>
[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.3.37.35081")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly {
    /// <summary>
    /// The version specified in the assembly attribute.i.e. [assembly: <see cref="AssemblyVersionAttribute"/>("...")].
    /// </summary>
    internal const string AssemblyVersion = "3.0.0.0";

    /// <summary>
    /// The file version specified in the assembly attribute. i.e. [assembly: <see cref="AssemblyFileVersionAttribute"/>("...")].
    /// </summary>
    internal const string AssemblyFileVersion = "3.0.748.0";

    /// <summary>
    /// The informational version specified in the assembly attribute. i.e. [assembly: <see cref="AssemblyInformationalVersionAttribute"/>("...")].
    /// </summary>
    internal const string AssemblyInformationalVersion = "3.0.748-beta+5586c5eea2";

    /// <summary>
    /// Tthe assembly name specified in the project settings.
    /// </summary>
    internal const string AssemblyName = "Lanratra.Export.Contract";

    /// <summary>
    /// Tthe assembly title specified in the project settings.
    /// </summary>
    internal const string AssemblyTitle = "Lanratra.Export.Contract";

    /// <summary>
    /// Tthe assembly configuration specified in the project settings.
    /// </summary>
    internal const string AssemblyConfiguration = "Debug";


    /// <summary>
    /// The full Git hash of the current commit.
    /// </summary>
    internal const string GitCommitId = "5586c5eea2a864baacabca8e40dcb04178b02a5a";

    /// <summary>
    /// The date of the HEAD Git commit.
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(2021, 10, 11, 13, 31, 55, 0, DateTimeKind.Utc);

    /// <summary>
    /// Whether the assembly is a public release build.
    /// </summary>
    internal const bool IsPublicRelease = false;

    /// <summary>
    /// Whether the assembly is a prerelease build.  Prerelease builds are defined as those not building in the "release" position (i.e. main branch or a release branch).
    /// </summary>
    internal const bool IsPrerelease = true;

    /// <summary>
    /// Gets the root namespace of the project.
    /// </summary>
    internal const string RootNamespace = "Lanratra.Export.Contract";
}

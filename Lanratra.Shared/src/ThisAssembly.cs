[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.3.37.35081")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    internal const string AssemblyVersion = "3.0.0.0";
    internal const string AssemblyFileVersion = "3.0.748.0";
    internal const string AssemblyInformationalVersion = "3.0.748-beta+5586c5eea2";
    internal const string AssemblyName = "Lanratra.Shared";
    internal const string AssemblyTitle = "Lanratra.Shared";
    internal const string AssemblyConfiguration = "Debug";
    internal const string GitCommitId = "5586c5eea2a864baacabca8e40dcb04178b02a5a";
    internal const bool IsPublicRelease = false;
    internal const bool IsPrerelease = true;
    internal const string RootNamespace = "Lanratra.Shared";
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(637695559150000000, System.DateTimeKind.Utc);
}

using System.Reflection;

[assembly: AssemblyVersion("7.5.1.6")]

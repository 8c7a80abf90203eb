using System.Runtime.CompilerServices;

// The add-hardware helper's CreateDevice and CopyDevice are internal; tests/060_SolneDorConfigurationUI.Tests calls them.
[assembly: InternalsVisibleTo("060_SolneDorConfigurationUI.Tests")]

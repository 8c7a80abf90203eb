using System.Runtime.CompilerServices;

// The add-hardware helper's CreateDevice and CopyDevice are internal; tests/SolneDor.ConfigurationUI.Tests calls them.
[assembly: InternalsVisibleTo("SolneDor.ConfigurationUI.Tests")]

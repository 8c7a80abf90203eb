using System.Runtime.CompilerServices;

// The tests feed samples to the handlers as the graph agent does (PushNewSample is internal).
[assembly: InternalsVisibleTo("SolneDor.Media.Tests")]
[assembly: InternalsVisibleTo("SolneDor.VersatileApplicationBase")]

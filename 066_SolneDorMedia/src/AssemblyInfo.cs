using System.Runtime.CompilerServices;

// The tests feed samples to the handlers as the graph agent does (PushNewSample is internal).
[assembly: InternalsVisibleTo("066_SolneDorMedia.Tests")]
[assembly: InternalsVisibleTo("SolneDor.VersatileApplicationBase")]

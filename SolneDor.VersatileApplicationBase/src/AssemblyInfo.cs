using System.Runtime.CompilerServices;

// The tests set the fields that a module runtime gives its devices (ports, plug-ins, channel maps).
[assembly: InternalsVisibleTo("SolneDor.VersatileApplicationBase.Tests")]

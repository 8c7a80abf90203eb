using System.Runtime.CompilerServices;

// The G.711 encoders are internal; the first commit's audio test (tests/059_SolneDorBusinessLogic.Tests) calls them.
[assembly: InternalsVisibleTo("059_SolneDorBusinessLogic.Tests")]

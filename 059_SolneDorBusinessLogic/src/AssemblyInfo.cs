using System.Runtime.CompilerServices;

// The G.711 encoders are internal; the audio test ClientToDMAudioTests (tests/059_SolneDorBusinessLogic.Tests) calls them.
[assembly: InternalsVisibleTo("059_SolneDorBusinessLogic.Tests")]

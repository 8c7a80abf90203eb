using System.Runtime.CompilerServices;

// The G.711 encoders are internal; the audio test ClientToDMAudioTests (tests/SolneDor.BusinessLogic.Tests) calls them.
[assembly: InternalsVisibleTo("SolneDor.BusinessLogic.Tests")]

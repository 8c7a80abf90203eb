using System.Runtime.CompilerServices;

// The mode change's comment rule (ViewModels.ChangeModeCommentProvider) is internal; tests/SolneDor.Controls.Tests
// calls it.
[assembly: InternalsVisibleTo("SolneDor.Controls.Tests")]

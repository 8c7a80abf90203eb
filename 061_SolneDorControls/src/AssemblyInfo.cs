using System.Runtime.CompilerServices;

// The mode change's comment rule (ViewModels.ChangeModeCommentProvider) is internal; tests/061_SolneDorControls.Tests
// calls it.
[assembly: InternalsVisibleTo("061_SolneDorControls.Tests")]

using System.Runtime.CompilerServices;

// The tests and the example drive the engine wrapper and the dialogs' settings, which are internal
// (the module's own toolbar view models use them).
[assembly: InternalsVisibleTo("Obnevio.QuickFields.Tests")]
[assembly: InternalsVisibleTo("ScanExample")]

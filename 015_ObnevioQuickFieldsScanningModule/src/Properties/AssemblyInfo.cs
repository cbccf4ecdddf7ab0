using System.Runtime.CompilerServices;

// The tests drive the engine wrapper and the dialogs' settings, which are internal.
[assembly: InternalsVisibleTo("Obnevio.QuickFields.Tests")]

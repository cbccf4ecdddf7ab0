// Mono's GDI+ (libgdiplus) and WinForms driver are not safe for parallel use (the test host crashed with a corrupted
// heap when image, dialog and database tests ran side by side), so the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

using Xunit;

// The library keeps static state (started processes, message box settings, tracing, the ROT file
// named by an environment variable), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

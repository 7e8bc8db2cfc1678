using Xunit;

// Windows share one X display and keyboard focus, and the library keeps static state (the
// Database, LogManager): the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

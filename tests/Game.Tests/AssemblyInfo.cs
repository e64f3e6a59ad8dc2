// The engine stand-in, like Unity, is one process-wide world: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

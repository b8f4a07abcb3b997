using Xunit;

// The engine stand-in and the network peers hold process-wide state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

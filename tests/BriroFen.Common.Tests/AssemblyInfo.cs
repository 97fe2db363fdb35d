using Xunit;

// The stand-in for the VMS SDK keeps its state per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

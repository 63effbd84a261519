using Xunit;

// The stand-in has one clock (HostClock) and static dispatcher state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

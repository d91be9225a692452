using Xunit;

// The game keeps its state in singletons (YKApplication.Instance, ConfigManager.Instance, the frame loop): run tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

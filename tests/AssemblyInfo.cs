// The game keeps its state in statics, as Unity scripts do: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

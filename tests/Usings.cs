global using Xunit;

// The mod keeps its state in statics, as in the game: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game keeps its state in singletons (AppData, Canvas, the engine's Input and Time): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

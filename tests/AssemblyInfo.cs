// The engine stand-in is one static world: the tests take turns in it.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

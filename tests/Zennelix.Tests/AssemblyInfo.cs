// The tests drive whole runs of the app, one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

using Xunit;

// The tests set the process's working directory, from which the programs read their data.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

using Xunit;

// The engine stand-in and the game keep static state (scene, Time, systems): run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

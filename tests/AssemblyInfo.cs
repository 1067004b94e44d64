// The engine stand-in is static (one global player loop), so the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

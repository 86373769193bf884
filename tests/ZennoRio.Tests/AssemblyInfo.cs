using Xunit;

// The app's managers are singletons over one database per process: tests in this process run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

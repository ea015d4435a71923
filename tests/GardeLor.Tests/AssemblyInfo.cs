// The app keeps its container in the static IocContainer.Current, so tests that set it run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

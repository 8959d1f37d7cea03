using Xunit;

// WinForms under Mono wants one UI thread: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

using Xunit;

// The tests share process-wide state (the SQLite connection pool, the API setting, Xamarin.Forms' Device).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

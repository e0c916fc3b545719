// The jobs under test share process-wide state (Settings, Log, the hub service, CommonApplicationData folders).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

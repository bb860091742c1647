// The tests share process-wide state (the Updater, the event log folder that they read back, the
// display of xvfb-run): they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

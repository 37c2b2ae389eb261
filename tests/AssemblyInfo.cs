// The parts keep process-wide state (statics, the UI culture, files beside the assemblies), so the
// test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

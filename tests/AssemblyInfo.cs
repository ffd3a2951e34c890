using Xunit;

// Mono on arm64 now and then fails to compile test methods that start on several threads at once
// (BadImageFormatException "Method has zero rva" for every test, or a crash in the JIT), so the
// test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

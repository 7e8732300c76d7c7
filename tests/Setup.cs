// Test-wide setup: no parallel runs (the engine is static) and PlayerPrefs kept in a temp file.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Setup
{
    [ModuleInitializer]
    internal static void Init() => Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N") + ".prefs"));
}

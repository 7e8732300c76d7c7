// Test-wide setup: no parallel runs (the engine is static) and PlayerPrefs kept in a temp file.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Setup
{
    [ModuleInitializer]
    internal static void Init() => Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N") + ".prefs"));

    /// <summary>The scene loads the game has asked for and the engine has not done yet (the stand-in engine's own list).</summary>
    internal static IList PendingLoads => (IList)typeof(UnityEngine.Engine).GetField("loads", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
}

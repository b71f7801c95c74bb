using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The process id in the file name keeps concurrent test runs from sharing one settings file.
/// </summary>
static class TestSettings
{
    // Saved settings of the whole test run go to a file of its own, never to the player's.
    [ModuleInitializer]
    internal static void UseTestSettingsFile() =>
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "bladesmiths-tests-" + Environment.ProcessId));
}

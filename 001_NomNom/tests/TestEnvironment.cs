using System.Runtime.CompilerServices;

namespace NomNom.Tests;

internal static class TestEnvironment
{
    /// <summary>A folder of this test run, also the home of the settings store (LocalApplicationData) during the tests.</summary>
    public static readonly string Folder = Path.Combine(Path.GetTempPath(), $"nomnom-tests-{Guid.NewGuid():N}");

    [ModuleInitializer]
    internal static void Initialize()
    {
        Directory.CreateDirectory(Folder);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
    }
}

using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The program keeps one data folder, which several tests write: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NWS_Desktop.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// The program keeps its data under the user's local application data folder; the tests
        /// point that folder at a fresh temporary one before any program class reads it.
        /// </summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"), "data");
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }
    }
}

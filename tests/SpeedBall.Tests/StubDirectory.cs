using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpeedBall.Tests
{
    /// <summary>
    /// A temporary SPEEDBALL_STUB_DIR for the native stand-ins (config/, apps/, docs/...) and a
    /// temporary LocalAppData; both are restored on Dispose.
    /// </summary>
    internal sealed class StubDirectory : IDisposable
    {
        private readonly string oldStub = Environment.GetEnvironmentVariable("SPEEDBALL_STUB_DIR");
        private readonly string oldLocal = Environment.GetEnvironmentVariable("LocalAppData");

        public StubDirectory()
        {
            Root = Path.Combine(Path.GetTempPath(), "speedball-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("SPEEDBALL_STUB_DIR", Root);
            // The program joins LocalAppData and its folders with '\', which is part of a file
            // name here.
            Environment.SetEnvironmentVariable("LocalAppData", Path.Combine(Root, "local"));
        }

        public string Root { get; }

        /// <summary>Writes a file under the stand-in folder and returns its full path.</summary>
        public string Write(string relative, string content)
        {
            string path = Path.Combine(Root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>Writes a file at the program's own path under LocalAppData.</summary>
        public string WriteLocal(string programPath, string content)
        {
            string path = Environment.GetEnvironmentVariable("LocalAppData") + programPath;
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SPEEDBALL_STUB_DIR", oldStub);
            Environment.SetEnvironmentVariable("LocalAppData", oldLocal);
            Directory.Delete(Root, true);
        }
    }
}

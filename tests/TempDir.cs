/*
 * A uniquely named folder under the system temp path for test files. Write returns a full path the
 * parsers can take, and Dispose removes the whole tree.
 */
using System;
using System.IO;

namespace SimLayer.Tests
{
    /// <summary>A lower-case temporary folder, removed at the end of the test.</summary>
    public sealed class TempDir : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "simlayer" + Guid.NewGuid().ToString("n"));

        public TempDir() { Directory.CreateDirectory(Path); }

        public string Write(string name, string text)
        {
            string file = System.IO.Path.Combine(Path, name);
            // Creates any subfolders named in the file name first.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            // Cleanup errors are swallowed, so a locked file cannot fail a test.
            try { Directory.Delete(Path, true); } catch { }
        }
    }
}

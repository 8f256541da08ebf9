/*
 * Round-trips files through ZipUtils, checks that LogUtils writes text and byte values as readable
 * UTF-8 text, and tests HashUtils checksum manifests against a build folder. Each test works in
 * its own folder from TestRun.NewFolder, so no two tests touch the same files.
 */
using System.IO;
using com.telbeno.common.log;
using com.telbeno.common.utils;
using Xunit;

namespace Terminal.Tests
{
    public class ZipUtilsTests
    {
        [Fact]
        public void CompressedFileExtractsToTheSameBytes()
        {
            string folder = TestRun.NewFolder();
            string file = Path.Combine(folder, "game.log");
            // 10,000 repeated characters plus "end" give a compressible file whose tail a
            // truncated extract would lose.
            File.WriteAllText(file, new string('x', 10000) + "end");
            string zip = Path.Combine(folder, "logs.zip");

            // The file is stored under the entry name "inside.log", and it comes back out under
            // that name, not its source name.
            ZipUtils.compressFile(file, "inside.log", zip);
            ZipUtils.extractFile(zip, Path.Combine(folder, "out"));

            Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(folder, "out", "inside.log")));
        }

        [Fact]
        public void CompressedDirectoryKeepsItsSubfolders()
        {
            string folder = TestRun.NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "in", "sub"));
            File.WriteAllText(Path.Combine(folder, "in", "a.txt"), "A");
            File.WriteAllText(Path.Combine(folder, "in", "sub", "b.txt"), "B");
            string zip = Path.Combine(folder, "dir.zip");

            // Entries keep their paths relative to the compressed folder, so sub/b.txt is
            // recreated under out.
            ZipUtils.compressDirectory(Path.Combine(folder, "in"), zip);
            ZipUtils.extractFile(zip, Path.Combine(folder, "out"));

            Assert.Equal("A", File.ReadAllText(Path.Combine(folder, "out", "a.txt")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(folder, "out", "sub", "b.txt")));
        }
    }

    public class LogUtilsTests
    {
        [Fact]
        public void AccentedTextAndByteValuesAreWrittenAsReadableText()
        {
            string file = Path.Combine(TestRun.NewFolder(), "entry.log");
            using (FileStream stream = new FileStream(file, FileMode.Create))
            {
                LogUtils.stringToStream(stream, "Código ");
                // The byte 7 is written as the character "7", not as a raw byte; a zeroed 64-byte
                // array is passed along with it.
                LogUtils.writePrimitiveToStream(System.TypeCode.Byte, new byte[64], stream, (byte)7);
            }

            // File.ReadAllText decodes UTF-8 by default, so the accented ó matches only if
            // stringToStream wrote it as UTF-8.
            Assert.Equal("Código 7", File.ReadAllText(file));
        }
    }

    public class HashUtilsTests
    {
        private static string BuildWithChecksum()
        {
            string build = TestRun.NewFolder();
            Directory.CreateDirectory(Path.Combine(build, "data"));
            File.WriteAllText(Path.Combine(build, "game.exe"), "program");
            File.WriteAllText(Path.Combine(build, "data", "level.bin"), "level");
            // Writes checksum.txt into the build folder itself, which the tests below read back.
            HashUtils.createChecksumFile(build, null);
            return build;
        }

        [Fact]
        public void ChecksumFileMadeForABuildPassesForIt()
        {
            string build = BuildWithChecksum();

            HashUtils.ChecksumResult result = HashUtils.checkCheckSum(Path.Combine(build, "checksum.txt"), build);

            Assert.True(result.success);
            Assert.Empty(result.failList);
            // On success the global checksum computed from the files equals the one stored in the
            // manifest.
            Assert.Equal(result.expectedGlobalChecksum, result.fileGlobalChecksum);
        }

        [Fact]
        public void ChangedAddedOrMissingFilesFail()
        {
            string build = BuildWithChecksum();
            string checksum = Path.Combine(build, "checksum.txt");

            File.WriteAllText(Path.Combine(build, "data", "level.bin"), "level!");
            HashUtils.ChecksumResult changed = HashUtils.checkCheckSum(checksum, build);
            // Adding extra.dll on top of the changed file still fails, with the count mismatch
            // reported as "Wrong number of files".
            File.WriteAllText(Path.Combine(build, "extra.dll"), "x");
            HashUtils.ChecksumResult added = HashUtils.checkCheckSum(checksum, build);
            HashUtils.ChecksumResult noManifest = HashUtils.checkCheckSum(Path.Combine(build, "none.txt"), build);

            Assert.False(changed.success);
            // The failing path may be written with either separator, so both prefixes are
            // accepted.
            Assert.Contains(changed.failList, line => line.StartsWith("FAIL|data/level.bin|") || line.StartsWith("FAIL|data\\level.bin|"));
            Assert.False(added.success);
            Assert.Contains("Wrong number of files", added.failList);
            // A manifest path that does not exist yields a failed result rather than an exception.
            Assert.False(noManifest.success);
        }
    }
}

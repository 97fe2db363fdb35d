/*
 * Tests ZipArchiverService inside the fresh temporary folder that TempFolder gives each test. It
 * covers a create-and-extract round trip, an archive name that is already taken, and an archive
 * written inside the folder being zipped. It also covers extracting entries that point outside the
 * target folder. Both methods report success as a bool, and a missing archive gives false rather
 * than an exception.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using BriroFen.Common.Services.ZipArchiver;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class ZipArchiverServiceTests : TempFolder
    {
        /// <summary>
        /// Each test starts from a source folder holding a.txt with the text "alpha".
        /// </summary>
        private string Source()
        {
            var source = Directory.CreateDirectory(Path.Combine(Root, "source")).FullName;
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            return source;
        }

        [Fact]
        public void CreateThenExtractGivesBackTheFilesAndFolders()
        {
            var source = Source();
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(source, "cams")).FullName, "door.txt"), "door");
            Directory.CreateDirectory(Path.Combine(source, "empty"));

            // The target has no extension; the archive is then found as archive.zip, so ".zip" is
            // added.
            Assert.True(ZipArchiverService.CreateZipFile(source, Path.Combine(Root, "archive")));
            Assert.True(ZipArchiverService.ExtractZip(Path.Combine(Root, "archive.zip"), Path.Combine(Root, "out")));

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(Root, "out", "a.txt")));
            Assert.Equal("door", File.ReadAllText(Path.Combine(Root, "out", "cams", "door.txt")));
            // An empty folder survives the round trip as a directory.
            Assert.True(Directory.Exists(Path.Combine(Root, "out", "empty")));
        }

        [Fact]
        public void AnExistingArchiveGetsAFreeNameBesideIt()
        {
            var source = Source();
            File.WriteAllText(Path.Combine(Root, "archive.zip"), "taken");

            // The existing file stays as it was, and the new archive goes to "archive (1).zip"
            // beside it.
            Assert.True(ZipArchiverService.CreateZipFile(source, Path.Combine(Root, "archive.zip")));

            Assert.Equal("taken", File.ReadAllText(Path.Combine(Root, "archive.zip")));
            Assert.Equal(new[] { "a.txt" }, ZipFile.OpenRead(Path.Combine(Root, "archive (1).zip")).Entries.Select(e => e.FullName));
        }

        [Fact]
        public void AnArchiveInsideTheZippedFolderHoldsItsFiles()
        {
            var source = Source();

            // The archive is written into the folder it zips, yet it holds only a.txt and never an
            // entry for itself.
            Assert.True(ZipArchiverService.CreateZipFile(source, Path.Combine(source, "inside.zip")));

            using (var archive = ZipFile.OpenRead(Path.Combine(source, "inside.zip")))
            {
                Assert.Equal(new[] { "a.txt" }, archive.Entries.Select(e => e.FullName));
            }
        }

        [Fact]
        public void ExtractSkipsEntriesEscapingTheFolderAndReportsBadArchives()
        {
            var zipPath = Path.Combine(Root, "escape.zip");
            using (var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                // "../escaped.txt" would resolve to Root, one level above the out folder.
                using (var writer = new StreamWriter(archive.CreateEntry("../escaped.txt").Open())) writer.Write("x");
                using (var writer = new StreamWriter(archive.CreateEntry("kept.txt").Open())) writer.Write("y");
            }

            Assert.True(ZipArchiverService.ExtractZip(zipPath, Path.Combine(Root, "out")));

            Assert.True(File.Exists(Path.Combine(Root, "out", "kept.txt")));
            // The escaping entry is skipped while the other is written, and ExtractZip still
            // returns true.
            Assert.False(File.Exists(Path.Combine(Root, "escaped.txt")));
            Assert.False(ZipArchiverService.ExtractZip(Path.Combine(Root, "missing.zip"), Path.Combine(Root, "out")));
        }
    }
}

using System.IO;
using System.IO.Compression;
using System.Linq;
using BriroFen.Common.Services.ZipArchiver;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class ZipArchiverServiceTests : TempFolder
    {
        [Fact]
        public void CreateThenExtractGivesBackTheFiles()
        {
            var source = Directory.CreateDirectory(Path.Combine(Root, "source")).FullName;
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");

            Assert.True(ZipArchiverService.CreateZipFile(source, Path.Combine(Root, "archive")));
            Assert.True(ZipArchiverService.ExtractZip(Path.Combine(Root, "archive.zip"), Path.Combine(Root, "out")));

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(Root, "out", "a.txt")));
        }
    }
}

/*
 * Tests FileNamingHelper's three path helpers against a real folder. A free name comes back
 * unchanged and a taken one gets the next unused " (n)" suffix. Characters that are illegal in
 * folder names become underscores, but the drive colon stays. An export folder is named after the
 * export when a name is given, or after the time and user when it is not.
 */
using System;
using System.IO;
using BriroFen.Common.Helpers;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class FileNamingHelperTests : TempFolder
    {
        [Fact]
        public void AFreeNameIsFoundBesideExistingFiles()
        {
            var wanted = Path.Combine(Root, "export.zip");
            // Nothing exists yet, so the wanted path itself is free and is returned as it is.
            Assert.Equal(wanted, FileNamingHelper.FindAvailableName(wanted, "zip"));

            File.WriteAllText(wanted, "");
            // With "export.zip" and "export (1).zip" both taken, the next candidate tried is
            // "export (2).zip", and that is the one returned.
            File.WriteAllText(Path.Combine(Root, "export (1).zip"), "");

            Assert.Equal(Path.Combine(Root, "export (2).zip"), FileNamingHelper.FindAvailableName(wanted, "zip"));
        }

        [Fact]
        public void IllegalFolderCharactersBecomeUnderscoresButTheDriveColonStays()
        {
            // The colon after the drive letter survives, while the later ':', '/', '?' and '*'
            // each become '_'.
            Assert.Equal("C:\\a_b_c_d_e", FileNamingHelper.MakeLegalFolderName("C:\\a:b/c?d*e"));
        }

        [Fact]
        public void ExportFolderUsesTheNameOrTheTimeAndUser()
        {
            var exported = new DateTime(2026, 12, 14, 9, 5, 7);

            Assert.Equal(Path.Combine("exports", "Incident"), FileNamingHelper.ExportFolderPath("exports", "Incident", exported, "ann"));
            // A blank name falls back to the export time, with dashes in place of colons, then a
            // space and the user, whose '/' becomes '_'.
            Assert.Equal(Path.Combine("exports", "2026-12-14 09-05-07 domain_ann"), FileNamingHelper.ExportFolderPath("exports", " ", exported, "domain/ann"));
        }
    }
}

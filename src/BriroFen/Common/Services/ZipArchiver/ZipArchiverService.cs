/*
 * Provides static helpers that extract a zip archive into a folder and zip a folder's contents
 * into an archive. Each helper logs and returns false on any exception rather than throwing.
 * Extraction writes only entries whose resolved path stays under the target folder. Creation adds
 * ".zip" when the name lacks it and asks FileNamingHelper for the name to write. When the archive
 * goes inside the folder being zipped, creation switches to SafelyCreateZipFromDirectory.
 */
using BriroFen.Common.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Common.Logging;

namespace BriroFen.Common.Services.ZipArchiver
{
    public class ZipArchiverService
    {
        public static bool ExtractZip(string archiveFilenameIn, string outFolder)
        {
            Logger.Log("Extracting " + archiveFilenameIn);

            try
            {
                _ = Directory.CreateDirectory(outFolder);

                // The trailing separator makes the prefix check below match whole folder names.
                // Without it, "C:\out" would also accept paths under "C:\outside".
                if (!outFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    outFolder += Path.DirectorySeparatorChar;

                using (var archive = ZipFile.OpenRead(archiveFilenameIn))
                    foreach (var entry in archive.Entries)
                    {
                        var destinationPath = Path.GetFullPath(Path.Combine(outFolder, entry.FullName));
                        // Entries whose path resolves outside outFolder, for example through "..",
                        // are skipped without logging. A folder entry, whose name is empty, only
                        // creates its folder.
                        if (destinationPath.StartsWith(Path.GetFullPath(outFolder), StringComparison.OrdinalIgnoreCase))
                        {
                            // Parent folders for nested entries are created first. Passing true to
                            // ExtractToFile replaces files that already exist.
                            _ = Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                            if (entry.Name.Length > 0)
                                entry.ExtractToFile(destinationPath, true);
                        }
                    }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Cannot extract " + archiveFilenameIn);

                // Entries extracted before the failure stay on disk.
                return false;
            }

            Logger.Log("Extracting ended");

            return true;
        }

        public static bool CreateZipFile(string directoryPath, string fileName)
        {
            Logger.Log("Start creating zip file.");

            // A relative fileName resolves against the process's current directory.
            var fullPath = Path.GetFullPath(fileName);

            try
            {
                // The check is case-sensitive, so "a.ZIP" becomes "a.ZIP.zip".
                if (!fullPath.EndsWith(".zip"))
                    fullPath += ".zip";

                // The archive is written under the name returned here. The folder comparison below
                // still uses fullPath and compares case-sensitively.
                var zipFileName = FileNamingHelper.FindAvailableName(fullPath, "zip");

                // When the archive goes into the directory being zipped, the file-by-file path is
                // used. Both folders are compared as full paths without a trailing separator.
                if (Path.GetDirectoryName(fullPath).TrimEnd(Path.DirectorySeparatorChar).Equals(Path.GetFullPath(directoryPath).TrimEnd(Path.DirectorySeparatorChar)))
                    SafelyCreateZipFromDirectory(directoryPath, zipFileName);
                else
                    ZipFile.CreateFromDirectory(directoryPath, zipFileName);
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Cannot create zip archive " + fullPath);
                return false;
            }

            Logger.Log("Zip file was created successfuly");

            return true;
        }

        /// <summary>
        /// The file list is read before the archive file is created, so the new archive never
        /// includes itself. Only top-level files are added, each under its bare file name, and
        /// subfolders are skipped. FileMode.Create replaces an existing file at zipFilePath.
        /// </summary>
        public static void SafelyCreateZipFromDirectory(string sourceDirectoryName, string zipFilePath)
        {
            List<string> filesToAdd = Directory.GetFiles(sourceDirectoryName).ToList();

            using (FileStream fileStreamToZip = new FileStream(zipFilePath, FileMode.Create))
            {
                using (ZipArchive archive = new ZipArchive(fileStreamToZip, ZipArchiveMode.Create))
                {
                    foreach (string fileToAdd in filesToAdd)
                    {
                        string fileToAddInZipArchiveName = Path.GetFileName(fileToAdd);
                        ZipArchiveEntry entry = archive.CreateEntry(fileToAddInZipArchiveName);
                        entry.LastWriteTime = File.GetLastWriteTime(fileToAdd);

                        // FileShare.ReadWrite allows reading files that other processes still hold
                        // open for writing.
                        using (FileStream fileStreamToAdd = new FileStream(fileToAdd, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (Stream entryStream = entry.Open())
                            fileStreamToAdd.CopyTo(entryStream);
                    }
                }
            }
        }
    }
}

/*
 * Answers a remote client's directory-browsing requests about this machine. Start registers two
 * handlers on a TwoWayCommunicationServer under keys from RemoteDirectoryPickerConfig. One handler
 * returns the fixed and network drive roots; the other returns the readable subfolders of a given
 * path. A client can therefore start at the drives and walk down one level per request. Stop
 * removes every listener. The server is created by either constructor, with default settings or
 * for a given server id.
 */
using Common.Communication.TwoWayCommunication;
using Common.Wpf.CustomControls.RemoteDirectoryPickerControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VideoOS.Platform;

namespace BriroFen.Common.Wpf.CustomControls.RemoteDirectoryPickerControl
{
    public class RemoteDirectoryPickerService
    {
        private TwoWayCommunicationServer server;

        public RemoteDirectoryPickerService()
        {
            server = new TwoWayCommunicationServer();
        }

        public RemoteDirectoryPickerService(ServerId serverId)
        {
            server = new TwoWayCommunicationServer(serverId);
        }

        public void Start()
        {
            server.ListenForRequest<List<DirectoryModel>>(
                    RemoteDirectoryPickerConfig.GetFixedLogicalDrives,
                    GetFixedLogicalDrives);

            server.ListenForRequest<string, List<DirectoryModel>>(
                    RemoteDirectoryPickerConfig.GetSubFolders,
                    GetSubFolders);
        }

        public void Stop()
        {
            server.StopListeningAll();
        }

        /// <summary>
        /// The request argument is unused. Name and FullPath are both the drive root, for example
        /// "C:\"; the colon in it is what makes the picker show the drive image.
        /// </summary>
        private List<DirectoryModel> GetFixedLogicalDrives(object arg)
        {
            List<DirectoryModel> result = new List<DirectoryModel>();

            foreach (string directory in DriveInfo
                .GetDrives()
                .Where(d => d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Network)
                .Select(dr => dr.Name))
            {
                result.Add(new DirectoryModel()
                {
                    Name = directory,
                    FullPath = directory
                });
            }

            return result;
        }

        private List<DirectoryModel> GetSubFolders(string parentFolder)
        {
            List<DirectoryModel> tempDirectoryList = new List<DirectoryModel>();

            foreach (string directory in Directory.GetDirectories(parentFolder))
            {
                try
                {
                    // The result is discarded; the call only probes whether the child can be
                    // listed. A child that throws UnauthorizedAccessException is left out of the
                    // result.
                    Directory.GetDirectories(directory);
                    string name = GetTheNameOfTheFolder(directory);
                    // Folders whose names begin with "$" are hidden from the picker.
                    if (!name.StartsWith("$"))
                    {
                        tempDirectoryList.Add(new DirectoryModel()
                        {
                            Name = name,
                            FullPath = directory
                        });
                    }
                }
                catch (UnauthorizedAccessException) { }
            }

            return tempDirectoryList;
        }

        private string GetTheNameOfTheFolder(string folderPath)
        {
            // Takes the text after the last backslash, so "D:\Video\Archive" gives "Archive". With
            // no backslash, LastIndexOf returns -1, the start index becomes 0, and the whole
            // string is kept.
            return folderPath.Substring(folderPath.LastIndexOf("\\") + 1);
        }
    }
}

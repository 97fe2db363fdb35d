using System;
using System.Collections.Generic;
using BriroFen.Common.Wpf.CustomControls.RemoteDirectoryPickerControl;
using Common.Communication;
using Common.Communication.TwoWayCommunication;
using Common.Wpf.CustomControls.RemoteDirectoryPickerControl;

namespace RemoteDirectoryPicker
{
    /// <summary>
    /// Plays the host's part: serves the remote directory picker and asks it, over the stand-in's
    /// message bus, for the subfolders of the folder named on the command line.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var service = new RemoteDirectoryPickerService();
            service.Start();

            using (var client = new TwoWayCommunicationAsyncClient { TimeoutInSeconds = 10 })
            {
                var folder = args.Length > 0 ? args[0] : null;
                var response = client.SendRequestAsync<string, List<DirectoryModel>>("RemoteDirectoryPickerConfig.GetSubFolders", folder).Result;
                service.Stop();

                if (response.Status != ResponseStatuses.Ok)
                {
                    Console.WriteLine(response.Status + ": " + response.ErrorMessage);
                    return 1;
                }

                foreach (var directory in response.Data)
                {
                    Console.WriteLine(directory.FullPath);
                }

                return 0;
            }
        }
    }
}

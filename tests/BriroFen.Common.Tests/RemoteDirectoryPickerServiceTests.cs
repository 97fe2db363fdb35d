/*
 * Starts RemoteDirectoryPickerService and queries it over the two-way communication client by
 * request name. Drives and subfolders come back with an Ok status, and a missing folder comes back
 * as a ServerException status rather than a client-side throw. The service must be started before
 * the requests are sent and is stopped once they are answered.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BriroFen.Common.Wpf.CustomControls.RemoteDirectoryPickerControl;
using Common.Communication;
using Common.Communication.TwoWayCommunication;
using Common.Wpf.CustomControls.RemoteDirectoryPickerControl;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class RemoteDirectoryPickerServiceTests : TempFolder
    {
        [Fact]
        public async Task ServiceAnswersDrivesAndSubfolders()
        {
            Directory.CreateDirectory(Path.Combine(Root, "first"));
            var service = new RemoteDirectoryPickerService();
            service.Start();

            using (var client = new TwoWayCommunicationAsyncClient { TimeoutInSeconds = 5 })
            {
                var drives = await client.SendRequestAsync<List<DirectoryModel>>("RemoteDirectoryPickerConfig.GetFixedLogicalDrives");
                // Root holds only "first", so the answer has exactly one entry, carrying that
                // folder's full path.
                var folders = await client.SendRequestAsync<string, List<DirectoryModel>>("RemoteDirectoryPickerConfig.GetSubFolders", Root);
                // A folder that does not exist is reported through the response status instead of
                // an exception.
                var missing = await client.SendRequestAsync<string, List<DirectoryModel>>("RemoteDirectoryPickerConfig.GetSubFolders", Path.Combine(Root, "missing"));
                service.Stop();

                Assert.Equal(ResponseStatuses.Ok, drives.Status);
                Assert.NotEmpty(drives.Data);
                Assert.Equal(Path.Combine(Root, "first"), folders.Data.Single().FullPath);
                Assert.Equal(ResponseStatuses.ServerException, missing.Status);
            }
        }
    }
}

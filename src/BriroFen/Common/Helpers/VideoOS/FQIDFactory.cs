/*
 * Builds a VideoOS FQID for a non-folder item of the given kind, with the object id set after
 * construction.
 */
using System;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.VideoOS
{
    public static class FQIDFactory
    {
        public static FQID Create(
            Guid objectId,
            Guid kind,
            ServerId serverId = null,
            string objectIdString = null,
            Guid parentId = new Guid())
        {
            // A null server falls back to the master site's server.
            serverId = serverId ?? EnvironmentManager.Instance.MasterSite.ServerId;

            return new FQID(serverId, parentId, objectIdString, FolderType.No, kind)
            {
                ObjectId = objectId
            };
        }
    }
}

using System;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.VideoOSUtil
{
    /// <summary>
    /// <see cref="FQID"/> factory.
    /// </summary>
    public static class FQIDFactory
    {
        /// <summary>
        /// Create new <see cref="FQID"/>.
        /// </summary>
        /// <param name="objectId">Id of the item</param>
        /// <param name="kind">Kind of the item</param>
        /// <param name="serverId">The <see cref="ServerId"/></param>
        /// <param name="objectIdString">String of the Id</param>
        /// <param name="parentId">Id of parent</param>
        /// <returns><see cref="FQID"/></returns>
        public static FQID Create(Guid objectId, Guid kind, ServerId serverId = default, string objectIdString = default, Guid parentId = default)
        {
            // A null serverId falls back to the master site, so a master site must be known when
            // no server is passed.
            serverId = serverId ?? EnvironmentManager.Instance.MasterSite.ServerId;

            // FolderType.No marks the FQID as a leaf item. ObjectId is set after construction and
            // overrides whatever the constructor assigns.
            return new FQID(serverId, parentId, objectIdString, FolderType.No, kind)
            {
                ObjectId = objectId
            };
        }
    }
}

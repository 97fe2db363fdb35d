using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.VideoOSUtil
{
    /// <summary>
    /// <see cref="Item"/> factory.
    /// </summary>
    public static class ItemFactory
    {
        /// <summary>
        /// Creates new <see cref="Item"/>.
        /// </summary>
        /// <param name="objectId">Id of the item</param>
        /// <param name="kind">Kind of the item</param>
        /// <param name="name">Name of the item</param>
        /// <param name="serverId">The <see cref="ServerId"/></param>
        /// <param name="objectIdString">String of the Id</param>
        /// <param name="parentId">Id of parent</param>
        /// <param name="properties">Item properties</param>
        /// <returns><see cref="Item"/></returns>
        public static Item Create(Guid objectId, Guid kind, string name, ServerId serverId = null, string objectIdString = null, Guid parentId = default, Dictionary<string, string> properties = null)
        {
            // The FQID defaults to the master site server, as in FQIDFactory.Create.
            var fqid = FQIDFactory.Create(objectId, kind, serverId, objectIdString, parentId);
            var item = new Item(fqid, name);

            // A null dictionary leaves the item with no added properties.
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    item.Properties.Add(property.Key, property.Value);
                }
            }

            return item;
        }
        
        /// <summary>
        /// Creates new <see cref="Item"/>.
        /// </summary>
        /// <param name="configurationItem">The <see cref="ConfigurationItem"/> that holds an item information</param>
        /// <param name="kind">Kind of the item</param>
        /// <param name="serverId">The <see cref="ServerId"/></param>
        /// <param name="objectIdString">String of the Id</param>
        /// <param name="parentId">Id of parent</param>
        /// <returns><see cref="Item"/></returns>
        public static Item Create(ConfigurationItem configurationItem, Guid kind, ServerId serverId = default, string objectIdString = default, Guid parentId = default)
        {
            // Returns null for a null input. It throws if Id is not a parsable Guid or if Name is
            // null or empty.
            if (configurationItem != null)
            {
                if (!Guid.TryParse(configurationItem.Properties?.FirstOrDefault(x => x.Key == "Id")?.Value, out Guid itemId))
                {
                    throw new Exception($"Id was missing in the properties of the configuration item");
                }

                string name = configurationItem.Properties?.FirstOrDefault(x => x.Key == "Name")?.Value;

                if (string.IsNullOrEmpty(name))
                {
                    throw new Exception($"Name was missing in the properties of the configuration item");
                }


                // Properties is non-null here, because a null collection already failed the Id
                // check. Duplicate keys make ToDictionary throw.
                var properties = configurationItem.Properties.ToDictionary(property => property.Key, property => property.Value);

                // If the configuration item already has a Path, ParentPath or ItemType property,
                // Add throws ArgumentException.
                properties.Add("Path", configurationItem.Path);
                properties.Add("ParentPath", configurationItem.ParentPath);
                properties.Add("ItemType", configurationItem.ItemType);

                return Create(itemId, kind, name, serverId, objectIdString, parentId, properties);
            }

            return null;
        }
    }
}

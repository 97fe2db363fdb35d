/*
 * Creates VideoOS Item objects, either from a raw id, kind and name or from a ConfigurationItem
 * whose Id and Name properties are read and checked. The configuration overload copies every
 * property, adds path and type entries, then hands off to the raw overload, which builds the FQID
 * through FQIDFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.VideoOS
{
    public static class ItemFactory
    {
        public static Item Create(
            Guid objectId,
            Guid kind,
            string name,
            ServerId serverId = null,
            string objectIdString = null,
            Guid parentId = new Guid(),
            Dictionary<string, string> properties = null)
        {
            var fqid = FQIDFactory.Create(objectId, kind, serverId, objectIdString, parentId);
            var item = new Item(fqid, name);

            if (properties != null)
            {
                foreach (var property in properties)
                {
                    item.Properties.Add(property.Key, property.Value);
                }
            }

            return item;
        }

        public static Item Create(
            ConfigurationItem configurationItem,
            Guid kind,
            ServerId serverId = null,
            string objectIdString = null,
            Guid parentId = new Guid())
        {
            if (configurationItem != null)
            {
                // A missing property, a null property list or a value that is not a GUID all fail
                // TryParse and lead to the throw.
                if (!Guid.TryParse(configurationItem.Properties?.FirstOrDefault(x => x.Key == "Id")?.Value, out var objectId))
                {
                    throw new Exception("Id was missing in the properties of the configuration item");
                }

                var name = configurationItem.Properties?.FirstOrDefault(x => x.Key == "Name")?.Value;

                if (string.IsNullOrEmpty(name))
                {
                    throw new Exception("Name was missing in the properties of the configuration item");
                }

                var properties = configurationItem.Properties.ToDictionary(property => property.Key, property => property.Value);
                // Dictionary.Add throws if the item's own properties already hold a Path,
                // ParentPath or ItemType key.
                properties.Add("Path", configurationItem.Path);
                properties.Add("ParentPath", configurationItem.ParentPath);
                properties.Add("ItemType", configurationItem.ItemType);

                return Create(objectId, kind, name, serverId, objectIdString, parentId, properties);
            }

            // A null configuration item yields null rather than an exception.
            return null;
        }
    }
}

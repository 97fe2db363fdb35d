/*
 * Treats items as equal when their FQID ObjectIds match, ignoring every other FQID part and item
 * property.
 */
using System.Collections.Generic;
using VideoOS.Platform;

namespace BriroFen.Common.Collections
{
    public class ItemEqualityComparer : IEqualityComparer<Item>
    {
        public bool Equals(Item x, Item y)
        {
            return x.FQID.ObjectId == y.FQID.ObjectId;
        }

        public int GetHashCode(Item obj)
        {
            return obj.FQID.ObjectId.GetHashCode();
        }
    }
}

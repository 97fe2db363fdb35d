/*
 * Returns every non-folder item of a kind by expanding folders: GetChildItems keeps items whose
 * FolderType is No and recurses into the children of all other items. Example: a folder holding
 * two cameras and a subfolder with one camera yields those three cameras and leaves out the
 * folders.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace BriroFen.Common.Helpers.DeviceItem
{
    internal class DefaultDeviceItemHelper : DeviceItemHelperBase
    {
        private static List<Item> GetChildItems(List<Item> input)
        {
            List<Item> returnValue = new List<Item>();
            foreach (Item item in input)
            {
                if (item.FQID.FolderType == FolderType.No)
                {
                    returnValue.Add(item);
                }
                else
                {
                    returnValue.AddRange(GetChildItems(item.GetChildren()));
                }
            }
            return returnValue;
        }
        protected override List<Item> GetItemsByKind(Guid kind)
        {
            return GetChildItems(Configuration.Instance.GetItemsByKind(kind));
        }
    }
}
